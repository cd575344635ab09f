/*
 * Links a plantable piece of furniture to the home's plant data and to a separate plant model. The
 * constructor and UpdatePlant record whether a plant exists. OnFurnitureSelected uses that record
 * to open either the plant menu or the seed panel. SetPlant and OnFurnitureStart parent the plant
 * model to the skin's first interaction point, whichever runs once both exist. DeletePlant
 * detaches the model when the furniture is removed.
 */
using Database;
using Network.Messages;
using UnityEngine;
using Res;
using UniScene;
using AssetBundles;
using Common;


namespace Furniture
{
    public class FurniturePlant : FurnitureBase
    {
        /// <summary>
        /// Set only through UpdatePlant; true while a plant record is held.
        /// </summary>
        private bool m_hasPlant;
        private Plant m_curPlant;
        private PlantTrans m_subPlant;

        public FurniturePlant(FurnitureInfo info) : base(info)
        {
            m_isInteractive = true;
            m_isPlant = true;
            Plant plant = null;//m_uid 为0时 不请求
            if (m_uid != 0)
            {
                // Reads HomeManager's plant cache; a piece built before its plant is known stays
                // empty until UpdatePlant is called.
                plant = HomeManager.Instance.GetPlant(m_uid);
            }

            if (plant != null)
            {
                UpdatePlant(plant);
            }
        }

        public bool HasPlant
        {
            get
            {
                return m_hasPlant;
            }
        }

        public override void OnFurniturePut()
        {
            base.OnFurniturePut();
        }

        public override void OnFurnitureStart(int type)
        {
            base.OnFurnitureStart(type);

            var panel = UIManager.Instance.FindUISceneByType<HomesteadPanel>();
            if (panel != null)
            {
                panel.plantation.AddNewPlantTrans(this);
            }

            // Covers a plant set before the skin model existed, since SetPlant skips parenting
            // then. InteractionPoint returns null for an empty array, so index 0 exists here.
            if (m_subPlant != null && m_skin.InteractionPoint != null)
            {
                m_subPlant.model.parent = m_skin.InteractionPoint[0];
                UnityUtils.Reset(m_subPlant.model);
            }
        }

        /// <summary>
        /// Expects a non-null subPlant. If the model or slot is not ready yet, the reference is
        /// kept and OnFurnitureStart parents it later.
        /// </summary>
        public void SetPlant(PlantTrans subPlant)
        {
            m_subPlant = subPlant;
            if (m_skin.Model != null && m_skin.InteractionPoint != null)
            {
                m_subPlant.model.parent = m_skin.InteractionPoint[0];
                UnityUtils.Reset(m_subPlant.model);
            }
        }

        public void DeletePlant()
        {
            if (m_subPlant != null && m_subPlant.model != null)
            {
                // Detaching from the slot takes the plant model out of the furniture's hierarchy.
                // The reference is cleared only when a model exists.
                m_subPlant.model.parent = null;
                m_subPlant = null;
            }
        }

        public override void OnFurnitureSelected()
        {
            base.OnFurnitureSelected();
            int type = 4;

            // The stored flag can outlive the plant, so a fresh lookup checks for a missing record
            // or an id of 0.
            if (m_hasPlant)//已种植
            {
                Plant plant = HomeManager.Instance.GetPlant(m_uid);
                if (plant == null || plant.m_id == 0 )//植物消失
                {
                    if (HomeManager.Instance.isMyHomeMap)
                    {
                        SeedPanel.OpenWith(type, m_uid);
                    }
                    return;
                }
                
                PlantOpMenuPanel.OpenWith(type, m_uid);
                return;
            }

            // Only the owner, and only in their own home, may plant here.
            if (m_roleId == PelnoTra.LPersistentData.lpRoleId)//没种植 是自己家具
            {
                if (HomeManager.Instance.isMyHomeMap)//我家
                {
                    SeedPanel.OpenWith(type, m_uid);
                }
            }
            else
            {
                Debug.Log("不是自己的家具不能种植！");
            }
        }

        public override void OnFurnitureRemove()
        {
            // Runs before the base removal so the plant model is already detached.
            DeletePlant();
            base.OnFurnitureRemove();
        }

        public void UpdatePlant(Plant plant)
        {
            if (plant != null)
            {
                m_curPlant = plant;
                m_hasPlant = true;
            }
            else
            {
                m_curPlant = null;
                m_hasPlant = false;
            }
        }

    }
}
