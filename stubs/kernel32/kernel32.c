/*
 * Kernel32 stand-in for HiPerfTimer: Windows' kernel can't be had on this machine, and Mono maps
 * Kernel32.dll to its own runtime, which lacks these two calls. Here they read the monotonic
 * clock: the counter is a count of nanoseconds, so the frequency is 1e9 per second.
 * Built with gcc as libvaultkernel32.so beside the toolkit; Obvifen.PRIVAVEX.Vault.Toolkit.dll.config
 * points Kernel32.dll at it.
 */
#include <stdint.h>
#include <time.h>

int QueryPerformanceCounter(int64_t *count)
{
	struct timespec now;
	if (clock_gettime(CLOCK_MONOTONIC, &now) != 0)
		return 0;
	*count = (int64_t)now.tv_sec * 1000000000 + now.tv_nsec;
	return 1;
}

int QueryPerformanceFrequency(int64_t *frequency)
{
	*frequency = 1000000000;
	return 1;
}
