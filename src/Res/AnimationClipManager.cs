/*
 * Maps an animation name to a clip path in one of three name groups, loads that clip and attaches
 * it to a Unity Animation under the same name. Initialize grows the public group with expression
 * bubble names and the weapon group with one "<id>born" name per player description, so it has to
 * run before those names can be resolved. AttachClip picks the group folder, loads the clip
 * synchronously through ResManager with "action/" in front of the path, and keeps each path in
 * dictClip until Clear. The second AttachClip overload takes a ready path and uses neither the
 * name groups nor the cache.
 */
using UnityEngine;
using System.Collections.Generic;
using AresResources;
using System;

namespace Res
{
    /// <summary>
    /// 动作动画片段名的对应关系。
    /// </summary>
    public class AnimationClipManager : Singleton<AnimationClipManager>
    {
        /// <summary>
        /// Extends the built-in name arrays from configuration tables; the arrays are copied into
        /// lists because arrays have a fixed length, then written back.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            //为了适应数据驱动的需要，动态修正clip命名
            Database.CfgBubbleExpression[] pCfgBubbles = Database.CfgBubbleExpression.GetAll();
            if (pCfgBubbles != null && pCfgBubbles.Length > 0)
            {
                // Duplicate bubble names are dropped only against the public group itself, not
                // against the weapon or sex groups.
                List<string> pList = new List<string>(arrPublicClipNames);

                for (int i = 0; i < pCfgBubbles.Length; i++)
                {
                    Database.CfgBubbleExpression pCfgBubble = pCfgBubbles[i];
                    // Only rows whose type equals BubbleType.Type_Expression add a name; other
                    // bubble types are ignored.
                    if (pCfgBubble.type == (int)BubbleType.Type_Expression &&
                        !pList.Contains(pCfgBubble.name))
                    {
                        pList.Add(pCfgBubble.name);
                    }
                }

                arrPublicClipNames = pList.ToArray();
            }

            Database.Cfgplayer_desc[] pCfgPlayers = Database.Cfgplayer_desc.GetAll();
            if (pCfgPlayers != null && pCfgPlayers.Length > 0)
            {
                List<string> pList = new List<string>(arrWeaponClipNames);
                for (int i=0; i<pCfgPlayers.Length; ++i)
                {
                    // A player id of 1001 adds "1001born", which resolves under the weapon folder,
                    // such as "sabre/1001born" for weapon type 2. These names are appended without
                    // any duplicate check.
                    pList.Add(pCfgPlayers[i].id.ToString() + "born");
                }
                arrWeaponClipNames = pList.ToArray();
            }
        }

        /// <summary>
        /// Adds the name only when it is in none of the three groups, so each name resolves to
        /// exactly one folder. "idle" returns early; it is already in the sex group and would be
        /// rejected by the check anyway.
        /// </summary>
        public void AddPublicClipName(string name)
        {
            if (name == "idle")
            {
                return;
            }

            List<string> pPublicList = new List<string>(arrPublicClipNames);
            List<string> pWeaponList = new List<string>(arrWeaponClipNames);
            List<string> pSexList = new List<string>(arrSexClipNames);

            if (!pPublicList.Contains(name) &&
                !pWeaponList.Contains(name) &&
                !pSexList.Contains(name))
            {
                pPublicList.Add(name);
                arrPublicClipNames = pPublicList.ToArray();
            }
        }

        /// <summary>
        /// Same rule as AddPublicClipName, but the new name goes into the weapon group, so it
        /// resolves as "&lt;weapon folder&gt;/&lt;name&gt;".
        /// </summary>
        public void AddWeaponClipName(string name)
        {
            if (name == "idle")
            {
                return;
            }

            List<string> pPublicList = new List<string>(arrPublicClipNames);
            List<string> pWeaponList = new List<string>(arrWeaponClipNames);
            List<string> pSexList = new List<string>(arrSexClipNames);

            if (!pPublicList.Contains(name) &&
                !pWeaponList.Contains(name) &&
                !pSexList.Contains(name))
            {
                pWeaponList.Add(name);
                arrWeaponClipNames = pWeaponList.ToArray();
            }
        }

        /// <summary>
        /// Resolves the folder from the name groups, weapon type and sex, then swaps the clip
        /// stored under animationName. The clip is fetched and cached before animation is
        /// null-checked, so a null animation still fills dictClip. A name in no group gives an
        /// empty path from GetClipPath.
        /// </summary>
        public void AttachClip(Animation animation, string animationName, int weaponType, int sex,  Action<string>action = null)
        {
            if (string.IsNullOrEmpty(animationName))
            {
                return;
            }

            string animationPath = GetClipPath(animationName, weaponType, sex);
            AnimationClip newClip = this.GetClip(animationPath, action);
            if (animation == null || newClip == null)
            {
                return;
            }

            // Unity's Animation.GetClip returns null when no clip has this name, so the first
            // attach just adds the clip.
            AnimationClip curClip = animation.GetClip(animationName);

            // The same clip object is already attached, so removing and re-adding it is skipped.
            if (curClip == newClip)
            {
                return;
            }

            if (curClip != null)
            {
                animation.RemoveClip(curClip);
            }
            
            animation.AddClip(newClip, animationName);
        }
        /// <summary>
        /// Takes the full asset path as given, without the "action/" prefix or the name groups, and
        /// with no caching: every call loads again through SyncLoadAsset.
        /// </summary>
        public void AttachClip(Animation animation, string name, string animationPath, Action<string> action = null)
        {
            AnimationClip newClip = this.GetClip_Pure(animationPath, action);
            if (animation == null || newClip == null)
            {
                return;
            }

            AnimationClip curClip = animation.GetClip(name);

            if (curClip == newClip)
            {
                return;
            }

            if (curClip != null)
            {
                animation.RemoveClip(curClip);
            }

            animation.AddClip(newClip, name);
        }

        /// <summary>
        /// A null placeholder is stored before loading, so a path is only tried once: if the load
        /// gives nothing, the path stays mapped to null and later calls return null without
        /// reloading until Clear runs.
        /// </summary>
        private AnimationClip GetClip(string path, Action<string> action = null)
        {
            if (!dictClip.ContainsKey(path))
            {
                dictClip.Add(path, null);

                if (Common.Global.LoadMode == GAMELOADMODE.GAMELOADMODE_NOT_BUNDLE)     //平台无需资源更新
                {
                    this.PrepareClip_Not_Bundle(path);
                }
                else
                {
                    this.PrepareClip_Bundle(path, action);
                }
            }

            return dictClip[path];
        }

        private AnimationClip GetClip_Pure(string path, Action<string> action = null)
        {
            if (Common.Global.LoadMode == GAMELOADMODE.GAMELOADMODE_NOT_BUNDLE)     //平台无需资源更新
            {
                return this.PrepareClip_Not_Bundle_Pure(path);
            }
            else
            {
                return this.PrepareClip_Bundle_Pure(path, action);
            }
        }

        /// <summary>
        /// Loads "action/" + path, so "sabre/hit" is read from "action/sabre/hit". The cache entry
        /// and the action call happen only when the load returns an object, and action gets the
        /// path without the prefix.
        /// </summary>
        private void PrepareClip_Bundle(string path, Action<string> action = null)
        {
            UnityEngine.Object asset = ResManager.Instance.SyncLoadAsset("action/" + path);
            if (asset != null)
            {
                dictClip[path] = asset as AnimationClip;
                Common.Root.RunAction<string>(action, path);
            }
        }

        /// <summary>
        /// Loads path exactly as given and hands back the clip instead of caching it; action is
        /// passed on only when an object was returned.
        /// </summary>
        private AnimationClip PrepareClip_Bundle_Pure(string path, Action<string> action = null)
        {
            UnityEngine.Object asset = ResManager.Instance.SyncLoadAsset(path);
            if (asset != null)
            {
                Common.Root.RunAction<string>(action, path);
                return asset as AnimationClip;
            }
            else
            {
                return null;
            }
        }

        private void PrepareClip_Not_Bundle(string path)
        {
        }

        private AnimationClip PrepareClip_Not_Bundle_Pure(string path)
        {
            return null;
        }

        /// <summary>
        /// The groups are searched in a fixed order, public then weapon then sex, and the first
        /// match wins. "stun" gives "public/stun"; "hit" with weaponType 2 gives "sabre/hit"; "run"
        /// with weaponType 6 and sex 0 gives "staff/female/run", and any other sex value gives
        /// "male". weaponType must be a valid index into arrWeaponName (0 to 7).
        /// </summary>
        private string GetClipPath(string animationName, int weaponType, int sex)
        {
            bool isTheAnimaton = false;
            for (int i = 0; i < arrPublicClipNames.Length; i++)
            {
                if (arrPublicClipNames[i] == animationName)
                {
                    isTheAnimaton = true;
                    break;
                }
            }

            if (isTheAnimaton)
            {
                return string.Format("{0}/{1}", "public", animationName);
            }

            for (int i = 0; i < arrWeaponClipNames.Length; i++)
            {
                if (arrWeaponClipNames[i] == animationName)
                {
                    isTheAnimaton = true;
                    break;
                }
            }

            if (isTheAnimaton)
            {
                return string.Format("{0}/{1}", arrWeaponName[weaponType], animationName);
            }

            for (int i = 0; i < arrSexClipNames.Length; i++)
            {
                if (arrSexClipNames[i] == animationName)
                {
                    isTheAnimaton = true;
                    break;
                }
            }

            if (isTheAnimaton)
            {
                return string.Format("{0}/{1}/{2}", arrWeaponName[weaponType], sex == 0 ? "female" : "male", animationName);
            }

            // An unknown name is logged and turned into an empty path, which GetClip then caches
            // like any other key.
            Debug.LogError("动作名字未被收集: " + animationName);
            return "";
        }

        /// <summary>
        /// Drops every cached entry, including null placeholders from failed loads, so the next
        /// GetClip for those paths loads again.
        /// </summary>
        public void Clear()
        {
            dictClip.Clear();
        }

        /// <summary>
        /// Names whose clips live under the shared "public" folder, with no weapon or sex
        /// dependence; Initialize and AddPublicClipName may grow this array.
        /// </summary>
        private string[] arrPublicClipNames = new string[]
        {
            "head_idle",
            "mountidle1",
            "mountidle2",
            "mountidle3",
            "mountidle4",
            "mountidle5",
            "mountidle6",
            "mountidle7",
            "mountidle8",
            "mountidle9",
            "mountidle10",
            "mountidle11",
            "mountidle12",
            "mountidle13",
            "mountidle14",
            "stun",
            "launch",
            "flyup",
            "flyturn",
            "flydown",
            "fishing_1",
            "fishing_2",
            "fishing_3",
            "dig_1",
            "dig_2",
            "dig_3",
            "cooking",
            "make",
            "sleep",
            "sitting",
        };

        /// <summary>
        /// Names whose clips live under the weapon folder chosen by weaponType; Initialize and
        /// AddWeaponClipName may grow this array.
        /// </summary>
        private string[] arrWeaponClipNames = new string[]
        {
            "baseattack1",
            "baseattack2",
            "baseattack3",
            "baseattack4",
            "baseattack5",
            "baseattack6",
            "baseattack7",
            "baseattack8",
            "baseattack9",
            "baseattack10",
            "battleready",
            "dead",
            "hit",
            "skillcast1",
            "skillcast2",
            "skillcast3",
            "skillcast4",
            "skillcast5",
            "skillcast6",
            "skillcast7",
            "skillcast8",
            "skillcast9",
            "skillcast10",
            "skillcast11",
            "skillcast12",
            "skillcast13",
            "skillcast14",
            "skillcast15",
            "zhansha",
        };

        /// <summary>
        /// Names whose clips live under "&lt;weapon folder&gt;/female" or "&lt;weapon
        /// folder&gt;/male", chosen by the sex argument.
        /// </summary>
        private string[] arrSexClipNames = new string[]
        {
            "stop",
            "idle",
            "idle_rest",
            "idle_rest1",
            "idle_rest2",
            "idle_rest3",
            "idle_rest4",
            "idle_rest5",
            "run",
            "sit",
            "stand_up",
            "victory",
            "jieshou",
            "pose",
            "login"
        };

        /// <summary>
        /// Indexed by weaponType. The first two entries are the same folder, so weapon types 0 and
        /// 1 share their clips.
        /// </summary>
        private string[] arrWeaponName = new string[]
        {
            "epee",       // 重剑
            "epee",       // 轻剑
            "sabre",      // 大刀
            "sword_shield",     // 大盾
            "dagger",     // 匕首
            "bow",        // 弓箭
            "staff",      // 法杖
            "wand"        // 魔杖
        };

        /// <summary>
        /// Cache from the path used by GetClip (the part after "action/") to its loaded clip, or to
        /// null when the load gave nothing.
        /// </summary>
        private Dictionary<string, AnimationClip> dictClip = new Dictionary<string, AnimationClip>();
    }
}
