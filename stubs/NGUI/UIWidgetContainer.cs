// Stand-in for NGUI's UIWidgetContainer: the marker base of NGUI's interactive components.
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour { }
