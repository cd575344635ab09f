/*
 * Base login behaviour shared by platform variants: it builds and sends the login-server request,
 * tears down login state, and runs coroutines that return the game to the Default or Login state.
 * Subclasses override PlatformLoginPanel and PlatformLogin, and the remaining methods are used as
 * they are. Both quit coroutines call DisConnAndDataRelease first and wait for the end of the
 * frame before inspecting the current state. VersionStructToDigital turns LocalVersion strings
 * into the integers the request carries.
 */
using Common;
using Common.GameManager;
using Network;
using Network.Messages;
using System;
using System.Collections;
using UnityEngine;

public class LoginFunc
{
    /// <summary>
    /// The base version only checks that SinglePanelMgr has a login panel and logs a warning when
    /// it does not; it opens nothing itself.
    /// </summary>
    public virtual void PlatformLoginPanel(object obj = null)
    {
        LoginPanel loginPanel = Singleton<SinglePanelMgr>.Instance.loginPanel;
        if (loginPanel == null)
        {
            Debug.LogWarning(string.Format("PlatformLoginPanel.LOG : Cant open LoginPanel, plz check Game Resources [LoginPanel]"));
            return;
        }
    }

    #region Login
    public virtual void PlatformLogin()
    {
        // Stays false unless SendMessage returns, so any exception while building or sending the
        // request triggers the failure box in finally.
        bool requestSucessed = false;
        try
        {
            Singleton<LoginLogic>.Instance.IntiLoginPanelInvolveFuncs();
            {
                U2LS_Login_Normal loginMsg = new U2LS_Login_Normal();
                loginMsg.m_platformAccount = Singleton<LoginLogic>.Instance.platformUserInfo.m_userID;
                loginMsg.m_platformName = "100";
                loginMsg.m_platformNickName = "";
                loginMsg.m_time = 123123456;
                loginMsg.m_sign = "LOGIN_SIGN_PLACEHOLDER";
                loginMsg.m_deviceId = PlatformHelper.SoftID.id;
                loginMsg.m_imei = "";
                loginMsg.m_idfa = "";
                loginMsg.m_mac = "";
                loginMsg.m_extParam = "";
                // Each version field falls back to its own default when the string cannot be
                // reduced to an integer; see VersionStructToDigital.
                loginMsg.m_versionRes = VersionStructToDigital(Singleton<LocalVersion>.Instance.resVersion, 1);
                loginMsg.m_versionExe = VersionStructToDigital(Singleton<LocalVersion>.Instance.appVersion, 43);
                loginMsg.m_versionGame = VersionStructToDigital(Singleton<LocalVersion>.Instance.appVersion, 1);
                loginMsg.m_versionPro = 900;
                // String hash of the bundle identifier, sent as an int.
                loginMsg.m_versionPackageHash = UnityEngine.Application.bundleIdentifier.GetHashCode();

                Networker.Instance.SendMessage(loginMsg);
                requestSucessed = true;
            }
        }
        catch (Exception e)
        {
            Debug.Log(string.Format("Request Login LS Exception: {0}", e.ToString()));
        }
        finally
        {
            if (!requestSucessed)
            {
                // Shown through a coroutine on Common.Root.coro with a 0.1 argument rather than
                // directly from this method.
                Common.Root.coro.StartCoroutine(Singleton<LoginLogic>.Instance.StopLoginStepBox_NoConflict(0.1f, "Fatal Error! Send U2LS_Login_Normal FAILED"));
            }
        }
    }

    /// <summary>
    /// Emits the quit-to-login scene signal first, then removes the network state listener and
    /// stops the login ticker; cached login data is released only when releaseData is true.
    /// </summary>
    public void DisConnAndDataRelease(bool releaseData = false)
    {
        #region FSM Event
        Game.Sig.scene.emit_QuitToLogin.Invoke();
        #endregion

        Singleton<LoginLogic>.Instance.DeleteNetStateListener();
        Singleton<LoginLogic>.Instance.StopLoginTicker();

        if (releaseData)
        {
            Singleton<LoginLogic>.Instance.ReleaseData();
        }
    }
    /// <summary>
    /// Releases login data, then picks the route back to Default from the current state. Default
    /// re-enters itself only if ResourcePatch allows a move to the next resource level. The
    /// login-related states stop GameLoginModule's tick and switch directly. Any other state first
    /// stops an in-progress scene load, reloads the main scene and waits three frames. arg is
    /// passed to the Default state unchanged.
    /// </summary>
    public virtual IEnumerator QuitToUpdateState(object arg = null)
    {
        DisConnAndDataRelease(true);

        yield return new WaitForEndOfFrame();
        IGameScene currentScene = GameSceneManager.sharedInstance.GetCurrentTickScene();
        if (currentScene != null)
        {
            GameStateBase baseState = currentScene.GetCurrentState() as GameStateBase;
            if (baseState != null)
            {
                GameStateId curGameStateId = baseState.GetStateId();
                if (curGameStateId == GameStateId.Default)
                {
                    Common.CommonHelper.UIHelps.CloseOpenedUIPanel<LoadingPanel>();
                    // When no next resource level is available, the state is left as it is once
                    // the loading panel closes.
                    if (ResourcePatch.canUpdateToNextRes())
                    {
                        GameSceneManager.sharedInstance.GetCurrentTickScene().ChangeToState(GameStateId.Default, arg);
                    }
                }
                else if (curGameStateId == GameStateId.Login ||
                         curGameStateId == GameStateId.CreatePlayer ||
                         curGameStateId == GameStateId.SelectPlayer)
                {
                    GameLoginModule.StopTick();
                    GameSceneManager.sharedInstance.GetCurrentTickScene().ChangeToState(GameStateId.Default, arg);
                }
                else
                {
                    if (curGameStateId == GameStateId.SceneLoading)
                    {
                        SceneLoadingState.StopStep(arg);
                        yield return new WaitForEndOfFrame();
                    }
                    else if (curGameStateId == GameStateId.SameResSceneLoading)
                    {
                        SameResSceneLoadingState.StopStep(arg);
                        yield return new WaitForEndOfFrame();
                    }

                    // Waits three frames after requesting the main scene before switching state.
                    Launcher.LoadMainScene();
                    yield return new WaitForEndOfFrame();
                    yield return new WaitForEndOfFrame();
                    yield return new WaitForEndOfFrame();

                    GameSceneManager.sharedInstance.GetCurrentTickScene().ChangeToState(GameStateId.Default, arg);
                }
            }

            #region 处理Cameracontrol
            // Runs whenever a current scene exists, even when its state is not a GameStateBase.
            CameraControl cameracontrol = PelnoTra.Scene.GetCameraControl();
            if (cameracontrol != null)
            {
                GameObject.Destroy(cameracontrol.gameObject);
            }
            #endregion
        }
    }
    #endregion

    /// <summary>
    /// Keeps login data and acts in only two states. From World, it reloads the main scene, waits
    /// three frames, enters Login and destroys the camera control object. From Login, it waits one
    /// more frame and re-enters Login. Any other state gets only the disconnect.
    /// </summary>
    public virtual IEnumerator QuitToLoginState(object arg = null)
    {
        DisConnAndDataRelease(false);

        yield return new WaitForEndOfFrame();
        GameStateId curGameStateId = LoginLogic.getCurrentGameStateID;
        if (curGameStateId == GameStateId.World)
        {
            Launcher.LoadMainScene();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            GameSceneManager.sharedInstance.GetCurrentTickScene().ChangeToState(GameStateId.Login, arg);

            #region 处理Cameracontrol
            CameraControl cameracontrol = PelnoTra.Scene.GetCameraControl();
            if (cameracontrol != null)
            {
                GameObject.Destroy(cameracontrol.gameObject);
            }
            #endregion
        }
        else if (curGameStateId == GameStateId.Login)
        {
            yield return new WaitForEndOfFrame();
            GameSceneManager.sharedInstance.GetCurrentTickScene().ChangeToState(GameStateId.Login, arg);
        }
    }

    #region destServerAddress
    /// <summary>
    /// Prefers the server in loginInfo.selectedLSInfo and otherwise reads the address and port from
    /// player settings. The Networker target changes only when the port parses: "8080" sets port
    /// 8080 along with the ip, while an empty or non-numeric port leaves both previous values in
    /// place.
    /// </summary>
    public virtual void AdaptConnAddress()
    {
        string ip = string.Empty;
        string port = string.Empty;

        if (Singleton<LoginLogic>.Instance.loginInfo.selectedLSInfo != null)
        {
            ip = Singleton<LoginLogic>.Instance.loginInfo.selectedLSInfo.ip;
            port = Singleton<LoginLogic>.Instance.loginInfo.selectedLSInfo.port;
        }
        else
        {
            ip = PlayerSetting.GetPlayerSettings_str(GamePlayerSettings.UseIpAddress);
            port = PlayerSetting.GetPlayerSettings_str(GamePlayerSettings.UsePort);
        }

        int p = -1;
        if (int.TryParse(port, out p))
        {
            Networker.Instance.m_ip = ip;
            Networker.Instance.m_port = p;
        }
    }
    #endregion

    /// <summary>
    /// Tries the string as a plain integer, then with every dot removed, then falls back. For
    /// example, "12" gives 12, "1.2.3" gives 123 and "1.0.a" gives defaultValue. A null string
    /// fails the first TryParse and then throws NullReferenceException at Replace.
    /// </summary>
    public static int VersionStructToDigital(string versionData, int defaultValue)
    {
        int result;
        if (int.TryParse(versionData, out result))
        {
            return result;
        }
        else
        {
            if (int.TryParse(versionData.Replace(".", ""), out result))
            {
                return result;
            }
        }

        return defaultValue;
    }
}
