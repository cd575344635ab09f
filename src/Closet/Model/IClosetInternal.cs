using System;
using System.Collections.Generic;
using Network.Messages;
using Database;
using EquipmentDefine;

namespace Closet.Model
{
    /// <summary>Called when the wardrobe reaches a new level.</summary>
    public delegate void ClosetLevelUp(uint level);

    /// <summary>Called with the server's answer to a fashion operation (null after a local change).</summary>
    public delegate void FashionOperateResult(GS2U_FashionResult msg);

    /// <summary>
    /// What the wardrobe screens ask of the wardrobe (ClosetManager): every fashion and set, the
    /// player's fashions and until when they last, the selected kind, wearing, buying and levelling
    /// up, and the events that report the answers.
    /// </summary>
    public interface IClosetInternal
    {
        Dictionary<eFashionType, List<Cfgfashion>> AllFasionData { get; }
        Dictionary<Cfgfashion, uint> MyFasionData { get; }
        Dictionary<CfgfashionCollection, List<Cfgfashion>> AllFasionSetData { get; }
        eFashionType CurSelectType { get; }
        void SelectFashionType(eFashionType type);
        void BuyFashion(Cfgfashion cfg, uint time);
        void OperateFashion(Cfgfashion cfg, eFashionOperate operate);
        void LevelUp();
        bool Operate(eFashionOperate operate, Cfgfashion fashion);
        bool HavedThis(Cfgfashion cfg);
        bool HavedThis(CfgfashionCollection cfg);
        string GetTime(Cfgfashion cfg);
        bool FashionActivate(Cfgfashion cfg, bool isRedPoint = false);
        bool FashionActivate(eFashionType fashionType, bool isRedPoint);
        void SaveStartState();
        Cfgfashion GetStartFashion(eFashionType fashionType);
        void AddCheckedList(Cfgfashion cfg);
        event SelectFashionTypeChange SelectFashionTypeChangeEvent;
        event ClosetLevelUp CloseLevelUpEvent;
        event FashionOperateResult FashionOperateResultEvent;
    }

    /// <summary>What other systems ask of the wardrobe.</summary>
    public interface ICloset
    {
        int GetMyFashionCount();
        bool FashionActivate();
        bool HaveThis(int id);
        bool HavedThis(Cfgfashion cfg);
    }
}
