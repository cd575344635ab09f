/*
 * Drives the home layout editor: a build mode with a furniture list, a grid cursor, direction and
 * rotate buttons, and Set, Apply, Delete and Choice buttons. OnUIResLoaded wires the buttons and
 * registers two callbacks on FurnitureDataManager: one for furniture found under the cursor, one
 * for the save result. Set enters build mode and creates the cursor; pressing it again requests a
 * save, and OnSaveResult leaves build mode only on success. Clicking a list item creates furniture
 * at the cursor cell, Apply fixes it in place, and Choice takes over furniture the cursor reports.
 * m_controlFurn, mirrored into FurnitureManager.m_curContrlFurniture, is the piece being moved.
 */
using System;
using Common;
using Game.UI;
using UnityEngine;
using Furniture;

public class FurniturePanel : UIScene
{
    private UniScene.BaseScene m_scene;

    private int m_homeSize;//家园大小
    private int m_unitlength;//家园格子长度

    private FurnitureBase m_controlFurn;//当前选中的家具
    private FurnitureBase m_curSelectFurn;//点击选中家具但并没有放置上去的

    /// <summary>
    /// Grid cursor that exists only in build mode. ChangeForBuild creates it; OnSaveResult or
    /// OnPreDestroy releases it.
    /// </summary>
    private FurnitureCursor m_cursor;
    /// <summary>
    /// Direction of the held or last clicked move button; OnPressDir sets it back to None on
    /// release.
    /// </summary>
    private MoveDir m_moveDir;
    private Transform m_buildTrans;
    private TweenPosition m_tweenPos;
    private Transform m_setBtn;
    private UILabel m_setBtnLab;//保存家园初始化时间按钮;布置
    private Transform m_applyBtn;
    private Transform m_deleteBtn;
    private Transform m_choiceBtn;
    private Transform m_rotateBtn;

    private UIPanel m_panel;
    private UIGrid m_grid;
    private Transform m_clone;

    //物件移动方向按钮（四个方向）
    private Transform m_moveBtnLeft;
    private Transform m_moveBtnRight;
    private Transform m_moveBtnTop;
    private Transform m_moveBtnDown;

    private float m_timer = 0f;//长按 时间
    private Vector2 m_dragVec = Vector2.zero;
    private Vector3 m_moveVec = Vector3.zero;
    private Vector3 m_dragCameraPos = Vector3.zero;

    private Furniture.FurnitureDataManager m_dataManager;
    private Furniture.FurnitureManager m_manager;

    /// <summary>
    /// True while a direction button is held down.
    /// </summary>
    private bool isDriPress;

    /// <summary>
    /// Reactivates an existing instance, so repeated calls return the same panel instead of opening
    /// another.
    /// </summary>
    public static FurniturePanel Open()
    {
        FurniturePanel scene = Common.UIManager.Instance.FindUISceneByType<FurniturePanel>();
        if (scene == null)
        {
            scene = Common.UIManager.Instance.OpenScene<FurniturePanel>("UI/Panel/FurniturePanel/FurniturePanel");
        }
        else
        {
            scene.rootGameObject.SetActive(true);
        }
        return scene;
    }

    public static void Close()
    {
        FurniturePanel scene = Common.UIManager.Instance.FindUISceneByType<FurniturePanel>();
        if (scene != null)
        {
            Common.UIManager.Instance.CloseScene(scene);
        }
    }

    protected override void OnUIResLoaded()
    {
        m_dataManager = Furniture.FurnitureDataManager.Instance;
        m_manager = Furniture.FurnitureManager.Instance;
        m_scene = WorldState.activeScene;

        m_homeSize = m_dataManager.m_homeSize;
        m_unitlength = 4;

        m_buildTrans = _rootTransform.FindChild("Bottom/Build");
        // The build area stays hidden until ChangeForBuild shows it.
        m_buildTrans.gameObject.SetActive(false);
        m_tweenPos = m_buildTrans.GetComponent<TweenPosition>();
        m_panel = _rootTransform.FindChild("Bottom/Build/Panel").GetComponent<UIPanel>();
        m_clone = _rootTransform.FindChild("Bottom/Build/Clone");
        m_grid = _rootTransform.FindChild("Bottom/Build/Panel").GetComponent<UIGrid>();

        m_setBtn = _rootTransform.FindChild("Bottom/Set");
        m_setBtnLab = m_setBtn.FindChild("Label").GetComponent<UILabel>();
        UIEventListener.Get(m_setBtn.gameObject).onClick = OnClickSet;

        m_applyBtn = _rootTransform.FindChild("Bottom/Apply");
        UIEventListener.Get(m_applyBtn.gameObject).onClick = OnClickApply;

        m_deleteBtn = _rootTransform.FindChild("Bottom/Delete");
        UIEventListener.Get(m_deleteBtn.gameObject).onClick = OnClickDelete;
        m_deleteBtn.gameObject.SetActive(false);

        m_choiceBtn = _rootTransform.FindChild("Bottom/Choice");
        UIEventListener.Get(m_choiceBtn.gameObject).onClick = OnClickChoice;
        m_choiceBtn.gameObject.SetActive(false);

        m_rotateBtn = _rootTransform.FindChild("Bottom/Build/rotate");
        UIEventListener.Get(m_rotateBtn.gameObject).onClick = OnClickRotate;

        m_moveBtnLeft = _rootTransform.FindChild("Bottom/Build/Driction/Left");
        m_moveBtnRight = _rootTransform.FindChild("Bottom/Build/Driction/Right");
        m_moveBtnTop = _rootTransform.FindChild("Bottom/Build/Driction/Top");
        m_moveBtnDown = _rootTransform.FindChild("Bottom/Build/Driction/Down");

        // Each direction button carries its MoveDir as its parameter, which OnClickDri and
        // OnPressDir read back.
        UIEventListener.Get(m_moveBtnLeft.gameObject).parameter = MoveDir.Left;
        UIEventListener.Get(m_moveBtnRight.gameObject).parameter = MoveDir.Right;
        UIEventListener.Get(m_moveBtnTop.gameObject).parameter = MoveDir.Up;
        UIEventListener.Get(m_moveBtnDown.gameObject).parameter = MoveDir.Down;

        UIEventListener.Get(m_moveBtnLeft.gameObject).onClick = OnClickDri;
        UIEventListener.Get(m_moveBtnRight.gameObject).onClick = OnClickDri;
        UIEventListener.Get(m_moveBtnTop.gameObject).onClick = OnClickDri;
        UIEventListener.Get(m_moveBtnDown.gameObject).onClick = OnClickDri;

        UIEventListener.Get(m_moveBtnLeft.gameObject).onPress = OnPressDir;
        UIEventListener.Get(m_moveBtnRight.gameObject).onPress = OnPressDir;
        UIEventListener.Get(m_moveBtnTop.gameObject).onPress = OnPressDir;
        UIEventListener.Get(m_moveBtnDown.gameObject).onPress = OnPressDir;

        // Cleared first so this handler is the only one on the tween.
        m_tweenPos.onFinished.Clear();
        EventDelegate.Add(m_tweenPos.onFinished, delegate()
        {
            switch (m_tweenPos.direction)
            {
                case AnimationOrTween.Direction.Reverse: break;
                case AnimationOrTween.Direction.Forward: break;
            }//switch
        });

        // The data manager calls these back: the first when the cursor finds or loses furniture,
        // the second when a save request completes.
        m_dataManager.CursorFindFurniture = GetFurnitureByCursor;
        m_dataManager.GetSaveResult = OnSaveResult;
    }

    protected override void OnStart()
    {
        InitFurniture();
        InitPanel();
    }

    /// <summary>
    /// Counts hold time only in build mode while a direction button is held, starting again from
    /// zero each time it passes 2 seconds. OnClickDri also resets it.
    /// </summary>
    public override void OnUpdate()
    {
        if (m_manager.Building)
        {
            if (isDriPress)
            {
                m_timer += Time.deltaTime;
                if (m_timer > 2f)
                {
                    Debug.LogError(m_moveDir);
                    m_timer = 0f;
                }
            }
        }
    }

    /// <summary>
    /// Hands the cursor back to the data manager so it does not outlive the panel, then drops all
    /// references.
    /// </summary>
    protected override void OnPreDestroy()
    {
        if (m_cursor != null)
        {
            m_dataManager.UnloadCursor(m_cursor);
        }
        m_controlFurn = null;
        m_curSelectFurn = null;
        m_cursor = null;
    }

    private void InitFurniture()
    {
    }

    public bool PreRoleMove(Vector2 pos)
    {
        return true;
    }

    private void InitPanel()
    {
        UpdateItemPanel();
    }

    //更新物品列表
    private void UpdateItemPanel()
    {
        var furn = Database.Cfghome_furniture.GetAll();
        for (var i = 0; i < furn.Length; i++)
        {
            if (furn[i].type != 5)//5暂时为温度计类型 (客户端排除)
            {
                // Each entry is a copy of the Clone template, named by id, labelled "id_type_name"
                // and carrying its config row for OnFurnItemClick.
                var go = NGUITools.AddChild(m_panel.gameObject, m_clone.gameObject);
                go.name = furn[i].id.ToString();
                go.transform.FindChild("Name").GetComponent<UILabel>().text = furn[i].id + "_" + furn[i].type + "_" + furn[i].name;
                UIEventListener.Get(go).parameter = furn[i];
                UIEventListener.Get(go).onClick = OnFurnItemClick;
            }
        }

        // Lays out the grid once all entries have been added.
        m_grid.Reposition();
    }

    private void FurnSkinMove(MoveDir dir)
    {
        // With a controlled piece that has a skin, the furniture and cursor move together, both
        // passing false. Otherwise only the cursor moves, passing true. Both use m_moveDir, which
        // callers set first.
        if (m_controlFurn != null && m_controlFurn.m_skin != null)
        {
            m_controlFurn.UpdatePos(m_moveDir, false);
            m_cursor.UpdatePos(m_moveDir, false);
        }
        else
        {
            m_cursor.UpdatePos(m_moveDir, true);
        }
    }

    /// <summary>
    /// Entering flips Building from false to true, since OnClickSet passes !Building, then shows
    /// the build area with a cursor on the centre cell. Leaving only requests a save. OnSaveResult
    /// flips Building back on success, so a failed save keeps the editor in build mode.
    /// </summary>
    private void ChangeForBuild(bool isBuild)
    {
        m_tweenPos.enabled = true;
        if (isBuild)
        {
            m_manager.Building = !m_manager.Building;
            m_buildTrans.gameObject.SetActive(true);
            m_tweenPos.PlayForward();
            m_setBtnLab.text = "保存方案！";

            m_cursor = m_dataManager.CreateFurnitureCursor(m_dataManager.GetCenterCell(2), null);//默认地板
        }
        else
        {
            m_dataManager.ReqSaveFurnitureInfo();
        }
    }

    private void OnFurnItemClick(GameObject go)
    {
        var furn = UIEventListener.Get(go).parameter as Database.Cfghome_furniture;
        if (furn == null)
        {
            return;
        }

        // Ids 0 and 1 skip the stock check.
        if (furn.id != 0 && furn.id != 1)
        {
            // Stock is the backpack count minus the entries with this id in m_tmpAddList. Example:
            // with 3 owned and 3 listed, 3 - 3 = 0, and the click is refused.
            var totalNums = Goods.BackpackInfoManager.GetItemNum(0, furn.id);
            var attachNums = 0;
            for (var i = 0; i < m_dataManager.m_tmpAddList.Count; i++)
            {
                if (m_dataManager.m_tmpAddList[i].m_id == furn.id)
                {
                    attachNums++;
                }
            }

            if ((totalNums - attachNums) <= 0)
            {
                Debug.Log("当前背包里面没有此家具！");
                return;
            }
        }

        // A piece that is still being placed and is not in the house list is discarded when
        // another item is picked. A piece already in the house is simply let go.
        if (m_controlFurn != null && m_controlFurn.m_skin != null && !m_dataManager.m_houseFurnitureList.Contains(m_controlFurn))
        {
            m_dataManager.UnloadFurniture(m_controlFurn);
            m_curSelectFurn = null;
        }

        m_controlFurn = null;
        m_manager.m_curContrlFurniture = null;

        // Type 1 is passed as true and type 2 as false. These change the surface and return
        // without creating a piece or using the cursor.
        if (furn.type == 1 || furn.type == 2)//当前地板或者 墙类型
        {
            m_dataManager.RefreshFloorOrWall(furn.type == 1, furn.id);
            return;
        }

        CellData cell = null;
        var bol = true;
        // Without a cursor there is no cell, so nothing is created.
        cell = m_cursor != null ? m_cursor.m_mainCell : null;//cursor current mainCell

        if (m_cursor != null)
        {
            // The config type is cast directly to FurniturePutType for the cell check. On failure
            // the cursor is reset to its cell and nothing is created.
            if (!m_dataManager.CanPutFurnitureIntoCurCell(m_cursor.m_mainCell, (FurniturePutType)(furn.type)))
            {
                m_cursor.ResetCursorToCell(cell);
                Debug.Log("当前类型家具不能放在此格子");
                bol = false;
            }
        }
       
        // cell is only non-null when a cursor exists, so m_cursor can be used inside.
        if (cell != null)
        {
            if (bol)
            {
                m_controlFurn = m_dataManager.CreateFurniture(furn.id, PelnoTra.LPersistentData.lpRoleId, 0, 0, cell);
                if (m_controlFurn != null)
                {
                    // Moves the cursor onto the new piece's main cell with the piece attached.
                    m_cursor.ResetCursorToCell(m_controlFurn.m_mainCell, m_controlFurn);
                    m_manager.m_curContrlFurniture = m_controlFurn;
                    m_curSelectFurn = m_controlFurn;

                    m_deleteBtn.gameObject.SetActive(true);
                    m_rotateBtn.gameObject.SetActive(m_controlFurn.Part == 2);//双格旋转按钮
                    m_setBtn.gameObject.SetActive(false);//放置新家具时隐藏布置/保存按钮
                }
            }
        }
    }

    private void OnClickSet(GameObject go)
    {
        ChangeForBuild(!m_manager.Building);
    }

    private void OnClickApply(GameObject go)
    {
        // Nothing happens unless a piece is under control.
        if (m_controlFurn != null)
        {
            if (CheckCanPut())
            {
                // Pieces already in the house are recorded in m_tmpChangeList. The Contains check
                // keeps one entry when the same piece is applied twice.
                if (m_dataManager.m_houseFurnitureList.Contains(m_controlFurn) && !m_dataManager.m_tmpChangeList.Contains(m_controlFurn))
                {
                    m_dataManager.m_tmpChangeList.Add(m_controlFurn);
                }

                m_controlFurn.OnFurniturePut();

                // Read before m_controlFurn is cleared, so the cursor stays where the piece was
                // put, now with no piece attached.
                var prevMainCell = m_controlFurn.m_mainCell;
                m_controlFurn = null;
                m_manager.m_curContrlFurniture = null;
                m_cursor.ResetCursorToCell(prevMainCell);

                m_setBtn.gameObject.SetActive(true);//显示布置/保存按钮
            }
            else
            {
                Debug.Log("此处无法放置");
            }
        }
    }

    //检测是否可以放置（多格子家具检测）
    private bool CheckCanPut()
    {
        // Every cell the piece covers must accept it: one refusal fails the whole placement, and
        // an empty cell list passes.
        for (var i = 0; i < m_controlFurn.m_cellList.Count; i++)
        {
            if (!m_controlFurn.m_cellList[i].CheckCanPutInCurCell(m_controlFurn))
            {
                return false;
            }
        }
        return true;
    }

    private void OnClickRotate(GameObject go)
    {
        if (m_controlFurn != null)
        {
            // Only pieces with Part 2 rotate. Each click adds 90 to Direction, and the cursor then
            // recomputes its cell list for the new footprint.
            if (m_controlFurn.Part == 2)
            {
                m_controlFurn.Direction += 90;
                m_cursor.UpdateCellList();
            }
        }
    }

    private void OnClickDri(GameObject go)
    {
        m_moveDir = (MoveDir)UIEventListener.Get(go).parameter;
        FurnSkinMove(m_moveDir);

        // Restarts the hold timer used in OnUpdate.
        m_timer = 0f;
    }

    /// <summary>
    /// bol is true on press and false on release.
    /// </summary>
    private void OnPressDir(GameObject go, bool bol)
    {
        if (bol)
        {
            isDriPress = true;
            m_moveDir = (MoveDir)UIEventListener.Get(go).parameter;
        }
        else
        {
            isDriPress = false;
            m_moveDir = MoveDir.None;
        }
    }

    /// <summary>
    /// Stores the found piece as the Choice button's parameter so OnClickChoice can take it over. A
    /// null result hides Choice and Delete.
    /// </summary>
    private void GetFurnitureByCursor(FurnitureBase furn)
    {
        if (furn != null)
        {
            Debug.Log(furn.m_id);
            m_choiceBtn.gameObject.SetActive(true);
            UIEventListener.Get(m_choiceBtn.gameObject).parameter = furn;

            m_deleteBtn.gameObject.SetActive(true);
            m_curSelectFurn = furn;
        }
        else
        {
            m_choiceBtn.gameObject.SetActive(false);

            m_deleteBtn.gameObject.SetActive(false);
            m_curSelectFurn = null;
        }
    }

    private void OnClickDelete(GameObject go)
    {
        //常规选中家具
        if (m_curSelectFurn != null)
        {
            m_deleteBtn.gameObject.SetActive(false);
            // Works on the selected piece whether it is new or already in the house; the cursor
            // stays on its main cell afterwards.
            m_dataManager.UnloadFurniture(m_curSelectFurn);
            m_curSelectFurn = null;
            m_cursor.ResetCursorToCell(m_cursor.MainCell);
            m_controlFurn = null;
            m_setBtn.gameObject.SetActive(true);//显示布置/保存按钮
        }
    }

    //选择家具
    private void OnClickChoice(GameObject go)
    {
        // Reads back the piece stored by GetFurnitureByCursor.
        var furn = UIEventListener.Get(go).parameter as FurnitureBase;
        if (furn == null)
        {
            return;
        }

        m_controlFurn = furn;
        if (m_controlFurn != null)
        {
            m_cursor.ResetCursorToCell(m_controlFurn.m_mainCell, m_controlFurn);
            m_manager.m_curContrlFurniture = m_controlFurn;
            m_curSelectFurn = m_controlFurn;

            m_deleteBtn.gameObject.SetActive(true);
            m_rotateBtn.gameObject.SetActive(m_controlFurn.Part == 2);
        }
        m_choiceBtn.gameObject.SetActive(false);
    }

    /// <summary>
    /// On success, Building is flipped back, the build area slides out, and the cursor is released.
    /// All selection state and the Delete and Choice buttons are cleared too. noChange only
    /// suppresses the success log. On failure nothing is reset, and build mode continues.
    /// </summary>
    private void OnSaveResult(bool isSuccess, bool noChange)
    {
        if (isSuccess)
        {
            m_manager.Building = !m_manager.Building;
            m_tweenPos.PlayReverse();
            m_setBtnLab.text = "布置家园！";
            m_dataManager.UnloadCursor(m_cursor);
            m_cursor = null;
            m_controlFurn = null;
            m_curSelectFurn = null;
            m_deleteBtn.gameObject.SetActive(false);
            m_choiceBtn.gameObject.SetActive(false);

            if (!noChange)
            {
                Debug.Log("保存成功");
            }
        }
        else
        {
            Debug.Log("保存失败！");
        }
    }
}
