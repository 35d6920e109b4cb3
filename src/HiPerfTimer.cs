using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Obvifen.PRIVAVEX.Vault.Toolkit
{
	/// <summary>
	/// High performace timer using the kernel's Performance Counter API.
	/// </summary>
	public class HiPerfTimer 
	{
		private long startTime;
		private long stopTime;
		private long freq;

		[DllImport("Kernel32.dll")]
		private static extern bool QueryPerformanceCounter(out long lpPerformanceCount);
		
		[DllImport("Kernel32.dll")]
		private static extern bool QueryPerformanceFrequency(out long lpFrequency);
		
		/// <summary>
		/// HiPerfTimer constructor that gets the frequency of the 
		/// processor and throws a win 32 exception on error.
		/// </summary>
		public HiPerfTimer() 
		{
			startTime = 0;
			stopTime	= 0;

			// Checked once here; Start and Stop ignore the result of the counter call.
			if (QueryPerformanceFrequency(out freq) == false) 
			{
				// high-performance counter not supported
				throw new Win32Exception();
			}
		}

		/// <summary>
		/// Starts the timer.
		/// </summary>
		/// <returns>Start time of the timer.</returns>
		public long Start() 
		{
			QueryPerformanceCounter(out startTime);
			return startTime;
		}
		
		/// <summary>
		/// Stops the current timer.
		/// </summary>
		/// <returns>End time of the current timer.</returns>
		public long Stop() 
		{
			QueryPerformanceCounter(out stopTime);
			return stopTime;
		}
		
		/// <summary>
		/// Gets the current duration in seconds.
		/// </summary>
		/// <returns>Double - current duration</returns>
		public double Duration 
		{
			get 
			{
				// Counter ticks divided by ticks per second gives seconds, e.g. 5,000,000 ticks at
				// 10,000,000 per second is 0.5.
				return (double)(stopTime - startTime) / freq;
			}
		}
		
		/// <summary>
		/// Gets the frequency of the processor.
		/// </summary>
		/// <returns>Long - frequency of the processor</returns>
		public long Frequency 
		{
			get 
			{
				// Reads the frequency again and overwrites the stored value used by Duration.
				QueryPerformanceFrequency(out freq);
				return freq;
			}
		}
	}
}
