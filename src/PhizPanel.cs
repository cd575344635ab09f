using System;
using UnityEngine;

/// <summary>
/// The emote (phiz) strip of the main screen (its "Phiz" object): its toggle button shows or
/// hides the emote list.
/// </summary>
public class PhizPanel : MonoBehaviour
{
    void Start()
    {
        Transform button = transform.Find("Btn");
        Transform list = transform.Find("List");
        if (button == null || list == null)
            return;
        list.gameObject.SetActive(false);
        UIEventListener.Get(button.gameObject).onClick = go => list.gameObject.SetActive(!list.gameObject.activeSelf);
    }
}
