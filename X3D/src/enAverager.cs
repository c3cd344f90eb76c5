/*
 * Keeps a fixed ring of integer samples, overwriting the oldest once full, and returns their
 * integer mean; slots not yet written count as zero.
 */
namespace X3D
{
	public class enAverager
	{
		public enAverager(int numSamples)
		{
			samples = new int[numSamples];
		}


		public void AddSample(int sample)
		{
			samples[sampleIdx++] = sample;
			if(sampleIdx >= samples.Length)
				sampleIdx = 0;
		}
		public int GetAverage()
		{
			int result = 0;
			for(int i = 0; i < samples.Length; ++i)
			{
				result += samples[i];
			}

			return result / samples.Length;
		}

		private int[] samples;
		private int sampleIdx = 0;
	}
}
