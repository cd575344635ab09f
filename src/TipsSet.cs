/*
 * Places a tips widget beside an anchor object in the top UI camera's screen space. It goes below
 * the anchor's bottom edge and to its left, or to its right when there is no room on the left.
 * Without an anchor it uses the point 85% across and 70% up the viewport. Without the camera it
 * does nothing.
 */
using Common;
using UnityEngine;

public class TipsSet
{
    public static void SetPos(GameObject posObj, Transform setTrs, UIWidget widget, GameObject changePosObj = null)
    {

        Camera cameraUiTop = UIManager.Instance.CameraUITop;
        if (cameraUiTop == null)
        {
            return;
        }
        float invScale = 1f / CommonHelper.UIHelps.activeScale;
        Vector3 screenPos;
        float posHeight = 0f;
        float posWidth = 0f;
        if (posObj == null)
        {
            screenPos = cameraUiTop.ViewportToScreenPoint(new Vector3(0.85f, 0.7f, 0f));
        }
        else
        {
            UIWidget posWidget = posObj.GetComponent<UIWidget>();
            if (posWidget)
            {
                screenPos = cameraUiTop.WorldToScreenPoint(posObj.transform.position);
                posHeight = posWidget.height * invScale;
                posWidth = posWidget.width * invScale;
            }
            else
            {
                screenPos = cameraUiTop.WorldToScreenPoint(posObj.transform.position);
            }
        }
        float tipsHeight = widget.height * invScale;
        // If the tip would run below the screen, its y is raised to its own height. For example,
        // an anchor bottom at 60 with a 300-high tip gives y 300.
        if (IsTipsPanelHeightOutOfScreen(screenPos.y - posHeight / 2f, tipsHeight))
        {
            screenPos.y = tipsHeight;
        }
        else
        {
            screenPos.y -= posHeight / 2f;
        }
        float tipsWidth = (widget.width-10) * invScale;
        if (IsTipsPanelWidthOutOfScreen(screenPos.x - posWidth / 2f, tipsWidth))
        {
            screenPos.x += (tipsWidth + posWidth) / 2f;
        }
        else
        {
            screenPos.x -= (tipsWidth + posWidth) / 2f;
        }
        // widget.height is an int, so this halves by integer division: 333 gives 166.
        float y = widget.height / 2;
        setTrs.position = cameraUiTop.ScreenToWorldPoint(screenPos);
        setTrs.localPosition = new Vector3(setTrs.localPosition.x, setTrs.localPosition.y, -800f);
        if (changePosObj != null)
        {
            // With changePosObj, the tip goes to a fixed local spot, and an EquipTips on that
            // object has its offset moved beside it. Without an EquipTips component, only the tip
            // moves.
            setTrs.localPosition = new Vector3(-278f, y, -800f);
            EquipTips equipTips = changePosObj.GetComponent<EquipTips>();
            if (equipTips == null)
            {
                return;
            }
            equipTips._rootTransform.Find("Anchor/Offset").localPosition = new Vector3(150f, y, -800f);
        }
    }
    private static bool IsTipsPanelHeightOutOfScreen(float tipsPosy, float tipsHeight)
    {
        return tipsPosy - tipsHeight < 0;
    }
    private static bool IsTipsPanelWidthOutOfScreen(float tipsPosX, float tipsWidth)
    {
        return tipsPosX - tipsWidth < 0;
    }
}
