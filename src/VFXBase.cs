using System;
using System.Collections.Generic;
using UnityEngine;
using UniScene;

/// <summary>
/// A visual effect instance on a prefab that VFXManager loads, ticks and unloads. Each instance
/// has an id unique among the live effects (VFXManager gives a recycled instance a new one with
/// ReGenInstId). Play starts it; it plays for its life time (looping effects until Finish) and
/// then reports VFXState.Finished, upon which VFXManager unloads it. Scale and speed can be
/// changed while it plays.
/// </summary>
public class VFXBase : MonoBehaviour
{
    private static uint s_nextId = 1;

    /// <summary>Seconds an effect plays before it finishes by itself; 0 or less loops.</summary>
    public float lifeTime = 3f;

    public uint id;
    public IVFXStateListener listener;
    /// <summary>The renderers of the effect (UI render queues are set on them).</summary>
    public Renderer[] m_renderers;

    private bool m_playing;
    private bool m_finished;
    private float m_time;
    private float m_speedScale = 1f;
    private Vector3 m_originalScale = Vector3.one;
    private bool m_scaleKept;

    /// <summary>Finished once the effect has run its life time or was finished.</summary>
    public VFXState state
    {
        get { return m_finished ? VFXState.Finished : VFXState.Playing; }
    }

    public VFXBase()
    {
        id = s_nextId++;
    }

    protected virtual void Awake()
    {
        KeepScale();
        m_renderers = GetComponentsInChildren<Renderer>(true);
    }

    private void KeepScale()
    {
        if (m_scaleKept)
            return;
        m_scaleKept = true;
        m_originalScale = transform.localScale;
    }

    /// <summary>Gives the effect a new id, unique among the live effects.</summary>
    public void ReGenInstId()
    {
        id = s_nextId++;
    }

    /// <summary>
    /// Starts the effect from its beginning: shows it, plays its animations and its particle
    /// systems (when asked) and restarts its time when reset is set.
    /// </summary>
    public virtual void Play(bool playAnimation, bool playParticles, bool reset)
    {
        KeepScale();
        gameObject.SetActive(true);
        m_finished = false;
        m_playing = true;
        if (reset)
            m_time = 0f;
        if (playAnimation)
        {
            Animation[] animations = GetComponentsInChildren<Animation>(true);
            for (int i = 0; i < animations.Length; i++)
            {
                animations[i].Play();
            }
        }
        if (playParticles)
        {
            ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>(true);
            for (int i = 0; i < particles.Length; i++)
            {
                particles[i].Play();
            }
        }
    }

    /// <summary>Advances the effect's time; it finishes when its life time is over.</summary>
    public virtual void Tick(float deltaTime)
    {
        if (!m_playing || m_finished)
            return;
        m_time += deltaTime * m_speedScale;
        if (lifeTime > 0f && m_time >= lifeTime)
            Finish(false);
    }

    /// <summary>
    /// Ends the effect; immediately hides it at once, else it is left to VFXManager's unloading.
    /// </summary>
    public virtual void Finish(bool immediately)
    {
        m_playing = false;
        m_finished = true;
        if (immediately && gameObject != null)
            gameObject.SetActive(false);
    }

    /// <summary>Puts the effect back to the scale it was made with.</summary>
    public void ResetScale()
    {
        KeepScale();
        transform.localScale = m_originalScale;
    }

    /// <summary>Scales the effect to a size (times its own scale).</summary>
    public void SetScaleSize(float size)
    {
        KeepScale();
        transform.localScale = m_originalScale * size;
    }

    /// <summary>Plays the effect faster or slower.</summary>
    public void SetSpeedScale(float speedScale)
    {
        m_speedScale = speedScale <= 0f ? 1f : speedScale;
    }

    /// <summary>Turns the effect to face a point.</summary>
    public void SetLookAt(Vector3 position)
    {
        transform.LookAt(position);
    }
}
