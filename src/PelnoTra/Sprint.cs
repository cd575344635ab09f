/*
 * Dashes the owner along a navigation path. Config gives the speed, the gap to keep from the
 * target, and a fixed dash time used when the speed is zero. On enable, a destination is picked:
 * either short of the target in a direct line, or ahead along the owner's facing, cut back to the
 * last reachable point. Animation, sound and charge effect then play, the skill request is sent if
 * needed, and PlaySprintEffect builds the path, the duration and a time for each waypoint. OnTick
 * places the owner between the waypoints by runtime and finishes near the target position or after
 * the last waypoint time. OnDisable stops a body-bound charge effect.
 */
using System.Collections.Generic;
using Database;
using UnityEngine;
using UniScene;
using UniScene.VFX;

namespace PelnoTra
{
    //--冲刺
    public class Sprint : SkillState
    {
        /// <summary>
        /// Id of the charge effect played on enable; 0 means none is playing.
        /// </summary>
        uint m_sprintVfxId = 0;

        private float m_durationTime = 1.0f;

        /// <summary>
        /// Direct gap left after subtracting the stand-off distances. It is compared against the
        /// sound threshold.
        /// </summary>
        float targetLength = 0f;
        float targetDistance = 0f;

        /// <summary>
        /// Path points from the navigator. They pair index by index with m_plistTime only if the
        /// path has no repeated consecutive points, and OnTick moves the owner only when both
        /// counts are equal.
        /// </summary>
        List<Vector2> m_plistPos = new List<Vector2>();

        List<float> m_plistTime = new List<float>();

        private Vector2? skillToPosition = Vector2.zero;

        /// <summary>
        /// Makes PlaySprintEffect act only once per use.
        /// </summary>
        bool m_excuted = false;

        /// <summary>
        /// Units per second. 0 selects the fixed-time mode that uses SprintTime.
        /// </summary>
        private float SprintSpeed = 15.0f;

        /// <summary>
        /// Dash time in seconds. -1 until config supplies it.
        /// </summary>
        public float SprintTime = -1;

        private float m_playSprintSoundDistance = 0.5f;

		/// <summary>
		/// Extra gap, in addition to the configured distance and both body radii, kept between the
		/// dash end and the target.
		/// </summary>
		float m_defaultDistance = 2.0f;

        public Sprint(Skill si) : base(si) { SetConfigData(si); }

        public override void Initialize(Skill si)
        {
            base.Initialize(si);
            SetConfigData(si);
        }

        public override bool Uninitialize()
        {
            bool ret = base.Uninitialize();
            m_sprintVfxId = 0;
            m_durationTime = 1.0f;
            targetLength = 0;
            m_plistPos.Clear();
            m_plistTime.Clear();
            skillToPosition = Vector2.zero;
            SprintSpeed = 15.0f;
            SprintTime = -1.0f;
            targetDistance = 0f;
			m_excuted = false;
			m_playSprintSoundDistance = 0.5f;
            return ret;
        }

        void SetConfigData(Skill si)
        {
			// Only the first effect of the skill config is read. Param3 is in milliseconds: 500
			// gives 0.5 s. It is used only when the Param2 speed is zero.
			Database.Cfgskill conf = Cfgskill.Get((int)skill.skillId);
			int effectId;
			Database.Cfgskill_effect cfgEffect;

			if(conf !=null && conf.Effects != null)
			{
				effectId = conf.Effects[0];
				cfgEffect = Database.Cfgskill_effect.Get(effectId);
				if(cfgEffect != null)
				{
					SprintSpeed = cfgEffect.Param2;
					targetDistance = cfgEffect.Param1;
					if(SprintSpeed == 0.0f)
						SprintTime = cfgEffect.Param3 / 1000f;
				}
			}
            Database.Cfgglobalsetup cfgSetup = Cfgglobalsetup.Get("dash_soundlimit");
            if (cfgSetup != null && cfgSetup.setpara != null)
            {
                // Invariant culture makes a value like "0.5" parse the same under any locale.
                m_playSprintSoundDistance = float.Parse(cfgSetup.setpara, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        //--通知技能开始前摇
        public override void Initial() { SetPeriod(GetDurationTime(this)); }

        /// <summary>
        /// Returns 1.0 until PlaySprintEffect replaces it with the time computed from the path.
        /// </summary>
        public override float GetDurationTime(SkillState skillState) { return m_durationTime; }

        //--播放冲刺特效
        public override void OnEnable()
        {
            base.OnEnable();
            DisplaySprintEffect();
        }

        public override void OnTick(float deltaTime)
        {
            if (m_plistPos.Count != 0 && owner != null)
            {
                // Ends the dash once the owner is within 0.1 units, in 2D, of the target result
                // position.
                if (owner.transform != null && owner.GetDistance2d(skill.targetResult.pos) <= 0.1f)
                {
                    FinishState();
                }
                else
                {
                    if (m_plistPos.Count == m_plistTime.Count)
                    {
                        for (int i = 1; i < m_plistTime.Count; i++)
                        {
                            // When the last waypoint time has passed and speed mode is active
                            // (SprintTime not positive), the dash finishes.
                            if (m_plistTime[i] <= runtime && m_plistTime.Count <= i + 1 && SprintTime <= 0)
                            {
                                FinishState();
                                break;
                            }
                            // The first waypoint not yet reached gives the current segment. With
                            // t1 = 0.2, t2 = 0.6 and runtime 0.3, percent is 0.25, so the owner is
                            // placed a quarter of the way along and snapped to the ground.
                            if (m_plistTime[i] >= runtime)
                            {
                                Vector2 p1 = m_plistPos[i - 1];
                                Vector2 p2 = m_plistPos[i];
                                float t1 = m_plistTime[i - 1];
                                float t2 = m_plistTime[i];
                                float percent = (runtime - t1) / (t2 - t1);
                                percent = Mathf.Clamp01(percent);                
                                Vector2 lerp = Vector2.Lerp(p1, p2, percent);
                                owner.RayCastToGroundXOZ(lerp);                           
                                break;
                            }
                        }
                    }
                }
            }

            base.OnTick(deltaTime);
        }

        public override void OnDisable()
        {
            if (m_sprintVfxId != 0 && owner != null && owner.vfxPlayer != null)
            {
                // Only effects bound to the character body are stopped, but the id is cleared in
                // either case.
                if (skillDef.m_baseData.ChargeSfxBind == SFXBindType.CHAR_BODY)
                {
                    owner.vfxPlayer.Stop(m_sprintVfxId);
                }
                m_sprintVfxId = 0;
            }
        }

        public override bool IsFinish() { bool ret = base.IsFinish(); return ret; }

        public void PlaySprintEffect(float m_x, float m_y)
        {   
            if (m_excuted || owner == null || owner.transform == null)
                return;
          
            m_excuted = true;
            Vector2 p = new Vector2(m_x, m_y);
            List<Vector2> path = owner.scene.navigator.GetPath(owner.position2d, p);
            if (path != null)
            {
                m_plistPos = path;

                // Uses the length of the navigation path to the destination.
                float distance = CalcDistance();
                // For example, a 6-unit path at speed 15 lasts 0.4 s. Zero speed uses SprintTime
                // instead.
                if (SprintSpeed != 0.0f)
                    m_durationTime = distance / SprintSpeed;
                else
                    m_durationTime = SprintTime;
                // Durations of 0.001 s or less end the state without moving; this includes the -1
                // default of SprintTime.
                if (m_durationTime <= 0.001f)
                {
                    FinishState();
                    return;
                }

                CalcTimeInterval(distance, m_durationTime);

                // Facing changes when either coordinate differs from the owner's position.
                if (p.x != owner.position2d.x || p.y != owner.position2d.y)
                    owner.SetDirection2d(p - owner.position2d, false, false);
                // Runtime restarts so interpolation begins at waypoint time 0, and the period
                // becomes the computed duration.
                runtime = 0;
                SetPeriod(m_durationTime);
            }
            else
                FinishState();
        }

        void DisplaySprintEffect()
        {
            bool playSound = true;
            skillToPosition = SprintToPosition(out playSound);
            if (skill.target == null)
            {
                // Without a target the destination always comes from the owner's facing, replacing
                // the SprintToPosition result.
                skillToPosition = MoveToDir();
            }
            if (skillToPosition != null)
            {
                float zoomSpeed = 0.0f;
                // Fixed-time mode stretches the looping charge animation to SprintTime; speed mode
                // plays it at normal speed.
                if (SprintSpeed == 0.0f && SprintTime > 0)
                    zoomSpeed = skill.PlayAnimationWithCustomSpeedScale(this, skillDef.m_baseData.ChargeAction, WrapMode.Loop, SprintTime);
                else
                    zoomSpeed = skill.PlayAnimation(this, skillDef.m_baseData.ChargeAction, WrapMode.Loop);
                skill.PlayerAttackSound();
                if (playSound)
                {
                    skill.PlayChargeSound(zoomSpeed);
                }
                if (owner != null && !string.IsNullOrEmpty(skillDef.m_baseData.ChargeSfx))
                {
                    if (owner.IsLocalPlayer() || SkillManager.skillVfxTemperature < SkillManager.skillVfxTemperatureMax)
                    {
                        if (!owner.IsLocalPlayer())
                        {
                            SkillManager.skillVfxTemperature += SkillManager.skillVfxTemperatureDelta;
                        }
                        VFXHelper.PlayEntitySlotVFX(owner, skillDef.m_baseData.ChargeSfx, skillDef.m_baseData.ChargeSfxSlots, out m_sprintVfxId, skillDef.m_baseData.ChargeSfxBind == SFXBindType.CHAR_BODY,null,1.0f, skillDef.m_baseData.ChargeSfxScal);
                        skill.m_vfxIds.Add(m_sprintVfxId);
                    }
                }

                skill.m_toPosition = skillToPosition;

                // The request is sent only if the skill use has not already been marked
                // successful.
                if (!skill.m_isSkillUseSucc)
                {
                    skill.SendRequest();
                }

                PlaySprintEffect(skillToPosition.Value.x, skillToPosition.Value.y);
            }
            else
            {
                FinishState();
            }
        }

        Vector2? SprintToPosition(out bool playSound)
        {
            Vector2 target = Vector2.zero;
			playSound = true;

            // A destination is found only when the owner can go straight to the target. Otherwise
            // target stays zero and null is returned.
            if (skill.target != null && skill.target.transform != null && owner.scene != null && skill.owner.transform != null)
            {
                Vector2 targetPosition = skill.target.position2d;
                Vector2 skillUserPosition = skill.owner.position2d;

                if (owner.scene.navigator != null &&
                    owner.scene.navigator.CanGoDirect(skillUserPosition, targetPosition))
                {
                    Vector2 temp = new Vector2(targetPosition.x - skillUserPosition.x, targetPosition.y - skillUserPosition.y);

                    float distance = Mathf.Sqrt(temp.sqrMagnitude);

                    if (distance != 0)
                    {
                        float targetRadius = skill.target.logicBodyRadius;
                        float skillUserRadius = skill.owner.logicBodyRadius;

                        // For example, distance 10, targetDistance 1, radii 0.5 and 0.5, and
                        // default 2 give 6. The end point is then 4 units short of the target on
                        // the owner's side. A gap of zero or less keeps the owner in place.
                        targetLength = distance - targetDistance - targetRadius - skillUserRadius - m_defaultDistance;

						if (targetLength > 0f)
						{
							Vector2 normalTemp = temp;
							normalTemp.Normalize();
							target = targetPosition + normalTemp * (-targetDistance - targetRadius - skillUserRadius - m_defaultDistance);
						}
						else
						{
							target = skillUserPosition;
						}

                        if(targetLength<m_playSprintSoundDistance)
                        {
                            playSound=false;
                        }

                    }
                    else
                    {
                        target = targetPosition;
                    }
                }

            }

            // Vector2.zero stands for no destination, so a computed point exactly at the origin
            // also returns null.
            if (target == Vector2.zero)
                return null;
            else
                return target;
        }

		Vector2? MoveToDir()
		{
			Vector2 target = Vector2.zero;
			if (owner.scene != null && skill.owner.transform != null)
			{
				Vector2 pos = skill.owner.position2d;
				Vector2 dir = new Vector2(skill.owner.skin.root.forward.x, skill.owner.skin.root.forward.z);
				dir.Normalize();
				target = pos + dir * skillDef.m_baseData.m_skillMoveDistance;

				var navi = owner.scene.navigator;
				if (navi == null)
					return null;

				if (navi.CanGoDirect(pos, target))
					return target;
				
				// Bisection between pos, which is reachable, and target, which is blocked. Each of
				// the 5 steps halves the interval, leaving 1/32 of the move distance, and the
				// result is the farthest point checked as reachable.
				Vector2 mid = Vector2.Lerp(pos, target, 0.5f);
				for (int i = 0; i < 5; ++i)
				{
					if (navi.CanGoDirect(pos, mid))
						pos = mid;
					else
						target = mid;
					mid = Vector2.Lerp(pos, target, 0.5f);
				}

				if(navi.CanGoDirect(pos, mid))
					return mid;
				
				return pos;
			}
			return null;
		}

        /// <summary>
        /// Sums the lengths of the path segments and skips repeated consecutive points. A path with
        /// fewer than two points gives 0.
        /// </summary>
        float CalcDistance()
        {
            float distance = 0f;
            if (m_plistPos == null || m_plistPos.Count < 2)
                return distance;

            Vector2 LastPos = m_plistPos[0];
            for (int i = 1; i < m_plistPos.Count; ++i)
            {
                Vector2 CurPos = m_plistPos[i];

                if (CurPos != LastPos)
                {
                    distance += MathLib.GetDistance(LastPos, CurPos);
                }

                LastPos = CurPos;
            }

            return distance;
        }

        /// <summary>
        /// Gives each distinct waypoint a time in proportion to the distance covered. Segments 2
        /// and 4 with a total of 6 and a duration of 0.4 give 0, 0.133 and 0.4. Times are appended,
        /// and Uninitialize clears the list. Zero distance adds nothing and returns false.
        /// </summary>
        bool CalcTimeInterval(float distance, float lastTime)
        {
            if (distance <= 0 || m_plistPos == null || m_plistTime == null)
                return false;

            if (m_plistPos.Count == 0)
                return false;

            m_plistTime.Add(0.0f);

            Vector2 LastPos_ = m_plistPos[0];

            Vector2 CurPos_ = Vector2.zero;

            float CumulativeDistance = 0.0f;

            for (int i = 1; i < m_plistPos.Count; ++i)
            {
                CurPos_ = m_plistPos[i];

                if (CurPos_ != LastPos_)
                {
                    CumulativeDistance += MathLib.GetDistance(LastPos_, CurPos_);
                    float time = CumulativeDistance / distance * lastTime;
                    m_plistTime.Add(time);
                }
                LastPos_ = CurPos_;
            }
            return true;
        }
    }
}
