using System;
using System.Collections.Generic;
using UnityEngine;
using UniScene;

/// <summary>Life of an effect: loaded, playing, finishing (fading out), finished (to unload).</summary>
public enum VFXState
{
    None,
    Playing,
    Finishing,
    Finished,
}

/// <summary>Told when an effect changes state.</summary>
public interface IVFXStateListener
{
    void OnVFXStateChanged(VFXBase vfx, VFXState state);
}

/// <summary>
/// An effect instance (a pooled prefab with this component). VFXManager gives it an id,
/// ticks it and unloads it once finished. It plays for `duration` seconds (looping effects, and
/// those whose prefab saves a duration of 0 or less, until Finish), at a speed and size scale.
/// </summary>
public class VFXBase : MonoBehaviour
{
    static uint s_nextId = 1;

    uint m_id;
    VFXState m_state = VFXState.None;
    float m_time;
    bool m_loop;
    float m_speedScale = 1f;
    float m_scaleSize = 1f;
    Vector3 m_baseScale = Vector3.one;

    /// <summary>
    /// Seconds a non-looping effect plays; 0 or less (as its prefab's view saves it) plays until
    /// its owner finishes or unloads it.
    /// </summary>
    public float duration = 2f;
    public IVFXStateListener listener;
    public Action<VFXBase> onFinish;

    public uint id
    {
        get
        {
            if (m_id == 0) m_id = s_nextId++;
            return m_id;
        }
    }

    public VFXState state { get { return m_state; } }
    public float speedScale { get { return m_speedScale; } }
    public float scaleSize { get { return m_scaleSize; } }
    public bool loop { get { return m_loop; } }

    /// <summary>Takes a new id (the pooled object is reused for another effect).</summary>
    public void ReGenInstId()
    {
        m_id = s_nextId++;
    }

    public void SetSpeedScale(float scale)
    {
        m_speedScale = scale <= 0 ? 1f : scale;
    }

    public void SetScaleSize(float size)
    {
        m_scaleSize = size;
        transform.localScale = m_baseScale * size;
    }

    /// <summary>Puts the scale back to the effect's own scale times its size.</summary>
    public void ResetScale()
    {
        transform.localScale = m_baseScale * m_scaleSize;
    }

    /// <summary>Turns the effect to look at `pos`.</summary>
    public void SetLookAt(Vector3 pos)
    {
        transform.LookAt(pos);
    }

    /// <summary>
    /// Starts the effect; `loop` keeps it playing until Finish, `restart` rewinds one already
    /// playing, `activate` shows its game object (false plays it hidden, as its owner shows it).
    /// </summary>
    public virtual void Play(bool loop = false, bool restart = true, bool activate = true)
    {
        m_loop = loop;
        if (restart || m_state != VFXState.Playing)
            m_time = 0f;
        if (activate)
            gameObject.SetActive(true);
        SetState(VFXState.Playing);
    }

    public virtual void Tick(float deltaTime)
    {
        if (m_state != VFXState.Playing)
            return;
        m_time += deltaTime * m_speedScale;
        if (!m_loop && duration > 0f && m_time >= duration)
            Finish(false);
    }

    /// <summary>Ends the effect (at once, or after it fades out: this stand-in has no fade, so both end now).</summary>
    public virtual void Finish(bool immediately = false)
    {
        if (m_state == VFXState.Finished)
            return;
        SetState(VFXState.Finished);
        Action<VFXBase> cb = onFinish;
        onFinish = null;
        if (cb != null)
            cb(this);
    }

    protected void SetState(VFXState s)
    {
        if (m_state == s) return;
        m_state = s;
        if (listener != null)
            listener.OnVFXStateChanged(this, s);
    }

    protected virtual void Awake()
    {
        m_baseScale = transform.localScale;
    }
}

/// <summary>A plain effect played at a place or bound to an object.</summary>
public class VFXffect : VFXBase
{
    /// <summary>The effect's renderers (for the UI render queue).</summary>
    public Renderer[] m_renderers = new Renderer[0];

    protected override void Awake()
    {
        base.Awake();
        m_renderers = GetComponentsInChildren<Renderer>(true);
    }
}

/// <summary>An effect that flies from where it is to a target and finishes on arrival.</summary>
public class VFXMissile : VFXBase
{
    /// <summary>Meters per second.</summary>
    public float speed = 15f;
    Transform m_target;

    public Transform target { get { return m_target; } }

    public void SetTarget(Transform target)
    {
        m_target = target;
    }

    public override void Tick(float deltaTime)
    {
        if (state != VFXState.Playing)
            return;
        if (m_target == null)
        {
            base.Tick(deltaTime);
            return;
        }
        Vector3 to = m_target.position;
        Vector3 d = to - transform.position;
        float step = speed * speedScale * deltaTime;
        if (d.magnitude <= step)
        {
            transform.position = to;
            Finish(false);
        }
        else
        {
            transform.position += d.normalized * step;
            transform.LookAt(to);
        }
    }
}

/// <summary>A beam between two objects (a chain or rope), stretched every tick.</summary>
public class VFXEffectTraction : VFXBase
{
    public enum TractionType
    {
        /// <summary>One path from start to end, any length.</summary>
        OnePath,
        /// <summary>Limited to the maximum line length.</summary>
        Customize,
    }

    TractionType m_type;
    Transform m_from;
    Transform m_to;
    float m_maxLength = float.MaxValue;
    float m_length;

    public TractionType tractionType { get { return m_type; } }

    /// <summary>Current beam length (set 0 to restart it).</summary>
    public float Length
    {
        get { return m_length; }
        set { m_length = value; }
    }

    public void SetTractionType(TractionType type) { m_type = type; }

    public void SetTarget(Transform from, Transform to)
    {
        m_from = from;
        m_to = to;
        ReSetTractionLength();
    }

    public void SetMaxLineLength(float max) { m_maxLength = max; }

    /// <summary>Recomputes the beam from the two ends (clamped to the maximum for Customize).</summary>
    public void ReSetTractionLength()
    {
        if (m_from == null || m_to == null) return;
        float len = Vector3.Distance(m_from.position, m_to.position);
        m_length = m_type == TractionType.Customize ? Mathf.Min(len, m_maxLength) : len;
        transform.position = m_from.position;
        transform.LookAt(m_to.position);
    }

    public override void Tick(float deltaTime)
    {
        base.Tick(deltaTime);
        if (state == VFXState.Playing)
            ReSetTractionLength();
    }
}

namespace UniScene.VFX
{
    /// <summary>
    /// The effects played on one object (an entity's model or a panel): Bind sets the object;
    /// Play loads an effect, places it under the object (or a given parent) and returns its id;
    /// Stop and StopAll unload them.
    /// </summary>
    public class BindVFXContainer
    {
        Transform m_owner;
        readonly List<uint> m_ids = new List<uint>();

        public Transform owner { get { return m_owner; } }
        public int Count { get { return m_ids.Count; } }

        public void Bind(Transform owner)
        {
            m_owner = owner;
        }

        public uint Play(string prefabPath, bool bind, Transform parent = null, Vector3? direction = null, int layer = 0, float speedScale = 1f, float scaleSize = 1f, Vector3? offset = null, bool loadFromPool = true)
        {
            uint id;
            VFXffect vfx = Play<VFXffect>(prefabPath, out id, bind, parent, layer, speedScale, scaleSize, loadFromPool);
            if (vfx == null)
                return 0;
            if (offset.HasValue)
                vfx.transform.localPosition += offset.Value;
            if (direction.HasValue && direction.Value.sqrMagnitude > 1e-6f)
                vfx.transform.rotation = Quaternion.LookRotation(direction.Value);
            return id;
        }

        public T Play<T>(string prefabPath, out uint vfxId, bool bind, Transform parent, int layer, float speedScale = 1f, float scaleSize = 1f, bool loadFromPool = true) where T : VFXBase
        {
            vfxId = 0;
            if (string.IsNullOrEmpty(prefabPath))
                return null;
            T vfx = VFXManager.Instance.LoadVFXSync<T>(prefabPath);
            if (vfx == null)
                return null;
            Transform p = parent != null ? parent : m_owner;
            if (bind && p != null)
            {
                vfx.transform.parent = p;
                vfx.transform.localPosition = Vector3.zero;
                vfx.transform.localRotation = Quaternion.identity;
            }
            else if (p != null)
            {
                vfx.transform.position = p.position;
                vfx.transform.rotation = p.rotation;
            }
            Common.UnityUtils.SetLayerRecursively(vfx.transform, layer);
            vfx.SetSpeedScale(speedScale);
            vfx.SetScaleSize(scaleSize);
            vfx.Play(false, true);
            vfxId = vfx.id;
            m_ids.Add(vfxId);
            return vfx;
        }

        public bool Stop(uint vfxId)
        {
            if (vfxId == 0)
                return false;
            m_ids.Remove(vfxId);
            return VFXManager.Instance.Unload(vfxId);
        }

        public void StopAll()
        {
            List<uint> ids = new List<uint>(m_ids);
            m_ids.Clear();
            for (int i = 0; i < ids.Count; ++i)
                VFXManager.Instance.Unload(ids[i]);
        }
    }
}

/// <summary>The effects of an entity skin: a BindVFXContainer bound to the skin root.</summary>
public class VFXPlayer : MonoBehaviour
{
    readonly UniScene.VFX.BindVFXContainer m_player = new UniScene.VFX.BindVFXContainer();

    public UniScene.VFX.BindVFXContainer player { get { return m_player; } }

    /// <summary>Binds the effects to this object again (after the skin was rebuilt).</summary>
    public void Rebind()
    {
        m_player.Bind(transform);
    }

    public uint Play(string prefabPath, bool bind, Transform parent = null, Vector3? direction = null, int layer = 0, float speedScale = 1f, float scaleSize = 1f, Vector3? offset = null, bool loadFromPool = true)
    {
        if (m_player.owner == null)
            Rebind();
        return m_player.Play(prefabPath, bind, parent, direction, layer, speedScale, scaleSize, offset, loadFromPool);
    }

    public bool Stop(uint vfxId)
    {
        return m_player.Stop(vfxId);
    }

    public void StopAll()
    {
        m_player.StopAll();
    }

    void OnDestroy()
    {
        m_player.StopAll();
    }
}
