using UnityEngine;

/// <summary>
/// Container of a rich chat text: HTMLUtilities.Draw lays the parsed text, faces and links out
/// as child widgets under it, wrapping at maxLineWidth.
/// </summary>
public class CNGUIHTML : MonoBehaviour
{
    /// <summary>
    /// Width in pixels at which lines wrap.
    /// </summary>
    public int maxLineWidth = 300;

    /// <summary>
    /// Removes the drawn content.
    /// </summary>
    public void Clear()
    {
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
    }
}
