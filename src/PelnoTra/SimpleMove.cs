/*
 * Moves the host along the line given by a move command at the character's battle move speed,
 * snapping each step to the terrain. OnUpdate reads start, destination and a reset flag from m_cmd
 * and steps the host. When a step overshoots the destination, the leftover distance is carried
 * into the next queued move command in the same frame. OnSyncMoveSpeedAnim scales the run
 * animation to the current speed, and CheckTransImp leaves the state once movement stops or the
 * command is not a simple move.
 */
using UnityEngine;
using UniScene;
using Common;
using GCGame;
using Database;

namespace PelnoTra
{
	// 简单移动动作
	public class SimpleMove : EntityFState
	{
		/// <summary>
		/// 最大移动速度（超过此速度为瞬移）
		/// </summary>
		private const float MaxMoveSpeed = 100.0f;

		/// <summary>
		/// 消息发送阈值
		/// </summary>
		private const float SentMsgTime_Threshold = 0.3f;

		/// <summary>
		/// 计算遮挡的精度判断值
		/// </summary>
		private const float BlockCellEpsilon = 0.01f;

		protected const string Anim_Run = "run";
		protected const string Anim_Walk = "walk";

		private float m_lastSentTime = 0;
		private ActionCmdId m_cmdType = ActionCmdId.UnDefine;

		private Character m_character;
		protected Character character
		{
			get
			{
				if (m_character == null)
				{
					m_character = m_host as Character;
				}
				return m_character;
			}
		}

		protected float m_runSpeed = 10.0f;

        private uint m_resetFlag;

        private float BaseAnimSpeed= 3.75f;
		private Vector2 m_lastSyncDir = Vector2.zero;
		private Vector2 m_moveDestPos = Vector2.zero;
        private Vector2 m_lastMoveDir = Vector2.zero;
		/// <summary>
		/// Reading lastError returns the carried overshoot and resets it to zero, so each leftover
		/// distance is spent once.
		/// </summary>
		private float lastError{ 

			get{
				float ret = m_lastError;
				lastError = 0.0f;
				return ret;
			}
			set{
				m_lastError = value;
			}
		}
		private float m_lastError = 0;
		/// <summary>
		/// 构造
		/// </summary>
		public SimpleMove()
			: base(EntityState.SimpleMove)
		{
		}


		/// <summary>
		/// 移动速度
		/// </summary>
		public float moveSpeed
		{
			get { return m_runSpeed; }
		}

		protected virtual void OnSelectAnimation()
		{
			m_host.Play(Anim_Run, WrapMode.Loop, true, 0.2f);
		}
		protected override bool OnEnable()
		{
			OnSelectAnimation();
			if (m_host.animation != null)
			{
				m_host.animation.cullingType = AnimationCullingType.BasedOnRenderers;
			}
			m_lastSyncDir = Vector2.zero;
			m_lastSentTime = 0;
			return true;
		}
		protected override void OnRefresh()
		{

		}
		protected override void OnDisable()
		{
			m_cmd = null;
			m_cmdType = ActionCmdId.UnDefine;
			m_lastError = 0;
			m_lastMoveDir = Vector2.zero;
			if (m_host.animation != null)
			{
				m_host.animation.cullingType = AnimationCullingType.AlwaysAnimate;
			}
			// With reset flag 1 the host turns to face along its grandparent transform's forward,
			// one unit ahead of that parent's position.
			if (m_resetFlag == 1 && m_host.transform.parent != null && m_host.transform.parent.parent != null)
			{
				Vector3 lookPos = m_host.transform.parent.parent.position + m_host.transform.parent.parent.forward;
				m_host.LookAtPosition(lookPos, true);
			}

		}

		protected override bool OnInit(object param)
		{
			return base.OnInit(param);
		}

		protected override void OnDestroy()
		{
			m_cmd = null;
			m_cmdType = ActionCmdId.UnDefine;
		}

		//
		// 移动
		//
		protected override bool OnUpdate(float dt)
		{
			m_canMove = CanMove();
			if (!m_canMove) { return false; }

			while (true)
			{
				bool bClickMove = false;
				Vector2 destPos = Vector2.zero;
				Vector2 moveDir = Vector2.zero;
				Vector2 currentPos = m_host.position2d;
				if (m_cmd != null)
				{
					m_cmdType = (ActionCmdId)m_cmd.id;

					using (DataReader _dataReader = m_cmd.CreateReader())
					{
						Vector2 _start = _dataReader.Read<Vector2>();
						destPos = _dataReader.Read<Vector2>();
						m_resetFlag = _dataReader.Read<uint>();
						this.m_moveDestPos = destPos;
						this.m_host.SetTargetPosition(destPos);
						bClickMove = true;

						moveDir = destPos - _start;
						float sqrLen = moveDir.sqrMagnitude;
						// A zero-length move or a speed over MaxMoveSpeed is treated as a
						// teleport: the host is placed at the destination and movement stops,
						// which makes CheckTransImp return _Begin.
						if (sqrLen < 0.00001f || m_runSpeed > MaxMoveSpeed)
						{
							this.m_host.RayCastToGroundXOZ(destPos);
							
							m_canMove = false;
							return false;
						}
						float invLen = 1 / Mathf.Sqrt(sqrLen);
						moveDir.x = moveDir.x * invLen;
						moveDir.y = moveDir.y * invLen;
					}
				}
				else
				{	
					return false;
				}

				OnSyncMoveSpeedAnim();
				Vector2 newPt;

				// Example: speed 10, dt 0.1 and no carried error give a step of 1 along the unit
				// direction.
				float moveLen = m_runSpeed * dt + this.lastError;

				newPt = currentPos + moveDir * (moveLen);

				//如果点击移动，判断方向是否走过头，走过头处理：
				//1、按之前速度补差距
				//2、直接设置到目标点
				//不是点击移动，补差距
				Vector2 path = destPos - newPt;
				// A negative dot product means the step passed the destination, so the host is set
				// on it and the passed distance is stored. With the destination 5 units ahead and
				// a step of 6, the stored error is 1.
				float cos = Vector2.Dot(moveDir, path);

				if (!bClickMove || cos >= 0.0f)
				{
					m_host.transform.position = BaseScene.GetTerrainPosition(newPt.x, newPt.y);
				}
				else
				{
					this.m_lastError = path.magnitude;
					this.m_host.transform.position = BaseScene.GetTerrainPosition(destPos.x, destPos.y);
				}

				if (this.m_lastError == 0)
				{
					break;
				}
				// The loop goes on only while error remains and the controller's current queued
				// command is a moving one. The controller is then updated with zero time and the
				// loop rereads m_cmd, so only the stored error moves the host.
				if (this.m_host.actionCmdController.imp.GetCmdNum() <= 0)
				{
					break;
				}
				ActionCmdInstance curCmd = this.m_host.actionCmdController.imp.GetCurrent();
				if (!NetCmd.IsMovingAction(curCmd.m_cmd))
				{
					break;
				}
				dt = 0;
				this.m_host.actionCmdController.Update(0);
			}

            return true;
		}

		protected virtual void OnSyncMoveSpeedAnim()
		{
			if (character != null)
			{
				if (m_host != null && character.props != null)
				{
					m_runSpeed = character.props.GetBattleProp(AllBattleProp.PriProp_MoveSpeed);

					// BaseAnimSpeed starts at 3.75 and is only reloaded when zero: 10 for pets,
					// otherwise the base move speed property.
					if (BaseAnimSpeed == 0)
					{
                        if (character is Pet)
                            BaseAnimSpeed = 10;
                        else
						    BaseAnimSpeed = character.props.GetBaseProp<float>(RolebaseAttribute.BaseMoveSpeed);
					}
					if (Global.OffLineMode)
					{
						if (m_runSpeed == 0)
						{
							character.props.SetBattleProp(AllBattleProp.PriProp_MoveSpeed, BaseAnimSpeed);
						}
					}
				}
				// Example: a move speed of 7.5 over a base of 3.75 plays the run clip at twice its
				// rate, times the character's move animation scale. In offline mode a zero speed
				// is written back as BaseAnimSpeed, which m_runSpeed only picks up on the next
				// call.
				float speed = m_runSpeed / BaseAnimSpeed;
				m_host.animation.SetCurrentSpeed(speed * character.GetCurrentMoveAnimSpeedScale());
			}
		}
		//
		// 转换
		//
		protected override uint CheckTransImp(float dt)
		{
			ActionCmdId cmdType = (ActionCmdId)m_cmd.id;

			if (m_canMove == false || cmdType!=ActionCmdId.SimpleMove)
			{
				return (uint)EntityState._Begin;
			}
			else
			{
				return m_id;
			}


		}
		//
		// 是否允许转换状态
		//
		public override bool IsTransAble(uint dest)
		{
			bool bTransAble = true;
			EntityState trans = (EntityState)dest;
			switch (trans)
			{
			}

			return bTransAble;
		}

		bool m_canMove;
		private bool CanMove()
		{
			return character.IsTransAble(EntityState.SimpleMove);
		}
	}
}
