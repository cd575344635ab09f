/*
 * Forwards a chosen photo path to RoleHeadPicManager for head picture upload.
 */
using Friends;
using UnityEngine;

public class NotifyInteraction : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}

	private void NotifyChoosedPhoto(string path)
	{
		Singleton<RoleHeadPicManager>.Instance.UploadHeadPic(path);
	}
}
