/// <summary>
/// Called when a waiting screen's time runs out (WaitingPanel.SetParameters).
/// </summary>
public delegate void OnTimeout();
