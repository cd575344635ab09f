using Common;

/// <summary>The bike race activity: leaving its map asks first.</summary>
public class BikeRaceManager : Singleton<BikeRaceManager>
{
    public void ShowOutTip()
    {
        ActivityLeaveTip.Show();
    }
}
