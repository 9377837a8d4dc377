/*
 * A restricted Boltzmann machine layer with ic visible and fc hidden units, a weight matrix and
 * hidden biases only. predict maps visible input to hidden values, and generate maps hidden values
 * back to visible probabilities through the same weights. train does one-step contrastive
 * divergence, adding positive and negative statistics to hv1 and hv2 and bias deltas to hh.
 * updateWeights averages these, applies them at rate alpha and clears them, so a batch of train
 * calls must be followed by updateWeights with its count. Weights are stored one value per line.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;

namespace Solver;

public class RBMf
{
	public int fc;

	public float[,] weights;

	public int ic;

	public bool hiddenSigmoid;

	public float[,] hv1;

	public float[,] hv2;

	public double RMSE;

	public float a;

	public ArrayList lambda = new ArrayList();

	public ArrayList dw = new ArrayList();

	public float[] biasesh;

	public ArrayList hh = new ArrayList();

	public ArrayList vv = new ArrayList();

	public float alpha = Convert.ToSingle(0.1);

	private static readonly Random random = new Random();

	public double RND()
	{
		lock (random)
		{
			return random.NextDouble();
		}
	}

	public RBMf(int inputLayer, int hiddenLayer, bool noweight, bool hiddenLayerSigmoid, bool visibleLayerReal)
	{
		fc = hiddenLayer;
		ic = inputLayer;
		hiddenSigmoid = hiddenLayerSigmoid;
		weights = new float[ic, fc];
		hv1 = new float[ic, fc];
		hv2 = new float[ic, fc];
		biasesh = new float[fc];
		// With noweight the weights stay zero and hh and vv stay empty.
		if (noweight)
		{
			return;
		}
		for (int i = 0; i <= ic - 1; i++)
		{
			vv.Add(0.0);
			for (int j = 0; j <= fc - 1; j++)
			{
				// Initial weights have magnitude below 0.1 with a random sign.
				float weight = Convert.ToSingle(RND() * 0.1);
				if (RND() > 0.5)
				{
					weight *= -1f;
				}
				weights[i, j] = weight;
				hv1[i, j] = Convert.ToSingle(0.0);
				hv2[i, j] = Convert.ToSingle(0.0);
				// hh gets one entry per hidden unit, added only while filling the first row.
				if (i == 0)
				{
					hh.Add(0.0);
					biasesh[j] = Convert.ToSingle(0.0);
				}
			}
		}
	}

	public float[] recreateInput(float[] inp)
	{
		float[] hidden = predict(inp, realOut: true);
		return generate(hidden);
	}

	/// <summary>
	/// Writes the ic×fc weights row by row (i outer, j inner), then the fc biases, each rounded to
	/// 5 places; readWeights reads the same order. The file is deleted first because AppendText
	/// would otherwise append to old contents.
	/// </summary>
	public void saveWeights(string file)
	{
		StreamWriter streamWriter = null;
		try
		{
			File.Delete(file);
		}
		catch (ThreadAbortException ex)
		{
			throw ex;
		}
		catch
		{
		}
		streamWriter = File.AppendText(file);
		for (int i = 0; i <= ic - 1; i++)
		{
			for (int j = 0; j <= fc - 1; j++)
			{
				streamWriter.WriteLine(Math.Round(weights[i, j], 5));
			}
		}
		for (int k = 0; k <= fc - 1; k++)
		{
			streamWriter.WriteLine(Math.Round(biasesh[k], 5));
		}
		streamWriter.Close();
	}

	/// <summary>
	/// Failures other than a thread abort, such as a missing file or too few lines, are swallowed,
	/// leaving weights as they were or partly loaded.
	/// </summary>
	public void readWeights(string file)
	{
		try
		{
			StreamReader streamReader = null;
			streamReader = File.OpenText(file);
			for (int i = 0; i <= ic - 1; i++)
			{
				for (int j = 0; j <= fc - 1; j++)
				{
					weights[i, j] = float.Parse(streamReader.ReadLine());
				}
			}
			for (int k = 0; k <= fc - 1; k++)
			{
				biasesh[k] = float.Parse(streamReader.ReadLine());
			}
			streamReader.Close();
		}
		catch (ThreadAbortException ex)
		{
			throw ex;
		}
		catch
		{
		}
	}

	public void train(float[] v1, bool realVal)
	{
		float[] hiddenSample = null;
		float[] reconstruction = null;
		float[] hiddenProb = null;
		// Samples binary hidden units from the data, reconstructs visible probabilities, then
		// takes hidden probabilities from that reconstruction.
		hiddenSample = predict(v1, realOut: false);
		reconstruction = generate(hiddenSample);
		hiddenProb = predict(reconstruction, realOut: true);
		for (int i = 0; i <= ic - 1; i++)
		{
			vv[i] = v1[i] - reconstruction[i];
			if (v1[i] != reconstruction[i])
			{
				RMSE += Math.Pow(v1[i] - reconstruction[i], 2.0);
			}
			for (int j = 0; j <= fc - 1; j++)
			{
				hv1[i, j] += hiddenSample[j] * v1[i];
				hv2[i, j] += hiddenProb[j] * reconstruction[i];
				if (i == 0)
				{
					// Adds sampled minus reconstructed hidden value once per sample, guarded by i
					// == 0.
					hh[j] = Convert.ToDouble(hh[j]) + (hiddenSample[j] - hiddenProb[j]);
				}
			}
		}
	}

	public void train(float[] v1)
	{
		train(v1, false);
	}

	public void updateWeights(int trainingCount)
	{
		for (int i = 0; i <= fc - 1; i++)
		{
			float gradient = 0f;
			// Each accumulator is divided by trainingCount, e.g. gradient = (Σ positive − Σ
			// negative) / n, scaled by alpha 0.1.
			biasesh[i] += alpha * Convert.ToSingle(hh[i]) / trainingCount;
			hh[i] = 0.0;
			for (int j = 0; j <= ic - 1; j++)
			{
				gradient = hv1[j, i] / trainingCount - hv2[j, i] / trainingCount;
				weights[j, i] += alpha * gradient;
			}
		}
		Array.Clear(hv1, 0, hv1.Length);
		Array.Clear(hv2, 0, hv2.Length);
	}

	/// <summary>
	/// applies the sigmoid function on the decision numbr
	/// </summary>
	/// <param name="dec">decision value</param>
	/// <returns>value between 0 and 1 that represents a probability</returns>
	public float sigmoid(float dec)
	{
		return Convert.ToSingle(1.0 / (1.0 + Math.Exp(-1f * dec)));
	}

	public int sigmoidRND(float dec)
	{
		float probability = sigmoid(dec);
		if (Convert.ToSingle(RND()) <= probability)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Clamps values above 1 to 1 and below 0 to 0, otherwise takes the logit and rounds to an int,
	/// e.g. 0.9 → ln 9 ≈ 2.197 → 2.
	/// </summary>
	public int invSigmoid(float dec)
	{
		float logOdds = 0f;
		if (dec > 1f)
		{
			logOdds = 1f;
		}
		else if (dec < 0f)
		{
			logOdds = 0f;
		}
		else
		{
			logOdds = Convert.ToSingle(Math.Log(dec / (1f - dec)));
		}
		return Convert.ToInt32(logOdds);
	}

	/// <summary>
	/// Returns 0 for k &lt; 0 and 1 for k &gt; 6; otherwise sums rate^j/j! for j = 1..k times
	/// e^−rate and returns 1 with that probability. E.g. k = 1, rate 1 gives about 0.368. lambda
	/// must hold an entry at i.
	/// </summary>
	public float invPoisson(int k, int i)
	{
		float probability = 0f;
		if (k < 0)
		{
			return 0f;
		}
		if (k > 6)
		{
			return 1f;
		}
		float rate = Convert.ToSingle(lambda[i]);
		for (int j = 1; j <= k; j++)
		{
			probability += Convert.ToSingle(Math.Pow(rate, j) / factorial(j));
		}
		probability = Convert.ToSingle(probability * Math.Exp(-1f * rate));
		if (RND() >= probability)
		{
			return 0f;
		}
		return 1f;
	}

	/// <summary>
	/// Multiplies k down to 2, e.g. 4 → 24; 0 and 1 both give 1.
	/// </summary>
	public long factorial(int k)
	{
		long product = 0L;
		product = k;
		if (k == 0)
		{
			return 1L;
		}
		for (int factor = k - 1; factor >= 2; factor--)
		{
			product = factor * product;
		}
		return product;
	}

	public float[] generate(float[] hidden)
	{
		// One value per visible unit; visible units have no bias.
		float[] visible = new float[ic - 1 + 1];
		for (int i = 0; i <= ic - 1; i++)
		{
			float activation = 0f;
			for (int j = 0; j <= fc - 1; j++)
			{
				activation += weights[i, j] * hidden[j];
			}
			visible[i] = sigmoid(activation);
		}
		return visible;
	}

	/// <summary>
	/// Output has fc + addChars entries, with the extras set to zero. realValOut takes precedence:
	/// the rounded raw activation; then realOut: the rounded sigmoid probability; otherwise a
	/// sampled 0 or 1.
	/// </summary>
	public float[] predict(float[] input, bool realOut, int addChars, bool realValOut)
	{
		float[] output = new float[fc - 1 + addChars + 1];
		float activation = 0f;
		for (int i = 0; i <= fc - 1; i++)
		{
			activation = biasesh[i];
			for (int j = 0; j <= ic - 1; j++)
			{
				activation += weights[j, i] * input[j];
			}
			if (realValOut)
			{
				output[i] = Convert.ToSingle(Math.Round(activation, 5));
			}
			else if (realOut)
			{
				output[i] = Convert.ToSingle(Math.Round(sigmoid(activation), 5));
			}
			else
			{
				output[i] = Convert.ToSingle(sigmoidRND(activation));
			}
		}
		if (addChars != 0)
		{
			for (int k = fc; k <= fc + addChars - 1; k++)
			{
				output[k] = Convert.ToSingle(0.0);
			}
		}
		return output;
	}

	public float[] predict(float[] input)
	{
		// The default overload samples binary hidden units.
		return predict(input, false);
	}

	public float[] predict(float[] input, bool realOut)
	{
		return predict(input, realOut, 0);
	}

	public float[] predict(float[] input, bool realOut, int addChars)
	{
		return predict(input, realOut, addChars, false);
	}
}
