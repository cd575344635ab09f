using UnityEngine;

/// <summary>
/// The game camera: follows its target (the local player, or a point the home builder moves)
/// from a distance and pitch that depend on the view kind (2D, 3D, 3D plus, or the views of the
/// home, date games and boss fights), turned by the map's yaw. The camera object, the main camera
/// (which the scene and the HUD read), is made on first use and kept across scenes. While frozen
/// (isFreez) or during a transfer (IsTransform) it stays where it is.
/// </summary>
public class CameraControl : MonoBehaviour
{
    private static CameraControl s_instance;

    public static CameraControl Instance
    {
        get
        {
            if (s_instance == null)
            {
                GameObject go = new GameObject("Main Camera");
                go.tag = "MainCamera";
                Object.DontDestroyOnLoad(go);
                Camera cam = go.AddComponent<Camera>();
                s_instance = go.AddComponent<CameraControl>();
                s_instance.mainCamera = cam;
                s_instance.transMainCamera = go.transform;
            }
            return s_instance;
        }
    }

    public Camera mainCamera;
    public Transform transMainCamera;
    public Transform targetTransform;
    public bool isFreez;
    public bool IsTransform;

    private ViewType m_viewType = ViewType.VIEW_3D;
    private float m_yaw;
    private float m_yawMove;
    private float m_pitch;
    private float m_distance;
    private float m_targetPitch;
    private float m_targetDistance;
    private bool m_tweening;

    /// <summary>Tween speed toward a new pitch and distance, per second.</summary>
    private const float TweenSpeed = 4f;

    /// <summary>The view kind; setting it makes the camera move to that view's pitch and distance.</summary>
    public ViewType curViewType
    {
        get { return m_viewType; }
        set
        {
            m_viewType = value;
            GetViewSetting(value, out m_targetPitch, out m_targetDistance);
            m_tweening = true;
        }
    }

    private static void GetViewSetting(ViewType type, out float pitch, out float distance)
    {
        switch (type)
        {
            case ViewType.VIEW_2D: pitch = 50f; distance = 14f; break;
            case ViewType.VIEW_3D_PLUS: pitch = 20f; distance = 9f; break;
            case ViewType.VIEW_FURNITURE: pitch = 40f; distance = 12f; break;
            case ViewType.VIEW_FURNITURE_BUILDING: pitch = 60f; distance = 18f; break;
            case ViewType.VIEW_DATE_POOL: pitch = 45f; distance = 16f; break;
            case ViewType.VIEW_DATE_BOX: pitch = 55f; distance = 15f; break;
            case ViewType.VIEW_BOSS_MODE: pitch = 35f; distance = 16f; break;
            default: pitch = 30f; distance = 11f; break;
        }
    }

    /// <summary>The map's camera yaw and how far the player may turn it; immediately skips the tween.</summary>
    public void InitializeFromConfig(float yaw, bool immediately, float yawMove)
    {
        m_yaw = yaw;
        m_yawMove = yawMove;
        GetViewSetting(m_viewType, out m_targetPitch, out m_targetDistance);
        if (immediately)
        {
            EndTween();
        }
        else
        {
            m_tweening = true;
        }
    }

    /// <summary>
    /// Goes back to the view kind's pitch and distance at once; modifyTimeScale also puts the
    /// game speed back to normal.
    /// </summary>
    public void ResetViewSetting(bool modifyTimeScale = true)
    {
        GetViewSetting(m_viewType, out m_targetPitch, out m_targetDistance);
        EndTween();
        if (modifyTimeScale)
        {
            Time.timeScale = 1f;
        }
    }

    /// <summary>Whether a boss fight still wants the boss view: the target is in combat.</summary>
    public bool CheckBossMode()
    {
        PelnoTra.LocalPlayer lp = PelnoTra.LPersistentData.localPlayer;
        return lp != null && lp.props != null && lp.props.IsInCombatState();
    }

    /// <summary>Leaves the boss view for the view the player chose (3D unless set otherwise).</summary>
    public void ClearBossView()
    {
        curViewType = (ViewType)PlayerPrefs.GetInt("ViewType", (int)ViewType.VIEW_3D);
    }

    /// <summary>Ends any running view tween at its end values.</summary>
    public void EndTween()
    {
        m_pitch = m_targetPitch;
        m_distance = m_targetDistance;
        m_tweening = false;
        Follow();
    }

    /// <summary>
    /// Looks for a yaw, within the map's allowed turn, from which the target is seen; with no
    /// scene geometry to hit, the map's yaw itself is kept.
    /// </summary>
    public void SearchNotHitYaw()
    {
        if (targetTransform == null)
        {
            return;
        }
        float best = m_yaw;
        for (float delta = 0f; delta <= m_yawMove; delta += 15f)
        {
            if (!Blocked(m_yaw + delta)) { best = m_yaw + delta; break; }
            if (!Blocked(m_yaw - delta)) { best = m_yaw - delta; break; }
        }
        m_yaw = best;
        Follow();
    }

    private bool Blocked(float yaw)
    {
        Vector3 eye = EyePosition(yaw);
        Vector3 target = targetTransform.position;
        return Physics.Linecast(target, eye);
    }

    private Vector3 EyePosition(float yaw)
    {
        Quaternion rot = Quaternion.Euler(m_pitch, yaw, 0f);
        return targetTransform.position + rot * new Vector3(0f, 0f, -m_distance);
    }

    private void Follow()
    {
        if (targetTransform == null || transMainCamera == null || isFreez || IsTransform)
        {
            return;
        }
        transMainCamera.position = EyePosition(m_yaw);
        transMainCamera.rotation = Quaternion.Euler(m_pitch, m_yaw, 0f);
    }

    private void LateUpdate()
    {
        if (m_tweening)
        {
            float t = Mathf.Clamp01(Time.deltaTime * TweenSpeed);
            m_pitch = Mathf.Lerp(m_pitch, m_targetPitch, t);
            m_distance = Mathf.Lerp(m_distance, m_targetDistance, t);
            if (Mathf.Abs(m_pitch - m_targetPitch) < 0.01f && Mathf.Abs(m_distance - m_targetDistance) < 0.01f)
            {
                EndTween();
            }
        }
        Follow();
    }

    private void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
        }
    }
}
