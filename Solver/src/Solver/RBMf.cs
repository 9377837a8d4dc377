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

	/// <summary>
	/// weights is indexed [visible, hidden]. With noweight set, everything stays zero and the
	/// bookkeeping lists vv and hh stay empty, so train would fail on them.
	/// </summary>
	public RBMf(int inputLayer, int hiddenLayer, bool noweight, bool hiddenLayerSigmoid, bool visibleLayerReal)
	{
		fc = hiddenLayer;
		ic = inputLayer;
		hiddenSigmoid = hiddenLayerSigmoid;
		weights = new float[ic, fc];
		hv1 = new float[ic, fc];
		hv2 = new float[ic, fc];
		biasesh = new float[fc];
		if (noweight)
		{
			return;
		}
		for (int i = 0; i <= ic - 1; i++)
		{
			vv.Add(0.0);
			for (int j = 0; j <= fc - 1; j++)
			{
				// Starting weights are uniform in the range -0.1 to 0.1 with a random sign.
				float num = Convert.ToSingle(RND() * 0.1);
				if (RND() > 0.5)
				{
					num *= -1f;
				}
				weights[i, j] = num;
				hv1[i, j] = Convert.ToSingle(0.0);
				hv2[i, j] = Convert.ToSingle(0.0);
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
		float[] array = predict(inp, realOut: true);
		float[] result = generate(array);
		return result;
	}

	/// <summary>
	/// File layout: ic*fc weights row by row, then fc hidden biases, one value per line rounded to
	/// 5 places. readWeights reads back in this same order.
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
	/// Any error other than a thread abort is ignored, which can leave a partly loaded weight set.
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
					float num = float.Parse(streamReader.ReadLine());
					weights[i, j] = num;
				}
			}
			for (int k = 0; k <= fc - 1; k++)
			{
				float num2 = float.Parse(streamReader.ReadLine());
				biasesh[k] = num2;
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

	/// <summary>
	/// One contrastive step adds positive (data times sampled hidden) and negative (reconstruction
	/// times hidden probability) products into hv1 and hv2, to be averaged later by updateWeights.
	/// </summary>
	public void train(float[] v1, bool realVal)
	{
		float[] array = null;
		float[] array2 = null;
		float[] array3 = null;
		array = predict(v1, realOut: false);
		array2 = generate(array);
		array3 = predict(array2, realOut: true);
		for (int i = 0; i <= ic - 1; i++)
		{
			vv[i] = v1[i] - array2[i];
			if (v1[i] != array2[i])
			{
				RMSE += Math.Pow(v1[i] - array2[i], 2.0);
			}
			for (int j = 0; j <= fc - 1; j++)
			{
				hv1[i, j] += array[j] * v1[i];
				hv2[i, j] += array3[j] * array2[i];
				if (i == 0)
				{
					hh[j] = Convert.ToDouble(hh[j]) + (array[j] - array3[j]);
				}
			}
		}
	}

	public void train(float[] v1)
	{
		train(v1, false);
	}

	/// <summary>
	/// trainingCount must be the number of train calls since the last update; 0 divides by zero.
	/// The accumulators are cleared afterwards.
	/// </summary>
	public void updateWeights(int trainingCount)
	{
		for (int i = 0; i <= fc - 1; i++)
		{
			float num = 0f;
			biasesh[i] += alpha * Convert.ToSingle(hh[i]) / (float)trainingCount;
			hh[i] = 0.0;
			for (int j = 0; j <= ic - 1; j++)
			{
				num = hv1[j, i] / (float)trainingCount - hv2[j, i] / (float)trainingCount;
				weights[j, i] += alpha * num;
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
		float num = sigmoid(dec);
		if (Convert.ToSingle(RND()) <= num)
		{
			return 1;
		}
		return 0;
	}

	public int invSigmoid(float dec)
	{
		float num = 0f;
		if (dec > 1f)
		{
			num = 1f;
		}
		else if (dec < 0f)
		{
			num = 0f;
		}
		else
		{
			// The result is rounded to an int, and inputs outside 0 to 1 are clamped to 1 or 0
			// instead of a log-odds value.
			num = Convert.ToSingle(Math.Log(dec / (1f - dec)));
		}
		return Convert.ToInt32(num);
	}

	public float invPoisson(int k, int i)
	{
		float num = 0f;
		if (k < 0)
		{
			return 0f;
		}
		// For k above 6 the result is always 1, and for k below 0 it is always 0. In between, the
		// summed Poisson terms from 1 to k give the firing probability.
		if (k > 6)
		{
			return 1f;
		}
		float num2 = Convert.ToSingle(lambda[i]);
		for (int j = 1; j <= k; j++)
		{
			num += Convert.ToSingle(Math.Pow(num2, j) / (double)factorial(j));
		}
		num = Convert.ToSingle((double)num * Math.Exp(-1f * num2));
		if ((double)RND() >= num)
		{
			return 0f;
		}
		return 1f;
	}

	/// <summary>
	/// This multiplies k by each value from k-1 down to 2, e.g. 4 gives 4*3*2=24. A negative k
	/// returns k.
	/// </summary>
	public long factorial(int k)
	{
		long num = 0L;
		num = k;
		if (k == 0)
		{
			return 1L;
		}
		for (int num2 = k - 1; num2 >= 2; num2--)
		{
			num = num2 * num;
		}
		return num;
	}

	public float[] generate(float[] hidden)
	{
		// The visible values are sigmoid outputs, with no visible bias.
		float[] array = new float[ic - 1 + 1];
		for (int i = 0; i <= ic - 1; i++)
		{
			float num = 0f;
			for (int j = 0; j <= fc - 1; j++)
			{
				num += weights[i, j] * hidden[j];
			}
			array[i] = sigmoid(num);
		}
		return array;
	}

	public float[] predict(float[] input, bool realOut, int addChars, bool realValOut)
	{
		// The output has fc values followed by addChars zeros. The realValOut option takes
		// precedence over realOut.
		float[] array = new float[fc - 1 + addChars + 1];
		float num = 0f;
		for (int i = 0; i <= fc - 1; i++)
		{
			num = biasesh[i];
			for (int j = 0; j <= ic - 1; j++)
			{
				num += weights[j, i] * input[j];
			}
			if (realValOut)
			{
				array[i] = Convert.ToSingle(Math.Round(num, 5));
			}
			else if (realOut)
			{
				array[i] = Convert.ToSingle(Math.Round(sigmoid(num), 5));
			}
			else
			{
				array[i] = Convert.ToSingle(sigmoidRND(num));
			}
		}
		if (addChars != 0)
		{
			for (int k = fc; k <= fc + addChars - 1; k++)
			{
				array[k] = Convert.ToSingle(0.0);
			}
		}
		return array;
	}

	public float[] predict(float[] input)
	{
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
