/// <summary>Called with the id of a task whose state changed, so task screens can redraw it.</summary>
public delegate void RefrashTaskDelegate(int taskID);
