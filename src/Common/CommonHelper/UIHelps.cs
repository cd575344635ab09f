using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UICommon;
using Object = UnityEngine.Object;

namespace Common.CommonHelper
{
public class UIHelps
{
    public enum RePositionTransitionStep
    {
        DEFAULT,
        REPOSITION,
        WAITING,
        RECENTER
    }

    public enum UICameraType
    {
        CameraUI = 0,
        Camera3D,
        CameraUITop,
        CameraMain,
    }
    public static readonly string[] defaultUIAtlasAssets = new string[] { "public_0", "public_1" };

    /// <summary>
    /// auto close window after seconds
    /// *Not recommended, use MsgPanel,msgBox,etc instead of this function!
    /// *限制使用,建议使用界面MsgPanel,MessageBox等,而非此方法!
    /// </summary>
    /// <param name="sec">waiting time(second)  /等待时间(秒)</param>
    /// <param name="callBack">call back function  /回调</param>
    /// <returns></returns>
    static public IEnumerator ShowMessageForSeconds(float sec, string msgStr, System.Action callBack = null)
    {
        MessageBoxPanel tmp_scene = null;
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, msgStr, null, null, 200, MsgPriority.Low, true, true); // 使用普通NGUI的Msg窗口, 使用MsgPanel会有bug
        tmp_scene = UIManager.Instance.FindUISceneByType<MessageBoxPanel>(false);
        if (tmp_scene != null)
        {
            GameObject tagBtn = null;

            //yesBtn
            tagBtn = tmp_scene.buttonOne;
            if (tagBtn != null)
                NGUITools.SetActive(tagBtn, false);

            //noBtn
            tagBtn = tmp_scene.buttonTwo;
            if (tagBtn != null)
                NGUITools.SetActive(tagBtn, false);
        }
        yield return new WaitForSeconds(sec);
        if(tmp_scene != null)
        {
            UIManager.Instance.CloseScene(tmp_scene, true);
        }
        if (callBack != null)
        {
            callBack();
        }
    }

    /// <summary>
    /// auto close window after seconds
    /// *Not recommended, use MsgPanel,msgBox,etc instead of this function!
    /// *限制使用,建议使用界面MsgPanel,MessageBox等,而非此方法!
    /// </summary>
    /// <param name="sec">waiting time(second)  /等待时间(秒)</param>
    /// <param name="btnStr">button name  /按钮名称</param>
    /// <param name="msg">msg content  /消息字符</param>
    /// <param name="btnFunc">call back function while close the msg as button's call back   /按钮回调类似于回调</param>
    /// <returns></returns>
    static public IEnumerator ShowMessageAfterSeconds(float sec, string btnStr, string msg, System.Action btnFunc = null)
    {
        yield return new WaitForEndOfFrame();
        ButtonInformation yes = new ButtonInformation();
        yes.buttonName = btnStr;
        yes.buttonFunc = null;
        yes.buttonDelegate = (_go) =>
        {
            if (btnFunc != null)
            {
                btnFunc();
            }
        };

        yield return new WaitForSeconds(sec);
        SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, msg, yes, null, 200, MsgPriority.Low, true, true); // 使用普通NGUI的Msg窗口, 使用MsgPanel会有bug
    }

    /// <summary>
    /// yes popup msg box
    /// *Only yes button info to set   
    /// *contain message, and yesButton 
    /// *包括消息，及确认按钮
    /// </summary>
    /// <param name="yes">yesButton  /确认按钮</param>
    /// <param name="yesBtnName">yesButton name  /确认按钮名字</param>
    /// <param name="yesFunc">yesButton func  /按下确认按钮时,回调函数</param>
    static public void ShowConfirmMessageBox( ref ButtonInformation yes, string yesBtnName, UIEventListener.VoidDelegate yesFunc)
    {
        yes = new ButtonInformation();
        yes.buttonName = yesBtnName;
        yes.buttonFunc = null;
        yes.buttonDelegate = yesFunc;
    }

    /// <summary>
    /// yes and no popup both msg box
    /// *yes and no button info to set
    /// *contain message, and yesButton and noButton
    /// * 设置msg消息里的确定和取消
    /// *包括消息，及确认按钮和取消按钮
    /// </summary>
    /// <param name="yes">yesButton  /确认按钮</param>
    /// <param name="yesBtnName">yesButton name  /确认按钮名字</param>
    /// <param name="yesFunc">yesButton func  /按下确认按钮时,回调函数</param>
    /// <param name="no">noButton  /取消按钮</param>
    /// <param name="noBtnName">noButton name  /取消按钮名字</param>
    /// <param name="noFunc">noButton func  /按下取消按钮时,回调函数</param>
    static public void ShowConfirmMessageBox( ref ButtonInformation yes, string yesBtnName, UIEventListener.VoidDelegate yesFunc,
                                                ref ButtonInformation no, string noBtnName, UIEventListener.VoidDelegate noFunc)
    {

        ShowConfirmMessageBox(ref yes, yesBtnName, yesFunc);

        no = new ButtonInformation();
        no.buttonName = noBtnName;
        no.buttonFunc = null;
        no.buttonDelegate = noFunc;
    }

    /// <summary>
    /// get a child from gameobject, by specific path
    /// 通过路径取得一个gameobject的子对象
    /// </summary>
    /// <param name="parentNode"></param>
    /// <param name="structPath"></param>
    /// <returns></returns>
    static public GameObject GetGameObject(Transform parentNode, string structPath)
    {
        if (parentNode != null)
        {
            Transform childTran = parentNode.FindChild(structPath);
            if (childTran != null)
            {
                return childTran.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// get a component in child, by specific path
    /// 通过路径取得一个child的某个component
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="parent"></param>
    /// <param name="path"></param>
    /// <returns></returns>
    static public T GetComponentInChild<T>(GameObject parent, string path) where T : Component
    {
        if (parent != null)
        {
            return parent.transform.FindChildComponent<T>(path);
        }
        return null;
    }

    /// <summary>
    /// get a component in child, by specific path
    /// 通过路径取得一个child的某个component
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="parent"></param>
    /// <param name="path"></param>
    /// <returns></returns>
    static public T GetComponentInChild<T>(Transform parent, string path) where T : Component
    {
        return parent.FindChildComponent<T>(path);
    }

    /// <summary>
    /// request a component in child, by specific path
    /// 通过路径请求取得一个child的某个component, 如果找不到就创建一个
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="parentNode"></param>
    /// <param name="structPath"></param>
    /// <returns></returns>
    static public T RequireComponentInChild<T>(Transform parentNode, string structPath) where T : Component
    {
        if (parentNode != null)
        {
            Transform childTran = parentNode.FindChild(structPath);
            if (childTran != null)
            {
                return childTran.gameObject.RequireComponent<T>();
            }
        }
        return null;
    }

    /// <summary>
    /// remove all children from target parentNode
    /// 移除某target节点下的所有子节点
    /// </summary>
    /// <param name="parentNode">target  /目标</param>
    /// <param name="appendFunc">delegate for append datas  /用于添加自定义数据的委托</param>
    static public void RemoveChildren(Transform parentNode, System.Action<UnityEngine.Transform> appendFunc = null)
    {
        if (parentNode != null)
        {
            for (int i = parentNode.childCount - 1; i >= 0; i--)
            {
                Transform tmpTran = parentNode.GetChild(i);
                if (tmpTran != null)
                {
                    GameObject.Destroy(tmpTran.gameObject);
                    if (appendFunc != null)
                        appendFunc(tmpTran);
                }
            }
        }
    }

    /// <summary>
    /// set delegate to target widget if need
    /// 目标组件，添加onClick处理方法的快捷方式
    /// </summary>
    /// <param name="widget">target widget   /目标组件</param>
    /// <param name="func">your VoidDelegation     /你的委托方法</param>
    /// <param name="reset">if reset boxCollider's size</param>
    static public void SetUIEventVoidDelegate(UIWidget widget, UIEventListener.VoidDelegate func, bool reset = true)
    {
        if (widget != null)
        {
            UIEventListener.Get(widget.gameObject).onClick = func;

            if (reset)
            {
                AdjustColliderToMatch(widget.gameObject);
            }
        }
    }

    /// <summary>
    /// set delegate to target widget if need
    /// 目标组件，添加onClick处理方法的快捷方式
    /// </summary>
    /// <param name="go">target widget   /目标组</param>
    /// <param name="func">your VoidDelegation     /你的委托方法</param>
    /// <param name="reset">if reset boxCollider's size</param>
    static public void SetUIEventVoidDelegate(GameObject go, UIEventListener.VoidDelegate func, bool reset = true)
    {
        if (go != null)
        {
            UIWidget widget = go.GetComponent<UIWidget>();
            SetUIEventVoidDelegate(widget, func, reset);
        }
    }

    /// <summary>
    /// close last open opened UIPanel, avoid the same kind of panel every time request create new
    /// 关闭UI上所有类型为T的打开的UIPanel
    /// </summary>
    static public void CloseOpenedUIPanel<T>() where T : UIScene
    {
        UIManager uiMgr = UIManager.Instance;
        if (uiMgr != null)
        {
            T lastOpenedScene = uiMgr.FindUISceneByType<T>(false);
            if (lastOpenedScene != null)
            {
                UIManager.Instance.CloseScene(lastOpenedScene, false);
            }
        }
    }

    /// <summary>
    /// 为go创建一个覆盖整个屏幕的boxCollider
    /// </summary>
    /// <param name="go">target obj</param>
    /// <returns></returns>
    static public BoxCollider CreateMaskCollider(GameObject go)
    {
        if (go != null)
        {
            BoxCollider box = go.RequireComponent<BoxCollider>();
            if (box != null)
            {
                box.enabled = true;
                //最新的NGUI提供自动管理box功能，使用较旧插件时，应手动关闭此功能
                UIWidget[] widgets = go.GetComponents<UIWidget>();
                if (widgets != null)
                {
                    for (int i = 0; i < widgets.Length; ++i)
                    {
                        widgets[i].autoResizeBoxCollider = false;
                    }
                }

                float radio = (float)(UIManager.Instance.root.GetComponent<UIRoot>().activeHeight) / ScreenTool.height;
                box.size = new Vector3(ScreenTool.width * radio * 2, ScreenTool.height * radio * 2, 0);
                return box;
            }
        }
        return null;
    }

    /// <summary>
    /// 为go创建一个触发广度与其自身Widget的boxCollider
    /// </summary>
    /// <param name="go">target obj</param>
    static public void AdjustColliderToMatch(GameObject go)
    {
        if (go != null)
        {
            BoxCollider box = go.RequireComponent<BoxCollider>();
            if (box != null)
            {
                box.enabled = true;
                UIWidget widget = go.GetComponent<UIWidget>();
                if (widget != null)
                {
                    box.size = new Vector3(widget.width, widget.height, 0);
                    widget.autoResizeBoxCollider = true;
                }
            }
        }
    }

    /// <summary>
    /// 设置定制的文本到目标Label上
    /// </summary>
    /// <param name="parent">父节点</param>
    /// <param name="path">path</param>
    /// <param name="info">文本内容</param>
    public static void SetUILabelText(GameObject parent, string path, string info)
    {
        if (parent != null)
        {
            SetUILabelText(parent.transform, path, info);
        }
    }

    /// <summary>
    /// 设置定制的文本到目标Label上
    /// </summary>
    /// <param name="parent">父节点</param>
    /// <param name="path">path</param>
    /// <param name="info">文本内容</param>
    public static void SetUILabelText(Transform parent, string path, string info)
    {
        if (parent == null)
        {
            return;
        }

        UILabel lb = GetComponentInChild<UILabel>(parent, path);
        if (lb != null)
        {
            lb.text = info;
        }
    }


    public static string GetUILabelColorStr(string str, Color color)
    {
        return "[" + NGUIText.EncodeColor(color) + "]" + (str == null ? string.Empty : str) + "[-]";
    }

    //绘切图到目标精灵上
    //tip: 务必先设置Atlas的Size,铺图才会正确
    public static UISprite DrawSprite(GameObject go, UIAtlas uiAtlas, string picName)
    {
        UISprite uiSprite = go.RequireComponent<UISprite>();
        if (uiSprite != null)
        {
            uiSprite.atlas = uiAtlas;
            uiSprite.spriteName = picName;
            UISpriteData spr_data = uiSprite.GetAtlasSprite();
            if (spr_data!=null)
            {
                uiSprite.height = spr_data.height;
                uiSprite.width = spr_data.width;
            }
        }
        return uiSprite;
    }
    

    /// <summary>
    /// 绘切图到目标精灵上 高级
    /// </summary>
    /// <param name="go">精灵显示节点</param>
    /// <param name="picName">图集名称/图片绝对路径/fileNode路径</param>
    /// <param name="uiAtlas">atlas图集引用</param>
    /// <returns>返回原始Atlas的size,可以此数据作为AutoScale的依据</returns>
    public static Vector2 DrawSpriteExpert(GameObject go, string picName, UIAtlas uiAtlas = null, int setDepth = -1)
    {
        if (uiAtlas == null)
        {
            uiAtlas = UIResourPath.GetAtlas(ResourceType.Public, picName, defaultUIAtlasAssets);
        }

        Vector2 spriteSize = Vector2.zero;

        UISprite uiSprite = go.RequireComponent<UISprite>();
        if (uiSprite != null && uiAtlas != null)
        {
            uiSprite.atlas = uiAtlas;
        }
        else
        {
            return spriteSize;
        }

        uiSprite.spriteName = picName;
        UISpriteData spr_data = uiSprite.GetAtlasSprite();
        if (spr_data!=null)
        {
            uiSprite.height = spr_data.height;
            uiSprite.width = spr_data.width;

            spriteSize.y = uiSprite.height;
            spriteSize.x = uiSprite.width;
        }

        if (setDepth >= 0)
        {
            uiSprite.depth = setDepth;
        }


        return spriteSize;
    }

    /// <summary>
    /// 绘切图到目标精灵上 高级
    /// </summary>
    /// <param name="go"></param>
    /// <param name="picName"></param>
    /// <param name="resize"></param>
    /// <param name="uiAtlas"></param>
    /// <param name="setDepth"></param>
    /// <returns></returns>
    public static UISprite DrawSpriteExpertResize(GameObject go, string picName, Vector2? resize = null, UIAtlas uiAtlas = null, int setDepth = -1)
    {
        if (uiAtlas == null)
        {
            uiAtlas = UIResourPath.GetAtlas(ResourceType.Public, picName, defaultUIAtlasAssets);
        }

        UISprite uiSprite = go.RequireComponent<UISprite>();
        if (uiAtlas == null || uiSprite == null)
        {
            return null;
        }
        
            uiSprite.atlas = uiAtlas;

        uiSprite.spriteName = picName;

        if (resize.HasValue)
        {
            var newSize = resize.Value;
            uiSprite.height = (int)newSize.y;
            uiSprite.width = (int)newSize.x;
        }
        else
        {
            UISpriteData spr_data = uiSprite.GetAtlasSprite();
            if (spr_data!=null)
            {
                uiSprite.height = spr_data.height;
                uiSprite.width = spr_data.width;
            }
        }

        if (setDepth >= 0)
        {
            uiSprite.depth = setDepth;
        }

        return uiSprite;
    }

    //绘制目标贴图到UITexture上
    //tip:请使用本地美术资源绘图
    /// <summary>
    /// 绘制目标贴图到UITexture上 (同步加载)
    /// </summary>
    /// <param name="textureObj">贴图目标</param>
    /// <param name="resourcePath">贴图路径</param>
    public static UITexture DrawTexture(GameObject textureObj, string resourcePath, int? depth = null)
    {
        //Streaming资源类
        if (textureObj != null)
        {
            Texture2D tex2D = null;
            try
            {
                UITexture texture = textureObj.RequireComponent<UITexture>();
                if (texture != null)
                {
                    //设置指定深度
                    if (depth.HasValue)
                    {
                        texture.depth = depth.Value;
                    }

                    tex2D = TextureLoader.SyncloadTexture(resourcePath);
                    if (tex2D != null)
                    {
                        /*
                                textureFilter滤波
                        fliterPoint低质量,表面显示块像块
                        filterBilebar高质量滤波,表面显示变幻时还有颜色渐变(渐变滤波)
                        filterTrilinear无相干性,完美的过渡效果滤波
                         */
                        tex2D.filterMode = FilterMode.Bilinear;

                        texture.mainTexture = tex2D;
                        //原始大小
                        texture.width = tex2D.width;
                        texture.height = tex2D.height;

                        TextureLoader.ResizeUIByObj(texture, tex2D);
                    }
                    else
                    {
                        return null;
                    }

                    return texture;
                }
            }
            finally
            {
                if (tex2D != null)
                {
                    tex2D = null;
                }
            }

        }

        return null;
    }

    /// <summary>
    /// 绘制目标贴图到UITexture上 (异步加载 使用Action回调)
    /// </summary>
    /// <param name="textureObj">贴图目标</param>
    /// <param name="resourcePath">贴图路径</param>
    /// <param name="callBack">回调函数</param>
    public static void DrawTexture_Async(GameObject textureObj, string resourcePath, int? depth = null, System.Action<Object> callBack = null, bool setSize = true)
    {
        //Streaming资源类
        if (textureObj != null)
        {
            UITexture texture = textureObj.RequireComponent<UITexture>();
            if (texture != null)
            {
                //设置指定深度
                if (depth.HasValue)
                {
                    texture.depth = depth.Value;
                }

                System.Action<Object> fullCallBack = (Object _UnityObj) =>
                {
                    Texture2D tex2D = _UnityObj as Texture2D;
                    if (tex2D != null)
                    {
                        tex2D.filterMode = FilterMode.Bilinear;
                        if (texture != null)
                        {
                            texture.mainTexture = tex2D;
                            //原始大小
                            if (setSize)
                            {
                                texture.width = tex2D.width;
                                texture.height = tex2D.height;
                                TextureLoader.ResizeUIByObj(texture, _UnityObj);
                            }
                            //添加回调
                            if (callBack != null)
                            {
                                callBack(texture);
                            }
                        }
                    }
                };

                TextureLoader.AsyncLoadTexture(resourcePath, fullCallBack);
            }
        }
    }

    /// <summary>
    /// 绘制目标贴图到UITexture上 并返回贴图实际大小
    /// </summary>
    /// <param name="textureObj"></param>
    /// <param name="resourcePath"></param>
    /// <param name="depth"></param>
    /// <returns></returns>
    public static Vector2 DrawTextureGetSize(GameObject textureObj, string resourcePath, int? depth = null)
    {
        //Streaming资源类
        if (textureObj != null)
        {
            Texture2D tex2D = null;
            try
            {
                UITexture texture = textureObj.RequireComponent<UITexture>();
                if (texture != null)
                {
                    //设置指定深度
                    if (depth.HasValue)
                    {
                        texture.depth = depth.Value;
                    }

                    tex2D = TextureLoader.SyncloadTexture(resourcePath);
                    if (tex2D != null)
                    {
                        texture.mainTexture = tex2D;
                        //原始大小
                        texture.width = tex2D.width;
                        texture.height = tex2D.height;

                        TextureLoader.ResizeUIByObj(texture, tex2D);
                    }
                    return new Vector2(texture.width, texture.height);
                }
            }
            finally
            {
                if (tex2D != null)
                {
                    tex2D = null;
                }
            }
        }

        return Vector2.zero;
    }

    /// <summary>
    /// 卸载当前Texture贴图，有效释放内存
    /// *MonoTexture建议最后所有对象不再引用时才进行此操作
    /// </summary>
    /// <param name="tagTexture"></param>
    public static void UnloadTexture(ref UITexture tagTexture)
    {
        if (tagTexture != null && tagTexture.mainTexture != null)
        {
            Texture2D tagTex2D = tagTexture.mainTexture as Texture2D;
            TextureLoader.UnloadTexture(ref tagTex2D);
            tagTexture.mainTexture = null;              //clear reference
            if (tagTexture.material != null)
            {
                TextureLoader.UnloadMaterial(tagTexture.material);
            }
        }
    }

    /// <summary>
    /// 绘制目标AnimationSprite(序列帧动画)类型
    /// </summary>
    /// <param name="spriteAnimationObj">动画节点</param>
    /// <param name="atlas">图集</param>
    /// <param name="firstSpriteName">第一帧图片名称</param>
    /// <param name="frameRate">每秒帧数</param>
    /// <param name="depth">深度</param>
    public static Vector2 DrawSpriteAnime(GameObject spriteAnimationObj, UIAtlas atlas, string firstSpriteName, int frameRate = 24, int? depth = null)
    {
        Vector2 rawSize = Vector2.zero;

        if (spriteAnimationObj != null)
        {
            UISpriteAnimation uiSpriteAnimation = spriteAnimationObj.GetComponent<UISpriteAnimation>();
            if (uiSpriteAnimation == null)
            {
                uiSpriteAnimation = spriteAnimationObj.AddComponent<UISpriteAnimation>();
            }

            if (uiSpriteAnimation != null)
            {
                uiSpriteAnimation.framesPerSecond = frameRate;

                uiSpriteAnimation.isLoop = true;    //全局动画暂时定义为 所有播放为循环
                
                UISprite uiSprite = DrawSprite(spriteAnimationObj, atlas, firstSpriteName);
                if (uiSprite != null)
                {
                    if (depth.HasValue)
                    {
                        uiSprite.depth = depth.Value;
                    }

                    rawSize.x = uiSprite.width;
                    rawSize.y = uiSprite.height;
                }
            }
        }
        return rawSize;
    }

    /// <summary>
    /// 设置UIRoot尺寸
    /// </summary>
    public static void SetUIRootContentSize(int width, int height)
    {
        GameObject uiRoot = UIManager.Instance.root;
        if (uiRoot != null)
        {
            UIRoot root = uiRoot.GetComponent<UIRoot>();
            if (root != null)
            {
                root.manualWidth = width;
                root.manualHeight = height;
            }
        }
    }

    /// <summary>
    /// uiManager的活动缩放比例
    /// </summary>
    public static float activeScale
    {
        get
        {
            float curRatio = (float)ScreenTool.width / ScreenTool.height;
            UIRoot root = UIManager.Instance.root.GetComponent<UIRoot>();
            float width = 1;
            float height = 1;
            if (root != null)
            {
                width = root.manualWidth;
                height = root.manualHeight;
                float standardRatio = width / height;
                if (curRatio > standardRatio)
                {
                    return height / ScreenTool.height;
                }
                else
                {
                    return width / ScreenTool.width;
                }
            }
            else
            {
                return 720f / ScreenTool.height;
            }
        }
    }

    /// <summary>
    /// 获取主UIRoot当前1P的Scale值
    /// *为了控制DisplayObject不受UIRoot的一致性拉伸影响
    /// </summary>
    /// <returns></returns>
    public static Vector3 GetUIRootBaseScaleToOne()
    {
        Vector3 retScale = Vector3.zero;
        GameObject uiRoot = UIManager.Instance.root;
        if (uiRoot != null)
        {
            retScale.x = 1 / uiRoot.transform.localScale.x;
            retScale.y = 1 / uiRoot.transform.localScale.y;
            retScale.z = 1 / uiRoot.transform.localScale.z;
        }
        return retScale;
    }

    /// <summary>
    /// 适配任意屏幕下，使背景不会有黑边。
    /// 本质为获取scale值，分别使用到x，y坐标轴上（每个分辨率下的拉伸比例是不一样的）。
    /// *满足正常拉伸，不会受宽高比影响
    /// </summary>
    /// <returns>value_x为水平scale值，value_y为垂直scale值</returns>
    public static Vector3 AutoScaleSuitScreen()
    {
        float vScale = activeScale;
        return new Vector3(Mathf.Ceil(ScreenTool.width * vScale), Mathf.Ceil(ScreenTool.height * vScale), 0);
    }

    /// <summary>
    /// 保持宽高比放大
    /// 前提：传入尺寸要求保证宽高比
    /// </summary>
    /// <param name="baseSize">基础尺寸,要求宽高比必须为你所有的缩放比例</param>
    /// <param name="enlargePercentage">1为原图大小,随后按此系数放大</param>
    /// <returns></returns>
    public static Vector3 RatioAspectKeepAutoScale(Vector2 baseSize, float enlargePercentage = 1.0f)
    {
        float vScale = activeScale;
        float finalValue = ScreenTool.width * vScale * enlargePercentage;
        float finalValueY = ScreenTool.height * vScale * enlargePercentage;
        float sizeX = finalValue / baseSize.x;
        float sizeY = finalValueY / baseSize.y;
        float scale = sizeX > sizeY ? sizeX : sizeY;
        return new Vector3(baseSize.x * scale, baseSize.y * scale, 0);
    }

    /// <summary>
    /// 向目标对象的Label写入文本, 可指定字体
    /// </summary>
    /// <param name="go"></param>
    /// <param name="font"></param>
    /// <param name="txt"></param>
    public static void WriteLabelUIFont(GameObject go, UIFont font, string txt)
    {
        if (go != null)
        {
            UILabel tagLabel = go.RequireComponent<UILabel>();
            if (tagLabel != null)
            {
                if (font != null)
                {
                    if (font.isDynamic)
                    {
                        tagLabel.trueTypeFont = font.dynamicFont;
                    }
                    else
                    {
                        tagLabel.bitmapFont = font;
                    }
                }
                WriteLabel(tagLabel, txt);
            }
        }
    }

    /// <summary>
    /// add label if not exist
    /// *实际使用中建议手动添加Label组件 由目标控制其反馈
    /// </summary>
    /// <param name="go"></param>
    /// <param name="newMsg"></param>
    /// <returns>Label的宽度</returns>
    public static int WriteLabel(GameObject go, string newMsg)
    {
        if (go != null)
        {
            //new label
            UILabel tagLabel = go.RequireComponent<UILabel>();
            if (tagLabel != null)
            {
                WriteLabel(tagLabel, newMsg);
                return tagLabel.width;
            }
        }
        return 0;
    }


    // 设置文本到指定Label
    public static void WriteLabel(GameObject parent, string path, string newMsg)
    {
        if (parent != null)
        {
            UILabel label = GetComponentInChild<UILabel>(parent, path);
            WriteLabel(label, newMsg);
        }
    }

    /// <summary>
    /// 通过Label对象写入文本
    /// </summary>
    /// <param name="label"></param>
    /// <param name="txt"></param>
    public static void WriteLabel(UILabel label, string txt)
    {
        if (label != null)
        {
            //允许颜色编码
            label.supportEncoding = true;
            //写入文本
            label.text = txt;
        }
    }

    /// <summary>
    /// 设置目标Sprite的大小
    /// </summary>
    /// <param name="go"></param>
    /// <param name="size"></param>
    public static void UISpriteSizeChange(GameObject go, Vector2 size)
    {
        if (go != null)
        {
            UISprite uiSprite = go.GetComponent<UISprite>();
            if (uiSprite != null)
            {
                uiSprite.width = (int)size.x;
                uiSprite.height = (int)size.y;
            }
        }
    }

    /// <summary>
    /// 做完第一个函数后，空几帧做最后一个函数
    /// 第一帧执行第一帧方法
    /// 最后一帧执行最后帧方法
    /// </summary>
    /// <param name="firstFunc"></param>
    /// <param name="waitFrames"></param>
    /// <param name="lastFunc"></param>
    /// <returns></returns>
    public static IEnumerator DoFuncAfterFunc(System.Action firstFunc, int waitFrames, System.Action lastFunc)
    {
        if (firstFunc != null)
        {
            firstFunc();
        }
        while (waitFrames > 0)
        {
            waitFrames -= 1;
            yield return new WaitForEndOfFrame();
        }
        if (lastFunc != null)
        {
            lastFunc();
        }
    }

    /// <summary>
    /// 做完第一个函数后，等待几秒做最后一个函数
    /// 第一时间执行第一帧方法
    /// 该函数有段停顿时间
    /// 在最后一帧显示时间到时，执行最后帧方法
    /// </summary>
    /// <param name="firstFunc"></param>
    /// <param name="waitSeconds"></param>
    /// <param name="lastFunc"></param>
    /// <returns></returns>
    public static IEnumerator DoFuncAfterFunc(System.Action firstFunc, float waitSeconds, System.Action lastFunc)
    {
        if (firstFunc != null)
        {
            firstFunc();
        }
        yield return new WaitForSeconds(waitSeconds);
        if (lastFunc != null)
        {
            lastFunc();
        }
    }

    private static Vector3? GetObjViewPortPosFromUICamera(Vector3 uiPos, Camera uiCamera)
    {
        if (uiCamera != null)
        {
            //当前窗口位置
            Vector3 srcUIWorldPos = uiPos;
            //UI摄像机 这个点在视口中的坐标
            return uiCamera.WorldToViewportPoint(srcUIWorldPos);
        }
        return null;
    }

    private static Vector3? ViewPortPosToTagCameraViewWorldPos(Camera mainCamera, Vector3 viewPortPos, float z = 10.0f)
    {
        if (mainCamera == null)
        {
            return null;
        }

        viewPortPos.z = z;
        //当前摄像机中的坐标
        return mainCamera.ViewportToWorldPoint(viewPortPos);
    }

    /// <summary>
    /// 将当前物体从UICamera映射的世界坐标点映射到3DCamera的世界坐标点
    /// </summary>
    /// <param name="uiPos"></param>
    /// <returns></returns>
    public static Vector3 GetPositionFromUICameraTo3DCamera(Vector3 uiPos)
    {
        Vector3 getWorldPos = Vector3.zero;
        GetPositionFromUICameraToTagCamera(uiPos, UIManager.Instance.camera, UIManager.Instance.Camera3D, ref getWorldPos, 10.0f);
        return getWorldPos;
    }

    public static bool GetPositionFromUICameraToTagCamera(Vector3 uiPos, Camera uiCamera, Camera mainCamera, ref Vector3 getWorldPos, float zSet = 10.0f)
    {
        bool GetSucess = false;
        Vector3? viewportObjPoint = GetObjViewPortPosFromUICamera(uiPos, uiCamera);
        if (viewportObjPoint.HasValue)
        {
            Vector3? objPositionInTagCamera = ViewPortPosToTagCameraViewWorldPos(mainCamera, viewportObjPoint.Value, zSet);
            if (objPositionInTagCamera.HasValue)
            {
                getWorldPos = objPositionInTagCamera.Value;
                GetSucess = true;
            }
        }

        return GetSucess;
    }

    public static Vector3 GetTargetObjectWorldPosAdjustedByUISize(Vector3 uiAnchorPos, float objHeight)
    {
        Vector3 getWorldPos = new Vector3();
        GetTargetObjectWorldPosAdjustedByUISize(uiAnchorPos, objHeight, UIManager.Instance.camera, UIManager.Instance.Camera3D, ref getWorldPos);
        return getWorldPos;
    }

    /// <summary>
    /// 获取按照UIScreenSize进行等比例变幻后的3D坐标
    /// *tip:保证不会出现FarClipPlane导致显示不全
    /// </summary>
    /// <param name="uiAnchorPos"></param>
    /// <param name="objSize"></param>
    /// <param name="uiCamera"></param>
    /// <param name="mainCamera"></param>
    /// <param name="getWorldPos"></param>
    public static void GetTargetObjectWorldPosAdjustedByUISize(Vector3 uiAnchorPos, float objSize, Camera uiCamera, Camera mainCamera, ref Vector3 getWorldPos)
    {
        if (uiCamera == null || mainCamera == null)
        {
            return;
        }

        float zSet = 10.0f;
        //获取对象高度 反算出到3DCamera的距离
        float targetHeight = objSize;
        //假设3DCamera角度的一半
        float fieldViewHalf = mainCamera.fieldOfView * 0.5f;
        //计算角度的Tag
        float tagAngle = Mathf.Tan(Mathf.Deg2Rad * fieldViewHalf);
        //计算使目标3DCamera的XY轴向显示能大幅饱满的视图局部需要的ZN值
        zSet = targetHeight / tagAngle;
        mainCamera.farClipPlane = Math.Max(mainCamera.farClipPlane, zSet + objSize + 500);

        Vector3? viewportObjPoint = GetObjViewPortPosFromUICamera(uiAnchorPos, uiCamera);
        if (viewportObjPoint.HasValue)
        {
            Vector3? objPositionInTagCamera = ViewPortPosToTagCameraViewWorldPos(mainCamera, viewportObjPoint.Value, zSet);
            if (objPositionInTagCamera.HasValue)
            {
                getWorldPos = objPositionInTagCamera.Value;
            }
        }
    }

    /// <summary>
    /// 设置Camera3D可用性
    /// </summary>
    /// <param name="camera3DEnable"></param>
    public static void SetCamera3DEnable(bool camera3DEnable)
    {
        if (UIManager.Instance != null)
        {
            Camera tagCamera = UIManager.Instance.Camera3D;
            if (tagCamera != null)
            {
                tagCamera.enabled = camera3DEnable;
            }
        }
    }


    public static void SetLookAtCamera(Transform tagTran, UICameraType camType)
    {
        if (tagTran != null)
        {
            Camera uiCamera3D = null;
            switch (camType)
            {
                case UICameraType.Camera3D:
                    {
                        uiCamera3D = UIManager.Instance.Camera3D;
                    }
                    break;
                case UICameraType.CameraUI:
                    {
                        uiCamera3D = UIManager.Instance.camera;
                    }
                    break;
                case UICameraType.CameraUITop:
                    {
                        uiCamera3D = UIManager.Instance.CameraUITop;
                    }
                    break;
                case UICameraType.CameraMain:
                    {
                        PelnoTra.Scene nowActiveScene = WorldState.activeScene;
                        if (nowActiveScene != null)
                        {
                            uiCamera3D = nowActiveScene.camera;
                        }
                    }
                    break;
            }

            if (uiCamera3D != null)
            {
                tagTran.LookAt(uiCamera3D.transform);
            }
        }
    }

    public static void OnClick_RewardItem(GameObject go)
    {
        if (go == null)
        {
            return;
        }

        GoodGrid grid = go.transform.GetComponent<GoodGrid>();
        if (grid == null)
        {
            return;
        }

        switch (grid.type)
        {
            case GoodGrid.TDataType.EDType_Item://*当为静态 item(道具表)一些 固定的数据
                if (grid.item != null)
                {
                    if (grid.item.useType == 14)
                    {
                        RechargeShowPetPanel.Open(grid.item);
                    }
                    else
                    {
                        BaseTips.Instance.TipsPanelShow(grid.item.id, go, false, null, null, null, true);
                    }
                }
                break;
            case GoodGrid.TDataType.EDType_Equipment:
                if (grid.equip != null)
                {

                    BaseTips.Instance.TipsPanelShow(grid.equip.ID, grid.param, false, go);
                }
                break;
            case GoodGrid.TDataType.EDType_GoodBaseInfo:
                {
                    Goods.GoodsInfoBase goodsInfo = grid.good;

                    Goods.ItemInfo tagItemInfo = goodsInfo as Goods.ItemInfo;
                    Goods.EquipInfo tagEquipInfo = goodsInfo as Goods.EquipInfo;

                    if (tagItemInfo != null)
                    {
                        BaseTips.Instance.TipsPanelShow(tagItemInfo.m_uid, go, null, null, null, true);
                    }
                    else if (tagEquipInfo != null)
                    {
                        BaseTips.Instance.TipsPanelShow(tagEquipInfo.m_uid, go, null, null, null, true);
                    }
                }
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// 创建奖励物品格子并挂到parent下
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="id"></param>
    /// <param name="count"></param>
    /// <param name="effect"></param>
    /// <param name="tagUIScrollView"></param>
    /// <returns>创建的物品格子对象</returns>
    public static GameObject SetRewardComponentItems(Transform parent, int id, int count, bool effect = false, UIScrollView tagUIScrollView = null)
    {
        if (parent == null)
        {
            return null;
        }

        Database.Cfgitem tmpItemData = null;
        Database.Cfgequipment tmpEuqipmentData = null;
        bool isEnd = id < 30000;
        if (isEnd)
        {
            tmpItemData = Database.Cfgitem.GetFromDict(id);
        }
        else
        {
            tmpEuqipmentData = Database.Cfgequipment.GetFromDict(id);
        }

        GoodGrid goodGrid = null;
        if (isEnd)
        {
            goodGrid = GoodGrid.Create(tmpItemData, count);
        }
        else
        {
            goodGrid = GoodGrid.Create(tmpEuqipmentData, count);
        }
        if (goodGrid == null)
        {
            return null;
        }
        goodGrid.gameObject.name = id.ToString();
        if (goodGrid != null)
        {
            Transform tr = goodGrid.transform;
            tr.parent = parent.transform;
            tr.localPosition = Vector3.zero;
            tr.localRotation = Quaternion.identity;
            tr.localScale = Vector3.one;
            goodGrid.gameObject.layer = parent.gameObject.layer;
            SetGoodGridTargetScrollView(goodGrid, tagUIScrollView);
        }
        goodGrid.OnClick = OnClick_RewardItem;
        goodGrid.SetEffect(effect ? "UI/Skin/ItemEffect" : "");
        goodGrid.SetBind(false);
        return goodGrid.gameObject;
    }

    /// <summary>
    /// 将物品格子的拖动关联到目标ScrollView
    /// </summary>
    /// <param name="goodGrid"></param>
    /// <param name="tagUIScrollView"></param>
    private static void SetGoodGridTargetScrollView(GoodGrid goodGrid, UIScrollView tagUIScrollView)
    {
        if (goodGrid != null && tagUIScrollView != null)
        {
            UIDragScrollView tagDragScrollView = GetComponentInChild<UIDragScrollView>(goodGrid.transform, "BG");
            if (tagDragScrollView != null)
            {
                tagDragScrollView.scrollView = tagUIScrollView;
            }
        }
    }

    /// <summary>
    /// 创建物品格子并挂到容器parent下
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="id"></param>
    /// <param name="count"></param>
    /// <param name="effect"></param>
    /// <param name="rootName"></param>
    /// <returns>返回出状况,true-ok,false-fail</returns>
    public static bool AttachItemToContainer(Transform parent, int id, int count, bool effect = false, string rootName = "Inventory")
    {
        bool isOk = false;

        if (parent == null)
        {
            return isOk;
        }

        Database.Cfgitem tmpItemData = null;
        Database.Cfgequipment tmpEuqipmentData = null;
        bool isEnd = id < 30000;
        GoodGrid tmpGoodGrid = isEnd ? ((tmpItemData = Database.Cfgitem.GetFromDict(id)) != null ? GoodGrid.Create(tmpItemData, count) : null) : ((tmpEuqipmentData = Database.Cfgequipment.GetFromDict(id)) != null ? GoodGrid.Create(tmpEuqipmentData, count) : null);

        isOk = tmpGoodGrid != null;

        if (isOk)
        {
            if (tmpGoodGrid != null)
            {
                tmpGoodGrid.gameObject.name = rootName;
                Transform objTrans = tmpGoodGrid.transform;
                objTrans.parent = parent.transform;
                objTrans.localPosition = Vector3.zero;
                objTrans.localRotation = Quaternion.identity;
                objTrans.localScale = Vector3.one;
                tmpGoodGrid.gameObject.layer = parent.gameObject.layer;
            }
            tmpGoodGrid.SetEffect(effect ? "UI/Skin/ItemEffect" : "");
        }

        return isOk;
    }

    public static System.DateTime GetNextRefreshTime_Weekly(System.DayOfWeek refreshDayOfWeek, int refreshDayOfHour, int refreshDayOfMinutes, int refreshDayOfSeconds, System.DateTime compareData)
    {
        //转换
        int newIndex = refreshDayOfWeek == DayOfWeek.Sunday ? 7 : (int)refreshDayOfWeek;
        long tagTicks = (newIndex - 1) * TimeSpan.TicksPerDay;
        tagTicks += refreshDayOfHour * TimeSpan.TicksPerHour;
        tagTicks += refreshDayOfMinutes * TimeSpan.TicksPerMinute;
        tagTicks += refreshDayOfSeconds * TimeSpan.TicksPerSecond;
        long nowTicks = compareData.Ticks;
        long offsetTicks = nowTicks - tagTicks;
        long poorWeek = offsetTicks / ticksOneWeek;
        if (offsetTicks % ticksOneWeek > 0)
        {
            poorWeek = poorWeek + 1;
        }
        long exTicks = poorWeek * ticksOneWeek + tagTicks;
        return new DateTime(exTicks);
    }
    private static long ticksOneWeek = 6048000000000L;

    #region SimpleGridFunction
    public class SimpleGrid
    {
        private int m_grid_width = 100;
        private int m_grid_height = 100;
        private int m_grid_col = 3;
        private int[,] m_grid_startPos = new int[1, 2];
        private List<int[,]> m_myGrid = new List<int[,]>();

        public SimpleGrid(int grid_width, int grid_height, int grid_col, int grid_startPos_x, int grid_startPos_y)
        {
            m_grid_width = grid_width;
            m_grid_height = grid_height;
            m_grid_col = grid_col;
            m_grid_startPos[0, 0] = grid_startPos_x;
            m_grid_startPos[0, 1] = grid_startPos_y;
        }

        private void EnlargeMyGridLst(int index)
        {
            if (m_myGrid != null && index > m_myGrid.Count - 1)
            {
                for (int i = m_myGrid.Count; i < index + 1; ++i)
                {
                    int row = (int)(Mathf.Floor(i / m_grid_col));
                    int col = (i % m_grid_col);
                    m_myGrid.Add(new int[1, 2] { { m_grid_startPos[0, 0] + m_grid_width * col, m_grid_startPos[0, 1] - m_grid_height * row } });
                }
            }
        }

        public bool GetMyGridPosByIndex(int index, ref Vector2 gridPos)
        {
            bool isOk = false;
            if (m_myGrid != null)
            {
                if (index > m_myGrid.Count - 1)
                {
                    //重新计算这个方格
                    EnlargeMyGridLst(index);
                }
                gridPos.x = m_myGrid[index][0, 0];
                gridPos.y = m_myGrid[index][0, 1];
                isOk = true;
            }
            return isOk;
        }

    }
    #endregion

    #region 平台相关操作
    public static bool isPlatform_PC
    {
        get
        {
            bool isPcPlatform =
#if UNITY_EDITOR||UNITY_STANDALONE_WIN || UNITY_STANDALONE_OSX || UNITY_WIIPLAYER 
                true;
#else
                false;
#endif
            bool result = isPcPlatform;

            return result;
        }
    }
    #endregion
}
}
