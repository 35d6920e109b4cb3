/*
 * Checks HiPerfTimer against a Stopwatch timing the same sleep.
 */
using System.Diagnostics;
using System.Threading;
using Xunit;

namespace Obvifen.PRIVAVEX.Vault.Toolkit.Tests
{
	public class HiPerfTimerTests
	{
		[Fact]
		public void DurationIsTheTimeBetweenStartAndStop()
		{
			HiPerfTimer timer = new HiPerfTimer();
			Stopwatch watch = Stopwatch.StartNew();
			timer.Start();
			Thread.Sleep(200);
			timer.Stop();
			watch.Stop();

			Assert.True(timer.Frequency > 0);
			// Duration is in seconds, like TotalSeconds. The wide range of 0.5 to 1.5 allows for
			// scheduling delay around the 200 ms sleep.
			double ratio = timer.Duration / watch.Elapsed.TotalSeconds;
			Assert.InRange(ratio, 0.5, 1.5);
		}
	}
}
