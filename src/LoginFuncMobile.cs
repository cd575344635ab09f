/*
 * Mobile variant of LoginFunc that authenticates through PlatformInterface and signs the
 * login-server request. PlatformLoginPanel starts the platform SDK login and shows a tip.
 * PlatformLogin builds U2LS_Login_Normal from the platform user info, device identifiers and local
 * versions, adds an MD5 signature and sends it. As in the base class, any exception before the
 * send returns is logged and followed by the fatal failure box.
 */
using Network;
using Network.Messages;
using Locale;
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Common;

public class LoginFuncMobile : LoginFunc
{
    /// <summary>
    /// Does not call the base check; it only triggers the SDK login and sets the authenticating tip
    /// text.
    /// </summary>
    public override void PlatformLoginPanel(object obj = null)
	{
        PlatformInterface.Login();

        LoginLogic.SetShowTips(TextManager.GetText_S(TextDef.login_platformAuthenticate));
    }

    public override void PlatformLogin()
    {
        bool requestSucessed = false;
        try
        {
            Singleton<LoginLogic>.Instance.IntiPlatformLoginPanelInvolveFuncs();
            PlatformUserInfo platformUserInfo = Singleton<LoginLogic>.Instance.platformUserInfo;

            // A null user ID is stored as an empty nickname setting.
            PlayerSetting.SavePlayerSettings(GamePlayerSettings.NickName, platformUserInfo.m_userID ?? "");
            TestinCrashHelper.SetUserInfo(PlatformHelper.SoftID.id);

            {
                // Null platform name and device identifiers become empty strings, while the user
                // name and token are sent as they are. m_extParam is a JSON object whose doubled
                // braces are format escapes for literal { and }.
                U2LS_Login_Normal loginMsg = new U2LS_Login_Normal()
                {
                    m_platformAccount = platformUserInfo.m_userID,

                    m_platformName = PlatformInterface.GetPlatformName() ?? string.Empty,
                    m_platformNickName = platformUserInfo.m_userName,

                    m_time = System.DateTime.Now.Ticks,

                    m_deviceId = PlatformHelper.SoftID.id,

                    m_imei = PlatformHelper.MacInfoPlugin.GetDeviceImie() ?? string.Empty,
                    m_idfa = PlatformHelper.MacInfoPlugin.GetDeviceIdfa() ?? string.Empty,
                    m_mac = PlatformHelper.MacInfoPlugin.GetDeviceMac() ?? string.Empty,

                    m_extParam = string.Format("{{\"AccessToken\":\"{0}\",\"SelrifenCilentID\":\"{1}\"}}", platformUserInfo.m_token, PlatformInterface.GetClientId()),
                    m_versionRes = VersionStructToDigital(Singleton<LocalVersion>.Instance.resVersion, 1),
                    m_versionExe = VersionStructToDigital(Singleton<LocalVersion>.Instance.appVersion, 43),
                    m_versionGame = VersionStructToDigital(Singleton<LocalVersion>.Instance.appVersion, 1),
                    m_versionPro = 900,
                    m_versionPackageHash = UnityEngine.Application.bundleIdentifier.GetHashCode()
                };

                // The signature is the lowercase hex MD5 of token, ticks and device ID
                // concatenated in that order. BitConverter prints the 16-byte hash as "AB-CD-...",
                // which becomes a 32-character "abcd..." string. It reuses the m_time value
                // already placed in the message.
                System.Security.Cryptography.MD5 md5Reader = new MD5CryptoServiceProvider();
                var s = platformUserInfo.m_token + loginMsg.m_time + loginMsg.m_deviceId;
                byte[] bb = Encoding.Default.GetBytes(s ?? string.Empty);
                loginMsg.m_sign = BitConverter.ToString(md5Reader.ComputeHash(bb)).Replace("-", "").ToLowerInvariant();

                Networker.Instance.SendMessage(loginMsg);
                requestSucessed = true;
                // The account name is recorded only after the send returns.
                Singleton<LoginLogic>.Instance.loginInfo.accountName = platformUserInfo.m_userName;
            }
        }
        catch (Exception e)
        {
            LoginLogic.LogErrorToFile(string.Format("Request Login LS Exception : error[{0}] --> ", e.ToString()));
        }
        finally
        {
            if (!requestSucessed)
            {
                Common.Root.coro.StartCoroutine(Singleton<LoginLogic>.Instance.StopLoginStepBox_NoConflict(0.1f, "Fatal Error! Send U2LS_Login_Normal FAILED"));
            }
        }
    }
}
