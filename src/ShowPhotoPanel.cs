using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Common;
using System;
using Network.Messages;
using Logic;
using Net;
using Framework;

public class ShowPhotoPanel : UIScene
{   
    /// <summary>
    /// Initial size for textures built in UpdatePic; LoadImage then resizes the texture to the
    /// decoded image.
    /// </summary>
    public const int m_textureWidth = 312;
    public const int m_textureHight = 392;

    #region 组件
    private Transform mTran;
    //关闭按钮
    private GameObject closeBtn;
    //三个贴图(显示)
    private UITexture texture1;
    private UITexture texture2;
    private UITexture texture3;

    private string Frame_AddPicture = "Textures/UI/Frame_AddPicture";
    private string Friend_PictureLineLeft = "Textures/UI/Friend_PictureLine1";
    private string Friend_PictureLineRight = "Textures/UI/Friend_PictureLine2";

    private GameObject textureObj1;
    private GameObject textureObj2;
    private GameObject textureObj3;

    private GameObject textureSelect1;
    private GameObject textureSelect2;
    private GameObject textureSelect3;

    private UITexture leftTexture;
    private UITexture rightTexture;

    private UITexture bg1;
    private UITexture bg2;
    private UITexture bg3;
    /// <summary>
    /// 显示大图
    /// </summary>
    private GameObject showPhotoObj;
    private GameObject maskObj;
    private UITexture showPhotoTexture;

    #endregion

    /// <summary>
    /// Indices of photo entries with a non-null md5, filled by InitPic; if only entries 0 and 2
    /// have one, the list is [0, 2].
    /// </summary>
    public List<int> needDownLoadIndex = new List<int>();
    //当前修改的贴图
    private GameObject currentClickTexture;
    /// <summary>
    /// 当前修改的贴图
    /// </summary>
    private UITexture currentAddTexture;

    public static ShowPhotoPanel Open()
    {
        var tPanel = UIManager.Instance.FindUISceneByType<ShowPhotoPanel>(false);
        if (tPanel == null)
        {
            tPanel = UIManager.Instance.OpenScene<ShowPhotoPanel>("UI/Panel/NewFriend/ShowPhotoPanel");
        }
        else
        {
            tPanel.rootGameObject.SetActive(true);
        }
        return tPanel;
    }

    public static void Close()
    {
        var panel = UIManager.Instance.FindUISceneByType<ShowPhotoPanel>(false);
        if (panel != null)
        {
            UIManager.Instance.CloseScene(panel);
        }
    }

    protected override void OnUIResLoaded()
    {
        //遮罩层
        UIEventListener.Get(gameObject).onClick = (o) =>
        {
            ShowPhotoPanel.Close();
        };
        mTran = _rootTransform;
        closeBtn = mTran.Find("Anchor/Title/Close").gameObject;
        if (closeBtn != null)
        {
            UIEventListener.Get(closeBtn).onClick = OnClose;
        }
        //显示3个贴图组件
        texture1 = mTran.Find("Anchor/photo1/texture").GetComponent<UITexture>();
        textureObj1 = texture1.gameObject;
        UIEventListener.Get(textureObj1).onClick = ClickTexture;
        textureSelect1 = mTran.Find("Anchor/photo1/select").gameObject;

        texture2 = mTran.Find("Anchor/photo2/texture").GetComponent<UITexture>();
        textureObj2 = texture2.gameObject;
        UIEventListener.Get(textureObj2).onClick = ClickTexture;
        textureSelect2 = mTran.Find("Anchor/photo2/select").gameObject;

        texture3 = mTran.Find("Anchor/photo3/texture").GetComponent<UITexture>();
        textureObj3 = texture3.gameObject;
        UIEventListener.Get(textureObj3).onClick = ClickTexture;
        textureSelect3 = mTran.Find("Anchor/photo3/select").gameObject;

        //背景图片
        leftTexture = mTran.Find("Anchor/textureLeft").GetComponent<UITexture>();
        rightTexture = mTran.Find("Anchor/textureRight").GetComponent<UITexture>();

        bg1 = mTran.Find("Anchor/photo1/bg").GetComponent<UITexture>();
        bg2 = mTran.Find("Anchor/photo2/bg").GetComponent<UITexture>();
        bg3 = mTran.Find("Anchor/photo3/bg").GetComponent<UITexture>();

        InitBgTexture(Friend_PictureLineLeft, leftTexture);
        InitBgTexture(Friend_PictureLineRight, rightTexture);
        InitBgTexture(Frame_AddPicture, bg1);
        InitBgTexture(Frame_AddPicture, bg2);
        InitBgTexture(Frame_AddPicture, bg3);

        //显示大图
        showPhotoObj = mTran.Find("Anchor/showtexture").gameObject;
        maskObj = mTran.Find("Anchor/showtexture/mask").gameObject;
        UIEventListener.Get(maskObj).onClick = CloseShowPhoto;
        showPhotoTexture = mTran.Find("Anchor/showtexture/texture").GetComponent<UITexture>();
        InitPic();
    }


    /// <summary>
    /// The load finishes later, so the callback checks that the panel still exists. If it does, the
    /// texture is recorded in m_dynaUsedTextures even when it could not be assigned; otherwise it
    /// is unloaded at once.
    /// </summary>
    private void InitBgTexture(string bgPath, UITexture uiTexture)
    {
        TextureLoader.AsyncLoadTexture(bgPath, delegate (UnityEngine.Object retObject)
        {
            Texture2D tTexture = retObject as Texture2D;
            if (this != null)
            {
                if (uiTexture != null && tTexture != null)
                {
                    uiTexture.mainTexture = tTexture;
                }                
                m_dynaUsedTextures.Add(tTexture);              
            }
            else
            {
                TextureLoader.UnloadTexture(ref tTexture);
            }            
        });
    }

    public void InitPic()
    {
        // A missing card or a missing picture list leaves needDownLoadIndex unchanged.
        if (Singleton<FriendsManager>.Instance.lookedPlayerCardInfo != null && Singleton<FriendsManager>.Instance.lookedPlayerCardInfo.m_idi_listPic != null)
        {
            for (int i = 0; i < Singleton<FriendsManager>.Instance.lookedPlayerCardInfo.m_idi_listPic.Count; i++)
            {
                if (Singleton<FriendsManager>.Instance.lookedPlayerCardInfo.m_idi_listPic[i].m_md5 != null)
                {
                    needDownLoadIndex.Add(i);
                }
            }
        }
    }

    /// <summary>
    /// 更新图片
    /// </summary>
    private void UpdatePic(byte[] data, int index)
    {
        // Null data leaves the slot unchanged.
        if (data == null)
        {
            return;
        }
        Texture2D texture = new Texture2D(m_textureWidth, m_textureHight);
        texture.LoadImage(data);
        AddDynaUsedTextures(texture);
        // Indices 0 and 1 pick the first two slots; any other value, 3 or -1 included, lands in
        // the third.
        if (index == 0)
        {
            texture1.mainTexture = texture;
        }
        else if (index == 1)
        {
            texture2.mainTexture = texture;
        }
        else
        {
            texture3.mainTexture = texture;
        }
    }

    /// <summary>
    /// 点击贴图
    /// </summary>
    private void ClickTexture(GameObject obj)
    {
        // Maps the clicked object back to its slot; an unknown object leaves mTexture null.
        UITexture mTexture = null;
        if (obj == textureObj1)
        {
            mTexture = texture1;
        }
        else if (obj == textureObj2)
        {
            mTexture = texture2;
        }
        else if (obj == textureObj3)
        {
            mTexture = texture3;
        }
        // Empty slots do nothing, so the enlarged view opens only with a picture.
        if (mTexture != null && mTexture.mainTexture != null)
        {
            showPhotoTexture.mainTexture = mTexture.mainTexture;
            showPhotoObj.SetActive(true);
        }
    }

    private void CloseShowPhoto(GameObject obj)
    {
        // The reference is dropped before hiding, so the enlarged view no longer holds a slot's
        // texture.
        showPhotoTexture.mainTexture = null;
        showPhotoObj.SetActive(false);
    }

    /// <summary>
    /// 从本地加载图片
    /// </summary>
    /// <param name="filePath"></param>
    /// <param name="mTexture"></param>
    /// <returns></returns>
    public IEnumerator LoadLocalTexture(string filePath, UITexture mTexture)
    {
        var strb = StringUtils.newStringBuilder;
        strb.Append("file://");
        strb.Append(filePath);
        WWW www = new WWW(strb.ToString());
        yield return www;
        if (mTexture != null)
        {
            Texture2D loadedTexture = www.texture;
            AddDynaUsedTextures(loadedTexture);
            mTexture.mainTexture = loadedTexture;
        }
        else
        {
            // If the target UITexture is gone, the texture WWW created is destroyed so it is not
            // left unowned.
            GameObject.Destroy(www.texture);
        }
    }

    /// <summary>
    /// Reads a local image, starts its upload through FriendsManager with the slot index, then
    /// remembers the file path for that slot.
    /// </summary>
    public IEnumerator LoadTexture(string filePath, UITexture mTexture, int index)
    {
        var strb = StringUtils.newStringBuilder;
        strb.Append("file://");
        strb.Append(filePath);
        UnityEngine.Debug.LogError(strb.ToString());
        WWW www = new WWW(strb.ToString());
        yield return www;
        // A failed read stops before any upload or saved path.
        if (!string.IsNullOrEmpty(www.error))
        {
            yield break;
        }
        if (mTexture != null)
        {
            //上传图片，显示图片
            List<byte> data = new List<byte>(www.bytes);
            // The md5 is computed from the file at filePath, not from the bytes already read.
            List<byte> md5 = MD5Utils.GetMD5Bytes(filePath);
            // The path is saved right after the upload is begun, under a key made of the role id,
            // "_UploadPhoto_" and the slot index, so each role keeps one path per slot.
            Singleton<FriendsManager>.Instance.UploadPhotoRequestBegin(www.texture, data, md5, true, mTexture, index);
            //纪录索引
            PlayerPrefs.SetString(PelnoTra.LPersistentData.lpRoleId+"_UploadPhoto_" + index, filePath);
        }
        else
        {
            GameObject.Destroy(www.texture);
        }
    }
    protected override void OnPreDestroy()
    {      
    }
    /// <summary>
    /// 点击关闭按钮
    /// </summary>
    private void OnClose(GameObject go)
    {
        // Same result as the static Close, but closes this instance directly, without a lookup.
        UIManager.Instance.CloseScene(this);
    }
}
