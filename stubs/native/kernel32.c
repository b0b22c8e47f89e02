/* Stand-in for the few kernel32.dll and winmm.dll functions that FenroTix and LanreVo call,
 * doing their work on Linux: the volume serial comes from the file system id, the counters
 * from the monotonic clock. Mapped in with Mono's dllmap (FenroTix.dll.config, LanreVo.dll.config). */
#include <stdint.h>
#include <sys/statfs.h>
#include <time.h>

int GetVolumeInformation(const char *root, char *volumeName, uint32_t volumeNameSize,
	uint32_t *serial, uint32_t *maxComponentLength, uint32_t *flags,
	char *fileSystemName, uint32_t fileSystemNameSize)
{
	struct statfs fs;
	if (root == 0 || statfs(root, &fs) != 0)
		return 0;
	int fsid[2];
	__builtin_memcpy(fsid, &fs.f_fsid, sizeof fsid);
	*serial = (uint32_t)(fsid[0] ^ fsid[1]);
	*maxComponentLength = (uint32_t)fs.f_namelen;
	*flags = 0;
	return 1;
}

static int64_t monotonic_ns(void)
{
	struct timespec ts;
	clock_gettime(CLOCK_MONOTONIC, &ts);
	return (int64_t)ts.tv_sec * 1000000000 + ts.tv_nsec;
}

int QueryPerformanceFrequency(int64_t *frequency)
{
	*frequency = 1000000000;
	return 1;
}

int QueryPerformanceCounter(int64_t *count)
{
	*count = monotonic_ns();
	return 1;
}

uint32_t timeGetTime(void)
{
	return (uint32_t)(monotonic_ns() / 1000000);
}
