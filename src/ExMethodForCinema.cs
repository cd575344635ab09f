/*
 * Supplies a cutscene system with game-side callbacks. Initialize passes 21 delegates to
 * ExMethodRegForCinema.InitMethod, one per numbered service: building player models, loading
 * pooled or synchronous assets, reading cameras and UI scale, loading effects, and switching
 * cameras around playback. Most delegates forward to game singletons such as ResManager,
 * UIManager, CinemaManager and WorldState. The role builders return PlayerSkinUI objects typed as
 * ICinemaLocalPlayer and, when a cinema resource container exists, register the model body with it
 * for destruction. ReadyPlayCutsceneCore and DealStopCutscene toggle the same cameras in opposite
 * directions.
 */
using UnityEngine;
using System.Collections.Generic;
using Data;
using Database;
using Common;
using Res;
using CinemaDirectorExtern;

public class ExMethodForCinema
{
    public static void Initialize()
    {
        // Arguments bind by position, so the numbered comments mark each slot; swapping two
        // delegates of the same signature would still compile but wire the wrong service.
        ExMethodRegForCinema.InitMethod(
            // 1.创建玩家CinemaLocalPlayer
            CreateCinemaLocalPlayer,

            // 2.同步加载
            ResManager.Instance.SyncLoadAsset,

            // 3.从池中加载
            LoadAssetsFromPool,

            // 4.获得玩家职业
            GetLocalPlayerCareer,

            // 5.添加公共需要绑骨骼名字
            AnimationClipManager.Instance.AddPublicClipName,

            // 6.添加武器需要绑骨骼名字
            AnimationClipManager.Instance.AddWeaponClipName,

            // 7.打开CinemaPanel的方法
            OpenCinemaPanel,

            // 8.检测是否有场景
            HasWorldStateActiveScene,

            // 9.得到2Dcamera
            GetCameraUICinema,

            // 10.得到当前摄像机
            GetCinemaCurCamera,

            // 11.得到uiroot缩放系数
            GetUIRootPixelSizeAdjustment,

            // 12.加载指定外观
            AddCinemaCustomRole,

            // 13.得到uimanager的camera
            GetUIManagerCamera,

            // 14.准备执行CutsceneCore逻辑
            ReadyPlayCutsceneCore,

            // 15.执行停止动画逻辑
            DealStopCutscene,

            // 16.加载主角玩家
            AddCinemaLocalPlayer,

            // 17.设置当前摄像机
            SetCinemaCurCamera,

            // 18.加载特效
            LoadVFX,

            // 19.卸载特效
            UnloadVFX,

            // 20.得到表情的名字
            CfgBubbleExpression.GetPlizNames,

            // 21.设置成正常的shader Skin/CinemaDiffuse
            SetNormalShader
        );
    }

    /// <summary>
    /// 1.创建玩家CinemaLocalPlayer
    /// </summary>
    static ICinemaLocalPlayer CreateCinemaLocalPlayer()
    {
        var props = PelnoTra.LPersistentData.props;
		// Without persistent props nothing is built and the cutscene receives a null player.
		if (props == null)
		{
			return null;
		}

		// Only indices 0 and 3 are written and read; indices 1 and 2 stay zero.
		var EquipmetList = new int[4];
		int career = props.GetBaseProp<int>(RolebaseAttribute.Career);
		int race = props.GetBaseProp<int>(RolebaseAttribute.Race);
		int sex = props.GetBaseProp<int>(RolebaseAttribute.Sex);
		int headID = props.GetBaseProp<int>(RolebaseAttribute.BaseHeadID);
		EquipmetList[0] = props.GetBaseProp<int>(RolebaseAttribute.__EquipmentIDBegin);
		EquipmetList[3] = props.GetBaseProp<int>(RolebaseAttribute.Breastplate);
		int dpan = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.WingLevel);

		PlayerSkinUI sk = new PlayerSkinUI(race, sex, career, headID,
			EquipmetList[0], EquipmetList[3], dpan, 15, "");
		if (sk.skin != null)
		{
			// The skin root is reset first, then moved under the scene's CinemaResContainer if one
			// is found; otherwise it stays where PlayerSkinUI placed it.
			Common.UnityUtils.Reset(sk.skin.root);

			CinemaResContainer crc = Object.FindObjectOfType<CinemaResContainer>();
			if (crc != null)
			{
				sk.ResetParent(crc.transform);
			}

			//fashion
			var fashionFlag = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.FashionFlag);
			// Fashion is applied only when bit 0 is clear: a flag of 2 gives 2 & 1 = 0 and applies
			// it, while 3 gives 1 and skips it.
			if ((fashionFlag & 0x01) == 0)
				sk.SetFashion(PelnoTra.LPersistentData.localPlayer.GetProp_FashionList());
		}
        
        return sk;
    }

    static ICinemaLocalPlayer AddCinemaLocalPlayer()
    {
        PlayerSkinUI sk = null;
        // AddRole fills sk through the ref parameter; the line below dereferences sk.skin.body
        // without a null check whenever a container exists.
        GameUtil.AddRole(ref sk, true);

        CinemaResContainer crc = CinemaManager.Instance.GetCRC();
        if (crc != null)
        {
            crc.AddSpecialResNeedDestory(sk.skin.body.gameObject);
        }
        return sk;
    }

    /// <summary>
    /// 4.获得玩家职业
    /// </summary>
    static int GetLocalPlayerCareer()
    {
		var player = GameUtil.GetLocalPlayer();
        // The stored career is reduced to its base career through the player config table.
        int career = Cfgplayer_desc.GetBaseCareer((int)player.GetProp_Career());

		return career;
    }

    /// <summary>
    /// 3.从池中加载
    /// </summary>
    static Transform LoadAssetsFromPool(string path,
        System.Action<Transform, string, object[]> callback = null, params object[] arr)
    {
        // Every load here goes through the role pool, with 0 as the fourth argument.
        return ResManager.Instance.LoadAssetsFromPool(path, GameObjectPool.rolePool, callback, 0, arr);
    }

    /// <summary>
    /// 7.打开CinemaPanel的方法
    /// </summary>
    static ICinemaPanel OpenCinemaPanel()
    {
        return CinemaPanel.Open();
    }

    /// <summary>
    /// 8.检测是否有场景
    /// </summary>
    static bool HasWorldStateActiveScene()
    {
        return WorldState.activeScene != null;
    }

    /// <summary>
    /// 9.得到2Dcamera
    /// </summary>
    static Camera GetCameraUICinema()
    {
        return Common.UIManager.Instance.CameraUICinema;
    }

    static Camera GetUIManagerCamera()
    {
        return Common.UIManager.Instance.camera;
    }

    /// <summary>
    /// 10.得到当前摄像机
    /// </summary>
    static Camera GetCinemaCurCamera()
    {
        return CinemaManager.Instance.CinemaCurCamera;
    }

    /// <summary>
    /// 11.得到uiroot缩放系数
    /// </summary>
    static float GetUIRootPixelSizeAdjustment()
    {
        // Requires a UIRoot component on the UI manager's root object.
        var uiroot = Common.UIManager.Instance.root.GetComponent<UIRoot>();
        return uiroot.pixelSizeAdjustment;
    }

    /// <summary>
    /// 12.加载指定外观
    /// </summary>
    static ICinemaLocalPlayer AddCinemaCustomRole()
    {
		// 102 is the fallback when the base career matches none of the three cases; a Magician,
		// for example, maps to 202, and that config row is read below.
		var career = 102;
        PlayerSkinUI role = null;
		var player = GameUtil.GetLocalPlayer();
		Career careerEnum = (Career)Cfgplayer_desc.GetBaseCareer((int)player.GetProp_Career());
		switch (careerEnum)
		{
			case Career.Warrior:
				career = 102;
				break;
			case Career.Magician:
				career = 202;
				break;
			case Career.Bravo:
				career = 302;
				break;
		}


        var dbData = Cfgplayer_desc.Get(career);
        // With no config row for that id, role stays null and null is returned.
        if (dbData != null)
        {
            var equipTs = new List<Network.Messages.visibleEquip>();

            for (int i = 0; i < dbData.showEquips.Length; ++i)
            {
                var itemId = dbData.showEquips[i];
                // Non-positive ids are skipped, so showEquips of {0, 5001, -1} yields a single
                // visibleEquip with id 5001.
                if (itemId > 0)
                {
                    var eTs = new Network.Messages.visibleEquip();
                    eTs.m_equipID = (uint)itemId;
                    equipTs.Add(eTs);
                }
            }

            GameUtil.AddCustomRole(ref role, dbData.showHead, equipTs, dbData.WingLevel);
            var crc = CinemaManager.Instance.GetCRC();
            if (crc != null)
            {
                // Registering the body ensures that the container, not this method, destroys the
                // model.
                crc.AddSpecialResNeedDestory(role.skin.body.gameObject);
            }
        }
        return role;
    }

    /// <summary>
    /// 14.准备执行CutsceneCore逻辑
    /// </summary>
    static void ReadyPlayCutsceneCore()
    {
		// Hides the 3D, main UI and top UI cameras and shows the cinema camera; the scene camera
		// line below requires WorldState.activeScene to be non-null.
		UIManager.Instance.Camera3D.gameObject.SetActive(false);
        UIManager.Instance.camera.gameObject.SetActive(false);
        UIManager.Instance.CameraUITop.gameObject.SetActive(false);
		UIManager.Instance.CameraUICinema.gameObject.SetActive(true);

        WorldState.activeScene.camera.gameObject.SetActive(false);
        UIManager.Instance.CameraUICinema.enabled = true;
    }

    /// <summary>
    /// 15.执行停止动画逻辑
    /// </summary>
    static void DealStopCutscene()
    {
        // Reverses ReadyPlayCutsceneCore, and also sets each camera's enabled flag, because
        // reactivating a GameObject does not re-enable a Camera component that was switched off.
        UIManager.Instance.Camera3D.gameObject.SetActive(true);
        UIManager.Instance.camera.gameObject.SetActive(true);
        UIManager.Instance.CameraUITop.gameObject.SetActive(true);
        UIManager.Instance.CameraUICinema.gameObject.SetActive(false);

        WorldState.activeScene.camera.gameObject.SetActive(true);
        UIManager.Instance.camera.enabled = true;
        UIManager.Instance.CameraUITop.enabled = true;
		UIManager.Instance.Camera3D.enabled = true;
        UIManager.Instance.CameraUICinema.enabled = false;

		// CameraControl and its main camera are checked for null before use.
		if (CameraControl.Instance != null && CameraControl.Instance.mainCamera != null)
		{
			CameraControl.Instance.mainCamera.enabled = true;
		}

        GameUtil.RefrashUIScene("NpcDialoguePanel");

		System.Action act = () =>
		{
			GuideSys.GuideSysManager.GetInstance().ReStart(null);
			GuideSys.GuideSysManager.GetInstance().RefrashUI();
		};

		// The guide system restarts and refreshes its UI four frames later, rather than on the
		// same frame the cameras are switched back.
		TimerUtil.AddFramesAction(act, 4);
    }

    /// <summary>
    /// 17.设置当前摄像机
    /// </summary>
    /// <param name="c"></param>
    static void SetCinemaCurCamera(Camera c)
    {
        CinemaManager.Instance.CinemaCurCamera = c;
    }

    static void LoadVFX(string effectName, bool needAddRootPath, System.Action<VFXffect, object[]> action, params object[] arrObj)
    {
        UniScene.VFXManager.Instance.LoadVFX<VFXffect>(effectName, needAddRootPath, (VFXffect _vfx, object[] objs) =>
        {
            // When loading yields no effect, the caller's action is never invoked.
            if (_vfx == null)
            {
                return;
            }
            // The effect and all its children are moved to the SceneObject layer before the caller
            // receives it.
            Common.UnityUtils.SetLayerRecursively(_vfx.transform, UniScene.LayerUtils.SceneObject, true);
            action(_vfx, objs);
        }, null);
    }

    static void UnloadVFX(VFXffect effect)
    {
        // Returns the effect to VFXManager, which loaded it in LoadVFX.
        UniScene.VFXManager.Instance.Unload(effect);
    }

    static void SetNormalShader(Transform tran)
    {
        // Forwards to RoleLoader, which applies the normal character shader to the given
        // transform.
        PelnoTra.RoleLoader.SetNormalShader(tran);
    }
}
