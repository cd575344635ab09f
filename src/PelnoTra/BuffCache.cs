/*
 * Keeps the list of buffs on one character and applies server messages to them, matching each buff
 * by uid. EnCache creates a buff and may begin it, UpdateBuff refreshes timing, DeCache ends and
 * removes a buff, and EnCycleCache passes damage results on. Tick drives every buff each frame,
 * and Owner is the character that all cached buffs read through their OwnerCache.
 */
using System.Text;
using System.Collections.Generic;
using Network;
using Network.Messages;

namespace PelnoTra
{
	public class BuffCache
	{
		public BuffCache()
		{
		}

		public void EnCache(BuffInfo aBuff)
		{
			var cfg = Database.Cfgbuff.Get(aBuff.m_id);
            // Rejects unknown ids and effect values beyond the enum range before the factory runs.
            if (cfg == null || cfg.BuffEffect >= (int)BuffEffectType.eBuff_Max)
			{
                UnityEngine.Debug.LogError("Buff配置表数据错误!");
                Common.ULogFile.sharedInstance.LogWarningEx("BuffBug", "Buff配置表数据错误!");
                return;
            }

			var buff = BuffFactory.Create((BuffEffectType)cfg.BuffEffect, aBuff);

			if (buff != null)
			{
				// Set before OnBegin, since Buff.Owner reads through this cache.
				buff.OwnerCache = this;
				m_buffCache.Add(buff);

                if (buff.m_showTime == BuffShowTime.OnCreate)
                {
				    buff.OnBegin();
                }
                else
                {
                    // 对appear产生的buff特殊处理
                    if (Owner.skillCache != null)
                    {
                        // Hit-delayed buffs begin now unless the owner's skill with the same
                        // serial has not hit yet. Those return here, also skipping the HUD
                        // message, and wait for TriggerBuff.
                        var skill = Owner.skillCache.FindSkillBySerial(aBuff.m_serial);
                        if (skill != null && !skill.isAlreadyOnHit)
                        {
                            return;
                        }
                    }
				    buff.OnBegin();
                }

				if (cfg.isdisplay == 1)
				{
					Singleton<HUDSys.HUDManager>.Instance.BuffStateMsg(buff.m_type, Owner);
				}
			}
		}
		
		public static Handle_BuffInfo delegate_BuffInfo;

		public void DeCache(GS2U_BuffInfo info)
		{
			for (int i = 0; i < m_buffCache.Count; i++)
			{
				var buff = m_buffCache[i];

				if (buff.m_uid == info.m_buffUID)
				{
					buff.OnEnd(true);
					// The removal inside the loop is followed by break, so the shifted index is
					// never used.
					m_buffCache.Remove(buff);
					break;
				}
			}
		}

		/// <summary>
		/// 更新BUFF数据（后台定时发包）
		/// </summary>
		public void UpdateBuff(GS2U_BuffInfo info)
		{
			for (int i = 0; i < m_buffCache.Count; ++i)
			{
				var buff = m_buffCache[i];

				if (buff.m_uid == info.m_buffUID)
				{
					buff.m_skillID = info.m_skillID;
					buff.m_level = info.m_level;
					buff.m_serial = info.m_serial;
					// The server end time is stored as the remaining time and run time is
					// recomputed from it: 7000 total with 2000 remaining gives 5000.
					buff.m_remainTime = info.m_endTime;

					if (buff.m_remainTime > 0)
					{
						buff.m_runTime = buff.m_allTime - buff.m_remainTime;
					}

					buff.UpdateBuff();
					break;
				}
			}
		}

		public void EnCycleCache(BuffHurtData aInfo)
		{
			for (int i = 0; i < m_buffCache.Count; i++)
			{
				var buff = m_buffCache[i];

				if (buff.m_uid == aInfo.m_buffUID)
				{
					buff.HandelCycleData(aInfo);
					break;
				}
			}
		}

		/// <summary>
		/// Begins the buffs deferred in EnCache once their skill reaches the given show time; buffs
		/// that have already begun are skipped.
		/// </summary>
		public void TriggerBuff(BuffShowTime aTime, uint aSkillID)
		{
			for (int i = 0; i < m_buffCache.Count; i++)
			{
				var buff = m_buffCache[i];

				if (aSkillID == buff.m_skillID && !buff.m_isBegined && buff.m_showTime == aTime)
				{
					buff.OnBegin();
				}
			}
		}

		public Buff FindBuffByID(int id)
		{
			for (int i = 0; i < m_buffCache.Count; i++)
			{
				Buff buff = m_buffCache[i];

				if (buff.m_id == id)
				{
				  return buff;
				}
			}
			
			return null;
		}

		public Buff FindBuffByType(BuffEffectType t)
		{
			for (int i = 0; i < m_buffCache.Count; i++)
			{
				Buff buff = m_buffCache[i];
				
				if (buff.m_type == t)
				{
					return buff;
				}
			}
			
			return null;
		}

		/// <summary>
		/// Asks the server to delete the first buff from this skill; the local list is not changed
		/// here.
		/// </summary>
		public void DeleteBuff(uint aSkillID)
		{
			for (int i = 0; i < m_buffCache.Count; i++)
			{
				var buff = m_buffCache[i];

				if (buff.m_skillID == aSkillID)
				{
					// send
					U2GS_DelBuff cmd = new U2GS_DelBuff();
					cmd.m_buffID = (uint)buff.m_id;
					cmd.m_code = buff.Owner.code;
					Networker.Instance.SendMessage(cmd);
					break;
				}
			}
		}

		public void Clear()
		{
			if (m_buffCache == null)
			{
				return;
			}

			// Ends buffs from last to first with isNormalOver false before clearing the list.
			for (int i = m_buffCache.Count - 1; i >= 0; i--)
			{
				m_buffCache[i].OnEnd(false);
			}

			m_buffCache.Clear();
		}

		/// <summary>
		/// Stops only the effects of buffs marked for removal on death; the buffs themselves stay
		/// cached.
		/// </summary>
		public void ClearDeadEffect()
		{
			for (int i = m_buffCache.Count - 1; i >= 0; i--)
			{
				Buff buff = m_buffCache[i];
				if (buff.m_isRemoveDeadth)
				{
					buff.HandlePlayEffect(false);
				}
			}
		}

		public void HandleDisplay(bool isOpen)
		{
			for (int i = 0; i < m_buffCache.Count; i++)
			{
				m_buffCache[i].HandlePlayEffect(isOpen);
				m_buffCache[i].UpdateBuff();
			}
		}

		/// <summary>
		/// Stops effects while the old owner is still set, because stopping goes through the
		/// owner's effect player, then replays them on the new owner.
		/// </summary>
		public void ReflushBuffs(Character ower)
		{
			for (int i = 0; i < m_buffCache.Count; i++)
			{
				m_buffCache[i].HandlePlayEffect(false);
			}

			Owner = ower;

			for (int i = 0; i < m_buffCache.Count; i++)
			{
				m_buffCache[i].HandlePlayEffect(true);
			}
		}

		public void InitCharacteBuffs(BuffBaseInfo_List ary)
		{
			if (ary == null)
			{
				return;
			}

			Clear();
			
			for (int i = 0; i < ary.Count; i++)
			{
				// Reuses one shared BuffInfo, which works because Buff copies its fields. m_serial
				// is not written here, so it keeps the shared instance's last value.
				BuffInfo buff = BuffInfo.commonInstance;
				buff.m_uid = ary[i].m_buffUID;
				buff.m_id = (int)ary[i].m_buffID;
				buff.m_skillID = 0;
				buff.m_level = 1;
				// The server time is truncated to an int.
				buff.m_remainTime = (int)(ary[i].m_time);

				EnCache(buff);
			}
		}

		public void Tick(float deltaTime)
		{
			for (int i = 0; m_buffCache != null && i < m_buffCache.Count; i++)
			{
				Buff buff = m_buffCache[i];

				if (buff != null)
				{
					// 移除的移除不处理
					m_buffCache[i].OnTick(deltaTime);
				}
			}
		}

		public string Dump()
		{
			StringBuilder builder = Common.StringUtils.newStringBuilder;
			builder.AppendLine("BufferCache.Dump");

			if (m_buffCache.Count > 0)
			{
				for (int i = 0; i < m_buffCache.Count; i++)
				{
					Buff buff = m_buffCache[i];
					Database.Cfgbuff cfg = Database.Cfgbuff.Get(buff.m_id);
					string name = (cfg != null ? cfg.BuffName : "<Unknown>");
					builder.AppendFormat("{0}: bufName = {1}, effect = {2}\n", i, name, buff.m_type);
				}
			}
			else
			{
				builder.AppendLine("\tno any buffers.");
			}

			return builder.ToString();
		}

		private List<Buff> m_buffCache = new List<Buff>();
		public List<Buff> BuffAry
		{
			get
			{
				return m_buffCache;
			}
		}

		private Character m_owner;
		public Character Owner
		{
			set
			{
				m_owner = value;
			}

			get
			{
				return m_owner;
			}
		}
	}
}
