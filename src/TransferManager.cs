/*
 * Handles the server's career-change reply and keeps the player model in step with the career
 * attribute. Initialize registers the reply handler and subscribes to integer attribute changes,
 * and Uninitialize undoes both. A successful reply stores the new career and notifies an open
 * transfer panel. It may also request a move of the item in dress slot 0, and it raises a
 * player-info signal. CareerChanged rebuilds the skin's base info whenever a character's career
 * attribute changes.
 */
using PelnoTra;
using Network.Messages;
using Network;
using Goods;
using UnityEngine;

/// <summary>
/// 转职管理类
/// </summary>
public class TransferManager : Singleton<TransferManager>
{
    protected NetMessageReg m_msgReg = null;

    public override void Initialize()
    {
        base.Initialize();

        // The null check keeps repeated Initialize calls from registering the reply handler twice.
        if (m_msgReg == null)
        {
            m_msgReg = new NetMessageReg(
            NetMessageReg.Bind<GS2U_ChangeCarrer>(Recv_ChangeCareer));
        }

        Game.Sig.property.slot_AttributeChange_int += CareerChanged;
    }

    /// <summary>
    /// 转职回复
    /// </summary>
    public void Recv_ChangeCareer(GS2U_ChangeCarrer msg)
    {
        // A failed reply changes nothing.
        if (msg.m_result == true)
        {
            LPersistentData.props.SetBaseProp(RolebaseAttribute.Career, msg.m_newCareer);

            TransferPanel trs = UIManager.Instance.FindUISceneByType<TransferPanel>();
            if (trs != null)
            {
                trs.ShowSucceed();
            }

            //如果职业切换的时候，装备了武器，需要把武器脱掉
            LocalPlayer mPlayer = WorldState.activeScene.GetLocalPlayer();
            // When CheckWeaponType returns 0 and dress slot 0 holds an item, a MoveGoods request
            // is sent with source 6 and target 3.
            if (mPlayer.CheckWeaponType() == 0)
            {
                GoodsInfoBase goods = BackpackInfoManager.Instance.GetGoodsByIndex(ContainerType.Item_Location_Dress, 0);
                if (goods != null)
                {
                    MoveGoods msg_req = new MoveGoods();
                    msg_req.m_itemUID = goods.m_uid;
                    msg_req.m_source = 6;
                    msg_req.m_target = 3;
                    Networker.Instance.SendMessage(msg_req);
                }
            }
            
            Game.Sig.player.emit_TransformInfoChanged();
        }
    }

    public override void Uninitialize()
    {
        base.Uninitialize();

        if (m_msgReg != null)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }

        Game.Sig.property.slot_AttributeChange_int -= CareerChanged;
    }

    private void CareerChanged(Character character, RolebaseAttribute type, int value, bool relativeValue)
    {
        // Reacts only to career changes on characters that have properties and a PlayerSkin. Race,
        // sex and career are reread together and passed to the skin, and then
        // ItemCheck.UnInitialize runs.
        if (character != null && character.props != null && character.skin != null && type == RolebaseAttribute.Career)
        {
            PlayerSkin modelSkin = character.skin as PlayerSkin;
            if (modelSkin != null)
            {
                RolePropertyComponent attrCompo = character.props;
                modelSkin.SetBaseInfo((Race)attrCompo.GetBaseProp<int>(RolebaseAttribute.Race), (Sex)attrCompo.GetBaseProp<int>(RolebaseAttribute.Sex), (Career)attrCompo.GetBaseProp<int>(RolebaseAttribute.Career));
            }

            ItemCheck.UnInitialize();
        }
    }
}
