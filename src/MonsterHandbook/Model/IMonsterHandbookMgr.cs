using System.Collections.Generic;
using Database;
using Network.Messages;

namespace MonsterHandbook.Model
{
    /// <summary>
    /// What the handbook screens ask of the monster handbook (MonsterHandbookMgr): the monsters
    /// of each map, the player's entries and counts, photographing and unlocking, and the events
    /// that report an entry that was or can be unlocked.
    /// </summary>
    public interface IMonsterHandbookMgr
    {
        void RequestMHBData();
        Dictionary<Cfgmapsetting, List<Cfgmonster_file>> AllMonsterCollection { get; }
        MonsterBook GetMonsterBook(int id);
        int GetMyMonsterBookCount(List<Cfgmonster_file> monsterList);
        int GetMyMonsterBookUnlockCount(List<Cfgmonster_file> monsterList);
        int GetMyMonsterBookRewardCount(List<Cfgmonster_file> monsterList);
        List<Cfgmonster_file> GetMonsterCollect(Cfgmapsetting cfg);
        void Photograph();
        void UnLock(int id);
        bool HaveUnlockObject();
        void GetNewMap();
        event UnLock UnLockEvent;
        event UnLock CanUnLockEvent;
    }
}
