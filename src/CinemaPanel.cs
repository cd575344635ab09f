/*
 * On-screen layer for a playing cutscene: its skip controls stop the current cutscene through
 * CinemaManager, and through ICinemaPanel it hands out the caption label, a side button and
 * per-actor speech bubbles and expression animations. Bubbles and expressions are clones of
 * template objects found in OnUIResLoaded, kept one per actor in dictionaries until they are
 * destroyed.
 */
using UnityEngine;
using CinemaDirectorExtern;
using System.Collections.Generic;
using Common;

public class CinemaPanel : UIScene, ICinemaPanel
{
    /// <summary>
    /// Looks up the listener on each access; null if the button has no UIEventListener component.
    /// </summary>
    public UIEventListener CinemaUIButton { get { return mCinemaUIButton.GetComponent<UIEventListener>(); } }

    private Transform mSkipBtn;
    private Transform mCinemaUIButton;
    private UILabel mBubble;
    private UISpriteAnimation mExpression;
    private Dictionary<GameObject, UILabel> mBubbleDic;
    private Dictionary<GameObject, UISpriteAnimation> mExpressionDic;


    public static CinemaPanel Open()
    {
        CinemaPanel panel = UIManager.Instance.FindUISceneByType<CinemaPanel>();
        if (panel == null)
            panel = UIManager.Instance.OpenScene<CinemaPanel>("UI/Panel/Cinema/UICinemaPanel", false, true);
        return panel;
    }

    public static void Close()
    {
        CinemaPanel panel = UIManager.Instance.FindUISceneByType<CinemaPanel>();
        if (panel != null)
            UIManager.Instance.CloseScene(panel);
    }

    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();

        mSkipBtn = rootTransform.FindChild("TopRight/Sprite").GetComponent<Transform>();
        Transform search = rootTransform.FindChild("TopRight/SpriteLabel").GetComponent<Transform>();

        mCinemaUIButton = rootTransform.FindChild("Left/Button").GetComponent<Transform>();

        mBubble = rootTransform.FindChild("Center/Bubble").GetComponent<UILabel>();

        mExpression = rootTransform.FindChild("Center/Expression").GetComponent<UISpriteAnimation>();

        // The skip sprite and its label both stop the cutscene, so a tap on either one works.
        if (mSkipBtn)
        {
            UIEventListener.Get(mSkipBtn.gameObject).ClearAll();
            UIEventListener.Get(mSkipBtn.gameObject).onClick = (go) => {
                CinemaManager.Instance.SkipCurrentCinema(); };
        }

        if (search)
        {
            UIEventListener.Get(search.gameObject).ClearAll();
            UIEventListener.Get(search.gameObject).onClick = (go) => {
                CinemaManager.Instance.SkipCurrentCinema(); };
        }

        // These are created only here, so the Create and Destroy methods require the UI resources
        // to be loaded first.
        mBubbleDic = new Dictionary<GameObject, UILabel>();
        mExpressionDic = new Dictionary<GameObject, UISpriteAnimation>();
    }

    /// <summary>
    /// Returns the actor's existing bubble, or clones the template under the same parent and keeps
    /// it hidden until the caller shows it; null for a null actor.
    /// </summary>
    public UILabel CreateBubble(GameObject actor)
    {
        if (actor == null)
        {
            return null;
        }

        if (mBubbleDic.ContainsKey(actor))
        {
            return mBubbleDic[actor];
        }

        UILabel _singel = UnityEngine.Object.Instantiate(mBubble);
        _singel.transform.parent = mBubble.transform.parent;
        _singel.gameObject.SetActive(false);

        mBubbleDic.Add(actor, _singel);

        return _singel;
    }


    /// <summary>
    /// Returns false when the actor is null or has no bubble; otherwise destroys the clone and
    /// forgets the actor.
    /// </summary>
    public bool DestoryBubble(GameObject actor)
    {
        if (actor == null)
        {
            return false;
        }

        if (!mBubbleDic.ContainsKey(actor))
        {
            return false;
        }

        UnityEngine.Object.Destroy(mBubbleDic[actor].gameObject);

        mBubbleDic.Remove(actor);

        return true;
    }

    /// <summary>
    /// Follows the same scheme as CreateBubble, but for expression animations.
    /// </summary>
    public UISpriteAnimation CreateExpression(GameObject actor)
    {
        if (actor == null)
        {
            return null;
        }

        if (mExpressionDic.ContainsKey(actor))
        {
            return mExpressionDic[actor];
        }

        UISpriteAnimation _singel = UnityEngine.Object.Instantiate(mExpression);
        _singel.transform.parent = mExpression.transform.parent;
        _singel.gameObject.SetActive(false);

        mExpressionDic.Add(actor, _singel);

        return _singel;
    }


    public bool DestoryExpression(GameObject actor)
    {
        if (actor == null)
        {
            return false;
        }

        if (!mExpressionDic.ContainsKey(actor))
        {
            return false;
        }

        UnityEngine.Object.Destroy(mExpressionDic[actor].gameObject);

        mExpressionDic.Remove(actor);

        return true;
    }


    /// <summary>
    /// Returns the first UILabel found among the panel's children, so which label it is depends on
    /// hierarchy order.
    /// </summary>
    public UILabel GetCaptionLabel()
    {
        return GetComponentInChildren<UILabel>();
    }

    public void CloseSelf()
    {
        Close();
    }


    public UIEventListener GetCinemaUIButton()
    {
        return CinemaUIButton;
    }

}
