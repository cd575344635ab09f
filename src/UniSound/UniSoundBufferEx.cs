/*
 * Hooks audio clip loading into the resource manager and lets a global flag turn off the sweep
 * strategy.
 */
using UnityEngine;

namespace UniSound
{
	// 提供UCL内部音频素材的加载
	public class UniSoundBufferEx
	{
		// GC回收频率控制策略
		internal class _GcSweepingStrategy : Common.GcSweepingStrategy
		{
			internal _GcSweepingStrategy() : base(0) { }

			public override bool Sweepable()
			{
				return enabled && base.Sweepable();
			}

			internal static
			bool
			enabled = true;
		}

		//------------------------------------------
		// 辅助函数

		// 垃圾回收是否启用
		public static
		void
		SetGCEnabled(
			bool enabled = true
		)
		{
			_GcSweepingStrategy.enabled = enabled;
		}

		// 初始化
		public static
		void
		Initialize()
		{
			// Until this runs, SoundBank has no loader from this class.
			SoundBank._loader = _LoadFunc;
		}

		// 音频素材加载实现函数
		private static
		void
		_LoadFunc(string dataPath, System.Action<AudioClip> asyncCallback)
		{
			Res.ResManager.Instance.LoadAsset(dataPath, (o, retPath, arr) =>
			{
				// A missing asset is replaced by SoundSystem.emptyAudioClip, so the callback still
				// receives a clip. An asset that is not an AudioClip becomes null through the as
				// cast.
				var asset = o == null ? SoundSystem.emptyAudioClip : o as AudioClip;
				asyncCallback(asset);
			});
		}
	}
}
