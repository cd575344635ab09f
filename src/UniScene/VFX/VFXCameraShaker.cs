/*
 * Offsets a transform's local position by a sum of timed shake tasks. AddTask registers a task
 * and, when it is the first, saves the current local pose. Each LateUpdate evaluates every live
 * task's curve into an offset along the stored local up or right axis or a random direction, adds
 * the sum to the saved position, and drops finished tasks. When the list empties, the axes are
 * recomputed from the transform's world-to-local matrix. Finish(id) ends a task early by pushing
 * its time to the end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniScene.VFX
{
    public class VFXCameraShaker : MonoBehaviour
    {
        private const float DefaultShakeTime = 0.2f;
        private const float DefaultShakePower = 1.0f;

        /// <summary>
        /// The curve makes one full wave over curve time 0 to 1: up to 1 at a quarter, back through
        /// 0 to -1 at three quarters, and ending at 0.
        /// </summary>
        public AnimationCurve m_defaultShakeCurve = new AnimationCurve(new Keyframe[] { 
                                                                                        new Keyframe(0, 0), 
                                                                                       new Keyframe(0.25f, 1),
                                                                                       new Keyframe(0.5f, 0),
                                                                                       new Keyframe(0.75f, -1),
                                                                                       new Keyframe(1, 0)
                                                                   });

        public float m_defaultShakeTime = DefaultShakeTime;
        public float m_power = DefaultShakePower;
        public Type m_defaultShakeType;

        Transform m_transform;
        List<ShakeTask> m_shakeTaskList;

        Vector3 m_worldToLocalDirUp = Vector3.up;
        Vector3 m_worldToLocalDirRight = Vector3.right;

        Vector3 m_oriLocalPosition = Vector3.zero;
        Vector3 m_shakenLocalPosition = Vector3.zero;
        Vector3 m_oriLocalScale = Vector3.one;
        Quaternion m_oriLocalRotation = Quaternion.identity;

        AnimationCurve defaultShakeCurve { get { return m_defaultShakeCurve; } }
        /// <summary>
        /// Returns the time of the last key, so a task's normalized progress maps onto the whole
        /// curve. It falls back to the default shake time when the curve has no keys.
        /// </summary>
        float defaultCurveTime
        {
            get 
            {
                if (m_defaultShakeCurve.length > 0)
                {
                    return m_defaultShakeCurve.keys[m_defaultShakeCurve.length - 1].time;
                }
                else
                {
                    return defaultShakeTime;
                }
            }
        }
        /// <summary>
        /// On read, a negative value is written back as the 0.2 second default.
        /// </summary>
        float defaultShakeTime
        {
            get 
            {
                if (m_defaultShakeTime < 0)
                {
                    m_defaultShakeTime = DefaultShakeTime;
                }
                return m_defaultShakeTime;
            }
        }
        /// <summary>
        /// Follows the same rule as defaultShakeTime: a negative power is replaced with 1 and
        /// stored.
        /// </summary>
        float defaultShakePower
        {
            get
            {
                if (m_power < 0)
                {
                    m_power = DefaultShakePower;
                }
                return m_power;
            }
        }

        public Vector3 localUp { get { return m_worldToLocalDirUp; } }
        public Vector3 localRight { get { return m_worldToLocalDirRight; } }
        /// <summary>
        /// The list is created on first access; LateUpdate reads the field directly and does
        /// nothing while it is null.
        /// </summary>
        List<ShakeTask> shakeTaskList
        {
            get
            {
                if (m_shakeTaskList == null)
                {
                    m_shakeTaskList = new List<ShakeTask>();
                }
                return m_shakeTaskList;
            }
        }

        void Awake()
        {
            m_transform = transform;
        }

        void Reset()
        {
            // MultiplyVector ignores the matrix's translation, so these are world up and right
            // expressed in the transform's local space, with its rotation and scale applied. This
            // relies on Awake having cached m_transform.
            Matrix4x4 worldToLocal = m_transform.worldToLocalMatrix;
            m_worldToLocalDirUp = worldToLocal.MultiplyVector(Vector3.up);
            m_worldToLocalDirRight = worldToLocal.MultiplyVector(Vector3.right);
        }

        void OnStart()
        {
            m_oriLocalPosition = m_transform.localPosition;
            m_oriLocalRotation = m_transform.localRotation;
            m_oriLocalScale = m_transform.localScale;
        }

        void OnFinish()
        {
            Reset();
        }


        /// <summary>
        /// DEBUG -- 未考虑速度和方向的
        /// </summary>
        int AddSimple(Type type)
        {
            UGameConfig config = UGameConfig.Instance;
            ShakeTask task = new ShakeTask(this);
            task.totalTime = m_defaultShakeTime;
            task.type = type;
            task.time = 0f;
            task.totalTime = config.m_cameraShakeTime;
            task.curve = config.m_cameraShakeCurve;
            task.curveTime = config.m_cameraShakeCurveTime;
            task.power = config.m_cameraShakePower;
            return AddTask(task);
        }

        public static bool Enabled = true;

        public bool Finish(int id)
        {
            for (int i = 0; i < shakeTaskList.Count; i++)
            {
                ShakeTask t = shakeTaskList[i];
                // Only an unfinished task with this id is ended; its time is set to the end, so
                // the next LateUpdate removes it. Returns false for unknown or already finished
                // ids.
                if (id == t.instId && !t.HasFinished())
                {
                    t.time = t.totalTime;
                    return true;
                }
            }
            return false;
        }

        public int AddTask(ShakeTask task)
        {
            // GenId keeps an id that is already set, so re-adding the same task object returns the
            // same number. The counter is static, so ids are shared across all shakers.
            int id = task.GenId();
            shakeTaskList.Add(task);
            // The base pose is captured only on the empty-to-one transition, so overlapping shakes
            // share one saved pose and later additions leave it alone.
            if (shakeTaskList.Count == 1)
            {
                OnStart();
            }

            return id;
        }


        void LateUpdate()
        {
            // Task clocks advance by Unity's smoothed frame time, not the raw delta.
            float deltaTime = Time.smoothDeltaTime;
            if (m_shakeTaskList != null && m_shakeTaskList.Count > 0)
            {
                int size = m_shakeTaskList.Count;
                Vector3 pos = Vector3.zero;
                for (int i = 0; i < size; i++)
                {
                    ShakeTask t = m_shakeTaskList[i];
                    if (t.HasFinished())
                    {
                        // A finished task is overwritten by the entry in the current last live
                        // slot, and the live count shrinks. The stale tail is trimmed after the
                        // loop, so no removal shifts elements during iteration.
                        int lastI = size - 1;
                        if (i != lastI)
                        {
                            m_shakeTaskList[i] = m_shakeTaskList[lastI];
                        }
                        size--;
                    }
                    else
                    {
                        Vector3 curPos;
                        t.Update(deltaTime, out curPos);
                        pos += curPos;
                    }
                }
                // Offsets from all active tasks are summed and added to the saved original position,
                // taken again when something else (the camera follow) moved the camera this frame.
                if (m_transform.localPosition != m_shakenLocalPosition)
                    m_oriLocalPosition = m_transform.localPosition;
                m_transform.localPosition = m_shakenLocalPosition = m_oriLocalPosition + pos;

                // Everything past size is either finished or a copy left behind by the swaps.
                int removeCount = m_shakeTaskList.Count - size;
                if (removeCount > 0)
                {
                    m_shakeTaskList.RemoveRange(size, removeCount);
                }

                if (m_shakeTaskList.Count == 0)
                {
                    // Runs only once the last task is gone. That frame's offset sum is zero, so
                    // the saved position has just been written back, and Reset then refreshes the
                    // local axes for the next shake.
                    OnFinish();
                }
            }
        }

        public class ShakeTask
        {
            protected VFXCameraShaker parent;
            internal Type type;
            internal AnimationCurve curve;
            internal float curveTime;
            internal float totalTime;
            internal float time;
            internal int instId;
            internal float power = DefaultShakePower;
            static int _instIdGen;

            public ShakeTask(VFXCameraShaker t)
            {
                parent = t;
            }

            public int GenId()
            {
                if (instId == 0)
                {
                    _instIdGen++;
                    instId = _instIdGen;
                }
                return instId;
            }

            public void Update(float dt, out Vector3 pos)
            {
                // Progress is clamped to 0..1 and scaled to curve time. For example, time 0.05 of
                // totalTime 0.2 with curve time 1 samples 0.25, which on the default curve gives 1
                // times power.
                float t = Mathf.Clamp(time / totalTime, 0, 1) * curveTime;
                float scale = curve.Evaluate(t) * power;
                // Vertical shares Default's value and so uses localUp; Punch and any other value
                // give a zero offset.
                switch (this.type)
                {
                    case Type.Horizontal:
                        pos = scale * parent.localRight;
                        break;
                    case Type.Default:
                        pos = scale * parent.localUp;
                        break;
                    case Type.Random:
                        // A new random direction is drawn each frame, so the curve only sets the
                        // magnitude and its sign does not give a steady axis.
                        pos = scale * UnityEngine.Random.onUnitSphere;
                        break;
                    default:
                        pos = Vector3.zero;
                        break;
                }
                // Time advances after sampling, so the first update samples progress 0.
                time += dt;
            }

            public bool HasFinished()
            {
                return time >= totalTime;
            }

        }

        public enum Type
        {
            Default,
            Vertical = Default,
            Horizontal,
            Random,
            Punch
        }
    }
}
