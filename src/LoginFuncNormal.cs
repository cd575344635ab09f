/*
 * Passes both login overrides straight through to the LoginFunc base implementations.
 */
using UnityEngine;

public class LoginFuncNormal : LoginFunc
{
    public override void PlatformLoginPanel(object obj = null)
    {
        base.PlatformLoginPanel();
    }

    public override void PlatformLogin()
    {
        base.PlatformLogin();
    }
}
