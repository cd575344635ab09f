/*
 * Plays a random rest animation and keeps the state for that clip's length, and de-duplicates
 * effects fired by its animation events. OnEnable picks a clip and sets transitionTime, and
 * OnAnimEvent_PlayVFX loads and tracks effects by name and slot. OnDisable unloads every tracked
 * effect and marks the state inactive so late load callbacks do nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using Common;
using PelnoTra;
using PelnoTra.PlayerBT;
using UniScene;
using GCGame;
using Database;
using Locale;

namespace PelnoTra
{
	// 休息动作
	public class Rest : TransitionState
	{
		float transitionTime = 0;
		bool isActive = false;
		protected Dictionary<uint, string> vfxName = new Dictionary<uint, string>();

		/// <summary>
		/// 构造
		/// </summary>
		public Rest() : base(EntityState.Rest, EntityState._Begin)
		{
		}
		protected override float GetTransitionTime()
		{
			return transitionTime;
		}
		protected override bool OnEnable()
		{
			transitionTime = 0;
			isActive = true;
			int retryTime = 5;
			// Random.Range with int arguments excludes the upper bound, so candidates are
			// idle_rest1 to idle_rest4. Up to five random picks are tried before falling back to
			// plain idle_rest, and setting retryTime to 1 lets that fallback pass the check below.
			string clipName = "idle_rest" + Random.Range(1, 5);
			//切换动作前将原动画中的骑乘挂点清空

			m_host.skin.ResetHudSlot(SkinComponentsType.Body, SlotTool.Slot.p_m_mount);
			while (retryTime > 0)
			{
				if (m_host.skin.CheckAnimation(clipName,SkinComponentsType.Count))
				{
					break;
				}
				else
				{
					retryTime--;
					clipName = "idle_rest" + Random.Range(1, 5);
				}
			}
			if (retryTime == 0)
			{
				clipName = "idle_rest";
				if (m_host.skin.CheckAnimation(clipName, SkinComponentsType.Count))
				{
					retryTime = 1;
				}
			}
			if (retryTime > 0)
			{
				transitionTime = m_host.skin.GetClipLength(clipName);
				// A mounted driver plays no clip here; it only fails when its skin is not a
				// PlayerSkin.
				if (m_host is Player && (m_host as Player).mountedAsDriver)
				{
					PlayerSkin ps = m_host.skin as PlayerSkin;
					if (ps == null)
						return false;
				}
				else
				{
					if (!m_host.pfsm.IsExistState(5))
					{
						m_host.Play(clipName, WrapMode.Once, true, 0.2f);
					}						
				}
				return true;
			}
			return false;
			
			
		}

		public override void OnAnimEvent_PlayVFX(string name, string slot)
		{
			base.OnAnimEvent_PlayVFX(name, slot);
			Transform trans = SlotTool.FindSlotTransform(m_host.transModelInfoCacheRoot, slot);
			if (trans == null)
			{	
				trans = m_host.skin.root;
			}
				
			string saveName = name + slot;
			bool bplay = true;
			List<uint> deleteIndex = new List<uint>();
			// Entries whose effect the manager no longer returns are pruned; an entry with the
			// same name plus slot blocks a second copy.
			foreach (uint index in vfxName.Keys)
			{
				VFXBase vfx = VFXManager.Instance.Get(index);

				if (vfx== null)
				{
					deleteIndex.Add(index);
				}
				else if (vfxName[index] == saveName)
				{
					bplay = false;
					break;
				}
			}
			for (int i = 0; i < deleteIndex.Count; ++i)
			{
				vfxName.Remove(deleteIndex[i]);
			}
			if (bplay)
			{
				VFXManager.Instance.LoadVFX<VFXffect>(name, true, (VFXffect vfx,object[] arrObj) =>
				{
					if(vfx != null)
					{
						VFXManager.Instance.Unload(vfx);
					}
					
					// The load is asynchronous, so the state may have been disabled or the host
					// hidden before this runs.
					if (this == null || !isActive || m_host == null || m_host.skin == null || m_host.skin.hideTransform)
					{
						return;
					}
					uint index = m_host.vfxPlayer.Play(name, true, trans,null, m_host.skin.root.gameObject.layer);
					if (index != 0)
					{
						vfxName.Add(index, saveName);
					}
				});
			}	
		}
		protected override void OnDisable()
		{
			isActive = false;
			m_host.skin.ResetHudSlot(SkinComponentsType.Body, (SlotTool.Slot)Anim_Event.Slot.Head);
			base.OnDisable();
			foreach (uint index in vfxName.Keys)
			{
				VFXManager.Instance.Unload(index);
			}
			vfxName.Clear();
		}
	}
}
