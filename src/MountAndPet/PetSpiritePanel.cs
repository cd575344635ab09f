/*
 * Shows the pet spirit screen: a bonus list, a skill grid, a point bar with a level label, and a
 * rotatable 3D model. All three take the current level from MAndPManager.PetSpiriteInfo, which
 * counts as level 0 when it is null, and look up Cfgpetfairy_level for that level. Awake hides the
 * list templates, opens the Role camera and subscribes PetSpirite to slot_PetSpirite, then draws
 * once from the cached info. Switching the Spirite toggle on sends a query, and later signals
 * redraw everything through PetSpirite. OnDestroy undoes the camera, the subscription, the model
 * and the cloned rows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Locale;
using Network.Messages;
using Network;
using PelnoTra;
using UniScene;

namespace MountAndPet
{
    public class PetSpiritePanel : MonoBehaviour
    {
        /// <summary>
        /// Data stored on each skill cell for OnSelected: the skill id and the level at which it
        /// opens.
        /// </summary>
        public class SkillNode
        {
            public int SkillID = 0;
            public int OpenLv = 0;
        }
        private Transform m_model;
        private Transform m_loadModel;

        private UISlider m_slider;
        private UILabel m_valueLable;
        private UILabel m_level;

        private Transform m_list;
        private Transform m_node;

        private Transform m_listSkill;
        private Transform m_nodeSkill;

        /// <summary>
        /// Child 0 of each list is a template: it is hidden here and cloned for each row, so it
        /// must exist under these exact paths.
        /// </summary>
        void Awake()
        {
            m_list = transform.Find("Property/Proper/List");
            m_node = transform.Find("Property/Proper/List/0");
            m_node.gameObject.SetActive(false);

            m_listSkill = transform.Find("Property/Skill/List");
            m_nodeSkill = transform.Find("Property/Skill/List/0");
            m_nodeSkill.gameObject.SetActive(false);

            UIManager.Instance.OpenCamera(CameraType.Role);
            UIEventListener.Get(transform.Find("Preview/Colider").gameObject).onDrag = OnDrag;
            m_model = transform.Find("Preview/Model");
            m_slider = transform.Find("Preview/Slider").GetComponent<UISlider>();
            m_valueLable = transform.Find("Preview/Slider/Value").GetComponent<UILabel>();
            m_level = transform.Find("Preview/Slider/Level/value").GetComponent<UILabel>();
            m_valueLable.text = string.Empty;
            m_level.text = string.Empty;
            // The toggle sits on the parent panel, so this screen only asks the server for fresh
            // data when its tab is switched on.
            transform.parent.Find("Option/Spirite").GetComponent<UIToggle>().onChange.Add(new EventDelegate(OnChangeToggle));
            Game.Sig.MountAndPet.slot_PetSpirite += PetSpirite;

            // Draws right away from the cached info, so the screen is filled before any reply
            // arrives.
            PetSpirite();
        }

        /// <summary>
        /// Loops stop at index 1, so the template child 0 survives and only clones are destroyed.
        /// </summary>
        void OnDestroy()
        {
            for (int i = m_list.childCount - 1; i > 0; i--)
            {
                UnityEngine.Object.Destroy(m_list.GetChild(i).gameObject);
            }
            for (int i = m_listSkill.childCount - 1; i > 0; i--)
            {
                UnityEngine.Object.Destroy(m_listSkill.GetChild(i).gameObject);
            }
            if (m_loadModel != null)
            {
                GameAssetsLoader.Unload(ref m_loadModel);
            }
            UIManager.Instance.CloseCamera(CameraType.Role);
            
            Game.Sig.MountAndPet.slot_PetSpirite -= PetSpirite;
        }

        private void OnChangeToggle()
        {
            if (UIToggle.current.value)
            {
                U2GS_QueryPetFairyInfo information = new U2GS_QueryPetFairyInfo();
                Networker.Instance.SendMessage(information);
            }
        }

        /// <summary>
        /// Signal handler and first draw. Each part reads the level again on its own, so their
        /// order does not matter.
        /// </summary>
        private void PetSpirite()
{
            DisplayAttribute();
            DisplaySkill();
            DisplayDiamond();
        }

        /// <summary>
        /// Lays out one row per valid bonus entry, one below the other, starting at the top of the
        /// panel's clip region.
        /// </summary>
        private void DisplayAttribute()
        {
            int level = 0;
            if (Singleton<MAndPManager>.Instance.PetSpiriteInfo != null)
            {
                level = Singleton<MAndPManager>.Instance.PetSpiriteInfo.m_level;
            }
            int[][] bouns = null;
            // A missing config row leaves bouns null, so no rows are drawn and every clone except
            // the template is removed.
            Database.Cfgpetfairy_level levelcfg = Database.Cfgpetfairy_level.Get(level);
            if (levelcfg != null)
            {
                bouns = levelcfg.Bouns;
            }
            m_node.gameObject.SetActive(false);
            float height = m_node.GetComponent<BoxCollider>().size.y;
            // Centre of the first row. For example, a clip height of 300 and a row height of 40
            // give startY 130, and row 2 sits at 130 - 80 = 50.
            float startY = (m_list.GetComponent<UIPanel>().baseClipRegion.w - height) / 2;
            int n = 0;
            for (int i = 0; bouns != null && i < bouns.Length; i++)
            {
                int[] attr = bouns[i];
                // Each entry is read as [property id, value, flag]. Short entries and unknown
                // property ids are skipped without using a row index, so the rows stay packed.
                if (attr != null && attr.Length >= 3)
                {
                    Database.CfgbattlePropInfo info = Database.CfgbattlePropInfo.Get(attr[0]);
                    if (info != null)
                    {
                        // Rows are found again by their index name, so a redraw reuses the earlier
                        // clones and only creates the missing ones.
                        Transform tf = m_list.Find(n.ToString());
                        if (tf == null)
                        {
                            GameObject go = GameObject.Instantiate(m_node.gameObject) as GameObject;
                            tf = go.transform;
                            tf.name = n.ToString();
                            tf.parent = m_list;
                            tf.localScale = Vector3.one;
                        }
                        tf.localPosition = new Vector3(m_node.localPosition.x, startY - height * n, 0);
                        tf.gameObject.SetActive(true);
                        tf.Find("Label").GetComponent<UILabel>().text = info.desc;
                        // attr[2] == 1 is passed as the bool argument of GetAttributrInfo.
                        tf.Find("Value").GetComponent<UILabel>().text = UIData.GetAttributrInfo(info.display, attr[1], attr[2] == 1);
                        ++n;
                    }
                }
            }
            // Removes clones left over from a longer earlier list. Math.Max(n, 1) keeps index 0
            // even when no row was drawn.
            for (int i = m_list.childCount - 1, count = Math.Max(n, 1); i >= count; i--)
            {
                GameObject.Destroy(m_list.GetChild(i).gameObject);
            }
            UIScrollView scrollView = m_list.GetComponent<UIScrollView>();
            scrollView.ResetPosition();
        }

        /// <summary>
        /// Fills a five-column skill grid from two config sources in turn, with one running index n
        /// so that the second source follows the first.
        /// </summary>
        private void DisplaySkill()
        {
            int level = 0;
            if (Singleton<MAndPManager>.Instance.PetSpiriteInfo != null)
            {
                level = Singleton<MAndPManager>.Instance.PetSpiriteInfo.m_level;
            }
            int[] skills = null;
            int[][] skillPro = null;
            Database.Cfgpetfairy_level levelcfg = Database.Cfgpetfairy_level.Get(level);
            if (levelcfg != null)
            {
                skills = levelcfg.skill;
                skillPro = levelcfg.skill1;
            }
            int n = 0;
            m_nodeSkill.gameObject.SetActive(false);
            Vector3 size = m_nodeSkill.GetComponent<BoxCollider>().size;
            Vector4 clipRegion = m_listSkill.GetComponent<UIPanel>().baseClipRegion;
            float width = size.x;
            float height = size.y;
            // Left edge of the clip region plus half a cell. A clip width of 500 and a cell width
            // of 80 give startX -210, so cell 7 (column 2, row 1) lands at x -50 and y startY -
            // 80.
            float startX = (width - clipRegion.z) / 2;
            float startY = (clipRegion.w - height) / 2;
            for (int i = 0; skills != null && i < skills.Length; ++i)
            {
                SkillNode node = new SkillNode();
                node.SkillID = skills[i];
                // Skills from the plain skill array are given the current level as their open
                // level, so their Hide overlay is always off and OnSelected reports them as owned.
                node.OpenLv = level;
                Transform tf = m_listSkill.Find(n.ToString());
                if (tf == null)
                {
                    GameObject go = GameObject.Instantiate(m_nodeSkill.gameObject) as GameObject;
                    tf = go.transform;
                    tf.name = n.ToString();
                    tf.parent = m_listSkill;
                    tf.localScale = Vector3.one;
                }
                tf.localPosition = new Vector3(startX + (n % 5) * width, startY - (n / 5) * height, 0);
                tf.gameObject.SetActive(true);
                tf.FindChild("Hide").gameObject.SetActive(level < node.OpenLv);
                Database.Cfgskill skilldata = Database.Cfgskill.Get(node.SkillID);
                if (skilldata != null)
                {
                    UIResourPath.SetAllIcon(ResourceType.Skill, tf.FindChild("Icon").GetComponent<UISprite>(), skilldata.SkillIcon.ToString());
                }
                // The node is attached to the cell so that a click can recover which skill it is
                // and what its open level is.
                UICustomDataHolder.Get(tf.gameObject).data = node;
                UIEventListener.Get(tf.gameObject).onClick = OnSelected;

                ++n;
            }
            // skill1 entries are read as [skill id, open level]. A shorter entry still gets a
            // cell, with SkillID and OpenLv left at 0.
            for (int i = 0; skillPro != null && i < skillPro.Length; i++)
            {
                int[] skill = skillPro[i];
                SkillNode node = new SkillNode();
                if (skill != null && skill.Length >= 2)
                {
                    node.SkillID = skill[0];
                    node.OpenLv = skill[1];
                }

                Transform tf = m_listSkill.Find(n.ToString());
                if (tf == null)
                {
                    GameObject go = GameObject.Instantiate(m_nodeSkill.gameObject) as GameObject;
                    tf = go.transform;
                    tf.name = n.ToString();
                    tf.parent = m_listSkill;
                    tf.localScale = Vector3.one;
                }
                tf.localPosition = new Vector3(startX + (n % 5) * width, startY - (n / 5) * height, 0);
                tf.gameObject.SetActive(true);
                // The cell is covered by the Hide overlay while the player's level is below the
                // open level. For example, level 7 with an open level of 10 is covered.
                tf.FindChild("Hide").gameObject.SetActive(level < node.OpenLv);
                Database.Cfgskill skilldata = Database.Cfgskill.Get(node.SkillID);
                if (skilldata != null)
                {
                    UIResourPath.SetAllIcon(ResourceType.Skill, tf.FindChild("Icon").GetComponent<UISprite>(), skilldata.SkillIcon.ToString());
                }
                UICustomDataHolder.Get(tf.gameObject).data = node;
                UIEventListener.Get(tf.gameObject).onClick = OnSelected;
                ++n;
            }
            // Same cleanup as the bonus list: stale cells past n go, and the template stays.
            for (int i = m_listSkill.childCount - 1, count = Math.Max(n, 1); i >= count; i--)
            {
                 GameObject.Destroy(m_listSkill.GetChild(i).gameObject);
            }
            UIScrollView scrollView = m_listSkill.GetComponent<UIScrollView>();
            scrollView.ResetPosition();
        }

        /// <summary>
        /// Updates the point bar and level label, then replaces the preview model with the one for
        /// the current level.
        /// </summary>
        private void DisplayDiamond()
        {
            int point = 0;
            int level = 0;
            if (Singleton<MAndPManager>.Instance.PetSpiriteInfo != null)
            {
                point = Singleton<MAndPManager>.Instance.PetSpiriteInfo.m_point;
                level = Singleton<MAndPManager>.Instance.PetSpiriteInfo.m_level;
            }

            Database.Cfgpetfairy_level levelcfg = Database.Cfgpetfairy_level.Get(level);
            // The bar measures progress toward the next level's point threshold. At the last
            // level, where there is no next row, it falls back to the current level's threshold.
            Database.Cfgpetfairy_level levelcfgNext = Database.Cfgpetfairy_level.Get(level + 1);
            if (levelcfgNext == null)
            {
                levelcfgNext = levelcfg;
            }
            int maxPoint = 0;
            if (levelcfgNext != null)
            {
                maxPoint = levelcfgNext.point;
            }

            m_valueLable.text = string.Format(TextManager.GetText_S(TextDef.petSpriteUp), point, maxPoint);
            m_slider.value = (float)point / maxPoint;
            m_level.text = level.ToString(); ;

            // 模型
            if (m_loadModel != null)
            {
                GameAssetsLoader.Unload(ref m_loadModel);
            }
            // Every child of m_model is destroyed as well, so nothing from an earlier model stays
            // under the preview node.
            m_loadModel = null;
            for (int i = m_model.childCount - 1; i >= 0; i--)
            {
                UnityEngine.Object.Destroy(m_model.GetChild(i).gameObject);
            }
            // Model_G chooses the prefab index. Without a config row, index 0 is loaded and then
            // unloaded again below.
            string modelpath = string.Format("Prefab/role/elf/elf_{0:D1}", levelcfg != null ? levelcfg.Model_G : 0);
            Transform tran = GameAssetsLoader.LoadModelFromFile(modelpath);
            if (tran && levelcfg != null)
            {
                m_loadModel = tran;
                // The effects on the model are pointed at the 3D UI camera.
                Xft.XffectComponent[] effs = m_loadModel.GetComponentsInChildren<Xft.XffectComponent>();
                for (int i = 0; i < effs.Length; i++)
                {
                    if (effs[i] != null)
                    {
                        effs[i].MyCamera = UIManager.Instance.Camera3D;
                    }
                }
                m_loadModel.parent = m_model;
                // effects_G scales a base of 384. For example, 0.5 gives a uniform scale of 192.
                float scale = 192 * 2 * levelcfg.effects_G;
                m_loadModel.localPosition = new Vector3(0, levelcfg.modelY, 0);
                m_loadModel.localScale = scale * Vector3.one;
                // The model is turned 180 degrees about Y before it is shown. OnDrag later rotates
                // it from this starting pose.
                m_loadModel.localRotation = Quaternion.Euler(0, 180, 0);
                NGUITools.SetLayer(m_loadModel.gameObject, LayerUtils.UIRole);
                MAndPInfoBasePanel.ResetMaterials(m_loadModel);
                Animation animation = m_loadModel.GetComponent<Animation>();
                if (animation != null)
                {
                    animation.wrapMode = WrapMode.Loop;
                    animation.Play("move");
                }
            }
            else if (tran)
            {
                GameAssetsLoader.Unload(ref tran);
            }
        }

        /// <summary>
        /// Builds the tooltip text for a clicked skill cell and opens the skill detail panel for
        /// it.
        /// </summary>
        private void OnSelected(GameObject go)
        {
            int level = 0;
            if (Singleton<MAndPManager>.Instance.PetSpiriteInfo != null)
            {
                level = Singleton<MAndPManager>.Instance.PetSpiriteInfo.m_level;
            }
            
            SkillNode node = UICustomDataHolder.Get(go).data as SkillNode;
            
            if (node != null)
            {
                // A locked skill shows "Lv" plus its open level plus the base-level text. For
                // example, OpenLv 10 at level 7 gives "Lv10…". An open skill shows the owned text
                // instead.
                string desc = node.OpenLv > level ? "Lv" + node.OpenLv + TextManager.GetText_S(TextDef.skill_base_level) : TextManager.GetText_S(TextDef.common_owned);
                SkillDetailPanel.Open(node.SkillID, desc, go, 0);
            }
        }
        /// <summary>
        /// Dragging turns the model by half the horizontal drag in degrees, in the opposite
        /// direction. A 40-pixel drag to the right turns it -20 degrees.
        /// </summary>
        private void OnDrag(GameObject go, Vector2 delta)
        {
            if (m_loadModel != null)
            { 
                m_loadModel.Rotate(0, -delta.x / 2, 0);
            }
        }
    }
}
