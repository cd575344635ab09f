using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A paged panel: its DragableObject children are pages side by side. Dragging moves the pages
/// with the finger; on release a drag past a quarter page flips to the next or previous page
/// (the pages tween), a shorter one springs back.
/// </summary>
public class DragablePanel : MonoBehaviour
{
    public enum DirOfDrag
    {
        Horizonal,
        Vertical,
    }

    public DirOfDrag DirectionOfDrag = DirOfDrag.Horizonal;

    /// <summary>
    /// True while pages spring or tween.
    /// </summary>
    public bool Moving;

    /// <summary>
    /// Cleared when a flip starts; the first page to finish its flip changes the shown index
    /// and sets it again, so one flip counts once.
    /// </summary>
    public bool Lock = true;

    private int m_showIndex;
    private float m_dragged;
    private bool m_pressed;

    public int showIndex
    {
        get { return m_showIndex; }
    }

    public delegate void OnShowIndexChanged(int index);

    public OnShowIndexChanged onShowIndexChanged;

    private List<DragableObject> Pages()
    {
        return new List<DragableObject>(GetComponentsInChildren<DragableObject>());
    }

    public void Press(bool pressed)
    {
        if (pressed)
        {
            if (Moving)
            {
                return;
            }
            m_pressed = true;
            m_dragged = 0f;
            return;
        }
        if (!m_pressed)
        {
            return;
        }
        m_pressed = false;
        List<DragableObject> pages = Pages();
        if (pages.Count == 0)
        {
            return;
        }
        float pageSize = DirectionOfDrag == DirOfDrag.Horizonal ? pages[0].width : pages[0].height;
        int dir = 0;
        if (pageSize > 0f && Mathf.Abs(m_dragged) > pageSize / 4f)
        {
            dir = m_dragged > 0f ? 1 : -1;
            int next = m_showIndex - dir;
            if (next < 0 || next >= pages.Count)
            {
                dir = 0;
            }
        }
        for (int i = 0; i < pages.Count; i++)
        {
            if (dir == 0)
            {
                pages[i].SpringBegin();
            }
            else
            {
                pages[i].TweenPosBegin(dir);
            }
        }
        m_pendingDir = dir;
    }

    private int m_pendingDir;

    /// <summary>
    /// Moves the pages by the current touch's drag along the panel's direction.
    /// </summary>
    public void Drag()
    {
        if (!m_pressed || UICamera.currentTouch == null)
        {
            return;
        }
        Vector2 delta = UICamera.currentTouch.delta;
        float d = DirectionOfDrag == DirOfDrag.Horizonal ? delta.x : delta.y;
        m_dragged += d;
        List<DragableObject> pages = Pages();
        for (int i = 0; i < pages.Count; i++)
        {
            Vector3 pos = pages[i].transform.localPosition;
            if (DirectionOfDrag == DirOfDrag.Horizonal)
            {
                pos.x += d;
            }
            else
            {
                pos.y += d;
            }
            pages[i].transform.localPosition = pos;
        }
    }

    /// <summary>
    /// A flip finished: the shown page index moves one page the other way of the drag.
    /// </summary>
    public void ChangeShowIndex()
    {
        if (Lock)
        {
            return;
        }
        Lock = true;
        m_showIndex -= m_pendingDir;
        m_pendingDir = 0;
        if (onShowIndexChanged != null)
        {
            onShowIndexChanged(m_showIndex);
        }
    }
}
