/*
 * Shows a temporary pet in a popup: Open stores the pet and task ids in static fields, then either
 * opens the scene or re-shows an existing one. On load the panel clears running task data, opens
 * the talk camera, looks up the pet and two tasks, and draws the title, the tips and a rotatable
 * model. Dragging spins the model, the close button or background closes the scene, and
 * OnPreDestroy closes the camera, unloads the model and executes the current main task.
 */
using Common;
using UnityEngine;
using UniScene;
using Database;

/// <summary>
/// 显示临时宠物界面
/// </summary>
public class ShowPetPanel : UIScene
{
    Transform m_Offset;
    Transform m_petModel;
    Transform m_petDrag;
    GameObject m_CloseBtn;
    GameObject closeBg;
    UILabel m_hightPetLab;

    EntitySkin m_roleSkinUi;
    private UILabel tips;

    /// <summary>
    /// Static so Open can set them before OnUIResLoaded reads them; taskID needs at least two
    /// entries, since indexes 0 and 1 are read.
    /// </summary>
    private static int petID;
    private static int[] taskID;
    private Cfgpet cfgPet;
    private Cfgtask cfgTask;
    /// <summary>
    /// Task whose name is placed into the tips text.
    /// </summary>
    private Cfgtask cfgFinishTask;
    public static ShowPetPanel Open(int _petID, int[] _taskID)
    {
        petID = _petID;
        taskID = _taskID;
        ShowPetPanel panel = UIManager.Instance.FindUISceneByType<ShowPetPanel>();
        if (panel == null)
        {
            panel = UIManager.Instance.OpenScene<ShowPetPanel>("UI/Panel/ShowPetPanel/ShowPetPanel"
                , true, true);
        }
        else
        {
            // An existing panel is re-shown; OnUIResLoaded does not run again, so the stored
            // ids are re-read here.
            panel.rootGameObject.SetActive(true);
            panel.cfgTask = Cfgtask.Get(taskID[0]);
            panel.cfgPet = Cfgpet.Get(petID);
            panel.cfgFinishTask = Cfgtask.Get(taskID[1]);
            if (panel.m_hightPetLab != null && panel.cfgPet != null && panel.cfgTask != null && panel.cfgFinishTask != null)
            {
                panel.ShowLabel();
                panel.ShowPetModel();
            }
        }
        return panel;
    }
    protected override void OnUIResLoaded()
    {
        // Running task data is cleared while the panel is open; OnPreDestroy executes the current
        // main task again.
        TaskManager.GetInstance().ClearTaskRunningData();//关闭任务的显示
        UIManager.Instance.OpenCamera(Common.CameraType.TalkCamera);
        m_Offset = rootTransform.Find("Offset");
        m_petModel = m_Offset.Find("Pet/PetModel");
        m_petDrag = m_Offset.Find("Pet/Drag");
        m_CloseBtn = rootTransform.Find("Offset/Pet/CloseBtn").gameObject;
        m_hightPetLab = m_Offset.Find("Pet/Tittle/Label").GetComponent<UILabel>();
        tips = m_Offset.Find("Pet/tips").GetComponent<UILabel>();
        closeBg = m_Offset.Find("Pet/Bg").gameObject;
        // The background and the close button share one handler that closes this scene.
        UIEventListener.Get(closeBg).onClick =
           UIEventListener.Get(m_CloseBtn).onClick = delegate(GameObject o)
           {
               UIManager.Instance.CloseScene(this);
           };
        UIEventListener.Get(m_petDrag.gameObject).onDrag = OnDragWhirl;
        cfgTask = Cfgtask.Get(taskID[0]);
        cfgPet = Cfgpet.Get(petID);
        cfgFinishTask = Cfgtask.Get(taskID[1]);
        // If any config is missing, the labels and the model are left empty.
        if (cfgPet == null || cfgTask == null || cfgFinishTask == null)
        {
            return;
        }
        ShowLabel();
        ShowPetModel();
    }

    private void ShowLabel()
    {
        // The title is the pet name followed by a localized suffix.
        m_hightPetLab.text =cfgPet.PetName+ Locale.TextManager.GetText_S(Locale.TextDef.temporarypettitle);
        tips.text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.temporarypetstring), cfgFinishTask.name);
    }

    private void ShowPetModel()
    {
        // The previous model is unloaded first, so re-showing through Open does not leave two
        // skins loaded.
        if (m_roleSkinUi != null)
        {
            EntitySkinManager.Instance.UnLoad(m_roleSkinUi);
            m_roleSkinUi = null;
        }
        m_roleSkinUi = EntitySkinManager.Instance.NewEntitySkin<EntitySkin>(0, LayerUtils.UIRole, false);
        // A showmodel of 0 selects the pet model; any other value selects the mount model.
        string modelPath = cfgPet.showmodel == 0 ? cfgPet.modelPath : cfgPet.mountModelPath;
        if (cfgPet != null)
        {
            m_roleSkinUi.SetSkinPath(SkinComponentsType.Body, modelPath);
        }

        if (m_roleSkinUi != null && m_roleSkinUi.root != null)
        {
            // The scale is 15 times UIModelScale, so 0.2 gives a local scale of 3; the model is
            // turned -140 degrees around Y.
            float addScale = 15 * cfgPet.UIModelScale;
            m_petModel.localScale = addScale * Vector3.one;
            m_petModel.localRotation = Quaternion.Euler(0, -140, 0);
            // The skin root is parented under PetModel and reset so that it takes that node's
            // scale and rotation.
            m_roleSkinUi.root.parent = m_petModel;
            UnityUtils.Reset(m_roleSkinUi.root);
            m_roleSkinUi.Play("idle", WrapMode.Loop, true, 0.2f);
            // The title colour follows the pet's quality.
            Color c = Goods.GoodsValue.GetTipsNameColor(cfgPet.Petquality);
            m_hightPetLab.color = c;
        }
    }

    void OnDragWhirl(GameObject go, Vector2 m)
    {
        if (m_roleSkinUi != null && m_roleSkinUi.root != null)
        {
            // A horizontal drag turns the model about Y by -m.x degrees, so a drag of 10 to the
            // right turns it by -10 degrees.
            m_roleSkinUi.root.transform.Rotate(0, -m.x, 0);
        }
    }
    protected override void OnPreDestroy()
    {
        if (UIManager.Instance != null)
        {
            UIManager.Instance.CloseCamera(Common.CameraType.TalkCamera);
        }
        if (m_roleSkinUi != null)
        {
            EntitySkinManager.Instance.UnLoad(m_roleSkinUi);
            m_roleSkinUi = null;
        }
        // Resumes the main task whose running data was cleared on load.
        if (TaskManager.GetInstance().CurMainTask!=null)
        {
            TaskManager.GetInstance().CurMainTask.Execute();
        }
       
    }

}
