using UniScene;

namespace PelnoTra
{
    /// <summary>
    /// Ids of the entity states the combat logic asks for. Entity_ST_CombatStand is a state of
    /// the entity machine (standing in combat is the idle state); the others are parallel states
    /// (pfsm) set by buffs and the server, numbered from 100 so they never meet an EntityState,
    /// except the scale state, which the game's code also asks for as 21.
    /// </summary>
    public static class EntityFSMDefine
    {
        public const uint Entity_ST_CombatStand = (uint)EntityState.Idle;
        public const uint Entity_ST_Dead = (uint)EntityState.Dead;
        public const uint Entity_ST_Stun = 100;
        public const uint Entity_ST_Silence = 101;
        public const uint Entity_ST_Disarm = 102;
        public const uint Entity_ST_Floating = 103;
        public const uint Entity_ST_Soaring = 104;
        public const uint Entity_ST_IsStealth = 105;
        public const uint Entity_ST_PKProtect = 106;
        public const uint Entity_ST_Scale = 21;
        public const uint Entity_ST_safetyZone = 108;
        public const uint Entity_ST_Courage_CountDown = 109;
    }
}
