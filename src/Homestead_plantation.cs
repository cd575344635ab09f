/*
 * Tracks the farm plots of the current home and shows each plot's crop model and ripe or pest
 * effect according to its growth stage. Each plant-type furniture gets a PlantTrans holding its
 * loaded model and effects. Init refreshes once and sets a timeout that calls LoadAllPlant. Stage
 * comes from planting time, configured grow times and health, and picks both the model path and
 * the ripe effect. Loads are asynchronous, so every callback rechecks that the plot still wants
 * the asset before attaching it.
 */
using UnityEngine;
using Furniture;
using System;
using System.Collections.Generic;
using Network.Messages;
using UniScene;

/// <summary>
/// Plant trans.
/// </summary>
public class PlantTrans
{
	public int areaId;

	public string resUrl;

	public Transform model;
	public VFXffect	pestisEffect;
	public VFXffect ripeEffect;

	public FurnitureBase furniture;

	/// <summary>
	/// Gives the position of the furniture's first interaction point, or the origin when the skin
	/// has none.
	/// </summary>
	public Vector3 rootPosition
	{
		get{
			if( furniture.m_skin.InteractionPoint != null && furniture.m_skin.InteractionPoint.Length > 0 )
				return furniture.m_skin.InteractionPoint[0].position;
			
			return Vector3.zero;
		}
	}

	public ulong furnitureUid
	{
		get{
			return furniture.m_uid;
		}
	}
}

/// <summary>
/// Homestead_plantation.
/// 农场
/// </summary>
public class Homestead_plantation
{
	/// <summary>
	/// Holds one entry per plant furniture, unique by furniture uid. PreDestroy sets it to null.
	/// </summary>
	List<PlantTrans> listPlantTrans = new List<PlantTrans>();

	List<string> listBlockModelPath = new List<string>();
	List<Transform> listBlockModel = new List<Transform>();

	int		timerId;
	
	public void Init()
	{
		listPlantTrans = new List<PlantTrans> ();
		UpdateUI ();
		timerId = TimerUtil.SetTimeOut (3f, new TimerUtil.Callback (LoadAllPlant), -1);
	}

	public void Update()
	{
	}

	public void PreDestroy()
	{
		TimerUtil.RemoveTimeOut (timerId);
		if(listPlantTrans != null)
		{
			for (int i = 0; i < listPlantTrans.Count; i++)
			{
				if(listPlantTrans[i].ripeEffect != null)
					VFXManager.Instance.Unload(listPlantTrans[i].ripeEffect);
				if(listPlantTrans[i].pestisEffect != null)
					VFXManager.Instance.Unload(listPlantTrans[i].pestisEffect);

				if(listPlantTrans[i].model != null)
					GameAssetsLoader.Unload(listPlantTrans[i].model);
			}
		}
		// Loader callbacks test for this null list, so a load that finishes after teardown unloads
		// its asset instead of attaching it.
		listPlantTrans = null;
		
		for (int i = 0; i < listBlockModel.Count; i++)
		{
			GameAssetsLoader.Unload(listBlockModel[i]);
		}
		listBlockModel = null;
	}

	//加载home 地图数据 plantInfo 刷新所有地块
	public void UpdateUI()
	{
		// Nothing is built until home map info exists and the furniture data reports plants.
		if (Singleton<HomeManager>.Instance.GetCurrMapHomeInfo () == null)
						return;

		if(!Singleton<FurnitureDataManager>.Instance.HasPlant)
			return;

		LoadAllPlant ();
	}
	
	//单个地块信息
	public void UpdateUI(Plant p)
	{
		if(!Singleton<FurnitureDataManager>.Instance.HasPlant)
			return;

		if (Singleton<HomeManager>.Instance.GetCurrMapHomeInfo () == null)
			return;

		// Only plots already known by furniture uid are refreshed, and an unknown uid is ignored.
		PlantTrans plant = GetPlantTrans (p.m_itemUid);
		if (plant == null)
			return;

		string resUrl = GetBlockResUrl (plant);

		//在同一阶段避免获取cfg刷新模型
		if (plant.resUrl == resUrl)
		{
			// The same model path means the same stage, so only the effects may change and the
			// model is not reloaded.
			LoadPlantEffect(plant);
			return;
		}

		plant.resUrl = resUrl;
		LoadPlantEffect(plant);
		LoadPlantModel (plant);

		Singleton<FurnitureDataManager>.Instance.UpdatePlantOnFurniture(p, plant);
	}

	float updateHudDelta;
	void UpdateHud()
	{
		updateHudDelta +=  Time.deltaTime;
		if(updateHudDelta > 1f)
		{
			updateHudDelta = 0f;
		}
	}

	//load all area plant model
	void LoadAllPlant()
	{
		if (this == null)
						return;

		// Builds the plot list only when it is empty, then reloads models only for plots whose
		// stage path differs from the stored one.
		InitAllPlantTrans ();
		for (int i = 0; i < listPlantTrans.Count; i++)
		{
			PlantTrans plant = listPlantTrans[i];
			string resUrl = GetBlockResUrl(plant);

			if (plant.resUrl == resUrl)
			{
				LoadPlantEffect(plant);
			}
			else
			{
				plant.resUrl = resUrl;
				LoadPlantEffect(plant);
				LoadPlantModel (plant);
			}
		}
	}

	void LoadPlantModel(PlantTrans pt)
	{
		if (pt == null)
			return;

		// An empty path means there is no plant or no config, so the plot's model and effects are
		// unloaded and cleared.
		if(string.IsNullOrEmpty(pt.resUrl))
		{
			if(pt.ripeEffect != null)
				VFXManager.Instance.Unload(pt.ripeEffect);
			if(pt.pestisEffect != null)
				VFXManager.Instance.Unload(pt.pestisEffect);

			if(pt.model != null)
				GameAssetsLoader.Unload(pt.model);

			pt.model = null;
			pt.ripeEffect = null;
			pt.pestisEffect = null;
			return;
		}

		Res.ResManager.Instance.LoadAssetsFromPool(pt.resUrl, GameObjectPool.rolePool, delegate(Transform model, string path, System.Object [] parms) {
			if(model != null )
			{
				// A load is stale when its plot was removed or its resUrl changed after the
				// request. A stale model is unloaded rather than shown.
				PlantTrans plant = listPlantTrans == null ? null : GetPlantTrans((ulong)parms[1]);
				if(plant == null || plant.resUrl != path)
				{
					GameAssetsLoader.Unload(model);
					return;
				}

				// Effects are parented under the old model, so they are unloaded before it and
				// reloaded for the new model by LoadPlantEffect.
				if(plant.ripeEffect != null)
					VFXManager.Instance.Unload(plant.ripeEffect);
				if(plant.pestisEffect != null)
					VFXManager.Instance.Unload(plant.pestisEffect);
				plant.ripeEffect = null;
				plant.pestisEffect = null;

				if(plant.model != null)
					GameAssetsLoader.Unload(plant.model);
				
				FurniturePlant fp = plant.furniture as FurniturePlant;
				if(fp == null)
				{
					GameAssetsLoader.Unload(model);
					plant.model = null;
					return;
				}

				plant.model = model;
				
				model.gameObject.SetActive(true);
				
				// PreRoleMove in HomesteadPanel checks this layer before letting a tap select the
				// plot.
				model.gameObject.layer = LayerUtils.MissionObjection;

				fp.SetPlant( plant );
				LoadPlantEffect(plant);

			}
		}, 0, 4, pt.furnitureUid);
	}

	/// <summary>
	/// The stage counts how many grow phases have fully elapsed, stopping at the first -1 entry or
	/// after three. Example: grow times {10, 20, -1} with 2000 elapsed give 1400, then stage 1;
	/// 200, then stage 2; then -1 stops. With 900 elapsed: 300 gives stage 1, and the next
	/// subtraction goes negative. Health at zero or below forces stage 3.
	/// </summary>
	private int GetPlantStage(PlantTrans pt, out bool isPestis)
	{
		Plant plant = Singleton<HomeManager>.Instance.GetPlant (pt.furnitureUid);
		
		isPestis = false;

		if (plant != null)
		{
			isPestis = plant.m_isPestis;

			Database.Cfghome_plants cfg = Database.Cfghome_plants.Get(plant.m_id);
			
			if (cfg != null)
			{
				long curTime = (long)GameTime.GetCurTime - plant.m_time;
				
				int stage = 0;
				for (int i = 0; i < 3; ++i)
				{
					if (cfg.growtime[i] == -1)
						break;
					
					curTime -= cfg.growtime[i] * 60L;
					if (curTime < 0)
						break;
					else
						++stage;
				}
				
				if (plant.m_health <= 0)
					stage = 3; 
				
				return stage;
			}
		}

		return 0;
	}

	void LoadPlantEffect(PlantTrans pt)
	{
		bool isPestis;
		// Stage 2 counts as ripe. The ripe and pest effects never coexist, and ripe takes
		// precedence.
		bool isRipe = (GetPlantStage(pt, out isPestis) == 2);

		if (isRipe)
		{
			if(pt.pestisEffect != null)
			{
				VFXManager.Instance.Unload(pt.pestisEffect);
				pt.pestisEffect = null;
			}
			
			// An effect loads only once a model exists, because it is parented to the model's
			// child. A later model load calls this again.
			if(pt.ripeEffect == null && pt.model != null)
			{
				VFXManager.Instance.LoadVFX<VFXffect> ( "other/vfx_26_124" , true , delegate( VFXffect vfx,object [] go ){
						
						if( vfx != null )
						{
							// The effect is dropped if the plot was removed, lost its model, or
							// another load has already set the effect.
							if(listPlantTrans == null || !listPlantTrans.Contains(pt) || pt.model == null || pt.ripeEffect != null)
							{
								VFXManager.Instance.Unload(vfx);
								return;
							}

							Common.UnityUtils.SetLayerRecursively(vfx.transform, LayerUtils.MissionObjection, true);

							vfx.transform.parent = pt.model.FindChild("guadian");
							vfx.transform.localPosition = Vector3.zero;
							
							vfx.Play();
							vfx.transform.localScale = Vector3.one;
							//fix scale
							vfx.ResetScale();
							pt.ripeEffect = vfx;
						}
				});
			}
		}
		else
		{
			if(pt.ripeEffect != null)
			{
				VFXManager.Instance.Unload(pt.ripeEffect);
				pt.ripeEffect = null;
			}

			if(isPestis)
			{
				if (pt.pestisEffect == null && pt.model != null)
				{
					VFXManager.Instance.LoadVFX<VFXffect> ("other/vfx_26_125", true, delegate(VFXffect vfx, object[] go) {
						
						if( vfx != null )
						{
							if(listPlantTrans == null || !listPlantTrans.Contains(pt) || pt.model == null || pt.pestisEffect != null)
							{
								VFXManager.Instance.Unload(vfx);
								return;
							}

							Common.UnityUtils.SetLayerRecursively(vfx.transform, LayerUtils.MissionObjection, true);
							
							vfx.transform.parent = pt.model.FindChild("guadian");
							vfx.transform.localPosition = Vector3.zero;
							
							vfx.Play();
							vfx.transform.localScale = Vector3.one;
							//fix scale
							vfx.ResetScale();
							pt.pestisEffect = vfx;
						}
					});
				}
			}
			else
			{
				if(pt.pestisEffect != null)
				{
					VFXManager.Instance.Unload(pt.pestisEffect);
					pt.pestisEffect = null;
				}
			}
		}
	}

	/// <summary>
	/// Uses the same stage rule as GetPlantStage, and the two must stay in step so that model and
	/// effects agree. Stages 0 to 3 map to the seed, growing, final and droop prefabs. No plant or
	/// config gives an empty path.
	/// </summary>
	string GetBlockResUrl(PlantTrans pt)
	{
		Plant plant = Singleton<HomeManager>.Instance.GetPlant (pt.furnitureUid);

		if (plant != null)
		{
			
			Database.Cfghome_plants cfg = Database.Cfghome_plants.Get(plant.m_id);
			
			if (cfg != null)
			{
				long curTime = (long)GameTime.GetCurTime - plant.m_time;
				
				int stage = 0;
				for (int i = 0; i < 3; ++i)
				{
					if (cfg.growtime[i] == -1)
						break;
					
					curTime -= cfg.growtime[i] * 60L;
					if (curTime < 0)
						break;
					else
						++stage;
				}
				
				if (plant.m_health <= 0)
					stage = 3;

				switch(stage)
				{
				case 0:
					return "Prefab/object/" + cfg.seed_model;
				case 1:
					return "Prefab/object/" + cfg.growing_model;
				case 2:
					return "Prefab/object/" + cfg.final_model;
				case 3:
					return "Prefab/object/" + cfg.droop_model;
				default:
					break;
				}
			}
		}

		return "";
	}

	void InitAllPlantTrans()
	{
		// Returns early when plots already exist, so plant furniture added later must come through
		// AddNewPlantTrans.
		if (listPlantTrans.Count > 0)
			return;

		List<FurnitureBase> furnitureList = Singleton<FurnitureDataManager>.Instance.m_houseFurnitureList;
		
		for (int i = 0; i < furnitureList.Count; i++)
		{
			if (furnitureList[i].m_functionType == FurnitureFunctionType.Plant)
			{
				PlantTrans pt = new PlantTrans ();
				pt.areaId = 4;
				pt.furniture = furnitureList[i];

				listPlantTrans.Add (pt);
			}
		}
	}

	public void AddNewPlantTrans(FurniturePlant furn)
	{
		for (int i = 0; i < listPlantTrans.Count; i++)
		{
			if(listPlantTrans[i].furnitureUid == furn.m_uid)
				return;
		}
		
		PlantTrans pt = new PlantTrans ();
		pt.areaId = 4;
		pt.furniture = furn;
		
		listPlantTrans.Add (pt);
	}
	
	public PlantTrans GetPlantTrans(ulong uid)
	{
		for (int i = 0; i < listPlantTrans.Count; ++i)
		{
			if (listPlantTrans[i].furnitureUid == uid)
				return listPlantTrans[i];
		}

		return null;
	}

	/// <summary>
	/// An empty plot opens seed selection only in the player's own home. A planted plot opens the
	/// plant menu.
	/// </summary>
	void OnClickBlock(int areaId, ulong uid)
	{
		Plant plant = Singleton<HomeManager>.Instance.GetPlant (uid);
		if ( plant == null || plant.m_id == 0 )//no plant
		{
			if( Singleton<HomeManager>.Instance.isMyHomeMap )
				SeedPanel.OpenWith(areaId, uid);
		}else{
			PlantOpMenuPanel.OpenWith(areaId, uid);
		}
	}

	public void ResetAllPlatTrans()
	{
		for (int i = 0; i < listPlantTrans.Count; i++)
		{
			PlantTrans pt = listPlantTrans[i];
			if(pt.ripeEffect != null)
				VFXManager.Instance.Unload(pt.ripeEffect);
			if(pt.pestisEffect != null)
				VFXManager.Instance.Unload(pt.pestisEffect);
			if(pt.model != null)
				GameAssetsLoader.Unload(pt.model);
			pt.model = null;
			pt.ripeEffect = null;
			pt.pestisEffect = null;
		}

		// Clearing the list lets the next LoadAllPlant rebuild it from the current furniture.
		listPlantTrans.Clear ();
	}
}
