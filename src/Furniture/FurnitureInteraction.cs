/*
 * Seats players on interactive furniture and tracks who occupies each seat. Seats are built once
 * the furniture's skin has loaded, pairing the skin's interaction points with animation names from
 * the furniture config. A seat counts as empty when roleId is 0 and interactionInfo is null.
 * Starting an interaction reparents a player's body skin under the seat transform, hides both
 * hands, moves the state machine and plays the seat's animation. Ending it clears the seat, shows
 * the hands again and returns the state machine to its begin state. The local player's camera is
 * switched between the seat and the player along the way.
 */
using System;
using System.Collections.Generic;
using Common;
using Database;
using PelnoTra;
using UniScene;
using UnityEngine;

namespace Furniture
{
	public class InteractionInfo
	{
		public Transform m_oldSlot;

		public Transform m_curSlot;

		public EntitySkin m_skin;
	}

	/// <summary>
	/// One seat: the seat transform and animation are set when seats are built, while roleId and
	/// interactionInfo mark the current occupant.
	/// </summary>
	public class FurnitureSlotInfo
	{
		public ulong roleId;

		public InteractionInfo interactionInfo;

		public string animationName;

		public Transform slotTrans;

		public void ClearEntity()
		{
			roleId = 0uL;
			interactionInfo = null;
		}
	}

	public class FurnitureInteraction : FurnitureBase
	{
		public List<FurnitureSlotInfo> m_slotInfoList = new List<FurnitureSlotInfo>();

		private string[] m_animationNameArr;

		private Transform[] m_slotList;

		private int m_posCount = 1;

		/// <summary>
		/// True only on multi-seat furniture when the local player already sits on it and at least
		/// one seat is still empty.
		/// </summary>
		public bool CanInviteOthers
		{
			get
			{
				if (m_posCount > 1 && IsLocalPlayerIn)
				{
					return NullSeatCount > 0;
				}
				return false;
			}
		}

		public bool IsLocalPlayerIn
		{
			get
			{
				ulong id = LPersistentData.localPlayer.props.id;
				for (int i = 0; i < m_slotInfoList.Count; i++)
				{
					if (m_slotInfoList[i].roleId == id)
					{
						return true;
					}
				}
				return false;
			}
		}

		public int NullSeatCount
		{
			get
			{
				int emptySeats = 0;
				for (int i = 0; i < m_slotInfoList.Count; i++)
				{
					if (m_slotInfoList[i].roleId == 0L && m_slotInfoList[i].interactionInfo == null)
					{
						emptySeats++;
					}
				}
				return emptySeats;
			}
		}

		/// <summary>
		/// m_posCount comes from function_Param2 and animation names from splitting function_Param
		/// on commas, so seat i plays the i-th name. With no config row, m_posCount stays 1 and no
		/// animation names are set.
		/// </summary>
		public FurnitureInteraction(FurnitureInfo info)
			: base(info)
		{
			m_isInteractive = true;
			Cfghome_furniture cfghome_furniture = Cfghome_furniture.Get(info.furnitureId);
			if (cfghome_furniture != null)
			{
				m_posCount = cfghome_furniture.function_Param2;
				m_animationNameArr = cfghome_furniture.function_Param.Split(',');
			}
		}

		public override void OnFurniturePut()
		{
			base.OnFurniturePut();
		}

		/// <summary>
		/// Builds m_posCount seats only when the skin, its model and its interaction points all
		/// exist; otherwise no seats are made. If there are fewer interaction points or animation
		/// names than seats, the extra seats keep a null transform or null animation name. For
		/// example, with m_posCount 3 and two points, seat 2 has no transform.
		/// </summary>
		public override void OnFurnitureStart(int type)
		{
			base.OnFurnitureStart(type);
			if (m_skin == null || m_skin.Model == null || m_skin.InteractionPoint == null)
			{
				return;
			}
			m_slotList = m_skin.InteractionPoint;
			for (int i = 0; i < m_posCount; i++)
			{
				FurnitureSlotInfo furnitureSlotInfo = new FurnitureSlotInfo();
				if (m_slotList.Length > i)
				{
					furnitureSlotInfo.slotTrans = m_slotList[i];
				}
				if (m_animationNameArr != null && m_animationNameArr.Length > i)
				{
					furnitureSlotInfo.animationName = m_animationNameArr[i];
				}
				m_slotInfoList.Add(furnitureSlotInfo);
			}
		}

		public override void OnFurnitureSelected()
		{
			base.OnFurnitureSelected();
		}

		public override void OnFurnitureRemove()
		{
			base.OnFurnitureRemove();
		}

		/// <summary>
		/// Seats the local player in the first seat where roleId is 0 or interactionInfo is null.
		/// The body's previous parent is kept in m_oldSlot. The body is attached to the seat with
		/// identity local scale, rotation and position. Returns false when no seat matches.
		/// </summary>
		public virtual bool StartInteraction()
		{
			LocalPlayer localPlayer = LPersistentData.localPlayer;
			for (int i = 0; i < m_slotInfoList.Count; i++)
			{
				if (m_slotInfoList[i].roleId == 0L || m_slotInfoList[i].interactionInfo == null)
				{
					InteractionInfo interactionInfo = new InteractionInfo();
					EntitySkin skin = localPlayer.skin;
					interactionInfo.m_oldSlot = skin.GetSkin(SkinComponentsType.Body).parent;
					interactionInfo.m_curSlot = m_slotInfoList[i].slotTrans;
					interactionInfo.m_skin = skin;
					skin.GetSkin(SkinComponentsType.Body).parent = interactionInfo.m_curSlot;
					skin.GetSkin(SkinComponentsType.Body).localScale = Vector3.one;
					skin.GetSkin(SkinComponentsType.Body).localRotation = Quaternion.Euler(Vector3.zero);
					skin.GetSkin(SkinComponentsType.Body).localPosition = Vector3.zero;
					skin.HideSkinPart(SkinComponentsType.LeftHand, true);
					skin.HideSkinPart(SkinComponentsType.RightHand, true);
					localPlayer.fsm.TransTo(33u);
					localPlayer.Play(m_slotInfoList[i].animationName);
					m_slotInfoList[i].roleId = localPlayer.props.id;
					m_slotInfoList[i].interactionInfo = interactionInfo;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Seats any player found in the active scene into the given seat index. It returns false
		/// when the index is past the end, or when there is no scene, no player or no skin. For the
		/// local player it also aims the camera at the seat.
		/// </summary>
		public virtual bool StartInteraction(ulong roleId, int slotId)
		{
			if (m_slotInfoList.Count > slotId)
			{
				if (WorldState.activeScene == null)
				{
					return false;
				}
				Player player = WorldState.activeScene.entities.FindByID(roleId) as Player;
				if (player == null)
				{
					return false;
				}
				FurnitureSlotInfo furnitureSlotInfo = m_slotInfoList[slotId];
				InteractionInfo interactionInfo = new InteractionInfo();
				EntitySkin skin = player.skin;
				if (skin == null)
				{
					return false;
				}
				interactionInfo.m_oldSlot = skin.GetSkin(SkinComponentsType.Body).parent;
				interactionInfo.m_curSlot = furnitureSlotInfo.slotTrans;
				interactionInfo.m_skin = skin;
				skin.GetSkin(SkinComponentsType.Body).parent = interactionInfo.m_curSlot;
				skin.HideSkinPart(SkinComponentsType.LeftHand, true);
				skin.HideSkinPart(SkinComponentsType.RightHand, true);
				UnityUtils.Reset(skin.GetSkin(SkinComponentsType.Body));
				player.fsm.TransTo(33u);
				player.Play(furnitureSlotInfo.animationName);
				furnitureSlotInfo.roleId = roleId;
				furnitureSlotInfo.interactionInfo = interactionInfo;
				if (player.IsLocalPlayer())
				{
					// SetCameraTarget with isPeople false uses m_cameraTarget, so it must be set
					// first.
					FurnitureManager.Instance.m_cameraTarget = interactionInfo.m_curSlot;
					FurnitureManager.Instance.SetCameraTarget(isPeople: false);
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Does nothing unless the seat index exists and is held by this role.
		/// </summary>
		public void EndInteraction(ulong roleId, int slotId)
		{
			if (m_slotInfoList.Count <= slotId || m_slotInfoList[slotId].roleId != roleId)
			{
				return;
			}
			InteractionInfo oldInfo = m_slotInfoList[slotId].interactionInfo;
			// The seat is freed before the player lookup, so it becomes empty even when the player
			// has left the scene.
			m_slotInfoList[slotId].ClearEntity();
			Player player = (WorldState.activeScene != null) ? (WorldState.activeScene.entities.FindByID(roleId) as Player) : null;
			if (!(player == null) && player.fsm != null)
			{
				oldInfo.m_skin.hideTransform = true;
				oldInfo.m_skin.hideTransform = false;
				oldInfo.m_skin.HideSkinPart(SkinComponentsType.LeftHand, false);
				oldInfo.m_skin.HideSkinPart(SkinComponentsType.RightHand, false);
				player.fsm.TryTransTo(EntityState._Begin);
				if (player.IsLocalPlayer())
				{
					FurnitureManager.Instance.SetCameraTarget();
				}
			}
		}

		/// <summary>
		/// Same clean-up for the local player, applied to the first seat holding its id; the camera
		/// target is not changed here.
		/// </summary>
		public void EndInteraction()
		{
			for (int i = 0; i < m_slotInfoList.Count; i++)
			{
				if (m_slotInfoList[i].roleId == LPersistentData.localPlayer.props.id)
				{
					InteractionInfo interactionInfo = m_slotInfoList[i].interactionInfo;
					interactionInfo.m_skin.hideTransform = true;
					interactionInfo.m_skin.hideTransform = false;
					interactionInfo.m_skin.HideSkinPart(SkinComponentsType.LeftHand, false);
					interactionInfo.m_skin.HideSkinPart(SkinComponentsType.RightHand, false);
					LPersistentData.localPlayer.fsm.TryTransTo(EntityState._Begin);
					m_slotInfoList[i].ClearEntity();
					break;
				}
			}
		}

		/// <summary>
		/// Reports the index of the first empty seat. slotId is 0 when none is found, so only the
		/// return value tells a free seat 0 from no seat.
		/// </summary>
		public bool CanInteraction(out int slotId)
		{
			slotId = 0;
			if (m_slotInfoList.Count >= 1)
			{
				for (int i = 0; i < m_slotInfoList.Count; i++)
				{
					if (m_slotInfoList[i].roleId == 0L && m_slotInfoList[i].interactionInfo == null)
					{
						slotId = i;
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// slotId is -1 when the role is not seated.
		/// </summary>
		public bool CheckPlayerOnFurniture(ulong roleId, out int slotId)
		{
			slotId = -1;
			for (int i = 0; i < m_slotInfoList.Count; i++)
			{
				if (m_slotInfoList[i].roleId == roleId)
				{
					slotId = i;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Places the effect from path on every occupied seat transform through the furniture's own
		/// skin; ClearEffect removes it.
		/// </summary>
		public void PlayEffectOnSlot(string path)
		{
			if (m_slotInfoList.Count < 1)
			{
				return;
			}
			for (int i = 0; i < m_slotInfoList.Count; i++)
			{
				if (m_slotInfoList[i].roleId != 0L && m_slotInfoList[i].interactionInfo != null)
				{
					m_skin.SetEffect(path, m_slotInfoList[i].slotTrans);
				}
			}
		}

		public void ClearEffect()
		{
			m_skin.UnloadEffect();
		}

		/// <summary>
		/// isUp dresses the player in one of two fashion ids for head and body, chosen by whether
		/// the Sex property is 1, and hides hands, wing and goddess shape. Otherwise base equipment
		/// and fashion are equipped again and those parts are shown.
		/// </summary>
		private void ChangeModel(Player player, bool isUp)
		{
			EquipDataForEntity equipDataForEntity = (player.skin as PlayerSkin).equipDataForEntity;
			if (isUp)
			{
				bool isSexOne = player.props.GetBaseProp<int>(RolebaseAttribute.Sex) == 1;
				Cfgfashion headFashion = Cfgfashion.Get(isSexOne ? 167 : 166);
				Cfgfashion bodyFashion = Cfgfashion.Get(isSexOne ? 169 : 168);
				player.SetFurniture(this);
				player.skin.SetSkinPath(SkinComponentsType.Head, "Prefab/role/" + headFashion.GetModelName((int)equipDataForEntity._race, (int)equipDataForEntity._sex, (int)equipDataForEntity._career, false));
				player.skin.SetSkinPath(SkinComponentsType.Body, "Prefab/role/" + bodyFashion.GetModelName((int)equipDataForEntity._race, (int)equipDataForEntity._sex, (int)equipDataForEntity._career, false));
				player.skin.HideSkinPart(SkinComponentsType.LeftHand, true);
				player.skin.HideSkinPart(SkinComponentsType.RightHand, true);
				player.skin.HideSkinPart(SkinComponentsType.Wing, true);
				player.skin.HideSkinPart(SkinComponentsType.GoddessShape, true);
			}
			else
			{
				player.Equip(player.props.GetBaseProp<int>(RolebaseAttribute.BaseHeadID));
				player.Equip(player.props.GetBaseProp<int>(RolebaseAttribute.Breastplate));
				player.SetFurniture(null);
				player.EquipFashion(EquipmentDefine.FashionEquipType.Head, player.props.GetBaseProp<int>(RolebaseAttribute.FashionHead));
				player.EquipFashion(EquipmentDefine.FashionEquipType.Body, player.props.GetBaseProp<int>(RolebaseAttribute.FashionClothes));
				player.skin.HideSkinPart(SkinComponentsType.LeftHand, false);
				player.skin.HideSkinPart(SkinComponentsType.RightHand, false);
				player.skin.HideSkinPart(SkinComponentsType.Wing, false);
				player.skin.HideSkinPart(SkinComponentsType.GoddessShape, false);
			}
		}

		/// <summary>
		/// Replays the seat animation for a player who already holds a seat.
		/// </summary>
		public void UpdateAnimation(Player player)
		{
			for (int i = 0; i < m_slotInfoList.Count; i++)
			{
				if (m_slotInfoList[i].roleId == player.props.id)
				{
					player.Play(m_slotInfoList[i].animationName);
					break;
				}
			}
		}
	}
}
