/*
 * Stand-in for the Windows CE core library (coredll) that GSMDemo calls for sound and for the
 * shell's notification icon. There is no speaker or taskbar here, so each call prints on stderr
 * what the device would do.
 */
#include <stdint.h>
#include <stdio.h>

int PlaySound(const char *sound, void *module, unsigned flags)
{
	if (sound)
		fprintf(stderr, "coredll: PlaySound start %s (flags 0x%x)\n", sound, flags);
	else
		fprintf(stderr, "coredll: PlaySound stop\n");
	return 1;
}

/* The data block: uID at 8, uFlags at 12, and the tooltip as UTF-16 at 24, 64 characters at most. */
int Shell_NotifyIcon(unsigned message, const unsigned char *data)
{
	static const char *names[] = { "Add", "Modify", "Delete" };
	char tip[65];
	int i;
	for (i = 0; i < 64; i++) {
		uint16_t c = data[24 + 2 * i] | data[25 + 2 * i] << 8;
		if (!c)
			break;
		tip[i] = c < 128 ? (char)c : '?';
	}
	tip[i] = 0;
	fprintf(stderr, "coredll: Shell_NotifyIcon %s uID %u flags 0x%x tip \"%s\"\n",
		message < 3 ? names[message] : "?", *(const uint32_t *)(data + 8), *(const uint32_t *)(data + 12), tip);
	return 1;
}

intptr_t ExtractIconEx(const char *file, int index, int large, intptr_t *icon, unsigned count)
{
	*icon = 1;
	return *icon;
}

int DestroyIcon(intptr_t icon)
{
	fprintf(stderr, "coredll: DestroyIcon %ld\n", (long)icon);
	return 1;
}
