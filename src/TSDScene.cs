/*
 * Controls the world effect that marks the dance area, a circle of radius 40 around a fixed
 * center, using an effect chosen by the current dance color. Open and Close flip an open flag that
 * is also stored in PlayerPrefs. RefrashScene and Reset reload the effect, and RefrashScene only
 * does so when the active map matches. Cinema events from CinemaManager unload the effect while a
 * cutscene plays and reload it afterwards. IsInArea tests whether a position lies inside the
 * circle.
 */
using Common.CommonHelper;
using PelnoTra;
using NpcDancer;
using UniScene;
using UnityEngine;

public class TSDScene
{
    /// <summary>
    /// True while a cinema plays. AddTSDObj and the LoadVFX callback check it, so no area effect is
    /// shown during the cutscene.
    /// </summary>
    bool IsAtcinema = false;

    string curVFXName = "";

    VFXffect mVfx;

    float mRadius = 40.0f;
    Vector3 mCenter = new Vector3(114, 19, 151);
    eDanceType mDanceType = eDanceType.Undefine;

    LocalPlayer mLP;

    /// <summary>
    /// In-memory open flag checked by the guards in this class. Only the IsOpen setter writes it.
    /// </summary>
    static bool mIsOpen = false;
    static TSDScene mInstance;



    #region 关闭状态存储


    /// <summary>
    /// The getter reads the stored preference, not mIsOpen. Its value therefore outlives a restart
    /// while mIsOpen starts false. The setter updates both.
    /// </summary>
    public static bool IsOpen
    {
        get
        {
            if (PlayerPrefs.GetInt("DanceState",0)  != 1)
            {
                return false;
            }

            return true;
            
        }
        set
        {
            mIsOpen = value;
            PlayerPrefs.SetInt("DanceState", value ? 1 : 0);
        }
    }
    #endregion


    public static TSDScene Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new TSDScene();
            }

            return mInstance;
        }
    }

    private TSDScene()
    {
        
    }





    /// <summary>
    /// Does nothing while already open. The refresh is handed to TimerUtil together with a
    /// condition that an active scene exists. The cinema handler is added here and removed in
    /// Close.
    /// </summary>
    public void Open(uint mapID, eDanceType danceType)
    {
        if (mIsOpen)
            return;

        IsOpen  = true;

        TimerUtil.AddSpecialAction(
            () =>
            {
                RefrashScene(mapID, danceType);
            },
            () =>
            {
                return WorldState.activeScene != null;
            }
        ); 

        Singleton<CinemaManager>.Instance.CinemaPlayEvent += ControlMvfx;

        
    }
    public void ControlMvfx(int id,bool startORover) 
    {
        // The assignment inside the condition both records the cinema state and branches on it.
        // True unloads the effect and false reloads it.
        if((IsAtcinema=startORover))
        {
             if (mVfx != null)
             {
                 UniScene.VFXManager.Instance.Unload(mVfx);
                 mVfx = null;
             }
        }
        else
        {
            LoadVFX();
        }
       
    }
    public void Reset()
    {
        if (!mIsOpen)
            return;

        AddTSDObj();
    }

    /// <summary>
    /// Removing the effect and unsubscribing always happen, even when already closed. Only the flag
    /// write is skipped.
    /// </summary>
    public void Close()
    {
        RemoveSceneVFX();
        
        Singleton<CinemaManager>.Instance.CinemaPlayEvent -= ControlMvfx;
        
        if (!mIsOpen)
            return;
        IsOpen  = false;
    }

    public void RemoveSceneVFX()
    {
        if (mVfx != null)
        {
            UniScene.VFXManager.Instance.Unload(mVfx);
            mVfx = null;
        }
    }

    public void RefrashScene(uint mapID, eDanceType danceType)
    {
        if (!mIsOpen)
        {
            return;
        }
        // The dance type is stored before the scene checks, so a later Reset uses it even when
        // this call returns early.
        mDanceType = danceType;
        if (WorldState.activeScene == null)
        {
            return;
        }
        if (WorldState.activeScene.mapId != mapID)
        {
            return;
        }

        AddTSDObj();
    }

    public bool IsInArea()
    {
        mLP = GameUtil.GetLocalPlayer();
        if (mLP == null)
        {
            return false;
        }

        // The comparison is strict: a player exactly 40 units from (114, 19, 151) counts as
        // outside. Unlike the overload below, this one does not check the open flag.
        return (mLP.position - mCenter).magnitude < mRadius;
    }
    public bool IsInArea(Character player)
    {
        if (player == null)
        {
            return false;
        }
        if(!mIsOpen)
        {
            return false;
        }
        return (player.position - mCenter).magnitude < mRadius;
    }

    void AddTSDObj()
    {

        // Undefine falls back to the blue effect. Any other value keeps the previous name.
        switch (mDanceType)
        {
            case eDanceType.Blue:
                curVFXName = "vfx_26_62";
                break;
            case eDanceType.Green:
                curVFXName = "vfx_26_63";
                break;
            case eDanceType.Red:
                curVFXName = "vfx_26_60";
                break;
            case eDanceType.Yellow:
                curVFXName = "vfx_26_61";
                break;
            case eDanceType.Undefine:
                curVFXName = "vfx_26_62";
                break;
        }



        if (mVfx != null)
        {
            UniScene.VFXManager.Instance.Unload(mVfx);
            mVfx = null;
        }

        if (!IsAtcinema)
        {
            LoadVFX();
        }
    }



    void LoadVFX()
    {
        if (string.IsNullOrEmpty(curVFXName))
        {
            return;
        }
        
        // Prepends the folder path to the chosen name.
        VFXManager.Instance.LoadVFX<VFXffect>("VFX/other/" + curVFXName, false, (VFXffect _vfx, object[] arrObj) =>
        {
            if (_vfx == null)
            {
                return;
            }

            // Re-checks the state when the callback runs. A cinema that has started, or a closed
            // scene, discards the new effect. Otherwise the effect is placed at the center,
            // played, and replaces any earlier one.
            if (IsAtcinema || !mIsOpen)
            {
                VFXManager.Instance.Unload(_vfx);
                return;
            }
            _vfx.transform.position = mCenter;
            _vfx.transform.localScale = Vector3.one;

            _vfx.Play(true, true, true);

           
            if (mVfx != null)
            {
                UniScene.VFXManager.Instance.Unload(mVfx);
                mVfx = null;
            }
            mVfx = _vfx;
        });
    }
}
