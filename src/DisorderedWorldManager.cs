using Common;

/// <summary>The disordered world activity: leaving its map asks first.</summary>
public class DisorderedWorldManager : Singleton<DisorderedWorldManager>
{
    public void ShowOutTip()
    {
        ActivityLeaveTip.Show();
    }
}
