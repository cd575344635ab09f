/*
 * Arranges the active children of its object as a carousel. The selected item sits at the centre
 * at full size, and items further away sit out to the sides, raised, smaller and fainter, with
 * lower indices on the left and higher ones on the right. Start builds a table of slot positions
 * and scales and wires drag, press and click on every item; FixedUpdate then moves the items
 * between neighbouring slots while a drag or its follow-through runs. When a move settles, Index
 * changes by one and OnAction reports the new index and item. Spacing, Scale, Index and OnAction
 * must be set before Start runs.
 */
using UnityEngine;
using System.Collections.Generic;
using Common;
using cambrian;

public class WildBossSelectEd : MonoBehaviour
{
    private GameObject rootObj;
    public float spaceH;
    public float spaceW;
    private List<GameObject> StripList = null;
    /// <summary>
    /// Slot table indexed by distance from the selected item: x and y offsets, plus in z the scale
    /// that is also used as alpha.
    /// </summary>
    private List<Vector3> StripVecAndScale = new List<Vector3>();
    public int Index = 0; //选择的Index
    private int m_MaxLayer = 0;
    private bool isDrag = false;
    private bool isRect = false;
    private bool isOnClick = false;
    public float Scale = 1f;
    /// <summary>
    /// Progress of the current one-slot move, from 0 to 1 toward Right and from 0 to -1 toward
    /// Left.
    /// </summary>
    private float m_DragDir = 0f;
    private int ClickIndex = 0;
    /// <summary>
    /// Right moves the selection toward lower indices, Left toward higher ones.
    /// </summary>
    private TransDir m_selectDir;

    private enum TransDir
    {
        None,
        Left,
        Right
    }

    public OnchangeSelect OnAction;

    void OnAwake()
    {

    }

    // Use this for initialization
    void Start()
    {
        rootObj = transform.gameObject;
        int curTransCount = transform.childCount;
        if (curTransCount == 0)
        {
            return;
        }
        StripList = new List<GameObject>();
        for (int i = 0; i < curTransCount; i++)
        {
            // Inactive children are left out, so a hidden template is not part of the carousel.
            if (transform.GetChild(i).gameObject.activeSelf)
            {
                StripList.Add(transform.GetChild(i).gameObject);
                FindChildLayer(transform.GetChild(i));
            }
        }
        if (Index >= StripList.Count)
        {
            Debug.LogError("Index超出了列表长度");
            return;
        }

        // Zero spacing falls back to the first item's collider size, adding a collider if there is
        // none.
        if (spaceW == 0)
        {
            spaceW = StripList[0].RequireComponent<BoxCollider>().size.x;
        }

        if (spaceH == 0)
        {
            spaceH = StripList[0].RequireComponent<BoxCollider>().size.y;
        }

        Vector3 currScale = new Vector4(0, 0, 1); 
        StripVecAndScale = new List<Vector3>();
        for (int i = 0; i < StripList.Count; i++)
        {
            StripVecAndScale.Add(currScale);
            // Each step shrinks by 0.05 × Scale more than the last. With Scale 4, spaceW 700 and
            // spaceH 140, slot 0 is (0, 0, 1), slot 1 is (280, 56, 0.8), slot 2 is (490, 98, 0.6)
            // and slot 3 is (630, 126, 0.4).
            float stepScale = (1 - 1 * 0.05f * (i + 1) * Scale);
            currScale = new Vector3(currScale.x + spaceW / 2 * stepScale, currScale.y + spaceH / 2 * stepScale, stepScale);
        }
        for (int j = 0; j < StripList.Count; j++)
        {
            int id = Mathf.Abs(j - Index);
            // Items below Index go left and items above it go right; the selected item uses slot
            // 0, so its sign does not matter.
            StripList[j].transform.localPosition = new Vector3(StripVecAndScale[id].x * (j - Index > 0 ? 1 : -1), StripVecAndScale[id].y, 0f);
            StripList[j].transform.localScale = Vector3.one * StripVecAndScale[id].z;
            StripList[j].RequireComponent<UIWidget>().alpha = StripVecAndScale[id].z;
            StripList[j].RequireComponent<BoxCollider>();

            //点击事件
            UIEventListener.Get(StripList[j]).onDrag += OnDragSelect;
            UIEventListener.Get(StripList[j]).onClick += OnClickSelect;
            UIEventListener.Get(StripList[j]).onPress += OnPressSelect;
            // The initial selection is reported once, so the owner shows it without user input.
            if (OnAction != null && Index == j)
            {
                OnAction(Index, StripList[Index]);
            }
        }
        // The root listens as well, so drags and presses it receives itself also move the
        // carousel.
        UIEventListener.Get(this.gameObject).onDrag += OnDragSelect;
        UIEventListener.Get(this.gameObject).onPress += OnPressSelect;
    }

    void FixedUpdate()
    {
        // Runs while the pointer is held (isDrag) or while a released drag or a click is finishing
        // (isRect).
        if (isDrag || isRect)
        {
            UpdatePosition();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    void UpdatePosition()
    {
        if (m_selectDir == TransDir.Right)
        {
            for (int i = 0; i < StripList.Count; i++)
            {
                int curId = Mathf.Abs(i - Index);
                int nextId = curId;
                // At Index 0 there is nothing left of the selection, so the items stay put, though
                // progress still runs and the commit below clamps Index at 0.
                if (Index != 0)
                {
                    if (i - Index < 0)
                    {
                        nextId = curId - 1;
                        if (nextId < 0)
                            nextId = 0;
                    }
                    else
                    {
                        nextId = curId + 1;
                        if (nextId >= StripList.Count)
                            nextId = StripList.Count - 1;
                    }
                    // Mathf.Lerp clamps t, so progress past 1 holds each item at its next slot.
                    float x = Mathf.Lerp(StripVecAndScale[curId].x, StripVecAndScale[nextId].x, m_DragDir) * (i - Index < 0 ? -1 : 1);
                    float y = Mathf.Lerp(StripVecAndScale[curId].y, StripVecAndScale[nextId].y, m_DragDir);
                    float scale = Mathf.Lerp(StripVecAndScale[curId].z, StripVecAndScale[nextId].z, m_DragDir);
                    StripList[i].transform.localPosition = new Vector3(x, y, 0);
                    StripList[i].transform.localScale = Vector3.one * scale;
                    StripList[i].RequireComponent<UIWidget>().alpha = scale;
                }
            }

            // A full step commits the move. A drag ends here; a click-driven move resets progress
            // and keeps stepping one slot at a time until Index reaches ClickIndex.
            if (m_DragDir >= 1)
            {
                if (!isOnClick)
                {
                    m_selectDir = TransDir.None;
                    Index--;
                    if (Index < 0) Index = 0;
                    isRect = false;
                    m_DragDir = 0;
                    if (OnAction != null)
                    {
                        OnAction(Index, StripList[Index]);
                    }
                }
                else
                {
                    m_DragDir = 0;
                    Index--;
                    if (Index < 0) Index = 0;
                    if (ClickIndex == Index)
                    {
                        m_selectDir = TransDir.None;
                        isRect = false;
                        isOnClick = false;
                        if (OnAction != null)
                        {
                            OnAction(Index, StripList[Index]);
                        }
                    }
                }
            }
        }
        else if (m_selectDir == TransDir.Left)
        {
            for (int i = 0; i < StripList.Count; i++)
            {
                int currID = Mathf.Abs(i - Index);
                int nextID = currID;
                // Mirror of the Right case: at the last index the items stay put.
                if (Index != StripList.Count - 1)
                {
                    if (i - Index <= 0)
                    {
                        nextID = currID + 1;
                        if (nextID >= StripList.Count)
                            nextID = StripList.Count - 1;
                    }
                    else
                    {
                        nextID = currID - 1;
                        if (nextID < 0)
                            nextID = 0;
                    }
                    float x = Mathf.Lerp(StripVecAndScale[currID].x, StripVecAndScale[nextID].x, Mathf.Abs(m_DragDir)) * (i - Index <= 0 ? -1 : 1);
                    float y = Mathf.Lerp(StripVecAndScale[currID].y, StripVecAndScale[nextID].y, Mathf.Abs(m_DragDir));
                    float scale = Mathf.Lerp(StripVecAndScale[currID].z, StripVecAndScale[nextID].z, Mathf.Abs(m_DragDir));
                    StripList[i].transform.localPosition = new Vector3(x, y, 0);
                    StripList[i].transform.localScale = Vector3.one * scale;
                    StripList[i].RequireComponent<UIWidget>().alpha = scale;
                }
            }

            if (m_DragDir <= -1)
            {
                if (!isOnClick)
                {
                    m_selectDir = TransDir.None;
                    Index++;
                    if (Index >= StripList.Count)
                        Index = StripList.Count - 1;
                    m_DragDir = 0;
                    isRect = false;
                    if (OnAction != null)
                    {
                        OnAction(Index, StripList[Index]);
                    }
                    // Forces full opacity on the newly selected item.
                    StripList[Index].RequireComponent<UIWidget>().alpha = 1;
                }
                else
                {
                    m_DragDir = 0;
                    Index++;
                    if (Index >= StripList.Count)
                        Index = StripList.Count - 1;
                    if (ClickIndex == Index)
                    {
                        m_selectDir = TransDir.None;
                        isRect = false;
                        isOnClick = false;
                        if (OnAction != null)
                        {
                            OnAction(Index, StripList[Index]);
                        }
                        StripList[Index].RequireComponent<UIWidget>().alpha = 1;
                    }
                }

            }
        }

        if (isRect || m_selectDir != TransDir.None)
        {
            if (m_selectDir == TransDir.Right)
            {
                // Each fixed step adds 0.08, so a move passes 1 on its 13th step.
                m_DragDir += 0.08f;
            }
            else if (m_selectDir == TransDir.Left)
            {
                m_DragDir -= 0.08f;
            }
        }
    }
    private void OnDragSelect(GameObject go, Vector2 vc)
    {
        // Drags are ignored while a click-driven move runs.
        if (isOnClick)
        {
            return;
        }
        // Only the drag's direction matters, since the speed of the move is fixed; reversing
        // direction restarts progress from 0.
        if (vc.x > 0)
        {
            m_selectDir = TransDir.Right;
            if (m_DragDir < 0)
            {
                m_DragDir = 0;
            }
        }
        else if (vc.x < 0)
        {
            m_selectDir = TransDir.Left;
            if (m_DragDir > 0)
            {
                m_DragDir = 0;
            }
        }
    }
    private void OnPressSelect(GameObject go, bool bol)
    {
        // Holding marks a drag; releasing switches to follow-through, so the move finishes on its
        // own.
        if (!isOnClick)
        {
            isDrag = bol;
            isRect = !bol;
        }
    }

    public void OnClickSelect(GameObject go)
    {
        // Clicks on the selected item, or on objects outside the list, start nothing.
        if (!StripList.Contains(go))
            return;
        ClickIndex = StripList.IndexOf(go);
        if (ClickIndex > Index)
        {
            isRect = true;
            isOnClick = true;
            m_selectDir = TransDir.Left;
        }
        else if (ClickIndex < Index)
        {
            isRect = true;
            isOnClick = true;
            m_selectDir = TransDir.Right;
        }
    }

    /// <summary>
    /// Walks the whole hierarchy below the item and keeps the highest widget depth in m_MaxLayer.
    /// </summary>
    private void FindChildLayer(Transform trans)
    {
        UIWidget widget = trans.GetComponent<UIWidget>();
        if (widget != null)
        {
            m_MaxLayer = widget.depth > m_MaxLayer ? widget.depth : m_MaxLayer;
        }
        if (trans.childCount == 0)
        {
            return;
        }
        for (int i = 0; i < trans.childCount; i++)
        {
            FindChildLayer(trans.GetChild(i));
        }
    }
}
