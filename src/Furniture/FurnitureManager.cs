/*
 * Runs the home interior scene: a lazily created, persistent manager object holds root transforms
 * for cursor, furniture, floor and wall, barriers and the camera target. Init must run after
 * Instance has created the object, because it builds those roots under its transform. Furniture
 * skins are created under the matching root and tracked in one list for unloading. The Building
 * property switches build mode, tells the data manager and later swaps the camera view and HUD.
 * Clicks raised by the data manager load a selection effect scaled to the clicked furniture, and
 * IsCanMoveHutMap trims player movement against the barrier colliders.
 */
using Database;
using Common;
using System.Collections.Generic;
using UnityEngine;
using UniScene;
using PelnoTra;
using Res;

namespace Furniture
{
	public class FurnitureManager : MonoBehaviour
	{
		private static FurnitureManager _ins;

		public List<FurnitureSkin> m_allSkinList = new List<FurnitureSkin>();

		private Transform myTrans;

		private FurnitureDataManager m_dataManager = Singleton<FurnitureDataManager>.Instance;

		private Transform m_furniture;

		private Transform m_floor_wall;

		private Transform m_barrier;

		public Transform m_cursor;

		public Transform m_cameraTarget;

		private GameObject m_cameraTargetobj;

		public bool m_mapIsHut;

		private bool m_isBuilding;

		public FurnitureBase m_curContrlFurniture;

		private List<Transform> m_fakeWall = new List<Transform>();

		private VFXffect m_furnitureChooseEffect;

		/// <summary>
		/// Creates a GameObject holding the manager on first use and keeps it across scene loads.
		/// After PreDestroy destroys it, Unity's null comparison makes the next access build a new
		/// one.
		/// </summary>
		public static FurnitureManager Instance
		{
			get
			{
				if (_ins == null)
				{
					GameObject managerObject = new GameObject("[FurnitureManager]");
					_ins = managerObject.AddComponent<FurnitureManager>();
					_ins.myTrans = managerObject.transform;
					UnityEngine.Object.DontDestroyOnLoad(managerObject);
				}
				if (_ins != null)
				{
					return _ins;
				}
				return null;
			}
		}

		public bool Building
		{
			get
			{
				return m_isBuilding;
			}
			// Sends the new state to the data manager, drops the selection effect when entering
			// build mode and refreshes the homestead panel if it is open.
			set
			{
				m_isBuilding = value;
				m_dataManager.ReqChangeBuildingState(m_isBuilding);
				if (value && m_furnitureChooseEffect != null)
				{
					Singleton<VFXManager>.Instance.Unload(m_furnitureChooseEffect);
					m_furnitureChooseEffect = null;
				}
				m_dataManager.m_isBuildingStage = false;
				// The camera switch runs half a second later and reads m_isBuilding at that
				// moment, not the value passed in.
				TimerUtil.SetTimeOut(0.5f, delegate
				{
					InitOrEndBuildCameraSet(m_isBuilding);
				});
				HomesteadPanel homesteadPanel = Common.UIManager.Instance.FindUISceneByType<HomesteadPanel>();
				if (homesteadPanel != null)
				{
					homesteadPanel.UpdateUI();
				}
			}
		}

		public void Start()
		{
			m_dataManager.FurnitureOnClick += SceneFurnitureOnClick;
		}

		/// <summary>
		/// Tears the manager down: resets the camera view and clears the hut flag and selection
		/// effect. It stops listening for clicks, leaves build mode on the data side if active and
		/// unloads the fake walls.
		/// </summary>
		public void PreDestroy()
		{
			UnityEngine.Object.Destroy(base.gameObject);
			if (CameraControl.Instance != null)
			{
				CameraControl.Instance.ResetViewSetting();
			}
			m_mapIsHut = false;
			if (m_furnitureChooseEffect != null)
			{
				Singleton<VFXManager>.Instance.Unload(m_furnitureChooseEffect);
				m_furnitureChooseEffect = null;
			}
			m_dataManager.FurnitureOnClick -= SceneFurnitureOnClick;
			if (m_isBuilding)
			{
				m_dataManager.ReqChangeBuildingState(false);
			}
			ClearFakeWall();
		}

		/// <summary>
		/// m_barrier is assigned before CreaterBarrier, which parents the barrier objects under it.
		/// </summary>
		public void Init()
		{
			m_mapIsHut = true;
			GameObject cursorRoot = new GameObject("[Cursor]");
			cursorRoot.transform.parent = myTrans.transform;
			m_cursor = cursorRoot.transform;
			GameObject furnitureRoot = new GameObject("[Furniture]");
			furnitureRoot.transform.parent = myTrans.transform;
			m_furniture = furnitureRoot.transform;
			GameObject floorWallRoot = new GameObject("[Floor_Wall]");
			floorWallRoot.transform.parent = myTrans.transform;
			m_floor_wall = floorWallRoot.transform;
			GameObject barrierRoot = new GameObject("[Barrier]");
			barrierRoot.transform.parent = myTrans.transform;
			m_barrier = barrierRoot.transform;
			CreaterBarrier();
			m_cameraTargetobj = new GameObject("[CameraTarget]");
			m_cameraTargetobj.transform.parent = myTrans.transform;
			m_cameraTarget = m_cameraTargetobj.transform;
			// The camera target starts at the data manager's centre cell position scaled by 4.
			m_cameraTarget.position = Singleton<FurnitureDataManager>.Instance.GetCenterCell(2).m_pos * 4f;
		}

		/// <summary>
		/// Places two box colliders along the far x and far z edges of the house. For houseSize 10
		/// and houseHeight 4, Barrier1 sits at (5, 2, 10) with size (11, 4, 1) and centre offset
		/// 0.5 on z, covering z 10 to 11. Barrier2 is the same turned onto the x axis. Both use the
		/// SceneObject layer, which IsCanMoveHutMap raycasts against.
		/// </summary>
		private void CreaterBarrier()
		{
			GameObject xBarrier = new GameObject("Barrier1");
			GameObject zBarrier = new GameObject("Barrier2");
			float houseSize = m_dataManager.m_houseSize;
			float houseHeight = m_dataManager.m_houseHeight;
			xBarrier.transform.position = new Vector3(houseSize / 2f, houseHeight / 2f, houseSize);
			zBarrier.transform.position = new Vector3(houseSize, houseHeight / 2f, houseSize / 2f);
			xBarrier.transform.parent = m_barrier;
			zBarrier.transform.parent = m_barrier;
			BoxCollider xCollider = xBarrier.AddComponent<BoxCollider>();
			BoxCollider zCollider = zBarrier.AddComponent<BoxCollider>();
			xCollider.size = new Vector3(houseSize + 1f, houseHeight, 1f);
			xCollider.center = new Vector3(0f, 0f, 0.5f);
			zCollider.size = new Vector3(1f, houseHeight, houseSize + 1f);
			zCollider.center = new Vector3(0.5f, 0f, 0f);
			xBarrier.layer = LayerUtils.SceneObject;
			zBarrier.layer = LayerUtils.SceneObject;
		}

		/// <summary>
		/// Moves the barriers for the current house size and thins them to 0.1. The centre offsets
		/// set in CreaterBarrier are left as they are.
		/// </summary>
		public void UpdateBarrier()
		{
			GameObject xBarrier = m_barrier.FindChild("Barrier1").gameObject;
			GameObject zBarrier = m_barrier.FindChild("Barrier2").gameObject;
			float houseSize = m_dataManager.m_houseSize;
			float houseHeight = m_dataManager.m_houseHeight;
			xBarrier.transform.position = new Vector3(houseSize / 2f, houseHeight / 2f, houseSize);
			zBarrier.transform.position = new Vector3(houseSize, houseHeight / 2f, houseSize / 2f);
			BoxCollider xCollider = xBarrier.GetComponent<BoxCollider>();
			BoxCollider zCollider = zBarrier.GetComponent<BoxCollider>();
			xCollider.size = new Vector3(houseSize, houseHeight, 0.1f);
			zCollider.size = new Vector3(0.1f, houseHeight, houseSize);
		}

		/// <summary>
		/// Gives the new skin a root named from the furniture id. ShareType 1 or 2 goes under the
		/// floor and wall root, other types under the furniture root, unless a parent is passed.
		/// The skin is added to m_allSkinList so UnloadSkin and UnloadAllSkin can release it.
		/// </summary>
		public T NewFurnitureSkin<T>(int layer, FurnitureBase furn, Transform panrent = null) where T : FurnitureSkin, new()
		{
			FurnitureSkin furnitureSkin = new T();
			if (furnitureSkin != null && furnitureSkin.Root == null)
			{
				GameObject skinRoot = new GameObject("Furniture_" + furn.m_id);
				furnitureSkin.Root = skinRoot.transform;
				if (panrent == null)
				{
					if (furn.ShareType == 1 || furn.ShareType == 2)
					{
						furnitureSkin.Root.parent = m_floor_wall;
					}
					else
					{
						furnitureSkin.Root.parent = m_furniture;
					}
				}
				else
				{
					furnitureSkin.Root.parent = panrent;
				}
				UnityUtils.Reset(furnitureSkin.Root);
				furnitureSkin.Root.gameObject.layer = layer;
				furnitureSkin.Root.localPosition = Vector3.zero;
				furnitureSkin.Root.eulerAngles = Vector3.zero;
				m_allSkinList.Add(furnitureSkin);
			}
			return furnitureSkin as T;
		}

		public void UnloadSkin(FurnitureSkin skin)
		{
			if (skin != null)
			{
				skin.Unload();
				if (m_allSkinList.Contains(skin))
				{
					m_allSkinList.Remove(skin);
				}
			}
		}

		/// <summary>
		/// Walks backwards so removing entries does not skip any.
		/// </summary>
		public void UnloadAllSkin()
		{
			for (int i = m_allSkinList.Count - 1; i >= 0; i--)
			{
				m_allSkinList[i].Unload();
				m_allSkinList.Remove(m_allSkinList[i]);
			}
		}

		/// <summary>
		/// Loads the furniture's asset three times from the role pool and lays the copies along the
		/// house edges under the barrier root, with positions derived from house size and height.
		/// Earlier copies are unloaded first. The loads finish through callbacks, so m_fakeWall
		/// fills later.
		/// </summary>
		public void UpdateFakeWall(FurnitureBase furn)
		{
			if (string.IsNullOrEmpty(furn.m_assetsPath))
			{
				return;
			}
			ClearFakeWall();
			SpawnPool rolePool = GameObjectPool.rolePool;
			ResManager.Instance.LoadAssetsFromPool(furn.m_assetsPath, rolePool, delegate(Transform trans, string strpath, object[] arr)
			{
				if (trans == null)
				{
					Debug.LogError("The Load Feild!");
				}
				else
				{
					UnityUtils.Reset(trans);
					trans.parent = m_barrier;
					trans.localScale = new Vector3(1f, 0.25f, 1f);
					trans.localPosition = new Vector3(m_dataManager.m_houseSize - 2, -0.5f, 0f);
					trans.localEulerAngles = Vector3.zero;
					m_fakeWall.Add(trans);
				}
			});
			ResManager.Instance.LoadAssetsFromPool(furn.m_assetsPath, rolePool, delegate(Transform trans, string strpath, object[] arr)
			{
				if (trans == null)
				{
					Debug.LogError("The Load Feild!");
				}
				else
				{
					UnityUtils.Reset(trans);
					trans.parent = m_barrier;
					trans.localScale = new Vector3(0.25f, 1f, 1f);
					trans.localPosition = new Vector3(-0.5f, m_dataManager.m_houseHeight - 2, 0f);
					trans.localEulerAngles = Vector3.zero;
					m_fakeWall.Add(trans);
				}
			});
			ResManager.Instance.LoadAssetsFromPool(furn.m_assetsPath, rolePool, delegate(Transform trans, string strpath, object[] arr)
			{
				if (trans == null)
				{
					Debug.LogError("The Load Feild!");
				}
				else
				{
					UnityUtils.Reset(trans);
					trans.parent = m_barrier;
					trans.localEulerAngles = new Vector3(0f, 90f, 0f);
					trans.localScale = new Vector3(1f, 0.25f, 1f);
					trans.localPosition = new Vector3(0f, -0.5f, m_dataManager.m_houseSize - 2);
					m_fakeWall.Add(trans);
				}
			});
		}

		/// <summary>
		/// Unloads from the end so RemoveAt keeps the remaining indices valid.
		/// </summary>
		private void ClearFakeWall()
		{
			if (m_fakeWall != null && m_fakeWall.Count > 0)
			{
				for (int i = m_fakeWall.Count - 1; i >= 0; i--)
				{
					GameAssetsLoader.Unload(m_fakeWall[i]);
					m_fakeWall.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// True switches to the building view and hides the HUD; false switches back to the
		/// furniture view and shows it. The view setting is reset either way.
		/// </summary>
		public void InitOrEndBuildCameraSet(bool bol)
		{
			CameraControl instance = CameraControl.Instance;
			if (instance == null)
			{
				return;
			}
			if (bol)
			{
				if (instance.curViewType != ViewType.VIEW_FURNITURE_BUILDING)
				{
					instance.curViewType = ViewType.VIEW_FURNITURE_BUILDING;
				}
				instance.ResetViewSetting(modifyTimeScale: false);
				m_cameraTarget = m_cameraTargetobj.transform;
				Singleton<FurnitureDataManager>.Instance.GetCenterCell(2);
				HUDSys.HUDPanel hudPanel = Common.UIManager.Instance.FindUISceneByType<HUDSys.HUDPanel>();
				hudPanel.gameObject.SetActive(value: false);
			}
			else
			{
				if (instance.curViewType != ViewType.VIEW_FURNITURE)
				{
					instance.curViewType = ViewType.VIEW_FURNITURE;
				}
				instance.ResetViewSetting(modifyTimeScale: false);
				HUDSys.HUDPanel hudPanel = Common.UIManager.Instance.FindUISceneByType<HUDSys.HUDPanel>();
				hudPanel.gameObject.SetActive(value: true);
			}
		}

		/// <summary>
		/// isPeople true follows the local player; false follows m_cameraTarget, which interactions
		/// may point at a seat.
		/// </summary>
		public void SetCameraTarget(bool isPeople = true)
		{
			CameraControl instance = CameraControl.Instance;
			if (!(instance == null))
			{
				if (!isPeople)
				{
					instance.targetTransform = m_cameraTarget;
				}
				else
				{
					instance.targetTransform = WorldState.activeScene.GetLocalPlayer().transform;
				}
			}
		}

		/// <summary>
		/// Outside the hut, movement is never limited. Inside, it casts one-unit rays from a point
		/// one unit above the player along the x and z parts of dir. It returns false only when
		/// both are blocked.
		/// </summary>
		public bool IsCanMoveHutMap(ref Vector2 dir)
		{
			if (!m_mapIsHut)
			{
				return true;
			}
			Vector3 position = LPersistentData.localPlayer.position;
			position.y += 1f;
			LayerMask layerMask = UnityUtils.GetLayerMask("MissionObj", "SceneObject");
			RaycastHit hitInfo;
			bool blockedX = false;
			bool blockedZ = false;
			if (Physics.Raycast(new Ray
			{
				origin = position,
				direction = new Vector3(dir.x, 0f, 0f)
			}, out hitInfo, 1f, layerMask))
			{
				blockedX = true;
			}
			if (Physics.Raycast(new Ray
			{
				origin = position,
				direction = new Vector3(0f, 0f, dir.y)
			}, out hitInfo, 1f, layerMask))
			{
				blockedZ = true;
			}
			if (blockedX && blockedZ)
			{
				return false;
			}
			// The blocked axis is zeroed, and the result is normalised and scaled by the original
			// squared length. For dir (0.6, 0.8), squared length 1, blocked on x gives (0, 1). For
			// dir (0.3, 0.4), squared length 0.25, blocked on x gives (0, 0.25).
			float sqrMagnitude = dir.sqrMagnitude;
			dir = new Vector2(blockedX ? 0f : dir.x, blockedZ ? 0f : dir.y);
			dir = dir.normalized * sqrMagnitude;
			return true;
		}

		/// <summary>
		/// Runs on each click reported by the data manager; any previous effect is removed first,
		/// and non-interactive furniture gets none. The effect loads asynchronously, is attached to
		/// the furniture skin root and is stored in m_furnitureChooseEffect once loaded.
		/// </summary>
		private void LoadChooseEffect(FurnitureBase furniture)
		{
			ClearChooseEffect();
			if (!(m_furnitureChooseEffect == null) || !furniture.IsInteractive)
			{
				return;
			}
			Singleton<VFXManager>.Instance.LoadVFX<VFXffect>("other/vfx_26_144", needAddRootPath: true, delegate(VFXffect vfx, object[] go)
			{
				if (vfx != null)
				{
					UnityUtils.SetLayerRecursively(vfx.transform, LayerUtils.MissionObjection, isTrue: true);
					vfx.transform.parent = furniture.m_skin.Root;
					vfx.transform.localPosition = Vector3.zero;
					vfx.transform.rotation = Quaternion.identity;
					vfx.Play();
					vfx.ResetScale();
					Vector3 localScale = Vector3.one;
					// Scale follows the furniture's Part. Part 1 uses (1, Length, Width) and Part
					// 3 uses (Width, Length, 1). Part 2 uses Length on x for directions that are
					// multiples of 90 and swaps with Width otherwise. Any other Part keeps scale
					// one.
					switch (furniture.Part)
					{
					case 1:
						localScale = new Vector3(1f, furniture.Length, furniture.Width);
						break;
					case 2:
						if (furniture.Direction % 90 == 0)
						{
							localScale = new Vector3(furniture.Length, 1f, furniture.Width);
						}
						else
						{
							localScale = new Vector3(furniture.Width, 1f, furniture.Length);
						}
						break;
					case 3:
						localScale = new Vector3(furniture.Width, furniture.Length, 1f);
						break;
					}
					vfx.transform.localScale = localScale;
					m_furnitureChooseEffect = vfx;
				}
			});
		}

		public void ClearChooseEffect()
		{
			if (m_furnitureChooseEffect != null)
			{
				Singleton<VFXManager>.Instance.Unload(m_furnitureChooseEffect);
				m_furnitureChooseEffect = null;
			}
		}

		/// <summary>
		/// Subscribed in Start and removed in PreDestroy.
		/// </summary>
		private void SceneFurnitureOnClick(FurnitureBase furniture)
		{
			LoadChooseEffect(furniture);
		}
	}
}
