/*
 * Shows three photo slots for the player's card, each with a texture, a selection frame and an add
 * button. When its resources load it wires the clicks, loads the frame textures asynchronously and
 * fills each slot from a cached local file whose MD5 matches the MD5 stored on the card; slots
 * with no cached file or a mismatch are queued in needDownLoadIndex. Clicking a filled slot passes
 * that picture's MD5 to FriendsManager.EditFace, while clicking an add button records the target
 * slot, may warn about low memory, and opens the platform photo dialog. A chosen file comes in
 * through SendPhoto, which loads it, starts an upload with its bytes and MD5, and stores its path
 * under a per-role PlayerPrefs key that InitPic reads on the next open.
 */
using Protocol;
using Common;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PelnoTra;
using System.IO;
using System;
using System.Text;
using Common.Define;
using Common.GUIPublic;

/// <summary>
/// 图片裁剪 图片选择全部用这个面板
/// </summary>
public class PhotoSelectPanel:UIScene
{
    /// <summary>
    /// Slot indices (0 to 2) whose card picture has an MD5 but no matching local file. InitPic only
    /// appends, so running it twice can list the same index twice.
    /// </summary>
    public List<int> needDownLoadIndex = new List<int>();
    /// <summary>
    /// Passed to ShowPhotoChooseDialog as the crop width, together with m_textureHight as the
    /// height.
    /// </summary>
    public const int m_textureWidth = 256;      //请注意！该参数必须要与头像参数对应。
    public const int m_textureHight = 256;      //请注意！该参数必须要与头像参数对应。

    //只有这些不用考虑内存问题（宽，高，路径）。
    private string Frame_AddPicture = "Textures/UI/Frame_AddPicture";
    private string Friend_PictureLineLeft = "Textures/UI/Friend_PictureLine1";
    private string Friend_PictureLineRight = "Textures/UI/Friend_PictureLine2";

    private Transform mTran;
    //imagse
    UITexture texture1;
    UITexture texture2;
    UITexture texture3;
    //textureOBj
    GameObject textureObj1;
    GameObject textureObj2;
    GameObject textureObj3;
    //选中框
    GameObject textureSelect1;
    GameObject textureSelect2;
    GameObject textureSelect3;
    //添加按钮
    GameObject textureAdd1;
    GameObject textureAdd2;
    GameObject textureAdd3;

    private UITexture leftTexture;
    private UITexture rightTexture;
    private UITexture bg1;
    private UITexture bg2;
    private UITexture bg3;

    GameObject currentClickTexture;
    UITexture currentAddTexture;
    /// <summary>
    /// Slot that the next chosen photo belongs to. CreatPicChoose sets it and SendPhoto reads it,
    /// so it must be set before a photo result arrives.
    /// </summary>
    private int selectIndex;
    /// <summary>
    /// Target texture set by ClickAdd. SendPhoto does nothing while this is still null.
    /// </summary>
    private UITexture selectTexture;

    /// <summary>
    /// Reuses an existing panel and reactivates its root object instead of opening a second
    /// instance.
    /// </summary>
    public static PhotoSelectPanel Open()
    {
        PhotoSelectPanel mPanel = Common.UIManager.Instance.FindUISceneByType<PhotoSelectPanel>(false);
        if (mPanel == null)
        {
            mPanel = Common.UIManager.Instance.OpenScene<PhotoSelectPanel>("UI/Panel/NewFriend/PhotoSelectPanel", true, true);
        }
        else
        {
            mPanel.rootGameObject.SetActive(true);
        }
        return mPanel;
    }
    /// <summary>
    /// Does nothing when no panel of this type is found.
    /// </summary>
    public static void Close()
    {
        PhotoSelectPanel mPanel = Common.UIManager.Instance.FindUISceneByType<PhotoSelectPanel>(false);
        if (mPanel != null)
            Common.UIManager.Instance.CloseScene(mPanel, true);
    }

    protected override void OnUIResLoaded()
    {
        // A click on the panel's own root object closes the whole panel.
        UIEventListener.Get(gameObject).onClick = delegate(GameObject o) { Close(); };
        mTran = _rootTransform;
        texture1 = mTran.Find("Anchor/photo1/texture").GetComponent<UITexture>();
        textureObj1 = texture1.gameObject;
        UIEventListener.Get(textureObj1).onClick = ClickTexture;
        textureSelect1 = mTran.Find("Anchor/photo1/select").gameObject;
        textureAdd1 = mTran.Find("Anchor/photo1/add").gameObject;
        UIEventListener.Get(textureAdd1).onClick = ClickAdd;

        texture2 = mTran.Find("Anchor/photo2/texture").GetComponent<UITexture>();
        textureObj2 = texture2.gameObject;
        UIEventListener.Get(textureObj2).onClick = ClickTexture;
        textureSelect2 = mTran.Find("Anchor/photo2/select").gameObject;
        textureAdd2 = mTran.Find("Anchor/photo2/add").gameObject;
        UIEventListener.Get(textureAdd2).onClick = ClickAdd;

        texture3 = mTran.Find("Anchor/photo3/texture").GetComponent<UITexture>();
        textureObj3 = texture3.gameObject;
        UIEventListener.Get(textureObj3).onClick = ClickTexture;
        textureSelect3 = mTran.Find("Anchor/photo3/select").gameObject;
        textureAdd3 = mTran.Find("Anchor/photo3/add").gameObject;
        UIEventListener.Get(textureAdd3).onClick = ClickAdd;




        leftTexture = mTran.Find("Anchor/textureLeft").GetComponent<UITexture>();
        rightTexture = mTran.Find("Anchor/textureRight").GetComponent<UITexture>();


        bg1 = mTran.Find("Anchor/photo1/bg").GetComponent<UITexture>();
        bg2 = mTran.Find("Anchor/photo2/bg").GetComponent<UITexture>();
        bg3 = mTran.Find("Anchor/photo3/bg").GetComponent<UITexture>();







        // The two divider images and the three slot frames load asynchronously and may appear
        // after InitPic has already started loading photos.
        InitBgTexture(Friend_PictureLineLeft, leftTexture);
        InitBgTexture(Friend_PictureLineRight, rightTexture);
        InitBgTexture(Frame_AddPicture, bg1);
        InitBgTexture(Frame_AddPicture, bg2);
        InitBgTexture(Frame_AddPicture, bg3);

        InitPic();
    }

    /// <summary>
    /// When the load callback fires, the texture is placed on uiTexture if both exist and is then
    /// added to m_dynaUsedTextures. tPanel is cleared after the first callback.
    /// </summary>
    private void InitBgTexture(string bgPath,UITexture uiTexture)
    {
        PhotoSelectPanel tPanel = this;
        TextureLoader.AsyncLoadTexture(bgPath, delegate(UnityEngine.Object retObject)
        {
            Texture2D _temp = retObject as Texture2D;
            if (tPanel != null)
            {
                if (uiTexture != null && _temp != null)
                {
                    uiTexture.mainTexture = _temp;
                }
                m_dynaUsedTextures.Add(_temp);
            }
            else
            {
                TextureLoader.UnloadTexture(ref _temp);
            }
            tPanel = null;
        }, 0);
    }

    /// <summary>
    /// For each card picture i that has an MD5, this picks a slot, reads the cached file path from
    /// PlayerPrefs and compares the file's MD5 with the card's MD5 byte by byte. A full match loads
    /// the local file; otherwise i goes into needDownLoadIndex. Indices above 2 keep the default
    /// slot, texture1.
    /// </summary>
    public void InitPic()
    {
        //逻辑处理和下载状态的问题。
        if (Singleton<FriendsManager>.Instance.playerCardInfo != null && Singleton<FriendsManager>.Instance.playerCardInfo.m_idi_listPic!=null)
        {
            for (int i = 0; i < Singleton<FriendsManager>.Instance.playerCardInfo.m_idi_listPic.Count; i++)
            {
                if (Singleton<FriendsManager>.Instance.playerCardInfo.m_idi_listPic[i].m_md5 != null)
                {
                    UITexture textureView = texture1;
                    if (i == 0)
                    {
                        textureView = texture1;
                    }
                    else if (i == 1)
                    {
                        textureView = texture2;
                    }
                    else if (i == 2)
                    {
                        textureView = texture3;
                    }

                    // The key is the role id, "_UploadPhoto_" and the slot index; for role id 1001
                    // and slot 2 it is "1001_UploadPhoto_2". LoadTexture writes the same key after
                    // an upload starts.
                    string path = PlayerPrefs.GetString(PelnoTra.LPersistentData.lpRoleId + "_UploadPhoto_" + i);
                    if (!string.IsNullOrEmpty(path) && File.Exists(path))
                    {

                        List<byte> bytes = MD5Utils.GetMD5Bytes(path);
                        bool isCompare = false;
                        // If the lengths differ, isCompare stays false. For example, a 16-byte
                        // local hash against a 20-byte card hash counts as a mismatch and queues a
                        // download.
                        if (bytes.Count == Singleton<FriendsManager>.Instance.playerCardInfo.m_idi_listPic[i].m_md5.Count)
                        {
                            isCompare = true;
                            for (int j = 0; j < bytes.Count; j++)
                            {
                                if (bytes[j] != Singleton<FriendsManager>.Instance.playerCardInfo.m_idi_listPic[i].m_md5[j])
                                {
                                    isCompare = false;
                                    break;
                                }
                            }
                        }
                        if (isCompare)
                        {
                            StartCoroutine(LoadLocalTexture(path, textureView));

                        }
                        else
                        {
                            needDownLoadIndex.Add(i);
                        }

                    }
                    else
                    {

                        needDownLoadIndex.Add(i);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ignores null data. LoadImage decodes the bytes into a new texture, which is then registered
    /// in the dynamic texture list. Index 0 goes to texture1, index 1 to texture2, and any other
    /// value, including a negative one, to texture3.
    /// </summary>
    private void UpdatePic(byte[] data, int index)
    {
        if (data == null)
        {
            return;
        }

        Texture2D mTexture = new Texture2D(256, 256);
        mTexture.LoadImage(data);
        AddDynaUsedTextures(mTexture);


        if (index == 0)
        {
            texture1.mainTexture = mTexture;
        }
        else if (index == 1)
        {
            texture2.mainTexture = mTexture;
        }
        else
        {
            texture3.mainTexture = mTexture;
        }

        

    }

    /// <summary>
    /// Falls back to the cached local file for the slot without checking its MD5. For an index
    /// outside 0 to 2, textureView stays null and LoadLocalTexture destroys the loaded texture.
    /// </summary>
    private void DownLoadPicFaild(int index)
    {
        UITexture  textureView= null;

        if (index == 0)
        {
            textureView = texture1;
        }
        else if (index == 1)
        {
            textureView = texture2;
        }
        else if (index == 2)
        {
            textureView = texture3;
        }
            
            
        string path = PlayerPrefs.GetString(PelnoTra.LPersistentData.lpRoleId + "_UploadPhoto_" + index);
        if (!string.IsNullOrEmpty(path) && File.Exists(path))
        {
            StartCoroutine(LoadLocalTexture(path, textureView));
        }
    }

    /// <summary>
    /// Only the frame of the clicked slot is shown. When that slot already shows a texture and the
    /// card has an MD5 for the same index, the MD5 is handed to EditFace.
    /// </summary>
    private void ClickTexture(GameObject textureObj)
    {
        int index = 0;
        if (textureObj == textureObj1)
        {
            index = 0;
        }
        else if (textureObj == textureObj2)
        {
            index = 1;
        }
        else if (textureObj == textureObj3)
        {
            index = 2;
        }
        textureSelect1.SetActive(textureObj== textureObj1);
        textureSelect2.SetActive(textureObj == textureObj2);
        textureSelect3.SetActive(textureObj == textureObj3);
        currentClickTexture = textureObj;
        currentAddTexture = currentClickTexture.GetComponent<UITexture>();
        if (currentAddTexture != null && currentAddTexture.mainTexture != null)
        {
            if(Singleton<FriendsManager>.Instance.playerCardInfo!=null && Singleton<FriendsManager>.Instance.playerCardInfo.m_idi_listPic!=null && Singleton<FriendsManager>.Instance.playerCardInfo.m_idi_listPic[index]!=null)
            {
                if (Singleton<FriendsManager>.Instance.playerCardInfo.m_idi_listPic[index].m_md5 != null)
                {
                    Singleton<FriendsManager>.Instance.EditFace(Singleton<FriendsManager>.Instance.playerCardInfo.m_idi_listPic[index].m_md5);
                }
            }
            
        }


    }
    /// <summary>
    /// add1 maps to texture1, add2 to texture2, and any other button to texture3. selectTexture is
    /// recorded before the memory check, so it is set even if the user cancels the warning.
    /// </summary>
    private void ClickAdd(GameObject addBtn)
    {
        UITexture addTexture=null;
        if (addBtn == textureAdd1)
        {
            addTexture = texture1;
        }
        else if (addBtn == textureAdd2)
        {
            addTexture = texture2;
        }
        else
        {
            addTexture = texture3;
        }
        selectTexture = addTexture;
        double memory = Common.MemoryInfoPlugin.GetFreeMemoryMByte();
        // Below the memory threshold, a confirm box appears. Confirm opens the chooser without the
        // camera option (showCamera false); cancel does nothing.
        if (memory < RoleDefine.CameraMemeryCheck)//当手机可用内存为xm时提示玩家“手机内存不够，可能会影响后期进入游戏的速度，问题”让玩家确认是否需要清理内存。
        {
            ButtonInformation btnI_Confirm = new ButtonInformation();
            ButtonInformation btnI_Cancel = new ButtonInformation();
            string confirmName = Locale.TextManager.GetText_S(Locale.TextDef.C_4);
            CommonHelper.UIHelps.ShowConfirmMessageBox(ref btnI_Confirm, confirmName, (_go) =>
            {
                CreatPicChoose(addTexture,addBtn, false);
            }, ref btnI_Cancel, Locale.TextManager.GetText_S(Locale.TextDef.D_4), (_go) =>
            {
            });
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, Locale.TextManager.GetText_S(Locale.TextDef.PersonalityPanel_Tips1), btnI_Confirm, btnI_Cancel, 0, MsgPriority.Low, true, true);
        }
        else
        {
            CreatPicChoose(addTexture,addBtn);
        }
        
    }

    private void CreatPicChoose(UITexture texture ,GameObject addBtn=null,bool showCamera = true)
    {
        // selectIndex is left unchanged when addBtn matches no add button, so it keeps the previous
        // choice.
        if (addBtn == textureAdd1)
        {
            selectIndex = 0;
        }
        else if (addBtn == textureAdd2)
        {
            selectIndex = 1;
        }
        else if (addBtn == textureAdd3)
        {
            selectIndex = 2;
        }

        // Passes the 256×256 crop size, the slot index and whether the camera option is offered.
        PlatformHelper.DevicesOperator.ShowPhotoChooseDialog(m_textureWidth, m_textureHight, selectIndex, 75, showCamera);

    }

    /// <summary>
    /// Loads the chosen file into the slot picked by the most recent ClickAdd, using selectTexture
    /// and selectIndex together.
    /// </summary>
    public void SendPhoto(string path)
    {
        if (selectTexture != null)
        {
            StartCoroutine(LoadTexture(path, selectTexture,selectIndex));
        }
    }
    public IEnumerator LoadLocalTexture(string filePath, UITexture mTexture)
    {
        StringBuilder strb = Common.StringUtils.newStringBuilder;
        strb.Append("file://");
        strb.Append(filePath);
        WWW www = new WWW(strb.ToString());
        yield return www;
        if (mTexture != null)
        {
            Texture2D tex = www.texture;
            mTexture.mainTexture = tex;
            AddDynaUsedTextures(tex);
        }
        else
        {
            Destroy(www.texture);
        }
        www.Dispose();

    }
    /// <summary>
    /// Loads the chosen file the same way, then passes its texture, raw bytes and file MD5 to
    /// UploadPhotoRequestBegin for the given slot. The path is stored right after the upload
    /// starts, not after it succeeds, so InitPic can later compare this file against the card's
    /// MD5.
    /// </summary>
    public IEnumerator LoadTexture(string filePath,UITexture mTexture,int index)
    {
        StringBuilder strb = Common.StringUtils.newStringBuilder;
        strb.Append("file://");
        strb.Append(filePath);

        Debug.LogError(strb.ToString());
        WWW www = new WWW(strb.ToString());
        yield return www;

        if (mTexture != null)
        {
            List<byte> bytes = new List<byte>(www.bytes);
            List<byte> md5Bytes = MD5Utils.GetMD5Bytes(filePath);
            Singleton<FriendsManager>.Instance.UploadPhotoRequestBegin(www.texture,bytes, md5Bytes, true,mTexture,index);

            PlayerPrefs.SetString(PelnoTra.LPersistentData.lpRoleId + "_UploadPhoto_" + index, filePath);

        }
        else
        {
            Destroy(www.texture);
        }
        www.Dispose();
    }

    protected override void OnPreDestroy()
    {
    }
}
