/*
 * Measures elapsed seconds with the high-resolution performance counter, or the millisecond
 * timeGetTime when no counter frequency is available; lastTime holds the reading from construction
 * or the last reset.
 */
using System.Runtime.InteropServices;
using System.Security; 

namespace Welmetia.Timing
{
	public class PrecisionTimer
	{
		private bool bUseQueryPF;
		private long frequency;
		private long lastTime; 

		[DllImport("Kernel32.dll")]
		[SuppressUnmanagedCodeSecurity]
		private static extern bool QueryPerformanceFrequency(out long lpFrequency);
		[DllImport("Kernel32.dll")] 
		[SuppressUnmanagedCodeSecurity]
		private static extern bool QueryPerformanceCounter(out long lpPerformanceCount);
		[DllImport("WinMM.dll")] 
		[SuppressUnmanagedCodeSecurity]
		private static extern uint timeGetTime();

		public PrecisionTimer()
		{
			bUseQueryPF = QueryPerformanceFrequency(out frequency); 
			if (bUseQueryPF) QueryPerformanceCounter(out lastTime);
			else lastTime = timeGetTime(); 
		}

		public double ElapsedTime 
		{
			get 
			{
				long now, elapsedTime; 
				if (bUseQueryPF)
				{
					QueryPerformanceCounter(out now); 
					elapsedTime = now - lastTime; 
					if (elapsedTime < 0) elapsedTime = 0;
					// Counter ticks become seconds: with a frequency of 10,000,000 and 25,000,000
					// ticks elapsed the result is 2.5.
					return elapsedTime / (double)frequency; 
				}
				else
				{
					now = timeGetTime(); 
					elapsedTime = now - lastTime; 
					if (elapsedTime < 0) elapsedTime = 0;
					// The fallback counts milliseconds, so 1500 elapsed gives 1.5 seconds.
					return elapsedTime / (double)1000; 
				}
			}
		}
		public double GetElapsedTimeAndReset()
		{
			long oldLastTime = lastTime; 
			// Reset takes the new reading first, so the returned span ends at that same instant
			// with no gap before the next interval.
			Reset(); 
			long elapsedTime = lastTime - oldLastTime;
			if (elapsedTime < 0) elapsedTime = 0;
			if (bUseQueryPF) return elapsedTime / (double)frequency; 
			return elapsedTime / (double)1000; 
		}
		public void Reset()
		{
			if (bUseQueryPF) QueryPerformanceCounter(out lastTime);
			else lastTime = timeGetTime(); 
		}
	}
}
