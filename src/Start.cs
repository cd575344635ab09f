/*
 * Unity entry component whose Awake runs the client's startup sequence: it sets HTTPS certificate
 * checking, makes sure the writable asset folder exists, starts platform, root, crash, logging and
 * version services, and then creates the ClientProxy object. When no ClientProxy exists yet, UI
 * systems and platform login and device services are set up first; otherwise only the version file
 * load runs before the proxy check. The logging helpers write to the update-launch log channel
 * with time and frame stamps.
 */
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using Common;
using PathologicalGames;
using Protocol;

public class Start : MonoBehaviour {
    const string KLanguageSettingFlag   = "k_language_setting_flag";

	public static   bool    videoCtrl      = true;

    private static System.Net.Security.RemoteCertificateValidationCallback s_callBack = null ;

    private void Awake()
    {
        // Accepts a server certificate only when the TLS handshake reported no policy errors.
        ServicePointManager.ServerCertificateValidationCallback += (a, b, c, d) => { return d == SslPolicyErrors.None; };

        ScreenLog.Log("Start Awake:{0}", Utils.GetFormatedLocalTime());

        //创建资源文件夹
        string szWritablePath = FileUtils.WritableAssetsPath;
        if(!Directory.Exists(szWritablePath))
        {
            try
            {
                // Only IOException is caught and logged here; other exceptions propagate out of
                // Awake.
                Directory.CreateDirectory(szWritablePath);
            }
            catch (System.IO.IOException e)
            {
                UnityEngine.Debug.LogError(e);
            }
            //更新走到这里说明需要重新拷贝一次包内资源
            PlayerPrefs.SetInt("AssetsTransed", 0);
            // Both flags are reset even if creating the folder failed, and Save writes them out at
            // once instead of waiting for application quit.
            PlayerPrefs.SetInt("IOSFirstTransedAndUpdated", 0);
            PlayerPrefs.Save();
        }

        //注册平台层回调
        PlatformInterfaceCallbackReg.Reg();
        //获取AssetRoot
        FileUtils.GetAssetRoot();
        //root
        Root.Initialize();  
        CrashReporter.AsyncCrash();//为了使启动页显示这里异步读取环境编号
        PlatformHelper.SoftID.Init();
        Caching.CleanCache();
        LogUploader.Init();

        //提前解析file的游戏版本信息
        LocalVersion.Instance.LoadFileContain();

        // Video stays enabled only if it already was and the platform is not Android.
        videoCtrl = videoCtrl && !AresResources.PlatformTypeCompare.PlatformTypeIsSame(AresResources.PlatformType.Android);

		TryChangeLanguage();
    }

	void TryChangeLanguage()
	{        
        if(ClientProxy.sharedInstance == null)
        {
            UIManager.Instance.Initialize();
            UIMask.Initialize();
            ExMethodForUI.Initialize();
            ExMethodForCinema.Initialize();
        }
		InitClientProxy();
    }

	void InitClientProxy()
	{        
		if(ClientProxy.sharedInstance == null)
        {
            PrepareImplementClientProxy();
		}
		else
        {
			DoImplementClientProxy();
		}
	}

	void PrepareImplementClientProxy()
	{
		PanelTool.MaskUpdatingPanel(true);
        StartBgPanel.Open();
        //平台登陆初始化
        LoginLogic.Instance.InitPlatformLoginMethod();
        //初始化手机信息
        PlatformHelper.MobileInfoInterface.InitMobileInfoInterface();
        PlatformHelper.TalkingDataInterface.InitTDListener();
        PlatformHelper.DevicesInfo.Initialize();
        
		DoImplementClientProxy();
    }

	void DoImplementClientProxy()
	{
		LocalVersion.Instance.LoadFile("");//这个时机进行本地版本更新文件的下载		

		if(ClientProxy.sharedInstance == null)
		{
			// The new object is parented to Root.root, so this must run after Root.Initialize in
			// Awake.
			UnityUtils.RequireComponent<ClientProxy>( new GameObject(){
				name="[ClientProxy]",
				transform={ parent=Root.root }}
			);
		}
    }

    void LogToFile(string msg, bool logToMsgBox = true)
    {
        // Unlike the warning and error helpers, this one never shows a message box.
        ULogFile.sharedInstance.LogEx("UpdateLaunchFlow", string.Format("Start. {0} Time Info : {1}/{2}", msg, Time.time, Time.frameCount));
    }

    void LogWarningToFile(string msg, bool logToMsgBox = true)
    {
        ULogFile.sharedInstance.LogWarningEx("UpdateLaunchFlow", string.Format("Start. {0} Time Info : {1}/{2}", msg, Time.time, Time.frameCount));
        if(logToMsgBox)
        {
            // Warnings and errors are also shown in a message box unless the caller passes false.
            LeveledMessageBox.LogMessageBox(msg);
        }
    }

    void LogErrorToFile(string msg, bool logToMsgBox = true)
    {
        ULogFile.sharedInstance.LogErrorEx("UpdateLaunchFlow", string.Format("Start. {0} Time Info : {1}/{2}", msg, Time.time, Time.frameCount));
        if(logToMsgBox)
        {
            LeveledMessageBox.LogMessageBox(msg);
        }
    }
}
