// Stand-in for Unity's sound (Unity engine): AudioClip, AudioSource, Microphone.
// No sound is made: sources keep their clip, volume and playing state (a clip plays for its length).
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		float[] m_data = new float[0];
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
		public int samples { get; private set; }
		public int channels { get; private set; } = 1;
		public int frequency { get; private set; } = 44100;

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip c = new AudioClip();
			c.name = name;
			c.samples = lengthSamples;
			c.channels = channels;
			c.frequency = frequency;
			c.m_data = new float[lengthSamples * channels];
			return c;
		}

		public bool GetData(float[] data, int offsetSamples)
		{
			for (int i = 0; i < data.Length; i++)
			{
				int j = offsetSamples * channels + i;
				data[i] = j < m_data.Length ? m_data[j] : 0f;
			}
			return true;
		}

		public bool SetData(float[] data, int offsetSamples)
		{
			for (int i = 0; i < data.Length; i++)
			{
				int j = offsetSamples * channels + i;
				if (j < m_data.Length) m_data[j] = data[i];
			}
			return true;
		}

		/// <summary>Keeps the first samples only (what a recording got before it ended).</summary>
		internal void Cut(int lengthSamples)
		{
			if (lengthSamples >= samples) return;
			samples = Math.Max(1, lengthSamples);
			Array.Resize(ref m_data, samples * channels);
		}
	}

	public class AudioSource : Behaviour
	{
		float m_startTime = -1f;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }

		public bool isPlaying
		{
			get
			{
				if (m_startTime < 0f || (object)clip == null) return false;
				return loop || Time.time - m_startTime < clip.length;
			}
		}

		public float time
		{
			get { return m_startTime < 0f ? 0f : Time.time - m_startTime; }
			set { m_startTime = Time.time - value; }
		}

		public void Play() { m_startTime = Time.time; }
		public void Play(ulong delay) { m_startTime = Time.time; }
		public void Stop() { m_startTime = -1f; }
		public void Pause() { m_startTime = -1f; }
	}

	/// <summary>No recording device here: devices is empty and Start records silence; End leaves
	/// the clip as long as the recording ran (at most the length asked).</summary>
	public static class Microphone
	{
		static string s_recording;
		static float s_startTime;
		static AudioClip s_clip;

		public static string[] devices { get { return new string[0]; } }

		public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
		{
			s_recording = deviceName ?? "";
			s_startTime = Time.realtimeSinceStartup;
			s_clip = AudioClip.Create("Microphone", Math.Max(1, lengthSec * frequency), 1, frequency, false);
			return s_clip;
		}

		public static void End(string deviceName)
		{
			if (s_recording != null && (object)s_clip != null)
				s_clip.Cut((int)((Time.realtimeSinceStartup - s_startTime) * s_clip.frequency));
			s_recording = null;
		}

		public static bool IsRecording(string deviceName) { return s_recording != null; }
	}
}
