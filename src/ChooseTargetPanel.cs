/*
 * Shows a list of up to ten attackable, living targets near the local player, with monsters first
 * and then players in ascending force order. Clicking a row makes that entity the attack target.
 * The refresh work is split over three update frames: gather, sort, then draw. After that it waits
 * one second, so playerList, monsterList, stage and nextTime carry state between frames. Rows are
 * cloned from a template found in OnUIResLoaded, so that setup must run before the first draw.
 */
using UnityEngine;
using System.Collections.Generic;
using Common;
using Locale;
using Database;
using PelnoTra;
using Game;

public class ChooseTargetPanel : UIScene
{
    GameObject targetPrentObj;
    GameObject cloneTargetCloneObj;

    /// <summary>
    /// Fixed pool of ten row slots. Rows are created lazily on first use and reused on later
    /// refreshes. Targets past the tenth slot are not shown.
    /// </summary>
    TargetInfo[] targetInfos = new TargetInfo[10];
    /// <summary>
    /// True unless the player's DarknessCamp property is nonzero, in which case every row's name is
    /// masked.
    /// </summary>
    bool isShowName = true;

    List<Player> playerList = new List<Player>();
    List<Monster> monsterList = new List<Monster>();

    float nextTime = 0;
    /// <summary>
    /// Current step of the refresh cycle: 0 gathers, 1 sorts, 2 draws. nextTime holds off the next
    /// cycle.
    /// </summary>
    int stage = 0;

    /// <summary>
    /// Reuses an existing instance by reactivating its root object instead of loading the prefab
    /// again.
    /// </summary>
    public static ChooseTargetPanel Open()
    {
        ChooseTargetPanel panel = UIManager.Instance.FindUISceneByType<ChooseTargetPanel>();
        if (panel == null)
        {
            panel = UIManager.Instance.OpenScene<ChooseTargetPanel>("UI/Panel/MainPanel/ChooseTargetPanel");
        }
        else
        {
            panel.rootGameObject.SetActive(true);
        }
        return panel;
    }

    public static void Close()
    {
        ChooseTargetPanel panel = UIManager.Instance.FindUISceneByType<ChooseTargetPanel>();
        if (panel != null)
        {
            UIManager.Instance.CloseScene(panel);
        }
    }

    protected override void OnUIResLoaded()
    {
        Transform panelTrs = rootTransform.FindChild("Anchor/Offset");

        targetPrentObj = panelTrs.FindChild("TargetList/List").gameObject;
        cloneTargetCloneObj = targetPrentObj.transform.FindChild("TargetItem").gameObject;
        // The template stays in the list but is hidden by zero scale. Clones are shown by setting
        // their scale to one.
        cloneTargetCloneObj.transform.localScale = Vector3.zero;

        UpdateShowName();

        UIEventListener.Get(panelTrs.FindChild("ButtonClose").gameObject).onClick = delegate (GameObject _go)
        {
            UIManager.Instance.CloseScene(this);
        };

        // Unsubscribed in OnPreDestroy so a destroyed panel is not called on map changes.
        Sig.scene.slot_ChangeMap += OnChangeMap;
    }	

	protected override void OnPreDestroy()
    {
        Sig.scene.slot_ChangeMap -= OnChangeMap;
    }

    /// <summary>
    /// Name masking is only re-read when the new map is a dark-land map.
    /// </summary>
    void OnChangeMap(Database.Cfgmapsetting map)
    {
        if (MapUtil.MapIsDarkLand(map))
        {
            UpdateShowName();
        }
    }

    void UpdateShowName()
    {
        RolePropertyComponent playerProperty = LPersistentData.props;
        if (playerProperty != null)
        {
            isShowName = playerProperty.GetBaseProp<int>(RolebaseAttribute.DarknessCamp) == 0 ? true : false;
        }
    }

    public override void OnUpdate()
    {
        UpdateTargetList();
    }


    void UpdateTargetList()
    {
        // Each frame past nextTime runs one step. For example, gathering runs at time t, sorting
        // and drawing run on the next two frames, and then nothing runs until t+1.
        if (Time.time > nextTime)
        {
            switch (stage)
            {
                case 0:
                    {
                        InitTargetList();
                        break;
                    }
                case 1:
                    {
                        SortTargetList();
                        break;
                    }
                case 2:
                    {
                        ShowTargetList();
                        break;
                    }
            }
            stage++;
            if (stage > 2)
            {
                stage = 0;
                nextTime = Time.time + 1;
            }
        }
    }

    void InitTargetList()
    {
        playerList.Clear();
        monsterList.Clear();

        Scene scene = WorldState.activeScene;
        if (scene != null)
        {
            scene.entities.ForEach(delegate (ulong code, UniScene.Entity entity)
            {
                if (entity != null)
                {
                    // The local player is the reference for IsMainTargetValid, so only targets
                    // valid for the player are listed.
                    LocalPlayer localPlayer = scene.GetLocalPlayer();

                    // An entity is tested as a Monster first, and only non-monsters are tested as
                    // a Player.
                    Monster monster = entity as Monster;
                    if (monster != null)
                    {
                        if (!monster.IsDead() && CombatUtil.IsMainTargetValid(localPlayer, 0u, monster))
                        {
                            Database.Cfgmonster.GetFromDict(entity.entityId);
                            monsterList.Add(monster);
                        }
                    }
                    else
                    {
                        Player player = entity as Player;
                        if (player != null)
                        {
                            if (!player.IsDead() && CombatUtil.IsMainTargetValid(localPlayer, 0u, player))
                            {
                                playerList.Add(player);
                            }
                        }
                    }
                }
            });
        }
    }

    void SortTargetList()
    {
        // Sorts players by ascending force, and equal force keeps no defined order. Monsters are
        // not sorted and stay in scene iteration order.
        playerList.Sort((a, b) =>
        {
            if (a.GetForce() == b.GetForce())
            {
                return 0;
            }
            return a.GetForce() > b.GetForce() ? 1 : -1;
        });
    }

    void ShowTargetList()
    {
        // index counts only rows actually filled, so skipped entities with null props leave no
        // gap.
        int index = 0;
        for (int i = 0; i < monsterList.Count; i++)
        {
            RolePropertyComponent props = monsterList[i].props;
            if (props != null && SetTarGetInfo(index, monsterList[i].code, props.GetBaseProp<string>(RolebaseAttribute.Name), "Traget_moster"
                , (float)props.GetBaseProp<int>(RolebaseAttribute.HpPerecnt)))
            {
                index++;
            }
        }

        for (int i = 0; i < playerList.Count; i++)
        {
            RolePropertyComponent props = playerList[i].props;
            if (props != null && SetTarGetInfo(index, playerList[i].code, props.GetBaseProp<string>(RolebaseAttribute.Name)
                , PlayerCareer.GetCareerIcon(props.GetBaseProp<int>(RolebaseAttribute.Career)), (float)props.GetBaseProp<int>(RolebaseAttribute.HpPerecnt)))
            {
                index++;
            }
        }

        // Unused slots are hidden and their code is zeroed, so clicking a stale row does nothing.
        while (index < targetInfos.Length)
        {
            TargetInfo info = targetInfos[index];
            if (info != null)
            {
                info.code = 0;
                info.trs.localScale = Vector3.zero;
            }
            index++;
        }
    }

    /// <summary>
    /// Returns false once index reaches 10, so later targets are dropped. Rows stack 70 units
    /// apart; index 3 sits at y -210. HP percent 45 gives a fill of 0.45.
    /// </summary>
    bool SetTarGetInfo(int index, ulong code, string name, string icon, float hp)
    {
        bool result = false;
        TargetInfo tempInfo = null;

        if (index < targetInfos.Length)
        {
            tempInfo = targetInfos[index];
            if (tempInfo == null)
            {
                tempInfo = new TargetInfo(NGUITools.AddChild(targetPrentObj, cloneTargetCloneObj));
                targetInfos[index] = tempInfo;
            }
        }

        if (tempInfo != null)
        {
            tempInfo.code = code;
            tempInfo.trs.localScale = Vector3.one;
            // The name is replaced by a placeholder when isShowName is false.
            tempInfo.nameLab.text = isShowName ? name : "??????";
            tempInfo.hpSpr.fillAmount = hp / 100f;
            UIResourPath.SetAllSprite(ResourceType.Public, tempInfo.careerSpr, icon);
            tempInfo.trs.localPosition = new Vector3(0, -70 * index, 0);
            result = true;
        }

        return result;
    }

    protected class TargetInfo
    {
        public ulong code;
        public Transform trs;
        public GameObject obj;
        public UILabel nameLab;
        public UISprite hpSpr;
        public UISprite careerSpr;

        /// <summary>
        /// Expects the row to have children named Name, Hp and Career. The click handler reads code
        /// when the click happens, so a reused row targets whatever entity it currently holds. Code
        /// 0 marks an empty row and is ignored.
        /// </summary>
        public TargetInfo(GameObject go)
        {
            obj = go;
            trs = go.transform;
            nameLab = trs.FindChild("Name").GetComponent<UILabel>();
            hpSpr = trs.FindChild("Hp").GetComponent<UISprite>();
            careerSpr = trs.FindChild("Career").GetComponent<UISprite>();

            UIEventListener.Get(obj).onClick = delegate (GameObject _go) {

                if (code != 0ul)
                {
                    var backboard = LPersistentData.backboard;
                    // The previous attack target is erased before the new code is written.
                    backboard.Erase_AttackTarget();
                    backboard.Write_AttackTarget(code);
                }
            };
        }
    }
}
