/// <summary>
/// One button of a message box or tips panel: its caption and what a click does. buttonFunc
/// runs first, then buttonDelegate with the clicked object. type says which slot action the button
/// stands for in a tips panel (None for a plain button).
/// </summary>
public class ButtonInformation
{
    public string buttonName;
    public EventDelegate.Callback buttonFunc;
    public UICommon.UIButtonType type = UICommon.UIButtonType.None;
    public UIEventListener.VoidDelegate buttonDelegate;

    public ButtonInformation()
    {
    }

    public ButtonInformation(string name, EventDelegate.Callback func = null)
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
