using Common;
using UnityEngine;

/// <summary>
/// 创角色动画事件
/// </summary>
public class CreatePlayerAnimEvent : MonoBehaviour
{
}
