/*
 * Builds and drives a character model for UI previews. Each constructor creates a PlayerSkin on a
 * display layer and registers OnSkinChange. It then sets race, sex, career and head, and runs
 * InitModel to apply equipment, fashion and placement. Placement happens in InitializeRoleModel,
 * which does nothing until SetModelParent or ResetParent has given an anchor in m_point.
 * OnSkinChange reacts to each part load by restarting animations, applying mount poses and
 * rebinding the anim event target, then forwards the event to the optional external callback. The
 * owner must call Update each frame to keep the animations looping, and must call Destroy to
 * unhook drag handling, unload tracked effects and release the skin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerSkinUI : UniScene.IAnimEventInterface, CinemaDirectorExtern.ICinemaLocalPlayer
{
	/// <summary>
	/// Fallback height passed to the UI position helper when skin.body is missing; the body's own
	/// height replaces it when present.
	/// </summary>
	private const float ModelHeight = 4.4f;

	private int _weaponType;

	/// <summary>
	/// UI object whose drag events rotate the model; its handler is removed before a new one is
	/// attached and in Destroy, so OnDrag_Role is never hooked twice.
	/// </summary>
	private GameObject m_dragModel;

	/// <summary>
	/// Anchor the model root is parented to; InitializeRoleModel skips all placement while this is
	/// null.
	/// </summary>
	private GameObject m_point;

	public PelnoTra.PlayerSkin skin;

	/// <summary>
	/// When set, its EffectLayer follows the hit slot while the model is shown and is pointed back
	/// at itself in Destroy.
	/// </summary>
	private Transform Shadow;

	/// <summary>
	/// Set only by SetPTR. It switches InitializeRoleModel to local positioning and world-scale
	/// matching, and makes SetModelParent keep the angle and scale given to SetPTR.
	/// </summary>
	private bool usePTR;

	private Action<int, object> skinChangedCallBack;

	public bool canDrag = true;

	private string m_normalAnim = "idle";

	/// <summary>
	/// One-shot clip played once, either when the body loads or from Update, then cleared so it
	/// never repeats.
	/// </summary>
	private string m_firstAnim = string.Empty;

	/// <summary>
	/// Last clip started by the first-animation logic; Update falls back to the normal loop once
	/// neither this nor the normal clip is playing.
	/// </summary>
	private string m_preAnim = string.Empty;

	/// <summary>
	/// Rider body clip for the current mount, read from CfgMountSkin; Update replays it on the body
	/// while a mount is present.
	/// </summary>
	private string m_mountAnim = string.Empty;

	private Vector3 modelOutShowPos = new Vector3(10000f, 10000f, 10000f);

	private Vector3 modelPos = Vector3.zero;

	private Vector3 modelAngle = new Vector3(0f, -180f, 0f);

	private Vector3 modelScale = new Vector3(300f, 300f, 300f);

	/// <summary>
	/// Kept when a constructor is passed layer 0, so 0 means "use 15".
	/// </summary>
	private int m_showLayer = 15;

	/// <summary>
	/// Maps live VFX ids to a name+slot key; used to avoid stacking the same effect and to unload
	/// every tracked effect in Destroy.
	/// </summary>
	protected Dictionary<uint, string> vfxName = new Dictionary<uint, string>();

	public string normalAnim
	{
		get
		{
			return m_normalAnim;
		}
		set
		{
			m_normalAnim = value;
		}
	}

	/// <summary>
	/// Showing the model again re-runs placement through LateForResetPos; hiding only sets the skin
	/// flag.
	/// </summary>
	public bool hideUIModel
	{
		set
		{
			skin.hideTransform = value;
			if (!value)
			{
				Common.Root.coro.StartCoroutine(LateForResetPos());
			}
		}
	}

	/// <summary>
	/// Waits two end-of-frame points before re-placing the root, then runs the same placement as
	/// SetModelParent.
	/// </summary>
	private IEnumerator LateForResetPos()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		InitializeRoleModel();
	}

	public PlayerSkinUI(Network.Messages.UserPlayerData playerData, int layer = 15, string firstAnim = "")
	{
		if (layer != 0)
		{
			m_showLayer = layer;
		}
		m_firstAnim = firstAnim;
		// The change callback is registered before InitModel sets any skin path.
		skin = UniScene.EntitySkinManager.Instance.NewEntitySkin<PelnoTra.PlayerSkin>(0, m_showLayer);
		skin.SetChangeCallback(OnSkinChange);
		skin.SetBaseInfo((Race)playerData.m_race, (Sex)playerData.m_sex, (Career)playerData.m_career);
		skin.equipDataForEntity._head = playerData.m_head;
		InitModel(playerData.m_visible_equips, playerData.m_fashionList, playerData.m_refine_levels, playerData.m_wingLevel);
	}

	public PlayerSkinUI(int race, int sex, int career, int head, List<Network.Messages.visibleEquip> visibleEquips, List<ushort> fashionList, List<Network.Messages.refineLevel> enhanceLvList, int wingStage, int layer = 15, string firstAnim = "")
	{
		if (layer != 0)
		{
			m_showLayer = layer;
		}
		m_firstAnim = firstAnim;
		skin = UniScene.EntitySkinManager.Instance.NewEntitySkin<PelnoTra.PlayerSkin>(0, m_showLayer);
		skin.SetChangeCallback(OnSkinChange);
		skin.SetBaseInfo((Race)race, (Sex)sex, (Career)career);
		skin.equipDataForEntity._head = head;
		InitModel(visibleEquips, fashionList, enhanceLvList, wingStage);
	}

	/// <summary>
	/// Wraps weapon and body ids in a two-entry equipment list. SetEquips assigns each entry by its
	/// configured type, so the order does not matter, and ids with no Cfgequipment entry are
	/// ignored. Fashion and refine lists are passed as null.
	/// </summary>
	public PlayerSkinUI(int race, int sex, int career, int head, int weapon, int body, int wing, int layer = 15, string firstAnim = "")
	{
		if (layer != 0)
		{
			m_showLayer = layer;
		}
		m_firstAnim = firstAnim;
		skin = UniScene.EntitySkinManager.Instance.NewEntitySkin<PelnoTra.PlayerSkin>(0, m_showLayer);
		skin.SetChangeCallback(OnSkinChange);
		skin.SetBaseInfo((Race)race, (Sex)sex, (Career)career);
		skin.equipDataForEntity._head = head;
		List<Network.Messages.visibleEquip> equips = new List<Network.Messages.visibleEquip>();
		Network.Messages.visibleEquip visibleEquip = new Network.Messages.visibleEquip();
		visibleEquip.m_equipID = (uint)weapon;
		equips.Add(visibleEquip);
		visibleEquip = new Network.Messages.visibleEquip();
		visibleEquip.m_equipID = (uint)body;
		equips.Add(visibleEquip);
		InitModel(equips, null, null, wing);
	}

	/// <summary>
	/// Teardown order: drop the anchor, unhook drag, unload tracked effects, restore the shadow's
	/// client, then unload the skin. After this, skin is null and the methods that check it do
	/// nothing.
	/// </summary>
	public void Destroy()
	{
		if ((bool)m_point)
		{
			m_point = null;
		}
		if ((bool)m_dragModel)
		{
			UIEventListener.Get(m_dragModel.gameObject).onDrag -= OnDrag_Role;
		}
		if (vfxName != null)
		{
			Dictionary<uint, string>.KeyCollection keys = vfxName.Keys;
			foreach (uint vfxId in keys)
			{
				// Id 0 is skipped; OnAnimEvent_PlayVFX only records nonzero ids anyway.
				if (vfxId != 0)
				{
					Singleton<UniScene.VFXManager>.Instance.Unload(vfxId);
				}
			}
		}
		if (skin != null)
		{
			// The shadow effect is re-shown and re-attached to its own transform before the skin
			// it was following is unloaded.
			if ((bool)Shadow)
			{
				Shadow.gameObject.SetActive(true);
				SetClientToShadow();
			}
			UniScene.EntitySkinManager.Instance.UnLoad(skin);
			skin = null;
		}
	}

	public void SetSkinChanged(Action<int, object> action)
	{
		skinChangedCallBack = action;
	}

	/// <summary>
	/// For types 1 to 3, parm is a SkinComponentsType naming the part that changed; type 4 skips
	/// all part handling. For example, type 2 with Body loads the normal material, plays any
	/// pending first clip once, then starts the normal loop only if neither that clip nor the
	/// normal clip is playing.
	/// </summary>
	private void OnSkinChange(int type, object parm)
	{
		if (type == 1 || type == 2 || type == 3)
		{
			UniScene.SkinComponentsType changedPart = (UniScene.SkinComponentsType)parm;
			if (changedPart == UniScene.SkinComponentsType.Body || changedPart == UniScene.SkinComponentsType.Mount)
			{
				Transform partSkin = this.skin.GetSkin(changedPart);
				if ((bool)partSkin)
				{
					PelnoTra.RoleLoader.LoadNormalMaterial(partSkin);
				}
			}
			if (changedPart == UniScene.SkinComponentsType.Body)
			{
				// AlwaysAnimate keeps the body animating even when Unity would cull it as not
				// visible.
				this.skin.mainAnimationPlayer.cullingType = AnimationCullingType.AlwaysAnimate;
				if (!string.IsNullOrEmpty(m_firstAnim))
				{
					Play(m_firstAnim, WrapMode.Once);
					m_preAnim = m_firstAnim;
					m_firstAnim = string.Empty;
				}
				// Right after a first clip starts, m_preAnim names it, so the normal loop does not
				// override it.
				if (!IsPlaying(m_normalAnim) && !IsPlaying(m_preAnim))
				{
					Play(m_normalAnim, WrapMode.Loop);
					m_preAnim = m_normalAnim;
				}
			}
		}
		if (type != 4)
		{
			UniScene.SkinComponentsType changedPart = (UniScene.SkinComponentsType)parm;
			switch (changedPart)
			{
			case UniScene.SkinComponentsType.LeftHand:
			case UniScene.SkinComponentsType.RightHand:
				// When a hand change also changes the weapon type, the current clip is restarted:
				// looping if it is the normal clip, once otherwise.
				if (!(skin.mainAnimationPlayer == null) && skin.weaponTypeChanged)
				{
					string currentPlayingAnimation = skin.mainAnimationPlayer.GetCurrentPlayingAnimation();
					Play(currentPlayingAnimation, (currentPlayingAnimation == m_normalAnim) ? WrapMode.Loop : WrapMode.Once);
				}
				break;
			case UniScene.SkinComponentsType.Head:
				if (skin.HasSkinPath(changedPart) && skin.HasAnimationPlayer(changedPart))
				{
					skin.GetAnimationPlayer(changedPart).Play("head_idle", WrapMode.Loop);
				}
				break;
			case UniScene.SkinComponentsType.Wing:
			case UniScene.SkinComponentsType.GoddessShape:
			case UniScene.SkinComponentsType.Hit:
			case UniScene.SkinComponentsType.LeftFoot:
			case UniScene.SkinComponentsType.RightFoot:
				if (skin.HasSkinPath(changedPart) && skin.HasAnimationPlayer(changedPart))
				{
					skin.GetAnimationPlayer(changedPart).Play("idle", WrapMode.Loop);
				}
				break;
			case UniScene.SkinComponentsType.Mount:
				if (skin.HasSkinPath(changedPart) && skin.HasAnimationPlayer(changedPart))
				{
					// If the pet or mount-skin config is missing, the method returns early, which
					// also skips HandleAnimEvent and the external callback.
					Database.Cfgpet cfgpet = Database.Cfgpet.Get(skin.equipDataForEntity._mount);
					if (cfgpet == null)
					{
						return;
					}
					Database.CfgMountSkin cfgMountSkin = Database.CfgMountSkin.Get(cfgpet.MountModelID);
					if (cfgMountSkin == null)
					{
						return;
					}
					skin.Play(UniScene.SkinComponentsType.Body, cfgMountSkin.ownerMountAnim, WrapMode.Loop);
					m_mountAnim = cfgMountSkin.ownerMountAnim;
					// weapon_hiden equal to 1 hides both hands; any other value shows them.
					skin.HideSkinPart(UniScene.SkinComponentsType.LeftHand, cfgMountSkin.weapon_hiden == 1);
					skin.HideSkinPart(UniScene.SkinComponentsType.RightHand, cfgMountSkin.weapon_hiden == 1);
				}
				break;
			}
		}
		HandleAnimEvent();
		if (skinChangedCallBack != null)
		{
			skinChangedCallBack(type, parm);
		}
	}

	/// <summary>
	/// Equipment sets the full skin path first, fashion then overlays it, and EnabelModel places
	/// the model and attaches the shadow.
	/// </summary>
	private void InitModel(List<Network.Messages.visibleEquip> visibleEquips, List<ushort> fashionList, List<Network.Messages.refineLevel> enhanceLvList, int wingStage)
	{
		SetEquips(visibleEquips);
		SetFashion(fashionList);
		SetEnhance(enhanceLvList);
		EnabelModel();
	}

	public void MountPet(int petID)
	{
		skin.equipDataForEntity._mount = petID;
		// Only the mount part path is rebuilt; OnSkinChange applies the rider pose once the mount
		// loads.
		skin.SetSkinPath(UniScene.SkinComponentsType.Mount, UniScene.EntitySkinUtils.GetSkinPath(UniScene.SkinComponentsType.Mount, skin.equipDataForEntity));
	}

	/// <summary>
	/// Stores the anchor and resets the root's transform without reparenting; reparenting happens
	/// in the next InitializeRoleModel.
	/// </summary>
	public void ResetParent(Transform parent)
	{
		m_point = parent.gameObject;
		Common.UnityUtils.Reset(skin.root);
	}

	/// <summary>
	/// The integer scale becomes a uniform vector, for example 300 becomes (300,300,300). Angle and
	/// scale are ignored when SetPTR was called earlier, so SetPTR must come first for its values
	/// to be used by this placement.
	/// </summary>
	public void SetModelParent(GameObject point, GameObject drag, Vector3 angle, int scale)
	{
		m_point = point;
		if ((bool)m_dragModel)
		{
			UIEventListener.Get(m_dragModel.gameObject).onDrag -= OnDrag_Role;
		}
		if ((bool)drag)
		{
			m_dragModel = drag;
			UIEventListener.Get(m_dragModel.gameObject).onDrag += OnDrag_Role;
		}
		if (!usePTR)
		{
			modelAngle = angle;
			modelScale = Vector3.one * scale;
		}
		InitializeRoleModel();
	}

	/// <summary>
	/// Only stores values; nothing moves until InitializeRoleModel runs.
	/// </summary>
	public void SetPTR(Vector3 pos, Vector3 rotation, float scale)
	{
		modelPos = pos;
		modelAngle = rotation;
		modelScale = Vector3.one * scale;
		usePTR = true;
	}

	public void SetRotate(Vector3 angle)
	{
		if (skin != null)
		{
			skin.root.localEulerAngles = angle;
		}
	}

	public void EnabelModel()
	{
		InitializeRoleModel();
		SetShadowVFXClientUsingHitSlot();
	}

	/// <summary>
	/// A later entry of the same type overwrites an earlier one, and types other than weapon or
	/// breastplate are ignored. The weapon type is set before the full path is rebuilt.
	/// </summary>
	private void SetEquips(List<Network.Messages.visibleEquip> visibleEquips)
	{
		if (visibleEquips != null)
		{
			for (int i = 0; i < visibleEquips.Count; i++)
			{
				int iD = (int)visibleEquips[i].m_equipID;
				Database.Cfgequipment fromDict = Database.Cfgequipment.GetFromDict(iD);
				if (fromDict == null)
				{
					continue;
				}
				EquipmentDefine.EquipmentType type = (EquipmentDefine.EquipmentType)fromDict.Type;
				switch (type)
				{
				case EquipmentDefine.EquipmentType.Weapon:
					skin.equipDataForEntity._weapon = iD;
					break;
				case EquipmentDefine.EquipmentType.Breastplate:
					skin.equipDataForEntity._body = iD;
					break;
				}
			}
		}
		skin.SetWeaponType(skin.equipDataForEntity._weapon);
		skin.SetSkinPath(UniScene.EntitySkinUtils.GetSkinPath(skin.equipDataForEntity), true);
	}

	/// <summary>
	/// A weapon rebuilds both hand paths, since both depend on the weapon id; other equipment types
	/// are ignored.
	/// </summary>
	public void SetEquip(EquipmentDefine.EquipmentType eType, int id)
	{
		switch (eType)
		{
		case EquipmentDefine.EquipmentType.Weapon:
			skin.SetWeaponType(id);
			skin.equipDataForEntity._weapon = id;
			skin.SetSkinPath(UniScene.SkinComponentsType.LeftHand, UniScene.EntitySkinUtils.GetSkinPath(UniScene.SkinComponentsType.LeftHand, skin.equipDataForEntity));
			skin.SetSkinPath(UniScene.SkinComponentsType.RightHand, UniScene.EntitySkinUtils.GetSkinPath(UniScene.SkinComponentsType.RightHand, skin.equipDataForEntity));
			break;
		case EquipmentDefine.EquipmentType.Breastplate:
			skin.equipDataForEntity._body = id;
			skin.SetSkinPath(UniScene.SkinComponentsType.Body, UniScene.EntitySkinUtils.GetSkinPath(UniScene.SkinComponentsType.Body, skin.equipDataForEntity));
			break;
		case EquipmentDefine.EquipmentType.Wing:
			skin.equipDataForEntity._wing = id;
			skin.SetSkinPath(UniScene.SkinComponentsType.Wing, UniScene.EntitySkinUtils.GetSkinPath(UniScene.SkinComponentsType.Wing, skin.equipDataForEntity));
			break;
		}
	}

	/// <summary>
	/// The face path is rebuilt too, because it is derived from the same equip data, including the
	/// expression.
	/// </summary>
	public void SetHead(int id, int expression = 0)
	{
		if (skin != null)
		{
			skin.equipDataForEntity._head = id;
			skin.equipDataForEntity._fashionExpression = expression;
			skin.SetSkinPath(UniScene.SkinComponentsType.Head, UniScene.EntitySkinUtils.GetSkinPath(UniScene.SkinComponentsType.Head, skin.equipDataForEntity));
			skin.SetSkinPath(UniScene.SkinComponentsType.Face, UniScene.EntitySkinUtils.GetSkinPath(UniScene.SkinComponentsType.Face, skin.equipDataForEntity));
		}
	}

	public void SetSprite(int id)
	{
		if (skin != null)
		{
			skin.equipDataForEntity._fashionSprite = id;
			skin.SetSkinPath(UniScene.SkinComponentsType.GoddessShape, UniScene.EntitySkinUtils.GetSkinPath(UniScene.SkinComponentsType.GoddessShape, skin.equipDataForEntity));
		}
	}

	/// <summary>
	/// The root is reparented, reset, rotated, scaled, positioned, and then the normal loop starts
	/// if nothing is playing. In PTR mode, scale is matched in world space: with localScale 1,
	/// lossyScale.x 0.5 and modelScale.x 2, the factor is 2 / 0.5 = 4, giving a world x scale of 2.
	/// </summary>
	private void InitializeRoleModel()
	{
		if (skin != null && skin.root != null && m_point != null)
		{
			skin.root.parent = m_point.transform;
			Common.UnityUtils.Reset(skin.root);
			skin.root.localEulerAngles = modelAngle;
			if (usePTR)
			{
				skin.root.localScale = skin.root.localScale * (modelScale.x / skin.root.lossyScale.x);
			}
			else
			{
				skin.root.localScale = modelScale;
			}
			float modelHeight = ModelHeight;
			if ((bool)skin.body)
			{
				modelHeight = skin.body.height;
			}
			skin.root.position = modelOutShowPos;
			if (usePTR)
			{
				skin.root.localPosition = modelPos;
			}
			else
			{
				// Outside PTR mode, the world position comes from the anchor's position and the
				// model height.
				skin.root.position = Common.CommonHelper.UIHelps.GetTargetObjectWorldPosAdjustedByUISize(m_point.transform.position, modelHeight);
			}
			UniScene.AnimationPlayer mainAnimationPlayer = skin.mainAnimationPlayer;
			// Only an idle player is restarted, so a first clip already running is left alone.
			if (mainAnimationPlayer != null && !mainAnimationPlayer.IsPlaying())
			{
				Play(m_normalAnim, WrapMode.Loop);
			}
		}
	}

	/// <summary>
	/// Ids with no Cfgfashion entry are dropped, and the surviving list replaces the stored fashion
	/// set before the fashion path is applied. The ushort and uint overloads below repeat this.
	/// </summary>
	public void SetFashion(List<int> fashionList)
	{
		if (fashionList != null && skin != null)
		{
			List<int> fashionIds = new List<int>();
			for (int i = 0; i < fashionList.Count; i++)
			{
				int iD = fashionList[i];
				Database.Cfgfashion cfgfashion = Database.Cfgfashion.Get(iD);
				if (cfgfashion != null)
				{
					fashionIds.Add(iD);
				}
			}
			skin.equipDataForEntity.SetFashion(fashionIds);
			skin.SetSkinPath(UniScene.EntitySkinUtils.GetFashionPath(skin.equipDataForEntity), false);
		}
	}

	public void SetFashion(List<ushort> fashionList)
	{
		if (fashionList != null && skin != null)
		{
			List<int> fashionIds = new List<int>();
			for (int i = 0; i < fashionList.Count; i++)
			{
				int iD = fashionList[i];
				Database.Cfgfashion cfgfashion = Database.Cfgfashion.Get(iD);
				if (cfgfashion != null)
				{
					fashionIds.Add(iD);
				}
			}
			skin.equipDataForEntity.SetFashion(fashionIds);
			skin.SetSkinPath(UniScene.EntitySkinUtils.GetFashionPath(skin.equipDataForEntity), false);
		}
	}

	public void SetFashion(List<uint> fashionList)
	{
		if (fashionList != null && skin != null)
		{
			List<int> fashionIds = new List<int>();
			for (int i = 0; i < fashionList.Count; i++)
			{
				int iD = (int)fashionList[i];
				Database.Cfgfashion cfgfashion = Database.Cfgfashion.Get(iD);
				if (cfgfashion != null)
				{
					fashionIds.Add(iD);
				}
			}
			skin.equipDataForEntity.SetFashion(fashionIds);
			skin.SetSkinPath(UniScene.EntitySkinUtils.GetFashionPath(skin.equipDataForEntity), false);
		}
	}

	/// <summary>
	/// Id 0 clears the part in the equip data but leaves the current skin path; an empty fashion
	/// path also leaves it unchanged.
	/// </summary>
	public void SetFashion(UniScene.SkinComponentsType skinType, int id, int headID = 0)
	{
		skin.equipDataForEntity.SetFashionPartEquip(skinType, id);
		if (id != 0)
		{
			string fashionPath = UniScene.EntitySkinUtils.GetFashionPath(skinType, skin.equipDataForEntity);
			if (!string.IsNullOrEmpty(fashionPath))
			{
				skin.SetSkinPath(skinType, fashionPath);
			}
		}
	}

	/// <summary>
	/// Finds the lowest refine level only when the list has at least 8 entries, otherwise it stays
	/// 0. For example, levels 5, 3, 7, … give 3.
	/// </summary>
	private void SetEnhance(List<Network.Messages.refineLevel> enhanceLvList)
	{
		int minLevel = 0;
		if (enhanceLvList != null && enhanceLvList.Count >= 8)
		{
			minLevel = int.MaxValue;
			for (int i = 0; i < enhanceLvList.Count; i++)
			{
				int level = enhanceLvList[i].m_level;
				if (level < minLevel)
				{
					minLevel = level;
				}
			}
		}
	}

	/// <summary>
	/// The hit slot is looked up on the mount first, then the body, then the root, so a mounted
	/// model's shadow follows the mount.
	/// </summary>
	private void SetShadowVFXClientUsingHitSlot()
	{
		if (skin != null && skin.root != null)
		{
			Transform slotRoot = this.skin.GetSkin(UniScene.SkinComponentsType.Mount);
			if (slotRoot == null)
			{
				slotRoot = this.skin.GetSkin(UniScene.SkinComponentsType.Body);
			}
			if (slotRoot == null)
			{
				slotRoot = this.skin.root;
			}
			Transform hitSlot = UniScene.SlotTool.FindSlotTransform(slotRoot, "slot_hit");
			if (hitSlot != null)
			{
				SetShadowVFXClient(hitSlot);
			}
		}
	}

	/// <summary>
	/// Uses SetClient when both node lists of the effect layer exist; otherwise it only assigns
	/// ClientTransform.
	/// </summary>
	private void SetShadowVFXClient(Transform clientTrans)
	{
		if (clientTrans != null && Shadow != null)
		{
			Xft.EffectLayer effectLayer = Shadow.GetComponent<Xft.EffectLayer>();
			if ((bool)effectLayer)
			{
				if (effectLayer.ActiveENodes != null && effectLayer.AvailableENodes != null)
				{
					effectLayer.SetClient(clientTrans);
				}
				else
				{
					effectLayer.ClientTransform = clientTrans;
				}
			}
		}
	}

	private void SetClientToShadow()
	{
		if ((bool)Shadow)
		{
			Xft.EffectLayer effectLayer = Shadow.GetComponent<Xft.EffectLayer>();
			if ((bool)effectLayer)
			{
				effectLayer.SetClient(Shadow);
			}
		}
	}

	/// <summary>
	/// Checked in priority order. A pending first clip that is not playing is played once.
	/// Otherwise, if the previous clip and the normal clip have both stopped, the normal loop
	/// restarts. Otherwise, if nothing is playing, the normal loop starts. While mounted, the mount
	/// loops the normal clip by name and the body loops the rider clip.
	/// </summary>
	public void Update()
	{
		if (skin != null && skin.root != null)
		{
			if (!string.IsNullOrEmpty(m_firstAnim) && !IsPlaying(m_firstAnim))
			{
				Play(m_firstAnim, WrapMode.Once);
				m_preAnim = m_firstAnim;
				m_firstAnim = string.Empty;
			}
			else if (!string.IsNullOrEmpty(m_preAnim) && !IsPlaying(m_preAnim) && !IsPlaying(m_normalAnim))
			{
				Play(m_normalAnim, WrapMode.Loop);
			}
			else if (!IsPlaying())
			{
				Play(m_normalAnim, WrapMode.Loop);
			}
			if (skin.HasSkin(UniScene.SkinComponentsType.Mount))
			{
				if (skin.HasAnimationPlayer(UniScene.SkinComponentsType.Mount) && !skin.GetAnimationPlayer(UniScene.SkinComponentsType.Mount).IsPlaying())
				{
					skin.GetAnimationPlayer(UniScene.SkinComponentsType.Mount).Play(m_normalAnim, WrapMode.Loop);
				}
				if (skin.HasAnimationPlayer(UniScene.SkinComponentsType.Body) && !skin.GetAnimationPlayer(UniScene.SkinComponentsType.Body).IsPlaying())
				{
					skin.GetAnimationPlayer(UniScene.SkinComponentsType.Body).Play(m_mountAnim, WrapMode.Loop);
				}
			}
			if (skin.HasSkin(UniScene.SkinComponentsType.Head) && skin.HasAnimationPlayer(UniScene.SkinComponentsType.Head) && !skin.GetAnimationPlayer(UniScene.SkinComponentsType.Head).IsPlaying())
			{
				skin.GetAnimationPlayer(UniScene.SkinComponentsType.Head).Play("head_idle", WrapMode.Loop);
			}
			if (skin.HasSkin(UniScene.SkinComponentsType.Wing) && skin.HasAnimationPlayer(UniScene.SkinComponentsType.Wing) && !skin.GetAnimationPlayer(UniScene.SkinComponentsType.Wing).IsPlaying())
			{
				skin.GetAnimationPlayer(UniScene.SkinComponentsType.Wing).Play("idle", WrapMode.Loop);
			}
			if (skin.HasSkin(UniScene.SkinComponentsType.GoddessShape) && skin.HasAnimationPlayer(UniScene.SkinComponentsType.GoddessShape) && !skin.GetAnimationPlayer(UniScene.SkinComponentsType.GoddessShape).IsPlaying())
			{
				skin.GetAnimationPlayer(UniScene.SkinComponentsType.GoddessShape).Play("idle", WrapMode.Loop);
			}
		}
	}

	/// <summary>
	/// Rotates around local Y by the negative horizontal drag; a drag of +10 on x turns the model
	/// by -10 degrees.
	/// </summary>
	public void OnDrag_Role(GameObject go, Vector2 m)
	{
		if (canDrag && skin != null && skin.root != null)
		{
			skin.root.transform.Rotate(0f, 0f - m.x, 0f);
		}
	}

	public void SetModelColor(Color curColor)
	{
		if (skin != null)
		{
			skin.SetColor(curColor);
		}
	}

	public void SetModelParticleShow(bool isShow)
	{
		if (skin != null)
		{
			skin.SetParticleShow(isShow);
		}
	}

	/// <summary>
	/// Reports true when there is no main animation player, so callers do not try to start clips on
	/// it.
	/// </summary>
	public bool IsPlaying()
	{
		bool playing = true;
		if (skin.mainAnimationPlayer != null)
		{
			playing &= skin.mainAnimationPlayer.IsPlaying();
		}
		return playing;
	}

	public bool IsPlaying(string animName)
	{
		bool playing = true;
		if (skin.mainAnimationPlayer != null)
		{
			playing &= skin.mainAnimationPlayer.IsPlaying(animName);
		}
		return playing;
	}

	public void Play(string animation, WrapMode mode = WrapMode.Once)
	{
		// Does nothing unless the skin exists and CheckAnimation accepts the clip name.
		if (skin != null && skin.CheckAnimation(animation, UniScene.SkinComponentsType.Count))
		{
			skin.Play(animation, mode);
		}
	}

	public virtual void OnAnimEvent_ActionBegin()
	{
	}

	public virtual void OnAnimEvent_ActionEnd()
	{
	}

	public virtual void OnAnimEvent_CameraShake()
	{
	}

	public virtual void OnAnimEvent_Hit(int index)
	{
	}

	public virtual void OnAnimEvent_Missile(int index)
	{
	}

	public virtual void OnAnimEvent_BladeBegin()
	{
	}

	public virtual void OnAnimEvent_BladeEnd()
	{
	}

	public virtual void OnAnimEvent_PlaySFX(string name)
	{
	}

	/// <summary>
	/// Effects are keyed by name plus slot, so "fx" on "slot_hit" becomes "fxslot_hit". Ids whose
	/// VFX no longer exists are collected and then removed, because the dictionary cannot change
	/// while it is enumerated. The break on a live match leaves any later stale ids until a
	/// following call. The effect falls back to the root when the body lacks the slot.
	/// </summary>
	public virtual void OnAnimEvent_PlayVFX(string name, string slot)
	{
		Transform trans = skin.GetSlot(UniScene.SkinComponentsType.Body, slot);
		if (trans == null)
		{
			trans = skin.root;
		}
		string saveName = name + slot;
		bool isNew = true;
		List<uint> staleIds = new List<uint>();
		foreach (uint key in vfxName.Keys)
		{
			VFXBase vFXBase = Singleton<UniScene.VFXManager>.Instance.Get(key);
			if (vFXBase == null)
			{
				staleIds.Add(key);
			}
			else if (vfxName[key] == saveName)
			{
				isNew = false;
				break;
			}
		}
		for (int i = 0; i < staleIds.Count; i++)
		{
			vfxName.Remove(staleIds[i]);
		}
		if (!isNew)
		{
			return;
		}
		Singleton<UniScene.VFXManager>.Instance.LoadVFX(name, true, delegate(VFXffect vfx, object[] arrObj)
		{
			// The loaded asset is unloaded at once, and playback goes through the skin's own
			// vfxPlayer.
			if (vfx != null)
			{
				Singleton<UniScene.VFXManager>.Instance.Unload(vfx);
			}
			// Playback is skipped if the skin has been released or hidden by the time loading
			// finishes.
			if (!(this == null) && skin != null && !skin.hideTransform)
			{
				uint vfxId = skin.vfxPlayer.Play(name, true, trans, null, skin.root.gameObject.layer, 1f, trans.lossyScale.z, Vector3.zero);
				if (vfxId != 0)
				{
					vfxName.Add(vfxId, saveName);
				}
			}
		});
	}

	public virtual void OnAnimEvent_FootStep()
	{
	}

	public virtual void OnAnimEvent_SetComboState()
	{
	}

	public virtual void OnAnimEvent_MoveBegin()
	{
	}

	public virtual void OnAnimEvent_MoveEnd()
	{
	}

	public virtual void OnAnimEvent_Command(string cmd)
	{
	}

	/// <summary>
	/// Points the skin's event dispatcher at this object so animation events reach the OnAnimEvent_
	/// methods; OnSkinChange re-runs it after each change.
	/// </summary>
	public void HandleAnimEvent()
	{
		if (skin != null && skin.animEventDispatcher != null)
		{
			skin.animEventDispatcher.target = this;
		}
	}

	/// <summary>
	/// Processes events queued on the dispatcher; the owner calls this to deliver them.
	/// </summary>
	public void UpdateSkinAnimEvent()
	{
		if (skin != null)
		{
			skin.animEventDispatcher.HandleEventQueue();
		}
	}

	public void PlayAnim(string animName)
	{
		Play(animName);
	}

	/// <summary>
	/// Returns null after Destroy.
	/// </summary>
	public Transform GetTransform()
	{
		if (skin != null)
		{
			return skin.root;
		}
		return null;
	}
}
