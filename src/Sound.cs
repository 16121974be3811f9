/*
 * Wraps the platform PlaySound call: Play starts a sound file looping in the background, and Stop
 * ends it.
 */
using System;
using System.Runtime.InteropServices;

namespace GSMDemo
{
	[Flags]
	public enum PlaySoundFlags
	{
		SND_SYNC        = 0x0000,
		SND_ASYNC       = 0x0001,
		SND_NODEFAULT   = 0x0002,
		SND_MEMORY      = 0x0004,
		SND_LOOP        = 0x0008,
		SND_NOSTOP      = 0x0010,
		SND_NOWAIT      = 0x00002000,
		SND_ALIAS       = 0x00010000,
		SND_ALIAS_ID    = 0x00110000,
		SND_FILENAME    = 0x00020000,
		SND_RESOURCE    = 0x00040004
	}

	public class Sound
	{
		[DllImport("coredll")]
		private static extern bool PlaySound(string szSound, IntPtr hMod, PlaySoundFlags flags);
		[DllImport("coredll")]
		private static extern bool PlaySound(IntPtr szSound, IntPtr hMod, PlaySoundFlags flags);

		public static void Play(string strFileName)
		{
			// SND_ASYNC returns at once, and SND_LOOP repeats the sound until Stop is called.
			PlaySound(strFileName, IntPtr.Zero, PlaySoundFlags.SND_ASYNC | PlaySoundFlags.SND_LOOP);
		}

		public static void Stop()
		{
			// A null sound name stops whatever is playing.
			PlaySound(IntPtr.Zero, IntPtr.Zero, PlaySoundFlags.SND_SYNC);
		}
	}
}
