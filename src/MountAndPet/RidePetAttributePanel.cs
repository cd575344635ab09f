using UnityEngine;
using Common;

namespace MountAndPet
{
    /// <summary>
    /// The pet attribute screen that the state button of the pet screen opens
    /// (UI/Panel/MountAndPet/RidePetAttributePanel); its close button closes it.
    /// </summary>
    public class RidePetAttributePanel : UIScene
    {
        public const string ViewPath = "UI/Panel/MountAndPet/RidePetAttributePanel";

        public static RidePetAttributePanel Open()
        {
            return UIManager.Instance.OpenScene<RidePetAttributePanel>(ViewPath, true, false);
        }

        protected override void OnUIResLoaded()
        {
            base.OnUIResLoaded();
            UIEventListener.Get(rootTransform.Find("Anchor/BtnClose").gameObject).onClick = go => UIManager.Instance.CloseScene(this, true);
        }
    }
}
