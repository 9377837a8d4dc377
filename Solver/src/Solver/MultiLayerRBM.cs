/*
 * Stacks three RBMf layers into a network of sizes l1→l2→l3→l4 and loads each layer's weights from
 * a file named after rname at construction. predict passes input through the first two layers as
 * sigmoid probabilities and through the last as raw linear activations. train works greedily on
 * one layer at a time: the chosen layer learns from the outputs of the layers beneath it, and its
 * weights are saved after every pass. Layer sizes must match the stored files, since RBMf reads a
 * fixed count of values.
 */
using System;
using System.Collections;

namespace Solver;

public class MultiLayerRBM
{
	public int layer1;

	public int layer2;

	public int layer3;

	public int layer4;

	public RBMf r1;

	public RBMf r2;

	public RBMf r3;

	public ArrayList words;

	public string rname = "";

	public string filename = "";

	public MultiLayerRBM(ArrayList wordsList, string RBMname, int l1, int l2, int l3, int l4)
	{
		layer1 = l1;
		layer2 = l2;
		layer3 = l3;
		layer4 = l4;
		words = wordsList;
		rname = RBMname;
		r1 = new RBMf(layer1, layer2, noweight: false, hiddenLayerSigmoid: true, visibleLayerReal: true);
		r2 = new RBMf(layer2, layer3, noweight: false, hiddenLayerSigmoid: true, visibleLayerReal: false);
		r3 = new RBMf(layer3, layer4, noweight: false, hiddenLayerSigmoid: true, visibleLayerReal: false);
		// Each layer has its own file, named from rname with the suffix _weights_1, _weights_2 or
		// _weights_3.
		r1.readWeights("C:\\Users\\jsmith\\Desktop\\Galmevex\\Testing\\Weights\\" + rname + "_weights_1.txt");
		r2.readWeights("C:\\Users\\jsmith\\Desktop\\Galmevex\\Testing\\Weights\\" + rname + "_weights_2.txt");
		r3.readWeights("C:\\Users\\jsmith\\Desktop\\Galmevex\\Testing\\Weights\\" + rname + "_weights_3.txt");
	}

	public void readWeights(string f)
	{
		// Reloads the same three files named from rname.
		r1.readWeights("C:\\Users\\jsmith\\Desktop\\Galmevex\\Testing\\Weights\\" + rname + "_weights_1.txt");
		r2.readWeights("C:\\Users\\jsmith\\Desktop\\Galmevex\\Testing\\Weights\\" + rname + "_weights_2.txt");
		r3.readWeights("C:\\Users\\jsmith\\Desktop\\Galmevex\\Testing\\Weights\\" + rname + "_weights_3.txt");
	}

	/// <summary>
	/// Counts space-separated tokens equal to ch, e.g. "a b a" with "a" gives 2; doubled spaces
	/// give empty tokens.
	/// </summary>
	public int charCount(string inp, string ch)
	{
		int count = 0;
		string[] tokens = inp.Split(" ".ToCharArray());
		foreach (string token in tokens)
		{
			if (token == ch)
			{
				count++;
			}
		}
		return count;
	}

	public float[] predict(float[] d)
	{
		float[] v = r1.predict(d, realOut: true);
		float[] v2 = r2.predict(v, realOut: true);
		// realValOut makes the top layer return rounded activations without a sigmoid.
		return r3.predict(v2, realOut: true, 0, realValOut: true);
	}

	/// <summary>
	/// Runs up to 10001 passes; each pass resets RMSE and rate a, trains the chosen layer on every
	/// sample, applies one batch update and saves. It stops once the best per-sample error drops
	/// below 0.1. A which outside 1–3 leaves averageError at 0, so the loop breaks after the first
	/// pass.
	/// </summary>
	public void train(ArrayList data, int which)
	{
		double averageError = 0.0;
		int trainingCount = 0;
		double bestError = 50000.0;
		for (int i = 0; i <= 10000; i++)
		{
			trainingCount = 0;
			r1.RMSE = 0.0;
			r2.RMSE = 0.0;
			r3.RMSE = 0.0;
			r1.a = Convert.ToSingle(0.05);
			r2.a = Convert.ToSingle(0.05);
			r3.a = Convert.ToSingle(0.05);
			if (which == 1)
			{
				// Each sample in data (a float[]) trains the chosen layer on what the layers below
				// make of it, and trainingCount counts the samples the update averages over.
				foreach (float[] d in data)
				{
					r1.train(d);
					trainingCount++;
				}
				r1.updateWeights(trainingCount);
				// RMSE holds summed squared reconstruction error, so this is the mean per sample.
				averageError = r1.RMSE / trainingCount;
				trainingCount = 0;
				r1.saveWeights("C:\\Users\\jsmith\\Desktop\\Galmevex\\Testing\\Weights\\" + rname + "_weights_1.txt");
			}
			if (which == 2)
			{
				foreach (float[] d in data)
				{
					// Layer 2 learns from layer 1's probabilities rather than from raw samples.
					r2.train(r1.predict(d, realOut: true));
					trainingCount++;
				}
				r2.updateWeights(trainingCount);
				averageError = r2.RMSE / trainingCount;
				trainingCount = 0;
				r2.saveWeights("C:\\Users\\jsmith\\Desktop\\Galmevex\\Testing\\Weights\\" + rname + "_weights_2.txt");
			}
			if (which == 3)
			{
				foreach (float[] d in data)
				{
					r3.train(r2.predict(r1.predict(d, realOut: true), realOut: true));
					trainingCount++;
				}
				r3.updateWeights(trainingCount);
				averageError = r3.RMSE / trainingCount;
				trainingCount = 0;
				r3.saveWeights("C:\\Users\\jsmith\\Desktop\\Galmevex\\Testing\\Weights\\" + rname + "_weights_3.txt");
			}
			if (averageError < bestError)
			{
				bestError = averageError;
			}
			if (bestError < 0.1)
			{
				break;
			}
		}
	}
}
