using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniScene
{
    /// <summary>
    /// Plays the animations of one skin part (a model's Animation component): play with a wrap
    /// mode, cross fade and speed, ask what plays, and scale the playing speed
    /// (SetCurrentSpeed multiplies the clip's play speed, baseSpeed).
    /// </summary>
    public class AnimationPlayer
    {
        public Animation m_animation;
        string m_current;
        float m_playSpeed = 1f;
        float m_speedScale = 1f;

        /// <summary>Speed the current clip was started with.</summary>
        public float baseSpeed { get { return m_playSpeed; } }

        public AnimationCullingType cullingType
        {
            get { return m_animation != null ? m_animation.cullingType : AnimationCullingType.AlwaysAnimate; }
            set { if (m_animation != null) m_animation.cullingType = value; }
        }

        public void Initialize(Animation animation)
        {
            m_animation = animation;
            m_current = null;
            m_playSpeed = 1f;
            m_speedScale = 1f;
        }

        public bool HasClip(string name)
        {
            return m_animation != null && !string.IsNullOrEmpty(name) && m_animation[name] != null;
        }

        public AnimationState GetAnimationState(string name)
        {
            return HasClip(name) ? m_animation[name] : null;
        }

        public float GetClipLength(string name)
        {
            AnimationState st = GetAnimationState(name);
            return (st != null && st.clip != null) ? st.clip.length : 0f;
        }

        /// <summary>Plays `name`; false when the model has no such clip.</summary>
        public bool Play(string name, WrapMode wrapMode = WrapMode.Default, bool crossFade = true, float fadeLength = 0.2f, float speed = 1f, float normalizedTime = 0f)
        {
            AnimationState st = GetAnimationState(name);
            if (st == null)
                return false;
            st.wrapMode = wrapMode;
            st.speed = speed * m_speedScale;
            st.normalizedTime = normalizedTime;
            m_animation.Play(name);
            m_current = name;
            m_playSpeed = speed;
            return true;
        }

        public bool IsPlaying()
        {
            return m_animation != null && m_animation.isPlaying;
        }

        public bool IsPlaying(string name)
        {
            return m_animation != null && m_animation.IsPlaying(name);
        }

        /// <summary>The clip playing now, or null.</summary>
        public string GetCurrentPlayingAnimation()
        {
            return (m_current != null && IsPlaying(m_current)) ? m_current : null;
        }

        /// <summary>Scales the speed of what plays now and of what will play.</summary>
        public void SetCurrentSpeed(float scale)
        {
            m_speedScale = scale;
            AnimationState st = m_current != null ? GetAnimationState(m_current) : null;
            if (st != null)
                st.speed = m_playSpeed * scale;
        }

        /// <summary>Shows the current clip at `normalizedTime` (0 start, 1 end).</summary>
        public void SampleAnimation(float normalizedTime)
        {
            AnimationState st = m_current != null ? GetAnimationState(m_current) : null;
            if (st != null)
            {
                st.normalizedTime = normalizedTime;
                m_animation.Sample();
            }
        }

        public void Stop()
        {
            if (m_animation != null)
                m_animation.Stop();
            m_current = null;
        }
    }
}
