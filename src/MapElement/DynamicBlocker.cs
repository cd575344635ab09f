using System;
#if !SERVER_LOGIC
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UniScene;
using Network.Messages;
using Common;
using Game;

namespace MapElement
{
	[AddComponentMenu("GameMapEditer/MapObject/DynamicBlocker")]
	[ExecuteInEditMode]
	public class DynamicBlocker : SceneObject, ITriggerBehavior
	{
	    public enum ModelType
		{
		    None = 0,
			VFX = 1,
			Model = 2,
		}

		public ModelType			m_modeType = ModelType.None;
		public string				m_modelResourcePath = string.Empty;
		public Vector3				m_modelOffset = Vector3.zero;
		public Vector3				m_modelRotation = Vector3.zero;
		public Vector3				m_modelScale = Vector3.one;

		public DyBlockType			m_type = DyBlockType.AABB;
		public float				m_radius = 1.0f;
		public Vector2				m_size = Vector2.one;

		[TriggerBehaviorMessageId(0)]
		public string				m_openMessageId = string.Empty;
		[TriggerBehaviorMessageFromat(0)]
		public string				m_openArgFormat = string.Empty;
		public List<string>			m_openArgs = null;
		public float				m_openDelayTime = 0.0f;
		[TriggerBehaviorMessageId(1)]
		public string				m_closeMessageId = string.Empty;
		[TriggerBehaviorMessageFromat(1)]
		public string				m_closeArgFormat = string.Empty;
		public List<string>			m_closeArgs = null;
		public float				m_closeDelayTime = 0.0f;

		protected MessageId			m_openMsgId = MessageId.UnDefine;
		protected MessageId			m_closeMsgId = MessageId.UnDefine;
		protected Message.Params	m_openMsgParams = new Message.Params();
		protected Message.Params	m_closeMsgParams = new Message.Params();

		protected int				m_pathBlockerId = 0;

		protected enum State
		{
			Inactive,
			Enabled,
			Disable,
		}
		protected State				m_state = State.Inactive;
		protected VFXBase			m_vfx = null;
		private bool hasDestroy = false;

		void Start( )
		{
			this.InitParams();
		}

        public string GetMessageId(int index)
        {
            switch (index)
            {
                case 0: return m_openMessageId;
                case 1: return m_closeMessageId;
                default: return string.Empty;
            }
        }

        public void SetMessageId(int index, string id)
        {
            switch (index)
            {
                case 0: m_openMessageId = id; break;
                case 1: m_closeMessageId = id; break;
            }
        }

        public string GetMessageFormat(int index)
        {
            switch (index)
            {
                case 0: return m_openArgFormat;
                case 1: return m_closeArgFormat;
                default: return string.Empty;
            }
        }

        public void SetMessageFormat(int index, string format)
        {
            switch (index)
            {
                case 0: m_openArgFormat = format; break;
                case 1: m_closeArgFormat = format; break;
            }
        }

		private bool BlockerInitCheck()
		{
			if (m_pathBlockerId == 0 && m_type != DyBlockType.None && scene != null)
			{
				Vector2 pos = MathLib.ToVector2_XOZ(this.transform.position);
				switch ( m_type )
				{
				case DyBlockType.AABB:
					{
						if ( scene.navigator != null ) 
						{
							m_pathBlockerId = scene.navigator.AddAABBBlocker(ref pos, ref m_size, 0);
						}
					}
					break;
				case DyBlockType.Circle:
					{
						if ( scene.navigator != null ) 
						{
							m_pathBlockerId = scene.navigator.AddCircleBlocker(ref pos, m_radius, 0);
						}
					}
					break;
				case DyBlockType.OBB:
					{
						Vector3 right = this.transform.localToWorldMatrix.GetColumn(0);
						Vector2 forword = MathLib.ToVector2_XOZ(right);
						forword.Normalize();
						if ( scene.navigator != null ) 
						{
							m_pathBlockerId = scene.navigator.AddOBBBlocker(ref pos, ref m_size, ref forword, 0);
						}
					}
					break;
				default: break;
				}
			}
			return m_pathBlockerId != 0;
		}

		void OnDisable()
		{
			this.Open();
		}

		void OnEnable()
		{
			this.Close();
		}

		private void StateChange(State preState, State curState)
		{
			this.m_state = curState;
			if(m_vfx != null)
			{
				if(m_state == State.Enabled)
				{
					m_vfx.gameObject.SetActive(true);
				}
				else
				{
					m_vfx.gameObject.SetActive(false);
				}
			}
		}

		private void ResetBlockerInitStatus()
		{
			if ( scene != null )
			{
				if ( this.m_pathBlockerId == 0 )
				{
					this.BlockerInitCheck();
				}
				if ( scene.navigator != null )
				{
			    	scene.navigator.ResetBlockerInitStatus(this.m_pathBlockerId);
				}
			}
		}

		public bool Open()
		{
			if ( scene != null )
			{
				this.BlockerInitCheck();
				if ( scene.navigator != null )
				{
					if ( scene.navigator.DisableBlocker(this.m_pathBlockerId) )
					{
						this.StateChange(m_state, State.Disable);
						this.DoTriggerOpen();
						return true;
					}
				}
			}
			return false;
		}

		public bool Close()
		{
			if ( scene != null )
			{
				this.BlockerInitCheck();
				if ( scene.navigator != null )
				{
					if ( scene.navigator.EnableBlocker(this.m_pathBlockerId) )
					{
						this.StateChange(m_state, State.Enabled);
						this.DoTriggerClose();
						return true;
					}
				}
			}
			return false;
		}

		private void InitParams()
		{
			if (!string.IsNullOrEmpty(m_openMessageId))
			{
				try
				{
					string openArgsVal = string.Empty;
					if (m_openArgs != null && m_openArgs.Count > 0)
					{
						StringBuilder sb = StringUtils.newStringBuilder;
						sb.Append(m_openArgs[0]);
						for (int i = 1; i < m_openArgs.Count; ++i)
						{
							sb.Append(',');
							sb.Append(m_openArgs[i]);
						}
						openArgsVal = sb.ToString();
					}
					m_openMsgId = UniScene.Message.Parse(ref m_openMsgParams, m_openMessageId, openArgsVal);
				}
				catch (Exception ex)
				{
					Debug.LogException(ex);
					m_openMsgId = MessageId.UnDefine;
				}
			}
			if (!string.IsNullOrEmpty(m_closeMessageId))
			{
				try
				{
					string closeArgsVal = string.Empty;
					if (m_closeArgs != null && m_closeArgs.Count > 0)
					{
						StringBuilder sb = StringUtils.newStringBuilder;
						sb.Append(m_closeArgs[0]);
						for (int i = 1; i < m_closeArgs.Count; ++i)
						{
							sb.Append(',');
							sb.Append(m_closeArgs[i]);
						}
						closeArgsVal = sb.ToString();
					}
					m_closeMsgId = UniScene.Message.Parse(ref m_closeMsgParams, m_closeMessageId, closeArgsVal);
				}
				catch (Exception ex)
				{
					Debug.LogException(ex);
					m_closeMsgId = MessageId.UnDefine;
				}
			}
		}

		private void DoTriggerOpen()
		{
			if (m_openMsgId != MessageId.UnDefine)
			{
				Messenger msger = m_scene.msger;
				if (msger != null)
				{
					Message OpenPressMsg = msger.PostMessage(m_openMsgId, m_openDelayTime);
					if (null == OpenPressMsg) return;
					OpenPressMsg.toId = 0;
					OpenPressMsg.fromId = (UInt32)(m_id > 0 ? m_id : 0);
					Message.SendParams(OpenPressMsg, m_openMsgParams);
				}
			}
		}

		private void DoTriggerClose()
		{
			if (m_closeMsgId != MessageId.UnDefine)
			{
				Messenger msger = m_scene.msger;
				if (msger != null)
				{
					Message ClosePressMsg = msger.PostMessage(m_closeMsgId, m_closeDelayTime);
					if (null == ClosePressMsg) return;
					ClosePressMsg.toId = 0;
					ClosePressMsg.fromId = (UInt32)(m_id > 0 ? m_id : 0);
					Message.SendParams(ClosePressMsg, m_closeMsgParams);
				}
			}
		}

		protected override void OnUninitialize( )
		{
			hasDestroy = true;
			if ( this.m_pathBlockerId != 0 && scene != null )
			{
				if ( scene.navigator != null ) 
				{
					this.scene.navigator.RemoveBlocker(ref this.m_pathBlockerId);
				}
			}
			switch(m_modeType)
			{
			case ModelType.VFX:
			case ModelType.Model:
				if(m_vfx != null)
				{	
					if (VFXManager.Instance != null)
					{
						VFXManager.Instance.Unload(m_vfx.id);
					}
					m_vfx = null;
				}
				break;
			}	
			if(m_vfx != null)
			{	
				if (VFXManager.Instance != null)
				{
					VFXManager.Instance.Unload(m_vfx.id);
				}
				m_vfx = null;
			}
		}

		private static GameObject LoadModelPrefab( string path )
		{
			if ( string.IsNullOrEmpty(path) )
				return null;
			
			GameObject prefab = Resources.Load(path) as GameObject;
		
			if ( prefab == null )
				return null;
			
			return UnityEngine.Object.Instantiate<GameObject>(prefab);
		}

		public void UpdateModelTransform()
		{		
			if(m_vfx != null)
			{
				Transform vfxTransform = m_vfx.transform;
				vfxTransform.localPosition = m_modelOffset;
				vfxTransform.localRotation = Quaternion.Euler(m_modelRotation);
				vfxTransform.localScale = m_modelScale;
			}
		}

		protected override void OnInitilaize( )
		{
			if(!string.IsNullOrEmpty(m_modelResourcePath))
			{
				switch(m_modeType)
				{
				case ModelType.VFX:
				case ModelType.Model:
					VFXManager.Instance.LoadVFX<VFXffect>(m_modelResourcePath, false,
						delegate(VFXffect retVfx, object[] arrObj)
						{
							if(retVfx == null)
							{
								return;
							}
							if(hasDestroy)
							{
								Singleton<VFXManager>.Instance.Unload(retVfx.id);
								return;
							}
							m_vfx = retVfx;
							m_vfx.transform.parent = arrObj[0] as Transform;
							m_vfx.gameObject.SetActive(m_state == State.Enabled);
							this.UpdateModelTransform();
						}, this.transform);
					break;
				}			
			}		
			this.ResetBlockerInitStatus();
			this.Close();
		}

		public override void SaveData(BinaryWriter w)
		{
			base.SaveData(w);
			Network.Messages.MessageSerializer.Write_Int16(w, (Int16)m_modeType);
			Network.Messages.MessageSerializer.Write_String(w, m_modelResourcePath);
		    Network.Messages.MessageSerializer.Write_Vector3(w, m_modelOffset);
			Network.Messages.MessageSerializer.Write_Vector3(w, m_modelRotation);
			Network.Messages.MessageSerializer.Write_Vector3(w, m_modelScale);
			
			Network.Messages.MessageSerializer.Write_Int16(w, (Int16)m_type);
			Network.Messages.MessageSerializer.Write_Single(w, m_radius);
			Network.Messages.MessageSerializer.Write_Vector2(w, m_size);
			
			Network.Messages.MessageSerializer.Write_String(w, m_openMessageId);
			Network.Messages.MessageSerializer.Write_String(w, m_openArgFormat);
			Network.Messages.MessageSerializer.WriteList_String(w, m_openArgs);
			Network.Messages.MessageSerializer.Write_Single(w, m_openDelayTime);

			Network.Messages.MessageSerializer.Write_String(w, m_closeMessageId);
			Network.Messages.MessageSerializer.Write_String(w, m_closeArgFormat);
			Network.Messages.MessageSerializer.WriteList_String(w, m_closeArgs);
			Network.Messages.MessageSerializer.Write_Single(w, m_closeDelayTime);
		}

		public override void LoadData(BinaryReader r)
		{			
			base.LoadData(r);
			m_modeType = (ModelType)Network.Messages.MessageSerializer.Read_Int16(r);
			m_modelResourcePath = Network.Messages.MessageSerializer.Read_String(r);
			m_modelOffset = Network.Messages.MessageSerializer.Read_Vector3(r);
			m_modelRotation = Network.Messages.MessageSerializer.Read_Vector3(r);
			m_modelScale = Network.Messages.MessageSerializer.Read_Vector3(r);
			
			m_type = (DyBlockType)Network.Messages.MessageSerializer.Read_Int16(r);
			m_radius = Network.Messages.MessageSerializer.Read_Single(r);
			m_size = Network.Messages.MessageSerializer.Read_Vector2(r);
			
			m_openMessageId = Network.Messages.MessageSerializer.Read_String(r);
			m_openArgFormat = Network.Messages.MessageSerializer.Read_String(r);
			m_openArgs = Network.Messages.MessageSerializer.ReadList_String(r);
			m_openDelayTime = Network.Messages.MessageSerializer.Read_Single(r);
			m_closeMessageId = Network.Messages.MessageSerializer.Read_String(r);
			m_closeArgFormat = Network.Messages.MessageSerializer.Read_String(r);
			m_closeArgs = Network.Messages.MessageSerializer.ReadList_String(r);
			m_closeDelayTime = Network.Messages.MessageSerializer.Read_Single(r);
		}
	}
}
#endif
