using System;

/// <summary>
/// One button of a message box or tips panel: its caption and what a click does. buttonFunc
/// runs first, then buttonDelegate with the clicked object.
/// </summary>
public class ButtonInformation
{
    public string buttonName;
    public Action buttonFunc;
    public UIEventListener.VoidDelegate buttonDelegate;

    public ButtonInformation()
    {
    }

    public ButtonInformation(string name, Action func = null)
    {
        buttonName = name;
        buttonFunc = func;
    }

    /// <summary>
    /// Runs the button's actions for a click on go.
    /// </summary>
    public void Invoke(UnityEngine.GameObject go)
    {
        if (buttonFunc != null)
        {
            buttonFunc();
        }
        if (buttonDelegate != null)
        {
            buttonDelegate(go);
        }
    }
}
