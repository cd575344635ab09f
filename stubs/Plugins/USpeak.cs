// Stand-in for the USpeak voice chat library (MoPhoGames.USpeak): the clip compressor turns an
// AudioClip into bytes and back (16-bit PCM at the band's sample rate, with gain) instead of the
// library's speech codec.
using System;
using UnityEngine;

namespace MoPhoGames.USpeak.Core
{
	/// <summary>The sample rate band: narrow 8 kHz, wide 16 kHz, ultra-wide 32 kHz.</summary>
	public enum BandMode
	{
		Narrow,
		Wide,
		UltraWide,
	}

	public static class USpeakAudioClipCompressor
	{
		public static int FrequencyOf(BandMode mode)
		{
			switch (mode)
			{
				case BandMode.Narrow: return 8000;
				case BandMode.UltraWide: return 32000;
				default: return 16000;
			}
		}

		/// <summary>The clip's first channel, resampled to the band, times gain, as 16-bit samples; samples gets their count.</summary>
		public static byte[] CompressAudioClip(AudioClip clip, ref int samples, BandMode mode, float gain)
		{
			if (clip == null)
			{
				samples = 0;
				return new byte[0];
			}
			int channels = Math.Max(1, clip.channels);
			float[] data = new float[clip.samples * channels];
			clip.GetData(data, 0);
			int srcRate = Math.Max(1, clip.frequency);
			int dstRate = FrequencyOf(mode);
			int srcCount = clip.samples;
			int count = (int)((long)srcCount * dstRate / srcRate);
			byte[] bytes = new byte[count * 2];
			for (int i = 0; i < count; ++i)
			{
				int src = (int)((long)i * srcRate / dstRate);
				if (src >= srcCount) src = srcCount - 1;
				float v = Mathf.Clamp(data[src * channels] * gain, -1f, 1f);
				short s = (short)Mathf.RoundToInt(v * short.MaxValue);
				bytes[i * 2] = (byte)(s & 0xFF);
				bytes[i * 2 + 1] = (byte)((s >> 8) & 0xFF);
			}
			samples = count;
			return bytes;
		}

		/// <summary>A clip from bytes made by CompressAudioClip (samples 0: as many as the bytes hold).</summary>
		public static AudioClip DecompressAudioClip(byte[] data, int samples, int channels, bool threeD, BandMode mode, float gain)
		{
			if (data == null) data = new byte[0];
			int count = data.Length / 2;
			if (samples > 0 && samples < count) count = samples;
			if (channels < 1) channels = 1;
			float[] pcm = new float[count * channels];
			for (int i = 0; i < count; ++i)
			{
				short s = (short)(data[i * 2] | (data[i * 2 + 1] << 8));
				float v = Mathf.Clamp(s / (float)short.MaxValue * gain, -1f, 1f);
				for (int c = 0; c < channels; ++c) pcm[i * channels + c] = v;
			}
			AudioClip clip = AudioClip.Create("USpeakClip", Math.Max(1, count), channels, FrequencyOf(mode), false);
			if (count > 0) clip.SetData(pcm, 0);
			return clip;
		}
	}
}

namespace MoPhoGames.USpeak.Interface
{
	/// <summary>Marker: the game imports this namespace and uses nothing of it.</summary>
	public static class NamespaceMarker { }
}

namespace MoPhoGames.USpeak.Core.Examples
{
	/// <summary>Marker: the game imports this namespace and uses nothing of it.</summary>
	public static class NamespaceMarker { }
}
