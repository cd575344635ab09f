using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniScene
{
    /// <summary>What a model's animation events call (the events named in the clips).</summary>
    public interface IAnimEventInterface
    {
        void OnAnimEvent_ActionBegin();
        void OnAnimEvent_ActionEnd();
        void OnAnimEvent_BladeBegin();
        void OnAnimEvent_BladeEnd();
        void OnAnimEvent_CameraShake();
        void OnAnimEvent_Command(string cmd);
        void OnAnimEvent_FootStep();
        void OnAnimEvent_Hit(int index);
        void OnAnimEvent_Missile(int index);
        void OnAnimEvent_MoveBegin();
        void OnAnimEvent_MoveEnd();
        void OnAnimEvent_PlaySFX(string name);
        void OnAnimEvent_PlayVFX(string name, string slot);
        void OnAnimEvent_SetComboState();
    }

    /// <summary>
    /// Receives a model's animation events (Unity calls the methods named by the events on the
    /// model's object) and queues them; HandleEventQueue hands them to the target in order.
    /// </summary>
    public class AnimEventDispatcher : MonoBehaviour
    {
        public IAnimEventInterface target;
        readonly Queue<Action<IAnimEventInterface>> m_queue = new Queue<Action<IAnimEventInterface>>();

        public int pending { get { return m_queue.Count; } }

        void Enqueue(Action<IAnimEventInterface> e) { m_queue.Enqueue(e); }

        public void HandleEventQueue()
        {
            while (m_queue.Count > 0)
            {
                Action<IAnimEventInterface> e = m_queue.Dequeue();
                if (target != null)
                    e(target);
            }
        }

        public void ActionBegin() { Enqueue(t => t.OnAnimEvent_ActionBegin()); }
        public void ActionEnd() { Enqueue(t => t.OnAnimEvent_ActionEnd()); }
        public void BladeBegin() { Enqueue(t => t.OnAnimEvent_BladeBegin()); }
        public void BladeEnd() { Enqueue(t => t.OnAnimEvent_BladeEnd()); }
        public void CameraShake() { Enqueue(t => t.OnAnimEvent_CameraShake()); }
        public void Command(string cmd) { Enqueue(t => t.OnAnimEvent_Command(cmd)); }
        public void FootStep() { Enqueue(t => t.OnAnimEvent_FootStep()); }
        public void Hit(int index) { Enqueue(t => t.OnAnimEvent_Hit(index)); }
        public void Missile(int index) { Enqueue(t => t.OnAnimEvent_Missile(index)); }
        public void MoveBegin() { Enqueue(t => t.OnAnimEvent_MoveBegin()); }
        public void MoveEnd() { Enqueue(t => t.OnAnimEvent_MoveEnd()); }
        public void PlaySFX(string name) { Enqueue(t => t.OnAnimEvent_PlaySFX(name)); }
        public void PlayVFX(string arg)
        {
            string[] p = (arg ?? string.Empty).Split(',');
            string name = p[0];
            string slot = p.Length > 1 ? p[1] : string.Empty;
            Enqueue(t => t.OnAnimEvent_PlayVFX(name, slot));
        }
        public void SetComboState() { Enqueue(t => t.OnAnimEvent_SetComboState()); }
    }

    /// <summary>
    /// Cached parts of a model prefab: its main renderers, particle systems, animation and
    /// interaction slots. particleDensity scales how many particles all models emit.
    /// </summary>
    public class ModelInfoCache : MonoBehaviour
    {
        public static float particleDensity = 1f;

        public Renderer[] m_mainRenderers = new Renderer[0];
        public ParticleSystem[] m_particleSystems = new ParticleSystem[0];
        public Animation m_animation;
        public Transform[] m_subSlots = new Transform[0];

        void Awake()
        {
            Reset();
        }

        /// <summary>Collects the parts again from the object's children.</summary>
        public void Reset()
        {
            m_mainRenderers = GetComponentsInChildren<Renderer>(true);
            m_particleSystems = GetComponentsInChildren<ParticleSystem>(true);
            m_animation = GetComponentInChildren<Animation>();
        }
    }

    public static class MathUtils
    {
        public static T Max<T>(T a, T b) where T : IComparable<T>
        {
            return a.CompareTo(b) >= 0 ? a : b;
        }

        public static ModelLODLevel Max(ModelLODLevel a, ModelLODLevel b)
        {
            return (int)a >= (int)b ? a : b;
        }
    }
}

namespace PelnoTra
{
    /// <summary>The scene's effects root (the scene's particle systems, their LOD and density; see global SceneVFXRoot).</summary>
    public class SceneVFXRoot : global::SceneVFXRoot
    {
    }

    /// <summary>Frames per second, measured over the last second.</summary>
    public class FPSCounter : MonoBehaviour
    {
        public static float fps = 30f;
        float m_time;
        int m_frames;

        void Update()
        {
            m_frames++;
            m_time += Time.unscaledDeltaTime;
            if (m_time >= 1f)
            {
                fps = m_frames / m_time;
                m_frames = 0;
                m_time = 0f;
            }
        }
    }

    /// <summary>The low-health screen effect on the camera.</summary>
    public class DyingEffect : MonoBehaviour
    {
        public float intensity;
    }

    /// <summary>Grass bending where the entity walks; the grass is art, nothing bends here.</summary>
    public class OnHitGrass : MonoBehaviour
    {
    }

    /// <summary>Destroys its object after `lifeTime` seconds.</summary>
    public class AutoDestory : MonoBehaviour
    {
        public float lifeTime = 3f;
        float m_time;

        void Update()
        {
            m_time += Time.deltaTime;
            if (m_time >= lifeTime)
                Destroy(gameObject);
        }
    }

    /// <summary>Camera moves played by transformations.</summary>
    public static class CameraMotion
    {
        public static int motionCount;

        /// <summary>Pushes the camera in and back (counted; the camera follows its target).</summary>
        public static void DoMotionMove()
        {
            motionCount++;
        }
    }

    /// <summary>Animation event constants.</summary>
    public static class Anim_Event
    {
        public enum Slot
        {
            Head = (int)UniScene.SlotTool.Slot.Hat,
            Body = (int)UniScene.SlotTool.Slot.Body,
            HUD = (int)UniScene.SlotTool.Slot.HUD,
        }
    }

    /// <summary>The player's touches on the scene.</summary>
    public static class PlayerInput
    {
        /// <summary>Asked with the touched screen point before the player walks there; true takes the touch and keeps the player still.</summary>
        public static Func<Vector2, bool> preRoleMoveCall;

        /// <summary>
        /// A touch on a scene object: an entity's object (npc, gather object, player, monster)
        /// becomes the clicked object of the player's blackboard, which selects it; any other
        /// object is a ground point the player walks to. False when there is no local player.
        /// </summary>
        public static bool Touch(GameObject go)
        {
            Scene scene = WorldState.activeScene;
            PlayerBT.Blackboard bb = LPersistentData.backboard;
            if (go == null || scene == null || bb == null || scene.GetLocalPlayer() == null)
                return false;
            UniScene.Entity hit = null;
            scene.entities.ForEach((ulong code, UniScene.Entity e) =>
            {
                if (hit == null && e.gameObject != null && go.transform.IsChildOf(e.gameObject.transform))
                    hit = e;
            });
            if (hit != null)
            {
                bb.Write_ObjectSelected(hit);
                return true;
            }
            Vector3 screen = scene.camera.WorldToScreenPoint(go.transform.position);
            if (preRoleMoveCall == null || !preRoleMoveCall(new Vector2(screen.x, screen.y)))
                bb.Write_MoveTo(go.transform.position);
            return true;
        }
    }
}

/// <summary>Guild constants.</summary>
public static class GuildConstant
{
    public enum E_GuildMapDayOrNight
    {
        E_GMDN_DAY = 0,
        E_GMDN_NIGHT = 1,
    }
}

/// <summary>Render texture helpers.</summary>
public static class GraphicsUtils
{
    public static RenderTexture lastTarget;
    public static Material lastMaterial;

    /// <summary>Draws `mat` into `target`. Nothing is drawn here (no renderer): the pair is kept as the last one drawn.</summary>
    public static void Blit(RenderTexture target, Material mat)
    {
        lastTarget = target;
        lastMaterial = mat;
    }
}

namespace UniSound
{
    public enum ChannelPlayType
    {
        Once,
        Loop,
        BGM,
    }

    /// <summary>The loaded sound clips; _loader loads a clip asynchronously (set by the sound buffer).</summary>
    public static class SoundBank
    {
        public static Action<string, Action<AudioClip>> _loader;
        static readonly Dictionary<string, AudioClip> s_clips = new Dictionary<string, AudioClip>();

        public static void Load(string path, Action<AudioClip> done)
        {
            AudioClip c;
            if (s_clips.TryGetValue(path, out c))
            {
                if (done != null) done(c);
                return;
            }
            if (_loader == null)
            {
                if (done != null) done(null);
                return;
            }
            _loader(path, clip =>
            {
                if (clip != null) s_clips[path] = clip;
                if (done != null) done(clip);
            });
        }

        /// <summary>Drops the loaded clips (the scene changes).</summary>
        public static void CheckAndUnloadBufferClip()
        {
            s_clips.Clear();
        }
    }
}

/// <summary>Settings of the game's look: curves (camera shake waves) by id.</summary>
public class UGameConfig : MonoBehaviour
{
    static UGameConfig s_instance;

    public static UGameConfig Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<UGameConfig>();
                if (s_instance == null)
                    s_instance = new GameObject("[UGameConfig]").AddComponent<UGameConfig>();
            }
            return s_instance;
        }
    }

    /// <summary>The default camera shake: seconds, curve, curve length and strength.</summary>
    public float m_cameraShakeTime = 0.5f;
    public AnimationCurve m_cameraShakeCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f));
    public float m_cameraShakeCurveTime = 0.5f;
    public float m_cameraShakePower = 0.3f;

    public List<AnimationCurve> curves = new List<AnimationCurve>();
    public List<float> curveTimes = new List<float>();

    /// <summary>Curve `id`; a linear fall from 1 to 0 when the config has none.</summary>
    public AnimationCurve GetCurve(int id)
    {
        if (id >= 0 && id < curves.Count && curves[id] != null)
            return curves[id];
        return new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f));
    }

    /// <summary>Length in seconds of curve `id` (1 by default).</summary>
    public float GetCurveTime(int id)
    {
        if (id >= 0 && id < curveTimes.Count)
            return curveTimes[id];
        return 1f;
    }
}
