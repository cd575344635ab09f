/*
 * Lazily creates a single "[LocalPlayer]" GameObject under the common scene root and uses it as
 * the parent for the local player's transform, whose first child player returns. Destroy clears
 * persistent player data and drops the node, so the next access recreates it.
 */
using UnityEngine;

namespace PelnoTra
{
	//本地角色实体引用类
	public static class LocalPlayerRoot
	{
		const string LocalPlayerRootName = "[LocalPlayer]";

		static Transform _root;
		static GameObject _node;

		public static GameObject node
		{
			get
			{
				if (_node == null)
				{
					_node = new GameObject(LocalPlayerRootName);
					_root = _node.transform;
					_root.parent = Common.Root.root;
				}

				return _node;
			}
		}

		public static Transform root
		{
			get
			{
				if (_root == null)
				{
					_root = node.transform;
				}

				return _root;
			}
		}

		public static Transform player
		{
			get
			{
				Transform playerInstance = root;
				if (playerInstance != null && playerInstance.childCount > 0)
					return playerInstance.GetChild(0);

				return null;
			}
		}

		/// <summary>
		/// Clears persistent player data before destroying the node; the cached _root is dropped with
		/// it.
		/// </summary>
		public static void Destroy()
		{
			LPersistentData.Clear();

			if (_node != null)
			{
				GameObject.Destroy(_node);
				_node = null;
				_root = null;
			}
		}

		public static void BindInstance(Transform instance)
		{
			instance.parent = root;
		}

		/// <summary>
		/// Detaches every child to the scene root level and always returns null; it does nothing if
		/// the root was never created.
		/// </summary>
		public static Transform UnbindInstance()
		{
			if (_root != null)
			{
				while (_root.childCount > 0)
				{
					Transform instance = _root.GetChild(0);
					instance.parent = null;
				}
			}
			return null;
		}
	}
}
