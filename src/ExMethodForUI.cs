/*
 * Gives the UI layer game-side behaviour by passing delegates to ExMethodRegForUI.InitMethod in
 * one Initialize call. The delegates cover sound playback, help panels and buttons, prefab
 * loading, scene masking, panel close signals, message boxes, log upload, texture unloading and
 * the panel exclusion queries from UIExclusionTable. The private methods here are the adapters
 * handed over, so they are reached through those delegates. Most of them only change a signature,
 * for example by casting an int to EventSound.TEvent or turning an enum value into its name.
 */
using Common;
using Database;
using System;
using UI;
using UnityEngine;

public class ExMethodForUI
{
	public static void Initialize()
	{
		ExMethodRegForUI.InitMethod(new ExMethodRegForUI.dlgtEventSoundPlay(ExMethodForUI.EventSoundPlay), new ExMethodRegForUI.dlgtEventSoundPlay2(EventSound.play), new ExMethodRegForUI.dlgtOpenHelpPanel(ExMethodForUI.OpenHelpPanel), new ExMethodRegForUI.dlgtLoadUIPrefab(ExMethodForUI._LoadUIPrefab), new ExMethodRegForUI.dlgtOnOpenScene(ExMethodForUI.OnOpenScene), new ExMethodRegForUI.dlgtEmitClosePanel(ExMethodForUI.EmitClosePanel), new ExMethodRegForUI.dlgtUIMaskShow(UIMask.Show), new ExMethodRegForUI.dlgtLogUploaderLogHandler(LogUploader.LogHandler), new ExMethodRegForUI.dlgtUnloadTexture(TextureLoader.UnloadTexture), new ExMethodRegForUI.dlgtCloseMessageBox(ExMethodForUI.CloseMessageBox), new ExMethodRegForUI.dlgtGetPanelTypeID(UIExclusionTable.GetPanelTypeID), new ExMethodRegForUI.dlgtIsPanelExclusionary(UIExclusionTable.IsPanelExclusionary), new ExMethodRegForUI.dlgtGetBlockedGuidePanelName(ExMethodForUI.GetBlockedGuidePanelName), new ExMethodRegForUI.dlgEventShowHelpBtn(ExMethodForUI.EventShowHelpBtn));
	}

	/// <summary>
	/// Hides the object only when it is named Help and the panel has no help config entry; any
	/// other object, or a panel that has config, is left as it is.
	/// </summary>
	private static void EventShowHelpBtn(string panelName, GameObject obj)
	{
		CfgPanelHelp cfgPanelHelp = CfgPanelHelp.Get(panelName);
		if (cfgPanelHelp == null && obj.name == "Help")
		{
			obj.SetActive(false);
		}
	}

	private static void EventSoundPlay(int type)
	{
		EventSound.play((EventSound.TEvent)type, false);
	}

	private static void OpenHelpPanel(string panel)
	{
		HelpManager.OpenHelpPanel(false, panel);
	}

	/// <summary>
	/// The sync path loads and instantiates the prefab at once without using the pool and calls
	/// back before returning. The async path hands the pool, callback and extra arguments to
	/// ResManager, with 0 passed along.
	/// </summary>
	private static void _LoadUIPrefab(string path, SpawnPool pool, bool sync = true, Action<Transform, string, object[]> callback = null, params object[] arr)
	{
		if (sync)
		{
			UnityEngine.Object prefab = Res.ResManager.Instance.SyncLoadUIAsset<UnityEngine.Object>(path, AssetsUtils.m_extPrefab);
			GameObject instance = (GameObject)UnityEngine.Object.Instantiate(prefab);
			if (callback != null)
			{
				callback(instance.transform, path, arr);
			}
		}
		else
		{
			Res.ResManager.Instance.LoadAssetsFromPool(path, pool, callback, 0, arr);
		}
	}

	/// <summary>
	/// A monopolizing scene shows the mask for that scene; otherwise only the mask state is
	/// recomputed.
	/// </summary>
	private static void OnOpenScene(UIScene scene, bool isMonopolize)
	{
		if (isMonopolize)
		{
			UIMask.Show(true, scene);
		}
		else
		{
			UIMask.UpdateShow();
		}
	}

	private static void EmitClosePanel(string panel)
	{
		Game.Sig.scene.emit_ClosePanel(panel);
	}

	private static void CloseMessageBox()
	{
		Singleton<MessageBoxManager>.Instance.CloseMessageBox(false);
	}

	/// <summary>
	/// Returns the enum name, the same form of key that UIExclusionTable.GetPanelTypeID looks up.
	/// </summary>
	private static string GetBlockedGuidePanelName()
	{
		return UIPanelName.BlockedGuidePanel.ToString();
	}
}
