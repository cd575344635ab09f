using UnityEngine;

/// <summary>Called with the index and object of the strip that became selected.</summary>
public delegate void OnchangeSelect(int index, GameObject selected);
