/*
 * Plays a death effect on entering, then after a short delay stops the host's effects, removes it
 * from the turn-based controller and uninitializes it.
 */
using System.Collections.Generic;
using UnityEngine;
using UniScene;
using UniScene.VFX;
using GCGame;

namespace PelnoTra
{
	// 死亡动作
	public class SimpleDead : EntityFState
	{
		protected void PostDelete()
		{
			// m_emitDelete makes the teardown run once, whether it is reached through the
			// countdown or through OnDisable.
			if (!m_emitDelete)
			{
				m_emitDelete = true;
				if (m_host != null && m_host.vfxPlayer != null)
				{
					m_host.vfxPlayer.StopAll();
				}
				Character chara = m_host as Character;
				if (chara != null && chara.scene != null)
				{
					TurnBasedMultiplayerController ctrl = chara.scene.turnbasedMultiController;
					if (ctrl != null)
						ctrl.RemoveActor(m_host.code);
				}
				m_host.Uninitialize();
			}
		}

		private const float DeleteObjectDelay = 0.8f;
		private const string vfxPath = "eternal/ef_chuansong03";
		private const string slotName = "p_m_origin";
		private bool m_emitDelete = false;
		private float m_deleteDelay = DeleteObjectDelay;
		
		/// <summary>
		/// 构造
		/// </summary>
		public SimpleDead()
			: base(EntityState.SimpleDead)
		{
		}

		protected override bool OnEnable()
		{
			m_deleteDelay = DeleteObjectDelay;
			m_emitDelete = false;
			if (m_host == null || m_host.animation == null || m_host.scene == null)
			{
				return false;
			}
			PlayDeadVfx();
			return true;
		}

		protected void PlayDeadVfx()
		{			
			if (m_host != null && !string.IsNullOrEmpty(vfxPath))
			{
				List<string> addedVFXSlots = new List<string>();
				addedVFXSlots.Add(slotName);
				List<uint> deletedVFXIds = new List<uint>();
				float vfxSpeedScale = 1.0f;
				float vfxScale = 1.0f;

				VFXHelper.PlayEntitySlotsVFX(m_host, vfxPath, addedVFXSlots, ref deletedVFXIds, true, null, vfxSpeedScale,vfxScale);
			}
		}
		protected override void OnDisable()
		{
			PostDelete();
		}

		protected override bool OnInit(object param)
		{
			return base.OnInit(param);
		}

		protected override uint CheckTransImp(float _dt)
		{
			// The delay falls by dt per call. From 0.8 at dt 0.2 it reaches about zero on the
			// fourth call, and PostDelete runs on the fifth or sixth depending on float rounding.
			// The state always returns its own id, so it never leaves by itself.
			if (m_deleteDelay <= 0)
				PostDelete();
			else
				m_deleteDelay -= _dt;

			return m_id;
		}
	}
}
