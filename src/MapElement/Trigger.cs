/*
 * Turns a box or sphere trigger collider on a scene object into message posts or guild snowman UI
 * calls. Start puts the object on the trigger layer, ensures a trigger collider, and parses the in
 * and out message ids and arguments; in play mode it also loads a halo effect placed at the
 * object. When the local player's body enters or exits, the code checks the use limit and then
 * either posts the parsed message to the scene messenger with its delay or toggles the snowman
 * submit button. Update keeps the collider in step with m_volumeType and moves the effect onto the
 * object. Two separate binary layouts are read and written: Serialize/Deserialize with fixed-size
 * strings and collider geometry, and SaveData/LoadData with plain strings and no geometry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Common;
using UniScene;
using Guild;
using Daily;
using Database;
using Network.Messages;

namespace MapElement
{
    [ExecuteInEditMode]
    [AddComponentMenu( "GameMapEditer/MapObject/Trigger" )]
    public class Trigger : SceneObject
    {
        #region 变量

        // 触发区域类型
        public TriggerVolume.VolumeType m_volumeType = TriggerVolume.VolumeType.Box;
        
        // 触发区域
        private TriggerVolume m_triggerVolume = null;

        // 触发消息ID
        [TriggerMessageIdAttribute( true )]
        public string m_inMessageId = string.Empty;
        [TriggerMessageFormatAttribute( true )]
        public string m_inArgFormat = string.Empty;
        /// <summary>
        /// Joined with commas by InitParams and handed to Message.Parse; null or empty gives an
        /// empty argument string.
        /// </summary>
        public List<string> m_inArgs = null;
        /// <summary>
        /// Set by InitParams; while it stays UnDefine, DoTriggerIn posts nothing.
        /// </summary>
        protected MessageId m_inMsgId = MessageId.UnDefine;
        protected Message.Params m_inMsgParams = new Message.Params();
        [TriggerMessageIdAttribute( false )]
        public string m_outMessageId = string.Empty;
        [TriggerMessageFormatAttribute( false )]
        public string m_outArgFormat = string.Empty;
        public List<string> m_outArgs = null;
        protected Message.Params m_outMsgParams = new Message.Params();
        /// <summary>
        /// Passed as the delay to PostMessage for the in and out messages respectively.
        /// </summary>
        public float m_inDelayTime = 0f;
        public float m_outDelayTime = 0f;

        // 触发次数
        public int m_totalTriggerCount = 0;            // 全部允许触发的次数
        /// <summary>
        /// Raised only by DoTriggerOut, so the limit counts finished exits. With
        /// m_totalTriggerCount 2, enter and exit both fire twice; the third enter sees 2 &lt; 2
        /// fail and does nothing. Zero or negative total means no limit.
        /// </summary>
        protected int m_currentTriggerCount = 0;       // 当前触发次数

        // 触发器消息发送对象MessageId
        protected MessageId m_outMsgId = MessageId.UnDefine;

        // 帧计数
        protected int m_lastTriggerInFrame = -1;
        /// <summary>
        /// Frame stamps that let only one enter and one exit be handled per frame when several
        /// callbacks arrive together.
        /// </summary>
        protected int m_lastTriggerOutFrame = -1;

        //传送阵特效
        VFXffect transEffect = null;
        /// <summary>
        /// Lets Update keep copying the object's position onto the effect until the effect sits
        /// away from the origin or no effect is held.
        /// </summary>
        bool hasInitTransEffectPos = false;

        //冬日活动
        public TriggerType triggerType = TriggerType.DoTriggerIn;
        /// <summary>
        /// Key into GuildManager.snowVfxDic for the loaded effect and the id passed to
        /// ShowSnowManSubmitBtn on enter.
        /// </summary>
        public int SnowID = 0;

        #endregion
        
        #region Unity3D层消息

        /// <summary>
        /// Also invoked from Serialize, so collider setup and message parsing run in the editor
        /// too; the effect load is skipped unless the game is playing and no effect is held yet.
        /// </summary>
        void Start()
        {
            this.gameObject.layer = LayerUtils.Trigger;
            InitCollider();
            InitParams();
            // Only DoTriggerIn and GuildSnow types pick an effect path; any other type leaves it
            // empty and loads nothing.
            if( Application.isPlaying && transEffect == null )
            {
                string strEffectRes = "";
                if( triggerType == TriggerType.DoTriggerIn )
                {
                    strEffectRes = "VFX/scene/vfx_20_3";
                }
                else if( triggerType == TriggerType.GuildSnow )
                {
                    strEffectRes = "VFX/other/vfx_26_35"; 
                }
                if( !string.IsNullOrEmpty( strEffectRes ) )
                {
                    // The object's local position is the single extra argument and comes back as
                    // arrObj[0]; a null effect is ignored and a null argument array unloads the
                    // effect.
                    VFXManager.Instance.LoadVFX<VFXffect>( strEffectRes, false, ( VFXffect vfx_halo, object[] arrObj ) =>
                    {
                        if( vfx_halo == null )
                        {
                            return;
                        }
                        
                        if( arrObj == null )
                        {
                            VFXManager.Instance.Unload( vfx_halo );
                            return;
                        }
                        
                        transEffect = vfx_halo;
                        
                        vfx_halo.transform.localPosition = ( Vector3 )arrObj[ 0 ];

                        if( triggerType == TriggerType.GuildSnow && transEffect != null )
                        {
                            // Overwrites an existing entry so a later trigger with the same SnowID
                            // replaces the earlier transform instead of throwing on a duplicate
                            // key.
                            if( GuildManager.Instance.snowVfxDic.ContainsKey( SnowID ) )
                            {
                                GuildManager.Instance.snowVfxDic[ SnowID ] = transEffect.transform;
                            }
                            else
                            {
                                GuildManager.Instance.snowVfxDic.Add( SnowID, transEffect.transform );
                            }  
                        }

                        return;
                    },
                    gameObject.transform.localPosition );
                }
            }
        }

        /// <summary>
        /// Releases the loaded effect through the same manager that created it and clears the
        /// reference.
        /// </summary>
        protected override void OnUninitialize()
        {
            if( transEffect != null )
            {
                VFXManager.Instance.Unload( transEffect );
                transEffect = null;
            }
        }

        /// <summary>
        /// None is treated as Box and any other non-Box value is forced to Sphere. The first
        /// collider of that shape with isTrigger set is reused; colliders without isTrigger are
        /// ignored and a new trigger collider is added.
        /// </summary>
        void InitCollider()
        {
            if (m_volumeType == TriggerVolume.VolumeType.None)
            {
                m_volumeType = TriggerVolume.VolumeType.Box;
            }

            // Sphere
            if (m_volumeType != TriggerVolume.VolumeType.Box)
            {
                m_volumeType = TriggerVolume.VolumeType.Sphere;

                SphereCollider[] sphereArray = GetComponents<SphereCollider>();
                SphereCollider sphere = Array.Find(sphereArray, (c) => { return c.isTrigger; });
                if (sphere == null)
                {
                    sphere = gameObject.AddComponent<SphereCollider>();
                    sphere.isTrigger = true;
                }
                m_triggerVolume = new TriggerSphere(sphere);
            }
            // Box
            else
            {
                m_volumeType = TriggerVolume.VolumeType.Box;

                BoxCollider[] boxArray = GetComponents<BoxCollider>();
                BoxCollider box = Array.Find(boxArray, (c) => { return c.isTrigger; });
                if (box == null)
                {
                    box = gameObject.AddComponent<BoxCollider>();
                    box.isTrigger = true;
                }
                m_triggerVolume = new TriggerBox(box);
            }
        }
        /// <summary>
        /// Each direction is parsed only when its id is non-empty, otherwise the previous id is
        /// kept. Arguments are joined with commas, e.g. ["3","a"] becomes "3,a". A parse exception
        /// is logged and leaves that direction UnDefine, so it posts nothing instead of failing the
        /// trigger.
        /// </summary>
        void InitParams()
        {
            // MessageId & Params
            if (!String.IsNullOrEmpty(m_inMessageId))
            {
                try
                {
                    string arg = string.Empty;
                    if(m_inArgs != null && m_inArgs.Count > 0)
                    {
                        StringBuilder builder = StringUtils.newStringBuilder;
                        builder.Append(m_inArgs[0]);
                        for(int i = 1; i < m_inArgs.Count; i++)
                        {
                            builder.Append(',');
                            builder.Append(m_inArgs[i]);
                        }
                        arg = builder.ToString();
                    }
                    m_inMsgId = Message.Parse(ref m_inMsgParams, m_inMessageId, arg);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    m_inMsgId = MessageId.UnDefine;
                }
            }
            if (!String.IsNullOrEmpty(m_outMessageId))
            {
                try
                {
                    string arg = string.Empty;
                    if(m_outArgs != null && m_outArgs.Count > 0)
                    {
                        StringBuilder builder = StringUtils.newStringBuilder;
                        builder.Append(m_outArgs[0]);
                        for(int i = 1; i < m_outArgs.Count; i++)
                        {
                            builder.Append(',');
                            builder.Append(m_outArgs[i]);
                        }
                        arg = builder.ToString();
                    }
                    m_outMsgId = Message.Parse(ref m_outMsgParams, m_outMessageId, arg);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    m_outMsgId = MessageId.UnDefine;
                }
            }
        }

        /// <summary>
        /// Under ExecuteInEditMode this runs in the editor as well; there it makes sure an
        /// ObjectSerializer component is present on the object.
        /// </summary>
        void OnEnable()
        {
            if (!Application.isPlaying)
            {
                ObjectSerializer s = gameObject.GetComponent<ObjectSerializer>();
                if (s == null)
                {
                    s = gameObject.AddComponent<ObjectSerializer>();
                }
            }
        }

        /// <summary>
        /// Destroys the collider wrapped by the current volume at once and clears the volume, so a
        /// new one can be built.
        /// </summary>
        void DeleteTriggerCollider()
        {
            if (m_triggerVolume != null)
            {
                GameObject.DestroyImmediate(m_triggerVolume.GetCollider());
                m_triggerVolume = null;
            }
        }

        /// <summary>
        /// Rebuilds the volume when none exists or its type differs from m_volumeType, which lets
        /// the shape be switched in the editor.
        /// </summary>
        void Update()
        {
            if (m_triggerVolume == null || m_triggerVolume.m_volumeType != m_volumeType)
            {
                // Create a new one
                switch (m_volumeType)
                {
                    case TriggerVolume.VolumeType.Box:
                        {
                            BoxCollider[] boxs = GetComponents<BoxCollider>();
                            BoxCollider box = Array.Find(boxs, (c) => { return c.isTrigger; });
                            if (box == null)
                            {
                                box = gameObject.AddComponent<BoxCollider>();
                                box.isTrigger = true;
                            }

                            // The replacement is found or added first, then the old volume's
                            // collider is destroyed; when switching from a sphere that is the
                            // sphere, not the box just found.
                            DeleteTriggerCollider();
                            m_triggerVolume = new TriggerBox(box);
                        }
                        break;

                    case TriggerVolume.VolumeType.Sphere:
                        {
                            SphereCollider[] spheres = GetComponents<SphereCollider>();
                            SphereCollider sphere = Array.Find(spheres, (c) => { return c.isTrigger; });
                            if (sphere == null)
                            {
                                sphere = gameObject.AddComponent<SphereCollider>();
                                sphere.isTrigger = true;
                            }

                            DeleteTriggerCollider();
                            m_triggerVolume = new TriggerSphere(sphere);
                        }
                        break;

                    // None or any unknown type removes the collider and leaves the volume null, so
                    // this branch runs again each frame.
                    default:
                        DeleteTriggerCollider();
                        break;
                }
            }

            // The effect loads asynchronously. The copy is retried each frame until the effect
            // lands away from the world origin, and it stops for good if no effect is held at the
            // first check.
            if (!hasInitTransEffectPos)
            {
                if (transEffect == null)
                {
                    hasInitTransEffectPos = true;
                    return;
                }

                transEffect.transform.position = this.transform.position;
                if (transEffect.transform.position != Vector3.zero)
                {
                    hasInitTransEffectPos = true;
                }
            }
        }

        /// <summary>
        /// Draws the volume only when the base object's m_debugDraw is on and a volume exists.
        /// </summary>
        void OnDrawGizmos()
        {
            if( !m_debugDraw )
            {
                return;
            }

            if (m_triggerVolume != null)
            {
                m_triggerVolume.DrawGizmos(transform);
            }
        }

        void OnTriggerEnter(Collider collider)
        {
            // Only the local player's first enter per frame is handled.
            if (m_scene == null || m_scene.GetLocalPlayer() == null ||
                m_scene.entities.localPlayer.body != collider) { return; }
            // Second and later enter callbacks in the same frame are dropped.
            if (m_lastTriggerInFrame == Time.frameCount) { return; }
            m_lastTriggerInFrame = Time.frameCount;

            // Same limit test as exit: zero or negative total means unlimited.
            if (m_totalTriggerCount <= 0 || m_currentTriggerCount < m_totalTriggerCount)
            {
                if (m_scene != null && 
                    m_scene.GetLocalPlayer() != null && 
                    m_scene.entities.localPlayer.body == collider)
                {
                    switch (triggerType)
                    {
                        case TriggerType.DoTriggerIn:
                            DoTriggerIn();
                            break;

                        // Shows the submit button only when the active scene's map setting marks a
                        // guild snowman map; a missing scene, a missing setting or another map
                        // returns silently.
                        case TriggerType.GuildSnow:
                            if(WorldState.activeScene == null)
                            {
                                return;
                            }

                            Cfgmapsetting mapSetting = Cfgmapsetting.Get( WorldState.activeScene.mapId );
                            if( mapSetting == null )
                            {
                                return;
                            }

                            if(!DailyManager.Instance.IsGuildSnowmanMap(mapSetting))
                            {
                                return;
                            }

                            GuildManager.Instance.ShowSnowManSubmitBtn(true, SnowID);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Like enter, exit only reacts to the local player's body collider, so only its leaving
        /// counts toward the use limit.
        /// </summary>
        void OnTriggerExit(Collider collider)
        {
            if (m_scene == null || m_scene.GetLocalPlayer() == null ||
                m_scene.entities.localPlayer.body != collider) { return; }
            if (m_lastTriggerOutFrame == Time.frameCount) { return; }
            // Stamped before the limit test, so a second exit in the same frame is dropped even if
            // the first did nothing.
            m_lastTriggerOutFrame = Time.frameCount;

            // A passing DoTriggerIn-type exit increments m_currentTriggerCount inside
            // DoTriggerOut, which is what eventually closes the limit.
            if (m_totalTriggerCount <= 0 || m_currentTriggerCount < m_totalTriggerCount)
            {
                switch (triggerType)
                {
                    case TriggerType.DoTriggerIn:
                        DoTriggerOut();
                        break;

                    case TriggerType.GuildSnow:
                        if(WorldState.activeScene == null)
                        {
                            return;
                        }

                        Cfgmapsetting mapSetting = Cfgmapsetting.Get( WorldState.activeScene.mapId );
                        if( mapSetting == null )
                        {
                            return;
                        }

                        if(!DailyManager.Instance.IsGuildSnowmanMap(mapSetting))
                        {
                            return;
                        }

                        // Hides the button, passing 0 instead of SnowID.
                        GuildManager.Instance.ShowSnowManSubmitBtn(false, 0);
                        break;
                }
            }
        }

        #endregion

        #region Trigger

        /// <summary>
        /// Posts the parsed in-message with m_inDelayTime, addressed to 0 and sent from m_id, or
        /// from 0 when m_id is not positive, then attaches the parsed parameters. It does not
        /// change the use count. It reads m_scene.msger without a null check, so m_scene must be
        /// set before it runs.
        /// </summary>
        public virtual void DoTriggerIn()
        {
            if (m_inMsgId != MessageId.UnDefine)
            {
                Messenger _messenger = m_scene.msger;
                if( _messenger != null )
                {
                    Message _message = _messenger.PostMessage(m_inMsgId, m_inDelayTime);
                    if (_message != null)
                    {
                        _message.toId = 0;
                        _message.fromId = (uint)(m_id > 0 ? m_id : 0);
                        Message.SendParams(_message, m_inMsgParams);
                    }
                }
            }
        }

        /// <summary>
        /// The count is incremented first, even when no out-message is defined or no messenger
        /// exists, so every call uses up one trigger.
        /// </summary>
        public virtual void DoTriggerOut()
        {
            ++m_currentTriggerCount;

            if (m_outMsgId != MessageId.UnDefine)
            {
                Messenger _messenger = m_scene.msger;
                if( _messenger != null )
                {
                    Message _message = _messenger.PostMessage(m_outMsgId, m_outDelayTime);
                    if (_message != null)
                    {
                        _message.toId = 0;
                        _message.fromId = (uint)(m_id > 0 ? m_id : 0);
                        Message.SendParams(_message, m_outMsgParams);
                    }
                }
            }
        }

        #endregion

        #region 数据同步

        /// <summary>
        /// Returns true only when a volume exists whose type matches m_volumeType and whose
        /// collider is of the matching class. None returns false in both of its paths, just like an
        /// unknown type.
        /// </summary>
        private bool CheckCollider()
        {
            switch (m_volumeType)
            {
                case TriggerVolume.VolumeType.None:
                    if (m_triggerVolume != null)
                    {
                        return false;
                    }
                    break;

                case TriggerVolume.VolumeType.Box:
                    if (m_triggerVolume == null)
                    {
                        return false;
                    }

                    if (m_triggerVolume.volumeType != m_volumeType)
                    {
                        return false;
                    }
                    
                    BoxCollider box = (m_triggerVolume.GetCollider() as BoxCollider);
                    return (box != null);

                case TriggerVolume.VolumeType.Sphere:
                    if (m_triggerVolume == null)
                    {
                        return false;
                    }

                    if (m_triggerVolume.volumeType != m_volumeType)
                    {
                        return false;
                    }

                    SphereCollider sphere = (m_triggerVolume.GetCollider() as SphereCollider);
                    return (sphere != null);
            }
            return false;
        }

        /// <summary>
        /// Layout: volume type, the in id, in format, out id and out format as 32-byte fixed
        /// strings, the two delays, the use limit, the two argument lists, then geometry (box
        /// center and size, or sphere center and radius). Deserialize must read exactly this order.
        /// </summary>
        public override void Serialize(BinaryWriter w)
        {
            // Running Start here ensures a collider exists and matches m_volumeType before it is
            // checked.
            this.Start();
            base.Serialize(w);

            // This rewrites the field itself, not only the written value, so a failed check makes
            // the object None from then on and no geometry is written.
            if (!CheckCollider())
            {
                m_volumeType = TriggerVolume.VolumeType.None;
            }

            MessageSerializer.Write_Int32(w, (int)m_volumeType);
            MessageSerializer.Write_StringFixSize(w, m_inMessageId, 32);
            MessageSerializer.Write_StringFixSize(w, m_inArgFormat, 32);
            MessageSerializer.Write_StringFixSize(w, m_outMessageId, 32);
            MessageSerializer.Write_StringFixSize(w, m_outArgFormat, 32);
            MessageSerializer.Write_Single(w, m_inDelayTime);
            MessageSerializer.Write_Single(w, m_outDelayTime);
            MessageSerializer.Write_Int32(w, m_totalTriggerCount);
            MessageSerializer.WriteList_String(w, m_inArgs);
            MessageSerializer.WriteList_String(w, m_outArgs);
            
            switch (m_volumeType)
            {
                case TriggerVolume.VolumeType.None:
                    break;

                case TriggerVolume.VolumeType.Box:
                    if (m_triggerVolume != null)
                    {
                        BoxCollider box = (m_triggerVolume.GetCollider() as BoxCollider);
                        MessageSerializer.Write_Vector3(w, box.center);
                        MessageSerializer.Write_Vector3(w, box.size);
                    }
                    break;

                case TriggerVolume.VolumeType.Sphere:
                    if (m_triggerVolume != null)
                    {
                        SphereCollider sphere = (m_triggerVolume.GetCollider() as SphereCollider);
                        MessageSerializer.Write_Vector3(w, sphere.center);
                        MessageSerializer.Write_Single(w, sphere.radius);
                    }
                    break;
            }

            return;
        }

        /// <summary>
        /// Mirrors Serialize field for field and rebuilds the volume from the stored geometry.
        /// </summary>
        public override void Deserialize(BinaryReader r)
        {
            base.Deserialize(r);
            m_volumeType = (TriggerVolume.VolumeType)MessageSerializer.Read_Int32(r);
            m_inMessageId = MessageSerializer.Read_StringFixSize(r, 32);
            m_inArgFormat = MessageSerializer.Read_StringFixSize(r, 32);
            m_outMessageId = MessageSerializer.Read_StringFixSize(r, 32);
            m_outArgFormat = MessageSerializer.Read_StringFixSize(r, 32);
            m_inDelayTime = MessageSerializer.Read_Single(r);
            m_outDelayTime = MessageSerializer.Read_Single(r);
            m_totalTriggerCount = MessageSerializer.Read_Int32(r);
            m_inArgs = MessageSerializer.ReadList_String(r);
            m_outArgs = MessageSerializer.ReadList_String(r);

            switch (m_volumeType)
            {
                case TriggerVolume.VolumeType.None:
                    break;

                case TriggerVolume.VolumeType.Box:
                    {
                        // Adds a new trigger collider without reusing an existing one.
                        BoxCollider box = gameObject.AddComponent<BoxCollider>();
                        box.isTrigger = true;
                        m_triggerVolume = new TriggerBox(box);
                        // Geometry is applied after wrapping, in the same center-then-size order
                        // Serialize wrote it.
                        box.center = MessageSerializer.Read_Vector3(r);
                        box.size = MessageSerializer.Read_Vector3(r);
                    }
                    break;

                case TriggerVolume.VolumeType.Sphere:
                    {
                        SphereCollider sphere = gameObject.AddComponent<SphereCollider>();
                        sphere.isTrigger = true;
                        m_triggerVolume = new TriggerSphere(sphere);
                        sphere.center = MessageSerializer.Read_Vector3(r);
                        sphere.radius = MessageSerializer.Read_Single(r);
                    }
                    break;
            }
        }

        /// <summary>
        /// Writes a different layout from Serialize: the volume type as a 16-bit value, plain
        /// strings, each direction's id, format, arguments and delay grouped together, then the
        /// limit, and no collider geometry. LoadData must read the same order.
        /// </summary>
        public override void SaveData(BinaryWriter w)
        {
            base.SaveData(w);
            MessageSerializer.Write_Int16(w, (short)m_volumeType);

            MessageSerializer.Write_String(w, m_inMessageId);
            MessageSerializer.Write_String(w, m_inArgFormat);
            MessageSerializer.WriteList_String(w, m_inArgs);
            MessageSerializer.Write_Single(w, m_inDelayTime);

            MessageSerializer.Write_String(w, m_outMessageId);
            MessageSerializer.Write_String(w, m_outArgFormat);
            MessageSerializer.WriteList_String(w, m_outArgs);
            MessageSerializer.Write_Single(w, m_outDelayTime);

            MessageSerializer.Write_Int32(w, m_totalTriggerCount);
        }

        /// <summary>
        /// Only m_volumeType is restored, not collider geometry. The collider itself comes from
        /// InitCollider or Update, which reuse an existing trigger collider of that shape or add a
        /// default one.
        /// </summary>
        public override void LoadData(BinaryReader r)
        {
            base.LoadData(r);
            m_volumeType = (TriggerVolume.VolumeType)MessageSerializer.Read_Int16(r);

            m_inMessageId = MessageSerializer.Read_String(r);
            m_inArgFormat = MessageSerializer.Read_String(r);
            m_inArgs = MessageSerializer.ReadList_String(r);
            m_inDelayTime = MessageSerializer.Read_Single(r);

            m_outMessageId = MessageSerializer.Read_String(r);
            m_outArgFormat = MessageSerializer.Read_String(r);
            m_outArgs = MessageSerializer.ReadList_String(r);
            m_outDelayTime = MessageSerializer.Read_Single(r);

            m_totalTriggerCount = MessageSerializer.Read_Int32(r);
        }

        #endregion
    }
}
