/*
 * Runs while the player is in a homestead. It owns the farm plot controller, intercepts screen
 * taps to select furniture, and keeps breeding furniture in step with HomeManager's pet list. On
 * UI load it hooks the input's pre-move callback, creates and initialises the plantation, requests
 * home info, and caches the active scene. OnPreDestroy unhooks the callback, tears down the
 * plantation and moves the main panel's control pad. ClearData drops the cached breed furniture
 * and plot models.
 */
using UnityEngine;
using System.Collections.Generic;
using UniScene;
using Furniture;
using Network.Messages;

public class HomesteadPanel : UIScene {

	private BaseScene m_scene;
	public Homestead_plantation plantation;

	int terrainLayer;
	/// <summary>
	/// Holds the last build-mode state seen by UpdateBreedPet, so that animations are stopped or
	/// restarted once per transition.
	/// </summary>
	bool building;

	List<FurnitureBreed>	furnitureBreedList	= new List<FurnitureBreed>();
	/// <summary>
	/// Maps a pet id to the breeding furniture currently showing that pet's info.
	/// </summary>
	Dictionary<int, FurnitureBreed> listBreedPet = new Dictionary<int, FurnitureBreed>();

	Vector3	m_controlPadVec = Vector3.one;

	public static HomesteadPanel Open()
	{
		HomesteadPanel panel = Common.UIManager.Instance.FindUISceneByType<HomesteadPanel>(false);
		if (panel == null)
			panel = Common.UIManager.Instance.OpenScene<HomesteadPanel>("UI/Panel/Home/HomesteadPanel", false, true);
		else
			panel.gameObject.SetActive(true);

		return panel;
	}

	protected override void OnUIResLoaded()
	{
		// PreRoleMove sees each screen position before the role moves. OnPreDestroy clears it
		// again.
		PelnoTra.PlayerInput.preRoleMoveCall = PreRoleMove;

		plantation = new Homestead_plantation();
		plantation.Init();

		PelnoTra.RolePropertyComponent props = PelnoTra.LPersistentData.props;
		Singleton<HomeManager>.Instance.RequestHomeInfo( props == null ? 0 : props.GetBaseProp<ulong>( RolebaseAttribute.RoleID ), true );

		m_scene = WorldState.activeScene;
		terrainLayer = LayerUtils.TerrainPath_Mask;
	}
	
	protected override void OnPreDestroy()
	{
		PelnoTra.PlayerInput.preRoleMoveCall = null;
		
		if (plantation != null)
		{
			plantation.PreDestroy();
		}
		plantation = null;
		m_scene = null;

		MainPanel mainPanel = Common.UIManager.Instance.FindUISceneByType<MainPanel>(false);
		if (mainPanel != null && mainPanel.m_controlInput != null)
		{
			// m_controlPadVec is never reassigned in this class, so the pad goes to Vector3.one.
			mainPanel.m_controlInput.transform.localPosition = m_controlPadVec;
		}
	}

	public void UpdateUI()
	{
		plantation.UpdateUI ();
		UpdateBreedPet();
	}

	//農作物プラント
	public void UpdatePlantation(Plant p)
	{
		plantation.UpdateUI (p);
	}

	/// <summary>
	/// Returns true only when a tap selected a piece of furniture. The ray reaches 100 units into
	/// terrain, mission and scene layers, and any hit first clears the previous interaction
	/// selection and choose effect. Hits are checked in array order and the first one that
	/// qualifies wins. In build mode only floor or wall furniture qualifies; otherwise the hit must
	/// be on the mission-object layer and its furniture must be usable.
	/// </summary>
	bool PreRoleMove(Vector2 pos)
	{
		if (m_scene == null || m_scene.camera == null)
			return false;

		Ray	        ray = m_scene.camera.ScreenPointToRay((Vector3)pos);
		LayerMask	layerMask = Common.UnityUtils.GetLayerMask("Terrain", "TerrainMesh", "MissionObj", "SceneObject");
		RaycastHit[] hits = Physics.RaycastAll(ray, 100f, layerMask);
		if (hits.Length == 0)
			return false;

		//close old
		FurnitureInteractionPanel p = Common.UIManager.Instance.FindUISceneByType<FurnitureInteractionPanel>(false);
		if (p != null)
			p.SceneFurnitureOnClick(null);
		FurnitureManager.Instance.ClearChooseEffect();

		RaycastHit hitInfo;
		for (int i = 0; i < hits.Length; i++)
		{
			hitInfo = hits[i];
			GameObject go = hitInfo.collider.gameObject;
			Transform trans = go.transform.parent;
			if (trans == null)
				continue;

			// The hit collider sits below the furniture, so the component is looked for on the
			// parent first and then on the grandparent.
			FurnitureComponent fur = trans.GetComponent<FurnitureComponent>();
			if( fur == null && trans.parent != null )
				fur = trans.parent.GetComponent<FurnitureComponent>();
			
			if (FurnitureManager.Instance.Building)
			{
				if ( fur != null && (fur.furniture.m_type == FurniturePutType.Floor || fur.furniture.m_type == FurniturePutType.Wall))
				{
					fur.furniture.OnFurnitureSelected();
					return true;
				}
			}
			else
			{
				if (go.layer == LayerUtils.MissionObjection)
				{
					if( fur != null && fur.furniture.GetCanUse() )
					{
						fur.furniture.OnFurnitureSelected();
						return true;
					}
					else if( trans.parent != null )
					{
						// If the parent's furniture is missing or can't be used, the grandparent's
						// furniture is tried instead.
						FurnitureComponent parentFur = trans.parent.GetComponent<FurnitureComponent>();
						if( parentFur != null )
						{
							if( !FurnitureManager.Instance.Building && parentFur.furniture.GetCanUse() )
							{
								parentFur.furniture.OnFurnitureSelected();
								return true;
							}
						}
					}
				}
			}
		}
		
		return false;
	}

	void UpdateBreedPet()
	{
		if (Singleton<HomeManager>.Instance.GetCurrMapHomeInfo() == null)
			return;
		//remove
		if (FurnitureManager.Instance.Building && !building)
		{
			// Entering build mode stops every registered breed animation, and leaving it restarts
			// them. Each transition returns before syncing pets that call.
			building = true;
			
			for (int i = 0; i < furnitureBreedList.Count; i++)
			{
				furnitureBreedList[i].StopAnimation();
			}
			return;
		}
		else if (building && !FurnitureManager.Instance.Building)
		{
			building = false;
			
			for (int i = 0; i < furnitureBreedList.Count; i++)
			{
				furnitureBreedList[i].StartAnimation();
			}
			return;
		}
		//add
		HomeManager HM =  Singleton<HomeManager>.Instance;
		// Each pet whose furniture uid resolves to a FurnitureBreed has its info refreshed. The
		// dictionary keeps the first furniture seen for each pet id.
		for (int i = 0; i < HM.listBreedPet.Count; i++) 
		{
			FurnitureBreed furnitureBreed = Singleton<FurnitureDataManager>.Instance.GetFurnitureByUid (HM.listBreedPet[i].m_itemUid) as FurnitureBreed;
			if(furnitureBreed != null)
			{
				furnitureBreed.SetBreedInfo (HM.listBreedPet[i]);
				if(!listBreedPet.ContainsKey(HM.listBreedPet[i].m_petID))
				{
					listBreedPet.Add(HM.listBreedPet[i].m_petID,furnitureBreed);
				}
			}
		}
		
		//remvoe
		bool contains = false;
		// Ids are collected first and removed afterwards, because removing entries while
		// enumerating the keys would throw. Example: local ids {3, 7} and server list {7} mean pet
		// 3 gets RemoveBreedInfo and is dropped.
		List<int> removeListBreedPet = new List<int>();
		foreach( int id in listBreedPet.Keys)
		{
			contains = false;
			for (int i =0; i < HM.listBreedPet.Count; i++) 
			{
				if(id == HM.listBreedPet[i].m_petID)
				{
					contains = true;
					break;
				}
			}
			//remove
			if(!contains)
			{
				listBreedPet[id].RemoveBreedInfo();
				removeListBreedPet.Add(id);
			}
		}
		
		for (int i = 0; i < removeListBreedPet.Count; i++)
		{
			listBreedPet.Remove(removeListBreedPet[i]);
		}

	}

	public void AddFurnitureBreed(FurnitureBreed furn)
	{
		if(!furnitureBreedList.Contains(furn))
		{
			furnitureBreedList.Add(furn);
		}
	}

	public void RemoveFurnitureBreed(FurnitureBreed furn)
	{
		if(furnitureBreedList.Contains(furn))
		{
			furnitureBreedList.Remove(furn);
		}
	}

	public void ClearData()
	{
		// Clears the caches without calling RemoveBreedInfo. The plots are unloaded and emptied,
		// so the next LoadAllPlant rebuilds them.
		furnitureBreedList.Clear();
		listBreedPet.Clear();
		plantation.ResetAllPlatTrans();
	}
}
