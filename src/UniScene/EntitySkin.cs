/*
 * Keeps one entity's visual model as a set of parts, one slot per SkinComponentsType, each
 * described by a resource path and, once loaded, by a Transform under root. Setting a path records
 * it first and then loads the part asynchronously. Each load callback checks that the path is
 * still current before installing the result, and drops it otherwise. Installing a part runs a
 * fixed order: Disassemble moves every part back under root, the part is swapped, and Assemble
 * hangs the parts on slots of the Mount or Body model. Shadow, HUD slot, animation players and
 * event dispatchers are then refreshed, and changeCallback is told what changed. Hiding unloads
 * Transforms but keeps their paths, so showing again can reload them.
 */
using Common;
using Res;
using UnityEngine;
using System;
using System.Collections.Generic;

namespace UniScene
{
    /// <summary>
    /// Parallel arrays indexed by (int)SkinComponentsType hold the path, Transform, animation
    /// player and event dispatcher of each part. The value Count doubles as a "no specific part"
    /// marker in the animation lookups.
    /// </summary>
    public class EntitySkin
    {
        /// <summary>
        /// 模型编号，减少根据模型编号查找模型的消耗
        /// </summary>
        internal int id = 0;

        /// <summary>
        /// Raw flag behind available; it only counts together with a non-null root.
        /// </summary>
        internal bool _available;
        /// <summary>
        /// Guard used by the path setters, Load callbacks, SetupAnimationPlayer and ResetShadow.
        /// When it is false, paths are not changed and any asset that finishes loading is unloaded
        /// straight away.
        /// </summary>
        public bool available
        {
            get { return this._available && _root != null; }
            internal set { this._available = value; }
        }

        #region root Transform

        Transform _root = null;
        /// <summary>
        /// 最外层的Transform
        /// </summary>
        public Transform root
        {
            get { return _root; }
            internal set { _root = value; }
        }
        #endregion

        /// <summary>
        /// The internal setter only stores the flag; SetParticleShow is what stores it and also
        /// applies it to the loaded parts.
        /// </summary>
        public bool showParticle
        {
            get { return _showParticle; }
            internal set
            {
                _showParticle = value;
            }
        }
        /// <summary>
        /// The internal setter only stores the value; SetColor also tints every loaded part.
        /// </summary>
        public Color color
        {
            get { return _color; }
            internal set
            {
                _color = value;
            }
        }

        int _ownerFlag;
        /// <summary>
        /// ResetShadow compares this against -9527 to set the shadow's isLocalPlayer flag. UnLoad
        /// sets it back to 0.
        /// </summary>
        public int ownerFlag
        {
            get { return _ownerFlag; }
            internal set
            {
                _ownerFlag = value;
            }
        }

        /// <summary>
        /// Created on first access from root and cached. The getter returns null whenever the skin
        /// is not available.
        /// </summary>
        VFXPlayer _vfxPlayer;
        public VFXPlayer vfxPlayer
        {
            get
            {
                if (!this.available)
                {
                    return null;
                }
                // Rebind runs only on the call that first fetches the component, not on later
                // accesses.
                if (_vfxPlayer == null)
                {
                    _vfxPlayer = root.gameObject.RequireComponent<VFXPlayer>();
                    _vfxPlayer.Rebind();
                }
                return _vfxPlayer;
            }
        }

        /// <summary>
        /// Paths are recorded as soon as they are set, before loading finishes. arrSkinTrans gets a
        /// Transform only when a load completes and is accepted.
        /// </summary>
        protected string[] arrSkinResPath = new string[(int)SkinComponentsType.Count];
        protected Transform[] arrSkinTrans = new Transform[(int)SkinComponentsType.Count];

        /// <summary>
        /// At most one player per part; the Body's player becomes mainAnimationPlayer through
        /// ResetMainAnimationPlayer.
        /// </summary>
        protected AnimationPlayer[] arrAnimationPlayer = new AnimationPlayer[(int)SkinComponentsType.Count];
        /// <summary>
        /// CharacterController taken from the Mount model when a Mount path is recorded, otherwise
        /// from the Body model; see ResetBody.
        /// </summary>
        protected CharacterController _body;
        public CharacterController body
        {
            get
            {
                return _body;
            }
        }

        #region 材质
        /// <summary>
        /// First material of the Head model's HatPoint renderer, set in OnComponentsLoad. Face
        /// textures are applied to it and held in _faceTexture, so the previous texture can be
        /// unloaded when a new one arrives.
        /// </summary>
        protected Material _faceMaterial;
        Texture2D _faceTexture;
        #endregion

        /// <summary>
        /// Two parallel lists: subSkin[i] hangs on slot subSkinSlot[i], so entries must be added in
        /// pairs, as SetSubSkin does.
        /// </summary>
        internal List<EntitySkin> subSkin = new List<EntitySkin>();
        internal List<SlotTool.Slot> subSkinSlot = new List<SlotTool.Slot>();

        /// <summary>
        /// Wanted shadow state; ResetShadow turns it into an actual ShadowLocation component on
        /// GetShadowTransform().
        /// </summary>
        internal bool needShadow = false;
        internal Shadow.ShadowLocation shadow = null;
 
        /// <summary>
        /// _hideTransform hides the whole model; _hidePartTrans lists single parts whose Transform
        /// stays unloaded while their path is kept.
        /// </summary>
        internal bool _hideTransform = false;
        internal List<SkinComponentsType> _hidePartTrans = new List<SkinComponentsType>();

        #region HUD插槽
        Transform _HUDSlot = null;
        public Transform HUDSlot
        {
            get { return _HUDSlot; }
        }
        /// <summary>
        /// Only a Body change moves the HUD slot. With the default arguments, a call without
        /// arguments re-resolves it, and it becomes null once the Body Transform is gone.
        /// </summary>
        public void ResetHudSlot(SkinComponentsType changeType = SkinComponentsType.Body, SlotTool.Slot slot = SlotTool.Slot.HUD)
        {
            if (changeType != SkinComponentsType.Body)
            {
                return;
            }
            if (arrSkinTrans[(int)SkinComponentsType.Body] != null)
            {
                _HUDSlot = SlotTool.FindSlotTransform(arrSkinTrans[(int)SkinComponentsType.Body] as Transform, slot);
            }
            else
            {
                _HUDSlot = null;
            }
        }
        #endregion
        /// <summary>
        /// 是否显示运动的时候偏移
        /// </summary>
        public bool isTransform = false;

        /// <summary>
        /// Only the Body and Mount entries are ever filled. The current dispatcher prefers the
        /// Mount's, so animation events come from the mount model while riding.
        /// </summary>
        AnimEventDispatcher[] arrAnimEventDispatcher = new AnimEventDispatcher[(int)SkinComponentsType.Count];
        protected AnimEventDispatcher currAnimEventDispatcher;
        public AnimEventDispatcher animEventDispatcher
        {
            get { return currAnimEventDispatcher; }
        }
        /// <summary>
        /// Passing a null GameObject clears that part's dispatcher; in either case the current one
        /// is re-chosen afterwards.
        /// </summary>
        protected void ResetAnimEventDispatcher(SkinComponentsType changeType, UnityEngine.GameObject goSkin)
        {
            if (changeType != SkinComponentsType.Body &&
                changeType != SkinComponentsType.Mount)
            {
                return;
            }
            if (goSkin == null)
            {
                arrAnimEventDispatcher[(int)changeType] = null;
            }
            else
            {
                AnimEventDispatcher e = goSkin.RequireComponent<AnimEventDispatcher>();
                arrAnimEventDispatcher[(int)changeType] = e;
            }
            // For example, with both Body and Mount set the Mount dispatcher is current, and
            // clearing the Mount falls back to the Body's.
            if (arrAnimEventDispatcher[(int)SkinComponentsType.Mount] != null)
            {
                currAnimEventDispatcher = arrAnimEventDispatcher[(int)SkinComponentsType.Mount];
            }
            else
            {
                currAnimEventDispatcher = arrAnimEventDispatcher[(int)SkinComponentsType.Body];
            }
        }

        /// <summary>
        /// Receives (state, part type). state is 0 for nothing changed, 1 for removed, 2 for added
        /// and 3 for replaced; removals outside Load pass SkinT, which is also 1.
        /// </summary>
        protected Action<int, object> changeCallback;

        /// <summary>
        /// Sets or clears the path of one part. An empty path removes the part now. A new path is
        /// recorded and then loaded asynchronously unless the part or the whole skin is hidden.
        /// Setting the path already recorded does nothing, even if its load is still pending.
        /// </summary>
        public void SetSkinPath(SkinComponentsType type, string path)
        {
            if (!available)
            {
                Debug.LogError("skin is unloaded");
                return;
            }
            // Removal branch: null and "" both mean take this part off.
            if (string.IsNullOrEmpty(path))
            {
                if (arrSkinResPath[(int)type] != null)
                {
                    if (arrSkinResPath[(int)type] == path)
                    {
                        return;
                    }
                    else
                    {
                        arrSkinResPath[(int)type] = null;
                    }
                }
                // Parts are moved back under root before the old model is unloaded, so nothing
                // still hangs on its slots, and are re-attached afterwards.
                if (arrSkinTrans[(int)type] != null)
                {
                    Disassemble();
                    Unload(type, arrSkinTrans[(int)type]);
                    arrSkinTrans[(int)type] = null;
                    SetupAnimationPlayer(type);
                    ResetBody(type);
                    Assemble();
                    ResetShadow();
                    ResetHudSlot(type);
                    if (changeCallback != null)
                    {
                        changeCallback(EntitySkin.SkinT, type);
                    }
                }
                // Runs even when nothing was loaded, so Body and Mount dispatchers stay in step
                // with the cleared path.
                ResetAnimEventDispatcher(type, null);
                return;
            }
            // Both branches store the new path. It is stored before Load starts, so a slower
            // earlier load sees a different path in its callback and is discarded.
            if (arrSkinResPath[(int)type] != null)
            {
                if (arrSkinResPath[(int)type] == path)
                {
                    return;
                }
                else
                {
                    arrSkinResPath[(int)type] = path;
                }
            }
            else
            {
                arrSkinResPath[(int)type] = path;
            }
            // A hidden part keeps its new path so HideSkinPart or the hideTransform setter can
            // load it later.
            if (hideTransform == false && _hidePartTrans.Contains(type) == false)
            {
                Load(type, path);
            }
        }

        /// <summary>
        /// 有没有被加载，和arrSkinTrans同步
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool HasSkinPath(SkinComponentsType type)
        {
            // True as soon as a path is recorded, including while its load is pending or the part
            // is hidden.
            return this.arrSkinResPath[(int)type] != null;
        }

        public bool HasSkin(SkinComponentsType type)
        {
            return this.arrSkinTrans[(int)type] != null;
        }

        /// <summary>
        /// Same as reading arrSkinTrans directly: null until a load has completed and been
        /// accepted.
        /// </summary>
        public Transform GetSkin(SkinComponentsType type)
        {
            if (!this.HasSkin(type))
            {
                return null;
            }
            return this.arrSkinTrans[(int)type];
        }

        /// <summary>
        /// Body and Mount are never scaled here; other parts are scaled uniformly only if loaded.
        /// </summary>
        public void SetSkinScale(SkinComponentsType type, float scale)
        {
            if (type != SkinComponentsType.Body && type != SkinComponentsType.Mount &&
                this.HasSkin(type))
            {
                this.arrSkinTrans[(int)type].localScale = Vector3.one * scale;
            }
        }

        /// <summary>
        /// Only VFXPetRebornHit maps to its own part type; every other slot yields Head.
        /// </summary>
        public SkinComponentsType GetSkinComponentsTypeBySlot(SlotTool.Slot slot)
        {
            var skinComponentsType = SkinComponentsType.Head;
            switch (slot)
            {
                case SlotTool.Slot.VFXPetRebornHit:
                    skinComponentsType = SkinComponentsType.VFXPetRebornHit;
                    break;
            }
            return skinComponentsType;
        }

        /// <summary>
        /// Looks up the slot on that part's own model; null when the part is not loaded or the slot
        /// is missing.
        /// </summary>
        public Transform GetSlot(SkinComponentsType changeType, SlotTool.Slot slot)
        {
            if (arrSkinTrans[(int)changeType] != null)
            {
                return SlotTool.FindSlotTransform(arrSkinTrans[(int)changeType] as Transform, slot);
            }
            return null;
        }
        public Transform GetSlot(SkinComponentsType changeType, string slot)
        {
            if (arrSkinTrans[(int)changeType] != null)
            {
                return SlotTool.FindSlotTransform(arrSkinTrans[(int)changeType] as Transform, slot);
            }
            return null;
        }

        /// <summary>
        /// Returns null while the part is not loaded, even if a path is already recorded.
        /// </summary>
        public string GetPath(SkinComponentsType type)
        {
            if (!this.HasSkin(type))
            {
                return null;
            }
            return arrSkinResPath[(int)type];
        }

        public bool HasAnimationPlayer(SkinComponentsType type)
        {
            return arrAnimationPlayer[(int)type] != null;
        }

        /// <summary>
        /// 这里是动画
        /// </summary>
        /// <returns></returns>
        public AnimationPlayer GetAnimationPlayer(SkinComponentsType type)
        {
            // May be null: a player exists only for parts whose loaded model carries an Animation
            // component.
            return arrAnimationPlayer[(int)type];
        }

        /// <summary>
        /// 设置皮肤贴图书写结构列表。
        /// </summary>
        /// <param name="_dictSkinResPath"></param>
        public void SetSkinPath(Dictionary<SkinComponentsType, string> _dictSkinResPath, bool clearOld = true)
        {
            // Applies a whole set of parts. With clearOld, each part that has a recorded path but
            // no entry in the dictionary is removed first, then every entry is applied through the
            // single-part SetSkinPath in enum order. The dictionary must not be null, since
            // ContainsKey is called on it.
            if (!available)
            {
                Debug.LogError("skin is unloaded");
                return;
            }
            SkinComponentsType type;
            bool isDisassemble = false;
            // When clearOld is false the loop condition fails at once and only the dictionary
            // entries are applied. Disassemble runs at most once however many parts are removed.
            for (int i = 0; i < (int)SkinComponentsType.Count && clearOld; ++i)
            {
                type = (SkinComponentsType)i;
                if (arrSkinResPath[(int)type] != null && !_dictSkinResPath.ContainsKey(type))
                {
                    arrSkinResPath[(int)type] = null;
                    if (arrSkinTrans[i] != null)
                    {
                        if (!isDisassemble)
                        {
                            Disassemble();
                        }
                        isDisassemble = true;
                        Unload(type, arrSkinTrans[i]);
                        arrSkinTrans[i] = null;
                        SetupAnimationPlayer(type);
                        ResetBody(type);
                        ResetHudSlot(type);
                        if (changeCallback != null)
                        {
                            changeCallback(EntitySkin.SkinT, type);
                        }
                    }
                }
            }
            // Assemble and ResetShadow run once after all removals instead of once per part.
            if (isDisassemble)
            {
                Assemble();
                ResetShadow();
            }
            // An entry with a null or empty value removes that part through the removal branch of
            // SetSkinPath.
            for (int i = 0; i < (int)SkinComponentsType.Count; ++i)
            {
                type = (SkinComponentsType)i;
                if (_dictSkinResPath.ContainsKey(type))
                {
                    SetSkinPath(type, _dictSkinResPath[type]);
                }
            }
        }

        /// <summary>
        /// Starts the asynchronous load of one part. Face is a texture for the Head's material;
        /// every other type is a pooled model. Both callbacks discard the result unless the skin is
        /// available, not hidden and the recorded path still equals the requested one.
        /// </summary>
        void Load(SkinComponentsType type, string path)
        {
            // Face applies a texture and never creates a Transform, so arrSkinTrans has no Face
            // entry from this path.
            if (type == SkinComponentsType.Face)
            {
                TextureLoader.AsyncLoadTexture(path, (UnityEngine.Object retObject) =>
                {
                    Texture2D texture2D = retObject as Texture2D;
                    // The face texture is dropped when the Head part, not the Face part, is
                    // hidden.
                    if (!available ||
                        hideTransform ||
                        _hidePartTrans.Contains(SkinComponentsType.Head) ||
                        arrSkinResPath[(int)SkinComponentsType.Face] == null ||
                        arrSkinResPath[(int)SkinComponentsType.Face] != path)
                    {
                        TextureLoader.UnloadTexture(ref texture2D);
                        return;
                    }
                    // The texture is kept only if a Head material exists when it arrives.
                    // Otherwise it is released, and this method does not keep it for later.
                    if (_faceMaterial != null && texture2D != null)
                    {
                        if (_faceTexture != null)
                        {
                            TextureLoader.UnloadTexture(ref _faceTexture);
                        }
                        _faceTexture = texture2D;
                        _faceMaterial.mainTexture = texture2D;
                    }
                    else
                    {
                        TextureLoader.UnloadTexture(ref texture2D);
                    }
                });
            }
            else
            {
                // Types after Face in enum order come from the VFX pool and the rest from the role
                // pool; Unload uses the same Face boundary to pick how to release them.
                SpawnPool sp = (int)type > (int)SkinComponentsType.Face ? GameObjectPool.vfxPool : GameObjectPool.rolePool;
                ResManager.Instance.LoadAssetsFromPool(path, sp,
                    (Transform trans, string retPath, object[] arr) =>
                    {
                        // The type and pool travel through the object array and come back as
                        // arr[0] and arr[1].
                        SkinComponentsType loadType = (SkinComponentsType)arr[0];
                        if (!available ||
                            hideTransform ||
                            _hidePartTrans.Contains(type) ||
                            arrSkinResPath[(int)loadType] == null ||
                            arrSkinResPath[(int)loadType] != retPath)
                        {
                            Unload(loadType, trans);
                            return;
                        }
                        // Traced cases: no old part and a new Transform gives 2; an old part and a
                        // new Transform gives 3; an old part and a null result gives 1; no old
                        // part and a null result stays 0.
                        int state = 0;  //状态，1：卸载原有的；2：增加新的；3：替换
                        SpawnPool tempPool = (SpawnPool)arr[1];
                        // A null result removes whatever was loaded for this part, so a failed
                        // load of a new path does not leave the previous model showing.
                        if (trans == null)
                        {
                            if (arrSkinTrans[(int)loadType] != null)
                            {
                                // Disassemble comes before Unload so parts on the old model's
                                // slots are moved back to root first.
                                Disassemble();
                                Unload(loadType, arrSkinTrans[(int)loadType]);
                                arrSkinTrans[(int)loadType] = null;
                                ResetBody(loadType);
                                state = 1;
                            }
                        }
                        else
                        {
                            if (arrSkinTrans[(int)loadType] != null)
                            {
                                Disassemble();
                                Unload(loadType, arrSkinTrans[(int)loadType]);
                                arrSkinTrans[(int)loadType] = null;
                                state = 1;
                            }
                            // The Transform is stored before ResetBody so the CharacterController
                            // lookup sees the new model.
                            arrSkinTrans[(int)loadType] = trans;
                            ResetBody(loadType);
                            state = state == 1 ? 3 : 2;
                            // The part starts under root with the root's layer; Assemble then
                            // moves it to its slot when it is an attachable type.
                            trans.parent = root;
                            trans.Reset();
                            trans.SetLayerRecursively(root.gameObject.layer, false);
                        }
                        // This step order is needed. The animation player must exist before
                        // OnComponentsLoad plays idle, and Assemble must run before the shadow and
                        // HUD slot are looked up on the final hierarchy.
                        SetupAnimationPlayer(loadType);
                        OnComponentsLoad(loadType);
                        Assemble();
                        ResetShadow();
                        ResetHudSlot(type);
                        if (changeCallback != null)
                        {
                            // loadType is passed boxed as the object argument.
                            changeCallback(state, loadType);
                        }
                    }, 0, new object[] { type, sp });
            }
        }

        /// <summary>
        /// Hook run after each accepted model load. Subclasses can override it but lose the idle
        /// start, dispatcher refresh and face-material pickup unless they call this version.
        /// </summary>
        protected virtual void OnComponentsLoad(SkinComponentsType type)
        {
            // A new Body, Mount or GoddessShape restarts idle on the main player. The Body and
            // Mount dispatchers are refreshed here because the load path does not do it itself.
            if (type == SkinComponentsType.Body || type == SkinComponentsType.Mount || type == SkinComponentsType.GoddessShape)
            {
                Play("idle", WrapMode.Loop, true, 0.2f, 1.0f, 0);
                Transform mount = arrSkinTrans[(int)SkinComponentsType.Mount];
                ResetAnimEventDispatcher(SkinComponentsType.Mount, mount != null ? mount.gameObject : null);
                if (arrSkinTrans[(int)SkinComponentsType.Body] != null)
                {
                    Transform body = arrSkinTrans[(int)SkinComponentsType.Body];
                    ResetAnimEventDispatcher(SkinComponentsType.Body, body.gameObject);
                }
            }
            else if (type == SkinComponentsType.Head && arrSkinTrans[(int)type] != null)
            {
                // The Head model must have a HatPoint slot with a MeshRenderer, as both are
                // dereferenced directly. Renderer.materials returns per-renderer copies, so the
                // face texture set later affects only this model.
                Transform hatPointTrans = SlotTool.GetSlotTransform(arrSkinTrans[(int)SkinComponentsType.Head], SlotTool.Slot.HatPoint, null);
                Material[] materials = hatPointTrans.GetComponent<MeshRenderer>().materials;
                if (materials != null && materials.Length > 0)
                {
                    _faceMaterial = materials[0];
                }
            }
        }

        /// <summary>
        /// Re-picks the CharacterController after a Body or Mount change; other part types leave it
        /// alone.
        /// </summary>
        protected void ResetBody(SkinComponentsType type)
        {
            if (type != SkinComponentsType.Body && type != SkinComponentsType.Mount)
            {
                return;
            }
            _body = null;
            // A recorded Mount path wins even while the Mount is still loading. In that window
            // _body stays null rather than falling back to the Body's controller.
            if (arrSkinResPath[(int)SkinComponentsType.Mount] != null)
            {
                if (arrSkinTrans[(int)SkinComponentsType.Mount] != null)
                {
                    _body = arrSkinTrans[(int)SkinComponentsType.Mount].GetComponent<CharacterController>();
                }
            }
            else if (arrSkinTrans[(int)SkinComponentsType.Body] != null)
            {
                _body = arrSkinTrans[(int)SkinComponentsType.Body].GetComponent<CharacterController>();
            }
            // Any exception from enabling the controller is swallowed, so the shadow size update
            // below still runs.
            try
            {
                if (_body != null)
                {
                    _body.enabled = true;
                }
            }
            catch
            {

            }
            ResetShadowSize();
        }

        /// <summary>
        /// Shadow radius follows the controller radius within [0.5, 3.2]: radius 0.3 gives 0.5, 1.2
        /// gives 1.2 and 5 gives 3.2. It does nothing without both a controller and a shadow.
        /// </summary>
        public void ResetShadowSize()
        {
            if (_body == null || shadow == null)
            {
                return;
            }
            shadow.radius = Mathf.Clamp(_body.radius, 0.5f, 3.2f);
        }

        /// <summary>
        /// A type other than Count uses that part's player when it has one, otherwise the main
        /// player. The result is true only if the Animation holds a state with this exact name.
        /// </summary>
        public virtual bool CheckAnimation(string name, SkinComponentsType type = SkinComponentsType.Count)
        {
            AnimationPlayer animationGroup;
            if (type != SkinComponentsType.Count && arrAnimationPlayer[(int)type] != null)
            {
                animationGroup = arrAnimationPlayer[(int)type];
            }
            else
            {
                animationGroup = mainAnimationPlayer;
            }
            if (animationGroup == null || animationGroup.m_animation == null || animationGroup.m_animation[name] == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Base version accepts every name; subclasses may override it.
        /// </summary>
        public virtual bool ResetAnimation(string name)
        {
            return true;
        }

        /// <summary>
        /// Restarts idle on parts with their own player up to Face in enum order, skipping the main
        /// player, whenever they have stopped. Mount, VFX and later types are not handled here.
        /// </summary>
        public virtual void UpdatePlusModelAnimation()
        {
            for (int i = 0; i <= (int)SkinComponentsType.Face; i++)
            {
                if (arrAnimationPlayer[i] != null && arrAnimationPlayer[i] != mainAnimationPlayer)
                {
                    if (!arrAnimationPlayer[i].IsPlaying())
                    {
                        SkinComponentsType type = (SkinComponentsType)i;
                        // A Body that is not the main player loops "mountidle1" while a Mount
                        // model is loaded, and "idle" otherwise.
                        if (type == SkinComponentsType.Body && arrSkinTrans[(int)SkinComponentsType.Mount] !=null)
                        {
                            arrAnimationPlayer[i].Play("mountidle1", WrapMode.Loop, true, 0.2f, 1.0f, 0);
                        }
                        else
                        {
                            arrAnimationPlayer[i].Play("idle", WrapMode.Loop, true, 0.2f, 1.0f, 0);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Forwards to the main (Body) player only; returns false when there is none, such as
        /// before the Body loads or when it has no Animation.
        /// </summary>
        public virtual bool Play(string animationName, WrapMode wrapMode = WrapMode.Default, bool isCrossFade = true, float crossFadeTime = 0.2f, float speed = 1.0f, float normalizedTime = 0)
        {
            AnimationPlayer animationGroup = mainAnimationPlayer;
            if (animationGroup != null)
            {
                return animationGroup.Play(animationName, wrapMode, isCrossFade, crossFadeTime, speed, normalizedTime);
            }
            return false;
        }

        /// <summary>
        /// Empty hook for subclasses.
        /// </summary>
        public virtual void Reset()
        {
        }

        /// <summary>
        /// Releases every part and clears per-entity state so this object can be set up for another
        /// entity. The root and the available flag are not changed here.
        /// </summary>
        internal void UnLoad()
        {
            if (shadow != null)
            {
                shadow.enabled = false;
                shadow = null;
            }
            _mainAnimationPlayer = null;
            _hidePartTrans.Clear();
            currAnimEventDispatcher = null;
            subSkin.Clear();
            subSkinSlot.Clear();
            _body = null;
            BeforeDisassemble();
            Disassemble();
            ownerFlag = 0;
            // Clearing the callback before the unload loop means no change notifications fire
            // during teardown.
            changeCallback = null;
            _HUDSlot = null;
            for (int i = 0; i < (int)SkinComponentsType.Count; ++i)
            {
                arrSkinResPath[i] = null;
                arrAnimationPlayer[i] = null;
                arrAnimEventDispatcher[i] = null;
                var type = (SkinComponentsType)i;
                if (arrSkinTrans[i] != null)
                {
                    Unload(type, arrSkinTrans[i]);
                }
                arrSkinTrans[i] = null;
            }
        }

        /// <summary>
        /// A null Transform is ignored. Types up to Face go back through GameAssetsLoader and later
        /// ones through VFXManager, mirroring the pool choice in Load.
        /// </summary>
        void Unload(SkinComponentsType type, Transform trans)
        {
            if (trans == null)
            {
                return;
            }
            if ((int)type <= (int)SkinComponentsType.Face)
            {
                GameAssetsLoader.Unload(trans);
            }
            else
            {
                VFXManager.Instance.Unload(trans);
            }
        }

        /// <summary>
        /// Empty hook called at the end of a successful Assemble.
        /// </summary>
        protected virtual void AfterAssemble()
        {
        }

        /// <summary>
        /// Hangs loaded parts on slots of the Mount model when one is loaded, otherwise on the
        /// Body. It does nothing while the skin is hidden, unavailable or has no Body Transform.
        /// </summary>
        protected virtual void Assemble()
        {
            if (!available || hideTransform)
            {
                return;
            }
            if (arrSkinTrans[(int)SkinComponentsType.Body] == null)
            {
                return;
            }
            SkinComponentsType type;
            // While riding, attachments follow the Mount model's slots, but sub skins below still
            // use the Body's slots.
            Transform parent = this.HasSkin(SkinComponentsType.Mount) ? arrSkinTrans[(int)SkinComponentsType.Mount] : arrSkinTrans[(int)SkinComponentsType.Body];
            Transform t = null;
            // Only types from LeftFoot onward in enum order are attached. Earlier types stay
            // directly under root.
            for (int i = (int)SkinComponentsType.LeftFoot; i < (int)SkinComponentsType.Count; ++i)
            {
                type = (SkinComponentsType)i;
                if (arrSkinTrans[i] == null)
                {
                    continue;
                }
                // If the slot cannot be found, the part stays under its current parent, which is
                // root after Disassemble, and is still reset.
                t = SlotTool.FindSlotTransform(parent, GetSlot(type));
                if (t != null)
                {
                    arrSkinTrans[i].parent = t;
                }
                // VFXPetRebornHit keeps its scale: only its local rotation and position are
                // cleared.
                if (type != SkinComponentsType.VFXPetRebornHit)
                {
                    arrSkinTrans[i].Reset();
                }
                else
                {
                    Transform petReborntrans = arrSkinTrans[(int)SkinComponentsType.VFXPetRebornHit];
                    petReborntrans.localRotation = Quaternion.identity;
                    petReborntrans.localPosition = Vector3.zero;
                }
            }
            // Each sub skin is moved to its slot on the Body only when its parent differs, so
            // repeated Assemble calls do not rescale it again.
            if (subSkin != null && subSkin.Count > 0)
            {
                for (int i = 0; i < subSkin.Count; ++i)
                {
                    t = SlotTool.FindSlotTransform(arrSkinTrans[(int)SkinComponentsType.Body], this.subSkinSlot[i]);
                    if (t != null && this.subSkin[i].root.parent != t)
                    {
                        subSkin[i].root.parent = t;
                        // The new uniform scale is newLossy.x / oldLossy.x * oldLocal.x, using the
                        // x axis only. For example, oldLossy.x 2, oldLocal.x 0.5 and newLossy.x 4
                        // give 4 / 2 * 0.5 = 1.
                        Vector3 oldLossyScale = subSkin[i].root.lossyScale;
                        Vector3 oldLocalScale = subSkin[i].root.localScale;
                        subSkin[i].root.Reset();
                        Vector3 newLossyScale = subSkin[i].root.lossyScale;
                        float scale = (newLossyScale.x / oldLossyScale.x) * oldLocalScale.x;
                        subSkin[i].root.localScale = new Vector3(scale, scale, scale);
                    }
                }
            }
            AfterAssemble();
        }

        /// <summary>
        /// Keeps one enabled ShadowLocation on GetShadowTransform() while needShadow is set and
        /// none otherwise; it returns early when the skin is not available.
        /// </summary>
        void ResetShadow()
        {
            if (!available)
            {
                return;
            }
            // Turning shadows off disables the component rather than removing it, so a later
            // enable reuses the same component.
            if (!needShadow && shadow != null)
            {
                shadow.enabled = false;
                shadow = null;
            }
            if (needShadow)
            {
                Transform shadowTrans = GetShadowTransform();
                if (shadowTrans == null)
                {
                    if (shadow != null)
                    {
                        shadow.enabled = false;
                    }
                    shadow = null;
                    return;
                }
                // With needShadow set and no shadow transform, any old shadow has been disabled
                // and dropped above.
                Shadow.ShadowLocation s = shadowTrans.gameObject.RequireComponent<Shadow.ShadowLocation>();
                // The same component is kept as is; isLocalPlayer and radius are not refreshed on
                // this path.
                if (shadow == s)
                {
                    return;
                }
                if (shadow != null)
                {
                    shadow.enabled = false;
                }
                shadow = s;
                shadow.enabled = true;
                // The local-player flag is set only when the shadow component changes, from the
                // ownerFlag value at that moment.
                shadow.isLocalPlayer = ownerFlag == -9527;
                ResetShadowSize();
            }
        }
        /// <summary>
        /// It does nothing when the wanted state is unchanged, unless forceReset asks to rebuild
        /// anyway.
        /// </summary>
        public void ShowShadow(bool isShow, bool forceReset = false)
        {
            if (!forceReset && needShadow == isShow)
            {
                return;
            }
            needShadow = isShow;
            ResetShadow();
        }

        /// <summary>
        /// Root by default; subclasses can put the shadow on another Transform, and null means no
        /// shadow.
        /// </summary>
        protected virtual Transform GetShadowTransform()
        {
            return root;
        }

        /// <summary>
        /// Empty hook run before Disassemble in UnLoad and UnloadAllTransform.
        /// </summary>
        protected virtual void BeforeDisassemble()
        {
        }

        /// <summary>
        /// Moves every loaded part and every sub skin root directly under root. Callers run it
        /// before unloading a model so nothing is still attached to that model's slots.
        /// </summary>
        void Disassemble()
        {
            for (int i = 0; i < (int)SkinComponentsType.Count; ++i)
            {
                if (arrSkinTrans[i] != null)
                {
                    arrSkinTrans[i].parent = root;
                }
            }
            if (subSkin != null && subSkin.Count > 0)
            {
                for (int i = 0; i < subSkin.Count; ++i)
                {
                    subSkin[i].root.parent = root;
                }
            }
        }
    
        /// <summary>
        /// Tints only the renderers listed in the part's ModelInfoCache; a part without that
        /// component is skipped.
        /// </summary>
        protected void SetTransformColor(Transform trans, Color c)
        {
            if (trans == null)
            {
                return;
            }
            ModelInfoCache modelInfo = trans.GetComponent<ModelInfoCache>();
            if (modelInfo == null)
            {
                return;
            }
            // Renderer.material returns a per-renderer instance, so the tint does not touch the
            // shared material asset.
            foreach (Renderer r in modelInfo.m_mainRenderers)
            {
                r.material.SetColor("_TintColor", c);
            }
        }

        /// <summary>
        /// Shows or hides the GameObjects of the particle systems listed in the part's
        /// ModelInfoCache.
        /// </summary>
        protected void SetTansformParticleShow(Transform trans, bool show)
        {
            if (trans == null)
            {
                return;
            }
            ModelInfoCache modelInfo = trans.GetComponent<ModelInfoCache>();
            if (modelInfo == null)
            {
                return;
            }
            foreach (ParticleSystem p in modelInfo.m_particleSystems)
            {
                p.gameObject.SetActive(show);
            }
            // Runs after the particle objects are toggled.
            modelInfo.Reset();
        }

        /// <summary>
        /// Registers another skin to ride on a slot of this one. The pair is always appended, even
        /// when the part is not loaded yet, so Assemble can attach it later.
        /// </summary>
        public void SetSubSkin(EntitySkin skin, SkinComponentsType type, SlotTool.Slot slot)
        {
            if (!available)
            {
                Debug.LogError("skin is unloaded");
                return;
            }
            // Assemble later looks the slot up on the Body model, whatever part type was passed
            // here.
            subSkin.Add(skin);
            subSkinSlot.Add(slot);
            // Immediate attachment keeps the sub skin's own local scale across Reset; the
            // ratio-based rescale happens only in Assemble.
            if (skin != null && arrSkinTrans[(int)type] != null)
            {
                skin.root.parent = SlotTool.FindSlotTransform(arrSkinTrans[(int)type] as Transform, slot);
                
                Vector3 currScale = skin.root.localScale;
                skin.root.Reset();
                skin.root.localScale = currScale;
            }
        }

        /// <summary>
        /// Maps each attachable part to the slot it hangs on; both hand variants share a slot, and
        /// RightHand uses Shoulder.
        /// </summary>
        protected SlotTool.Slot GetSlot(SkinComponentsType type)
        {
            switch (type)
            {
                case SkinComponentsType.Head:
                    return SlotTool.Slot.Hat;
                case SkinComponentsType.LeftHand:
                case SkinComponentsType.VFXLeftHand:
                    return SlotTool.Slot.Weapon;
                case SkinComponentsType.RightHand:
                case SkinComponentsType.VFXRightHand:
                    return SlotTool.Slot.Shoulder;
                case SkinComponentsType.Wing:
                    return SlotTool.Slot.Wing;
                case SkinComponentsType.VFXBody:
                case SkinComponentsType.TransferTriggerCarrier:
                    return SlotTool.Slot.Hips;
                case SkinComponentsType.Body:
                    return SlotTool.Slot.Body;
                case SkinComponentsType.GoddessShape:
                    return SlotTool.Slot.GoddessShape;
                case SkinComponentsType.Hit:
                    return SlotTool.Slot.Mouse;
                case SkinComponentsType.LeftFoot:
                    return SlotTool.Slot.LeftFoot;
                case SkinComponentsType.RightFoot:
                    return SlotTool.Slot.RightFoot;
                case SkinComponentsType.VFXPetRebornHit:
                    return SlotTool.Slot.VFXPetRebornHit;
                // Types without a mapping, such as Mount or Face, get slot value -1.
                default:
                    return (SlotTool.Slot)(-1);
            }
        }

        Color _color = Color.white;
        /// <summary>
        /// Tints only the parts loaded now. Parts loaded afterwards are not recolored by the load
        /// path in this class.
        /// </summary>
        public virtual void SetColor(Color c)
        {
            _color = c;
            for (int i = 0; i < (int)SkinComponentsType.Count; ++i)
            {
                if (arrSkinTrans[i] != null)
                {
                    SetTransformColor(arrSkinTrans[i], c);
                }
            }
        }

        bool _showParticle = true;
        /// <summary>
        /// Applies to every loaded part, then to every direct child of the Body's Mouse, Shoulder
        /// and Weapon slots, which also covers objects that are not parts of this skin.
        /// </summary>
        public void SetParticleShow(bool show)
        {
            _showParticle = show;
            int i;
            for (i = 0; i < (int)SkinComponentsType.Count; ++i)
            {
                if (arrSkinTrans[i] != null)
                {
                    SetTansformParticleShow(arrSkinTrans[i], show);
                }
            }
            // Without a Body model there are no slots to walk, so only the parts above were
            // changed.
            if (arrSkinTrans[(int)SkinComponentsType.Body] == null)
            {
                return;
            }
            Transform body = arrSkinTrans[(int)SkinComponentsType.Body];
            // The slot list is rebuilt on every call.
            SlotTool.Slot[] arr = new SlotTool.Slot[]{
                SlotTool.Slot.Mouse,
                SlotTool.Slot.Shoulder,
                SlotTool.Slot.Weapon
            };
            Transform t = null;
            for (i = 0; i < arr.Length; ++i)
            {
                t = SlotTool.FindSlotTransform(body, arr[i]);
                if (t == null)
                {
                    continue;
                }
                for (int j = 0; j < t.childCount; ++j)
                {
                    SetTansformParticleShow(t.GetChild(j), show);
                }
            }
        }

        /// <summary>
        /// Picks the player the same way as CheckAnimation, so the clip is known to exist before
        /// its length is read. It returns 0 when the clip is missing.
        /// </summary>
        public float GetClipLength(string animationName, SkinComponentsType type = SkinComponentsType.Count)
        {
            if (CheckAnimation(animationName, type))
            {
                AnimationPlayer animationGroup;
                if (type != SkinComponentsType.Count && arrAnimationPlayer[(int)type] != null)
                {
                    animationGroup = arrAnimationPlayer[(int)type];
                }
                else
                {
                    animationGroup = mainAnimationPlayer;
                }
                return animationGroup.GetClipLength(animationName);
            }
            return 0f;
        }

        /// <summary>
        /// Same test as HasSkin: true only once a Transform is installed.
        /// </summary>
        public bool IsLoaded(SkinComponentsType type)
        {
            return this.arrSkinTrans[(int)type] != null;
        }

        /// <summary>
        /// Replaces any earlier callback; only one listener is kept.
        /// </summary>
        public void SetChangeCallback(Action<int, object> action)
        {
            changeCallback = action;
        }

        /// <summary>
        /// Body and Mount can never be hidden per part. Hiding unloads the Transform but keeps the
        /// path; showing reloads from that path unless the whole skin is hidden.
        /// </summary>
        public void HideSkinPart(SkinComponentsType type, bool isHide)
        {
            if (type == SkinComponentsType.Body || type == SkinComponentsType.Mount)
            {
                return;
            }
            if (isHide)
            {
                if (!_hidePartTrans.Contains(type))
                {
                    _hidePartTrans.Add(type);
                }
                // Only the Transform is released: parts on its slots are not moved, and Assemble
                // does not run.
                if (arrSkinTrans[(int)type] != null)
                {
                    Unload(type, arrSkinTrans[(int)type]);
                    arrSkinTrans[(int)type] = null;
                    if (changeCallback != null)
                    {
                        changeCallback(EntitySkin.SkinT, type);
                    }
                }
                return;
            }
            // Removing the hide mark is not enough on its own; the Load below brings the model
            // back.
            if (_hidePartTrans.Contains(type))
            {
                _hidePartTrans.Remove(type);
            }
            // Load still runs when a Transform is already present, and its callback then replaces
            // it (state 3).
            if (!hideTransform && arrSkinResPath[(int)type] != null)
            {
                Load(type, arrSkinResPath[(int)type]);
            }
        }

        /// <summary>
        /// Setting the same value again does nothing. True unloads every Transform, false starts
        /// async reloads of every recorded, non-hidden path.
        /// </summary>
        public bool hideTransform
        {
            get { return this._hideTransform; }
            set
            {
                if (this._hideTransform == value)
                {
                    return;
                }
                this._hideTransform = value;
                if (this._hideTransform)
                {
                    UnloadAllTransform();
                }
                else
                {
                    ReloadAllTransform();
                }
            }
        }

        /// <summary>
        /// Paths, animation players and sub-skin entries stay as they are; only Transforms are
        /// released, so ReloadAllTransform can bring them back.
        /// </summary>
        void UnloadAllTransform()
        {
            BeforeDisassemble();
            Disassemble();
            for (int i = 0; i < (int)SkinComponentsType.Count; ++i)
            {
                var type = (SkinComponentsType)i;
                if (arrSkinTrans[i] != null)
                {
                    Unload(type, arrSkinTrans[i]);
                    if (changeCallback != null)
                    {
                        changeCallback(EntitySkin.SkinT, type);
                    }
                }
                // Cleared even when already null, so no Transform survives a whole-skin hide.
                arrSkinTrans[i] = null;
            }
            // With the Body gone, ResetShadow falls back to GetShadowTransform() and the HUD slot
            // becomes null.
            ResetShadow();
            ResetHudSlot();
        }

        /// <summary>
        /// Each part reloads asynchronously. Assemble refuses to run until the Body callback has
        /// installed a Body, and parts are attached as later callbacks arrive.
        /// </summary>
        void ReloadAllTransform()
        {
            for (int i = 0; i < (int)SkinComponentsType.Count; ++i)
            {
                var type = (SkinComponentsType)i;
                if (arrSkinResPath[(int)type] != null && !_hidePartTrans.Contains(type))
                {                        
                    Load(type, arrSkinResPath[(int)type]);
                }
            }
        }

        /// <summary>
        /// The player used by Play and by the default lookups. In this class it is always the
        /// Body's player or null.
        /// </summary>
        public AnimationPlayer mainAnimationPlayer
        {
            get
            {
                return _mainAnimationPlayer;
            }
        }
        protected AnimationPlayer _mainAnimationPlayer;
        /// <summary>
        /// Only a Body change can move the main player; subclasses may choose another part.
        /// </summary>
        protected virtual void ResetMainAnimationPlayer(SkinComponentsType changeType)
        {
            if (changeType != SkinComponentsType.Body)
            {
                return;
            }
            if (arrAnimationPlayer[(int)changeType] != null)
            {
                _mainAnimationPlayer = arrAnimationPlayer[(int)changeType];
            }
            else
            {
                _mainAnimationPlayer = null;
            }
        }
        /// <summary>
        /// 设置动画
        /// </summary>
        /// <param name="type"></param>
        private void SetupAnimationPlayer(SkinComponentsType type)
        {
            // Creates a player the first time a part's model has an Animation component,
            // re-initializes it on each later load, and drops it when the part has no model or no
            // Animation.
            if (!available)
            {
                return;
            }
            bool hasAnimation = false;
            if (arrSkinTrans[(int)type] != null)
            {
                Animation animation = arrSkinTrans[(int)type].GetComponent<Animation>();
                if (animation != null)
                {
                    AnimationPlayer animationGroup = arrAnimationPlayer[(int)type];
                    // The main player is re-chosen only when a player is created or dropped;
                    // re-initializing keeps the same object, so mainAnimationPlayer stays valid.
                    if (animationGroup == null)
                    {
                        animationGroup = new AnimationPlayer();
                        arrAnimationPlayer[(int)type] = animationGroup;
                        ResetMainAnimationPlayer(type);
                    }
                    animationGroup.Initialize(animation);
                    hasAnimation = true;
                }
            }
            // Reached when a part is unloaded or its new model has no Animation. Dropping the
            // Body's player leaves mainAnimationPlayer null.
            if (!hasAnimation && arrAnimationPlayer[(int)type] != null)
            {
                arrAnimationPlayer[(int)type] = null;
                ResetMainAnimationPlayer(type);
            }
        }

        /// <summary>
        /// Passed to changeCallback for removals outside Load; its value 1 matches Load's "removed"
        /// state.
        /// </summary>
        const int SkinT = 1;
    }
}
