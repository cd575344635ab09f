using System;
using UnityEngine;
using Common;
using PelnoTra;

namespace PlayerInfo_Panel
{
    /// <summary>
    /// The role base page of the player info screen (its "Left/RoleBaseInfo" object): name,
    /// level and strength of the local player and its model, which is hidden while a second-level
    /// screen covers the page, and the worn equipment ("Equipment/List"), whose tips take a piece
    /// off or open its intensify page. Property changes of the player update the labels, goods
    /// changes of the worn equipment its grid.
    /// </summary>
    public class RoleBaseInfo : MonoBehaviour
    {
        private UILabel m_name;
        private UILabel m_level;
        private UILabel m_force;
        private GameObject m_model;
        private ItemStorage m_equipList;

        void Awake()
        {
            Transform list = transform.Find("Equipment/List");
            if (list != null)
            {
                m_equipList = list.GetComponent<ItemStorage>();
                if (m_equipList == null) m_equipList = list.gameObject.AddComponent<ItemStorage>();
                m_equipList.Init(2, 100, 120, Goods.ContainerType.Item_Location_Dress, ItemSet.DressShowPageType.RoleBaseInfo, false);
                m_equipList.UpdateAll(false);
                Game.Sig.goods.slot_GoodsUpdateAll += OnDressEquipUpdateAll;
                Game.Sig.goods.slot_GoodsUpdateOne += OnDressEquipUpdateOne;
            }
        }

        void OnDestroy()
        {
            Game.Sig.goods.slot_GoodsUpdateAll -= OnDressEquipUpdateAll;
            Game.Sig.goods.slot_GoodsUpdateOne -= OnDressEquipUpdateOne;
        }

        void OnDressEquipUpdateAll(byte bagType)
        {
            if (bagType == (byte)Goods.ContainerType.Item_Location_Dress)
                m_equipList.UpdateAll(true);
        }

        void OnDressEquipUpdateOne(byte bagType, byte sortId)
        {
            if (bagType == (byte)Goods.ContainerType.Item_Location_Dress)
                m_equipList.UpdateOne(sortId, false);
        }

        void Start()
        {
            m_name = FindLabel("Name");
            m_level = FindLabel("Level");
            m_force = FindLabel("Force");
            Transform model = transform.Find("Model");
            m_model = model == null ? null : model.gameObject;
            RolePropertyComponent props = LPersistentData.props;
            if (props == null)
                return;
            if (m_name != null) m_name.text = props.GetBaseProp<string>(RolebaseAttribute.Name);
            if (m_level != null) m_level.text = props.GetBaseProp<int>(RolebaseAttribute.Level).ToString();
            if (m_force != null) m_force.text = props.GetBaseProp<ulong>(RolebaseAttribute.PriProp_PlayerForce).ToString();
        }

        private UILabel FindLabel(string path)
        {
            Transform t = transform.Find(path);
            return t == null ? null : t.GetComponent<UILabel>();
        }

        /// <summary>Shows or hides the player model of the page.</summary>
        public void ShowPlayerModel(bool show)
        {
            if (m_model != null)
                m_model.SetActive(show);
        }

        public void CharacterAttributeChanged(Character owner, RolebaseAttribute type, int value, bool relativeValue)
        {
            if (owner != null && owner.IsLocalPlayer() && type == RolebaseAttribute.Level && m_level != null)
                m_level.text = value.ToString();
        }

        public void CharacterAttributeChanged(Character owner, RolebaseAttribute type, ulong value)
        {
            if (owner != null && owner.IsLocalPlayer() && type == RolebaseAttribute.PriProp_PlayerForce && m_force != null)
                m_force.text = value.ToString();
        }
    }
}
