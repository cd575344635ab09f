/*
 * Client-side combat helper that picks attack targets for auto fight and skills, checks whether a
 * skill may be cast on a target, and gathers AOE secondary targets with 2D shape tests. It also
 * checks duel eligibility, shows duel and double-mount invitations, applies energy costs and
 * decodes attack-result bit flags. Target picking runs GetAttackableTarget, then GetMostHateTarget
 * or GetNearestAttackTarget, then per-list scans filtered through IsHangUpMainTarget,
 * IsCanBeAttackMainTarget, IsTargetValid, AttackConditionCheck and CheckCampKill. Many checks
 * write a localized reason into the shared static m_sysCheckMsg, so the last failing check's text
 * is what callers read. The static constructor loads search radii and the energy-save factor from
 * global setup before any member is used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Locale;
using Guild;
using PelnoTra.PlayerBT;
using Database;
using Network.Messages;
using Network;
using UniScene;
using Sector = Common.Math2d.Sector;
using Circle = Common.Math2d.Circle;
using Obb = Common.Math2d.Obb;

namespace PelnoTra
{
    public static class CombatUtil
    {
        /// <summary>
        /// Each mask is 1 shifted left by the matching AttackResultType value, so masks can be ORed
        /// and tested with CheckAttackResultMask. For example Crit = 1&lt;&lt;3 = 8 and Block =
        /// 1&lt;&lt;5 = 32. PKProctect and Treatment have types but no mask here.
        /// </summary>
        public enum AttackResultMask : int
        {
            Invincible = (1<<(int)AttackResultType.Invincible),
            Parry = (1<<(int)AttackResultType.Parry),
            Dodge = (1<<(int)AttackResultType.Dodge),
            Crit = (1<<(int)AttackResultType.Crit),
            Hit = (1<<(int)AttackResultType.Hit),
            Block = (1<<(int)AttackResultType.Block),
        }

        /// <summary>
        /// Bit positions inside an attack-result flags word. _Begin shares 0 with Invincible, and
        /// _End = 8 matches the eight entries that ParseAttackResultFlags produces.
        /// </summary>
        public enum AttackResultType : int
        {
			_Begin = 0,
            Invincible = 0,
            Parry = 1,
            Dodge = 2,
            Crit = 3,
            Hit = 4,
            Block = 5,
            PKProctect = 6,
            Treatment = 7,
			_End = 8,
		}

        /// <summary>
        /// Field default used until the static constructor runs. The constructor also restores it
        /// when config reports 0.
        /// </summary>
        private static float m_searchRadiusOfMonster = 10.0f;
        public static float searchRadiusOfMonster
        {
            get { return m_searchRadiusOfMonster; }
        }

        /// <summary>
        /// Radius read from the "playertof" setup key; 40 is kept when the config value is 0.
        /// </summary>
        private static float m_atuoFightOverRadius = 40.0f;
        public static float atuoFightOverRadius
        {
            get { return m_atuoFightOverRadius; }
        }

        /// <summary>
        /// Scales the EnergySave battle prop inside CostActualEnergy. It has no fallback, so a
        /// config value of 0 leaves the divisor at 1 and energy save has no effect.
        /// </summary>
        private static float engsavefactor;

        private static float m_searchRadiusOfHatred = 4.0f;
        /// <summary>
        /// Squared once at type initialisation (4 → 16), so GetAttackableTarget can compare it with
        /// a squared distance and skip a square root.
        /// </summary>
        private static float m_searchRadiusSqOfHatred = m_searchRadiusOfHatred * m_searchRadiusOfHatred;

        /// <summary>
        /// Together with the half angle below, this defines the 5-unit, 60°-wide cone in front of
        /// the searcher that GetNearstAttackTargetFromDirction uses.
        /// </summary>
        private static float m_searchDirRadius = 5.0f;
        private static float m_searchDirHalfAngleRad = 30.0f * Mathf.Deg2Rad;

        /// <summary>
        /// Shared reason text for the latest failed check. It is cleared by GetNearestAttackTarget,
        /// CanUserUseSkill, ClearCombatMsg and SendCombatMsg, and overwritten by most checks, so
        /// later writes replace earlier ones.
        /// </summary>
        private static string m_sysCheckMsg = "";
        public static string sysCheckMsg
        {
            get { return m_sysCheckMsg; }
        }

		/// <summary>
		/// A config value of exactly 0.0 counts as unset for the two radii, which then keep their
		/// defaults.
		/// </summary>
		static CombatUtil(){
            m_searchRadiusOfMonster = Database.Cfgglobalsetup.GetFloat("search_radius");
            if (m_searchRadiusOfMonster == 0.0f){
                m_searchRadiusOfMonster = 10.0f;
            }
            m_atuoFightOverRadius = Database.Cfgglobalsetup.GetFloat("playertof");
            if (m_atuoFightOverRadius == 0.0f)
            {
                m_atuoFightOverRadius = 40.0f;
            }
            engsavefactor = Database.Cfgglobalsetup.GetFloat("engsavefactor");
        }
		
        /// <summary>
        /// Picks one target around center. Assist skills return MatchAssistantSkillTarget directly.
        /// Otherwise players are searched first when the blackboard prefers players and this is not
        /// a mission search, then monsters (filtered by monstertype, 0 = any), then players again
        /// unless it is a mission search. When nothing is found, the attack_noMonster text is left
        /// in sysCheckMsg.
        /// </summary>
        public static Character GetNearestAttackTarget(Character center, UInt32 skillID = 0, int monstertype = 0, bool targetForMission = false, float radius=float.MaxValue) {
            Character result = null;
            // Cleared so that a reason left by an earlier call cannot be mistaken for this
            // search's result.
            m_sysCheckMsg = string.Empty;

            if (center != null){
                // The assist path returns early, even with null, so it never sets the
                // attack_noMonster message below.
                if (Singleton<SkillManager>.Instance.IsAssistSkill(skillID)){
                    result = MatchAssistantSkillTarget(skillID,center);
                    return result;
                }

                // float.MaxValue works as a "not given" sentinel and is replaced by the configured
                // monster search radius.
                if (radius == float.MaxValue){
                    radius = searchRadiusOfMonster;
                }

                bool attackPlayerPriority = LPersistentData.backboard.attackPlayerPriority;
                SkillProtoClient skillProto = Singleton<SkillManager>.Instance.GetSkillProto(skillID);
                // True unless the skill proto exists and is MainhandHplost. True selects the
                // nearest-target search (cone first, then distance). False selects
                // GetRandomAttackTarget, which takes the first qualifying entity in list order. A
                // skillID of 0 has no proto and therefore takes the nearest-target path.
                bool isHpLowst = ((skillProto == null) || (skillProto.m_skillType != SkillType.MainhandHplost));
                EntityContainer entities = center.scene.entities;

                if (attackPlayerPriority && !targetForMission) {
                    if(isHpLowst) {
                        result = GetNearestAttackTarget(center.scene.entities.listPlayer, center,skillID, 0, radius);
                    }
                    else {
                        result = GetRandomAttackTarget(entities.listPlayer, center, skillID, 0, radius);
                    }
                }

               // The monster search and its player fallback need center.props. Without props, only
               // the player-priority result above can be returned.
               if ((result == null) && (center.props != null)){
                    if (isHpLowst) {
                        result = GetNearestAttackTarget(entities.listMonster, center,skillID, monstertype, radius);
                        // Mission searches never fall back to players, so a mission with no
                        // matching monster yields null.
                        if ((result == null) && !targetForMission){
                            result = GetNearestAttackTarget(entities.listPlayer, center,skillID, 0, radius);
                        }
                    }
                    else {
                        result = GetRandomAttackTarget(entities.listMonster, center, skillID, monstertype, radius);
                        if ((result == null) && !targetForMission){
                            result = GetRandomAttackTarget(entities.listPlayer, center, skillID, 0, radius);
                        }
                    }
				}
			}

            if (result == null) {
                m_sysCheckMsg = Locale.TextManager.GetText_S(TextDef.attack_noMonster);
            }

            return result;
        }

		/// <summary>
		/// Runs the facing-cone search and, only if it finds nothing, the plain distance search
		/// over the same list with the same filters.
		/// </summary>
		private static Character GetHpLowestAttackTarget<T>(List<T> entities, Character center, UInt32 skillID, int monstertype = 0, float radius=float.MaxValue) where T : Character {
            Character target = GetNearstAttackTargetFromDirction(entities, center, skillID, monstertype, radius);
            if (target == null){
                target = GetNearestAttackTargetFromDistance(entities, center, skillID, monstertype, radius);
			}

            return target;
        }

        /// <summary>
        /// Two-stage search: a target inside the cone in front of center wins even when another
        /// target behind is closer. For example, a monster 4 units ahead inside the cone beats one
        /// 2 units behind.
        /// </summary>
        private static Character GetNearestAttackTarget<T>(List<T> entities, Character center, UInt32 skillID, int monstertype = 0, float radius=float.MaxValue) where T : Character
        {
            Character target = GetNearstAttackTargetFromDirction(entities, center, skillID, monstertype, radius);
            if (target == null)
            {
                target = GetNearestAttackTargetFromDistance(entities, center, skillID, monstertype, radius);
            }

            return target;
        }

        /// <summary>
        /// Linear scan that keeps the entity with the smallest squared 2D distance below radius².
        /// It skips local entities and any that fail IsHangUpMainTarget. On equal distances the
        /// earlier entity is kept, because the comparison uses &gt;=. If radius is left at
        /// float.MaxValue, its square overflows to infinity and the distance limit no longer
        /// applies.
        /// </summary>
        private static Character GetNearestAttackTargetFromDistance<T>(List<T> entities, Character center, UInt32 skillID, int monstertype = 0, float radius=float.MaxValue) where T : Character
        {
            if ((center == null) || (center.scene == null) || (center.transform == null))
                return null;

            Character target = null;
            float minDistanceSq = float.MaxValue;
            float searchRadiusSq = radius * radius;

            for (int count = 0; count < entities.Count; ++count)
            {
                T entity = entities[count];
                if (entity.IsLocal() || !IsHangUpMainTarget(center, entity, skillID))
                    continue;

                float distanceSq = entity.GetSqrDistance2d(center.position2d);
                // Example with radius 10, so searchRadiusSq is 100: an entity at distance 9 (81)
                // is accepted, while one at exactly 10 (100) is rejected.
                if (distanceSq >= minDistanceSq || distanceSq >= searchRadiusSq)
                    continue;

                // The monster-id filter runs after the cheaper distance check. Non-monster
                // entities are never filtered by monstertype.
                if (entity is Monster)
                {
                    Monster monster = entity as Monster;
                    if (monstertype != 0 && monster.id != monstertype)
                        continue;
                }

                minDistanceSq = distanceSq;
                target = entity;
            }

            return target;
        }

        /// <summary>
        /// Returns the first entity in list order that is non-local, passes IsHangUpMainTarget,
        /// lies inside radius and matches monstertype. Nothing here is randomised, so the result
        /// depends only on the order of the entity list.
        /// </summary>
        private static Character GetRandomAttackTarget<T>(List<T> entities, Character center, UInt32 skillID, int monstertype = 0, float radius=float.MaxValue) where T : Character
        {
            if ((center == null) || (center.scene == null) || (center.transform == null))
                return null;

            Character target = null;
            float searchRadiusSq = radius * radius;
            for (int count = 0; count < entities.Count; ++count)
            {
                T entity = entities[count];
                if (entity.IsLocal() || !IsHangUpMainTarget(center, entity, skillID))
                    continue;

                float distanceSq = entity.GetSqrDistance2d(center.position2d);
                if (distanceSq >= searchRadiusSq)
                {
                    continue;
                }

                if (entity is Monster)
                {
                    Monster monster = entity as Monster;
                    if (monstertype != 0 && monster.id != monstertype)
                        continue;
                }

                target = entity;
                break;
            }
            return target;
        }

        /// <summary>
        /// Nearest-target search restricted to a sector of radius m_searchDirRadius around the
        /// center's facing direction. Each candidate's body circle has a radius of at least 1, so
        /// very thin bodies near the cone edge still register. The radius² limit and the monster
        /// filter apply as in the plain distance search.
        /// </summary>
        private static Character GetNearstAttackTargetFromDirction<T>(List<T> entities, Character center, UInt32 skillID, int monstertype = 0, float radius=float.MaxValue) where T : Character
        {
            if ((center == null) || (center.scene == null) || (center.transform == null))
                return null;

            Character target = null;
            float minDistanceSq = float.MaxValue;
            float searchRadiusSq = radius * radius;
            Sector searchSector = new Sector(center.position2d, m_searchDirRadius, center.GetFacingDirection2d(), m_searchDirHalfAngleRad);

            for (int count = 0; count < entities.Count; ++count)
            {
                T entity = entities[count];
                if (entity.IsLocal() || !IsHangUpMainTarget(center, entity,skillID))
                    continue;

                float distanceSq = entity.GetSqrDistance2d(center.position2d);
                // The distance reject comes before building the circle and running the sector
                // test, so the shape test only runs for candidates that could improve the current
                // best.
                if (distanceSq >= minDistanceSq || distanceSq >= searchRadiusSq)
                    continue;

                Circle targetCircle = new Circle(entity.position2d, Mathf.Max(entity.logicBodyRadius, 1.0f));
                if (!Common.Math2d.CollisionTest(ref searchSector, ref targetCircle))
                    continue;

                if (entity is Monster)
                {
                    Monster monster = entity as Monster;
                    if (monstertype != 0 && monster.id != monstertype)
                        continue;
                }

                minDistanceSq = distanceSq;
                target = entity;
            }

            return target;
        }

        /// <summary>
        /// Prefers the user's top-hatred target. When both transforms exist, that target is dropped
        /// if it is 4 units or more away (squared distance 16 or more), or if it fails either the
        /// main-target check or the hang-up check. Otherwise the nearest search runs with no
        /// monster filter and no mission restriction. Example: a hate target at distance 5 gives 25
        /// ≥ 16, so the nearest search is used instead.
        /// </summary>
        public static Character GetAttackableTarget(Character user,UInt32 skillID,float radius = float.MaxValue)
        {
            Character target = GetMostHateTarget(user);
            if ((target != null) && (target.transform != null) && (user.transform != null))
            {
                Vector2 hatePosition = target.position2d;
                if ((m_searchRadiusSqOfHatred <= (hatePosition - user.position2d).sqrMagnitude) ||
                    !IsMainTargetValid(user, skillID, target) || 
                    !IsHangUpMainTarget(user, target))
                {
                    target = null;
                }
            }
            if (target == null)
            {
                target = GetNearestAttackTarget(user,skillID,0,false,radius);
            }

            return target;
        }

        /// <summary>
        /// Replays a skill for a character from a GS2U_UseSkillToObject message. The skill is
        /// created with the message's id and serial and queued in the user's skillCache with the
        /// target codes and time. An EnCache result of 0 stops the replay. The first target code is
        /// resolved in the user's scene as the bound target, which may be null. Unlike
        /// SendTriggerSkill, no SendRequest is issued.
        /// </summary>
        public static void HandleTriggerAndCallSkillNotLocal(GS2U_UseSkillToObject msg, Character user)
        {
            if ((msg == null) || (user == null) || user.scene == null)
            {
                return;
            }

            Skill skill = SkillFactory.Create(msg.m_skillId, msg.m_serial);
            if (skill == null)
            {
                return;
            }

            // Binding and OnCreate run only after the cache accepts the skill, so a rejected skill
            // never reaches its creation hooks.
            if (user.skillCache.EnCache(skill,msg.m_targetCodeList,msg.m_time)==0)
            {
                return;
            }

            Character skillUserTarget = null;
            if ((msg.m_targetCodeList != null) && (msg.m_targetCodeList.Count != 0))
            {
                UInt64 skiiUserTargetCode = msg.m_targetCodeList[0];
                skillUserTarget = user.scene.FindEntity(skiiUserTargetCode) as Character;
            }

            skill.BindObject(user, skillUserTarget,true);
            skill.OnCreate();
        }

        /// <summary>
        /// Starts a trigger skill for the local user. When targetcode resolves to a character, only
        /// TriggerTarget values other than 0 and 2 proceed, and only if that character has a model
        /// and is not dead or asleep. When it does not resolve, only TriggerTarget 0 or 2 proceed,
        /// using GetAttackableTarget. Any other combination does nothing.
        /// </summary>
        public static void SendTriggerSkill(Character user, UInt32 skillID, UInt64 targetcode) {

            if ((user == null) || !user.IsLocal() || (skillID == 0))
            {
                return;
            }

            List<Character> targetList = null;
            SkillProtoClient skillProto = Singleton<SkillManager>.Instance.GetSkillProto(skillID);
            Character targetCharacter = user.scene.Find<Character>(targetcode);

            if (skillProto != null)
            {
                if (targetCharacter != null)
                {
                    if (skillProto.m_baseData.TriggerTarget != 2 && skillProto.m_baseData.TriggerTarget != 0 && targetCharacter.model != null && !targetCharacter.IsDeadOrSleep())
                    {
                        targetList = MatchSkillTarget(user, skillID, targetCharacter);
                    }
                }
                else
                {
                    if (skillProto.m_baseData.TriggerTarget == 2 || skillProto.m_baseData.TriggerTarget == 0 )
                    {
                        Character skillMainlyTarget = null;
                        skillMainlyTarget = GetAttackableTarget(user,skillID);
                        targetList = MatchSkillTarget(user, skillID, skillMainlyTarget);
                    }
                }

                // MatchSkillTarget puts the main target first whenever one exists, so
                // targetList[0] is the one checked by CanUserUseSkill and bound to the skill.
                if ((targetList != null) && (targetList.Count > 0))
                {
                    if (CanUserUseSkill(user,targetList[0],skillID))
                    {
                        // Serial 0 is used for locally started skills, in contrast with the
                        // server-supplied serial in HandleTriggerAndCallSkillNotLocal.
                        Skill skill = SkillFactory.Create(skillID, 0);
                        if (skill != null)
                        {
                            List<UInt64> codeList = new List<ulong>();
                            for (int i = 0; i < targetList.Count; i++)
                            {
                                codeList.Add(targetList[i].code);
                            }

                            // Caching with time 0 must succeed before binding; otherwise no
                            // request is sent.
                            if(user.skillCache.EnCache(skill,codeList,0) == 0)
                            {
                                return;
                            }

                            skill.BindObject(user, targetList[0],true);
                            skill.OnCreate();
                            skill.SendRequest();
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Only local users have a hatred table consulted here. The top hatred code is looked up in
        /// the user's scene, and null comes back when no such character exists.
        /// </summary>
        public static Character GetMostHateTarget(Character user)
        {
            Character target = null;

            if ((user != null) && user.IsLocal())
            {
                UInt64 hateCodeUint = user.props.GetTopHatredObject();
                target = user.scene.Find<Character>(hateCodeUint);
            }

            return target;
        }

        /// <summary>
        /// Only AOE skills (m_isAoe other than AOENone) search the scene's full character list.
        /// Non-AOE skills and unknown protos return null, so no secondary targets are added.
        /// </summary>
        private static List<Character> MatchSecondlyTargetList(Character user, Character mainlyTarget, UInt32 skillID)
        {
            SkillProtoClient skillProto = Singleton<SkillManager>.Instance.GetSkillProto(skillID);
            if ((skillProto != null) && (skillProto.m_isAoe != AOEType.AOENone))
            {
                List<Character> entities = user.scene.entities.listCharacter;
                return GetSecondlyTargetList(entities, user, mainlyTarget, skillID);
            }

            return null;
        }

        /// <summary>
        /// Returns null only for a null user or a skillID of 0. Otherwise the list may be empty. An
        /// invalid main target is replaced by GetAttackableTarget, and a null main target stays
        /// null for non-lock skills because IsMainTargetValid accepts it. The main target is added
        /// first. Secondary targets exclude it, because it is passed on as the
        /// CannotRepeatCharacter.
        /// </summary>
        public static List<Character> MatchSkillTarget(Character user,UInt32 skillID,Character mainTarget)
        {

            if(user == null || skillID == 0)
            {
                return null;
            }

            List<Character> targetList = new List<Character>();

            if (!IsMainTargetValid(user, skillID, mainTarget))
            {
                // The replacement may itself be null. Shape searches that need a main target then
                // add nothing.
                mainTarget = GetAttackableTarget(user, skillID);
            }

            if (mainTarget != null)
            {
                targetList.Add(mainTarget);
            }

            List<Character> secondTarget = MatchSecondlyTargetList(user, mainTarget, skillID);
            if (secondTarget != null)
            {
                targetList.AddRange(secondTarget);
            }

            return targetList;
        }

        /// <summary>
        /// A supplied target that passes the assist check is kept. Otherwise OwnerPetSelf skills
        /// used by the local player pick the first SkillPet in petList, which is null if there is
        /// none. HostSearch skills used by a pet pick its host, and every other case targets the
        /// user itself. The two calls shown here pass no target, so they always take the fallback
        /// branches.
        /// </summary>
        private static Character MatchAssistantSkillTarget(UInt32 skillID,Character user,Character target = null)
        {
            SkillProtoClient skillDef = Singleton<SkillManager>.Instance.GetSkillProto(skillID);

            if ((user == null) || (skillDef == null))
            {
                target = null;
                return target;
            }

            if ((target != null) && assientAoeSkillConditionCheck(user, target, skillDef, null))
            {
                return target;
            }
            target = null;

            if ((skillDef.m_targetSearchType == TargetSearchType.OwnerPetSelf) && user.IsLocalPlayer() && user.petList != null && user.petList.Count > 0)
            {
                for (int index = 0; index < user.petList.Count; index++)
                {
                    if (user.petList[index].petType == PetType.SkillPet)
                    {
                        target = user.petList[index];
                        break;
                    }
                }
            }
            else if (skillDef.m_targetSearchType == TargetSearchType.HostSearch && user is Pet)
            {
                target = (user as Pet).hostEntity;
            }
            else
            {
                target = user;
            }

            return target;
        }

        /// <summary>
        /// A null user or an Npc target is rejected. A null target is accepted for non-lock skills.
        /// For assist skills the target must equal the automatically chosen assist target.
        /// Otherwise the target must exist, be non-local and pass IsCanBeAttackMainTarget. Example:
        /// a lock skill with a null target reaches the last line and returns false.
        /// </summary>
        public static bool IsMainTargetValid(Character skillUser, UInt32 skillID,Character mainTarget)
        {
            if ((skillUser == null) || ((mainTarget != null) && (mainTarget is Npc)))
            {
                return false;
            }

            if ((mainTarget == null) && !Singleton<SkillManager>.Instance.IsLockSkill(skillID)){
               return true;
            }

            if (Singleton<SkillManager>.Instance.IsAssistSkill(skillID)){
                return (mainTarget == MatchAssistantSkillTarget(skillID,skillUser));
            }

            return (mainTarget != null) && !mainTarget.IsLocal() && IsCanBeAttackMainTarget(skillUser, mainTarget, skillID);
        }

        /// <summary>
        /// Adds a transform presence check in front of IsCanBeAttackMainTarget for candidates from
        /// the hang-up (auto fight) scans.
        /// </summary>
        private static bool IsHangUpMainTarget(Character user, Character target,UInt32 skillID = 0)
        {
           return ((target != null) && (target.transform != null) && IsCanBeAttackMainTarget(user, target, skillID));
        }

        /// <summary>
        /// Without a skill, the generic main-target attack check applies; with one, IsTargetValid
        /// applies. When the user is a pet, the target must also be within 32 units of the pet's
        /// host, so a target 33 units from the host fails. A pet with no host fails too. The final
        /// expression also requires the user's scene navigator and both transforms, and for skills
        /// the path check in MainTagertCheckGoDirect.
        /// </summary>
        private static bool IsCanBeAttackMainTarget(Character user, Character target, UInt32 skillID = 0)
        {
            bool canAttackable = false;
            if (skillID == 0){
                 canAttackable = AttackConditionCheck(user,target,null,true);
            }
            else{
                 canAttackable = IsTargetValid(user, target, skillID, true, null);
            }

            if (user is Pet)
            {
                Pet pet = user as Pet;
                int weight = 32;
                PetState pkFlag = user.props.petAttackState;
                if (pkFlag == PetState.PetAttackMonster)
                {
                   weight = 32;
                }
                canAttackable = canAttackable && CheckDistanceValid(pet.hostEntity, target, weight);
            }

            return ((canAttackable && user != null && user.scene != null && user.scene.navigator != null &&  (user.transform != null) &&(target != null) && (target.transform != null) &&
                (skillID == 0 || MainTagertCheckGoDirect(target, skillID, user))));
        }

        /// <summary>
        /// Secondary targets use the non-main rules, which skip the countdown and safety-zone
        /// tests. The main target is excluded, and CheckGoDirect requires a straight path for catch
        /// or sprint skills.
        /// </summary>
        private static bool IsSecondTargetValid(Character target, UInt32 skillID, Character skillUser, Character mainTarget = null)
        {
            return IsTargetValid(skillUser, target, skillID, false, mainTarget) && CheckGoDirect(target, skillID, skillUser, mainTarget);
        }

        /// <summary>
        /// Computes the skill reach at 80% plus the target's body radius. Only a target inside that
        /// reach is path-checked; a target outside it passes this step. Example: Ranger 10,
        /// AoeRange 0 and a generic search type give 8, plus body radius 1 gives 9, so a target at
        /// 8.5 is path-checked and one at 12 passes. Null inputs or skillID 0 fail.
        /// </summary>
        private static bool MainTagertCheckGoDirect(Character mainTarget, UInt32 skillID, Character skillUser)
        {
            bool checkPass = false;
            if ((mainTarget != null) && (skillID != 0) && (skillUser != null))
            {
                float reslut = 0;
                if (CalculationSkillRange(skillID, mainTarget, 0.8f, out reslut) && CheckDistanceValid(skillUser, mainTarget, reslut))
                {
                    checkPass = CheckGoDirect(mainTarget, skillID, skillUser, null);
                }
                else
                {
                    checkPass = true;
                }
            }

            return checkPass;
        }

        /// <summary>
        /// Returns false only when the skill proto is missing. SelfCentEllipe uses AoeRange;
        /// TriangleSelf, TriangleParner, IRectangleSelf and EllipsePartner use Ranger; all other
        /// types use Ranger + AoeRange. Each is multiplied by factor. A zero result becomes
        /// float.MaxValue, meaning unlimited, and then no body radius is added.
        /// </summary>
        public static bool CalculationSkillRange(UInt32 skillID,Character skillMainlyTarget,float factor, out float reslut)
        {
            bool bFlags = false;
            reslut = 0;
            SkillProtoClient skillProto = Singleton<SkillManager>.Instance.GetSkillProto(skillID);
            if (skillProto != null)
            {
                float distanceLimit = 0;

                if (skillProto.m_targetSearchType == TargetSearchType.SelfCentEllipe)
                {

                   distanceLimit = skillProto.m_baseData.AoeRange*factor;
                }
                else if ((skillProto.m_targetSearchType == TargetSearchType.SelfCentEllipe)  || (skillProto.m_targetSearchType == TargetSearchType.TriangleSelf)
                    || (skillProto.m_targetSearchType == TargetSearchType.TriangleParner) || (skillProto.m_targetSearchType == TargetSearchType.IRectangleSelf)
                    || (skillProto.m_targetSearchType == TargetSearchType.EllipsePartner))
                {
                    distanceLimit = skillProto.m_baseData.Ranger* factor;
                }
                else
                {
                    distanceLimit = (skillProto.m_baseData.Ranger + skillProto.m_baseData.AoeRange)*factor;
                }

                if (distanceLimit == 0)
                {
                     distanceLimit = float.MaxValue;
                }
                else if (skillMainlyTarget != null)
                {
                   // Adding the target's body radius measures reach to the target's edge rather
                   // than its center.
                   distanceLimit = distanceLimit + skillMainlyTarget.logicBodyRadius;
                }

                reslut = distanceLimit;
                bFlags = true;

            }

            return bFlags;
        }

        /// <summary>
        /// IsHaveCatchOrSprintEffect returning 0 passes without a path query. A result of 1 with a
        /// positioned user needs a straight navigator path from user to target. Any other non-zero
        /// result, or 1 without a user transform, needs a straight path from the main target to the
        /// target. With neither available the check fails. A null target or skillID 0 fails.
        /// </summary>
        private static bool CheckGoDirect(Character target, UInt32 skillID,Character skillUser = null,Character mainTarget = null)
        {
            bool goDirOk = false;

            if ((target != null) && (target.transform != null) && (target.scene != null) && (skillID != 0))
            {

                uint reslutBlocked = Singleton<SkillManager>.Instance.IsHaveCatchOrSprintEffect(skillID);
                if (reslutBlocked > 0)
                {
                    if ((reslutBlocked == 1) && (skillUser != null) && (skillUser.transform != null))
                    {
                        goDirOk = target.scene.navigator.CanGoDirect(skillUser.position2d, target.position2d);
                    }
                    else if ((mainTarget != null) && (mainTarget.transform != null))
                    {
                        goDirOk = target.scene.navigator.CanGoDirect(mainTarget.position2d, target.position2d);
                    }
                }
                else
                {
                    goDirOk = true;
                }
            }

            return goDirOk;
        }

        /// <summary>
        /// Null inputs, a missing proto and Npc targets fail. Assist skills use the friendly rules.
        /// Attack skills first enforce the proto's target type, so TargetTypePlayer needs a Player
        /// and TargetTypeMonster needs a Monster, and then apply AttackConditionCheck.
        /// </summary>
        private static bool IsTargetValid(Character user, Character target, UInt32 skillID, bool isMainTarget, Character CannotRepeatCharacter = null)
        {
            bool result = false;
            SkillProtoClient skillDef = Singleton<SkillManager>.Instance.GetSkillProto(skillID);
            if ((target == null) || (user == null) || (skillDef == null))
            {
                return result;
            }

            if (target is Npc)
            {
                return result;
            }

            if (Singleton<SkillManager>.Instance.IsAssistSkill(skillID))
            {
                result = assientAoeSkillConditionCheck(user, target, skillDef, CannotRepeatCharacter);
            }
            else
            {
                if (((skillDef.m_targetType == TargetType.TargetTypePlayer) && !(target is Player)) ||
                    ((skillDef.m_targetType == TargetType.TargetTypeMonster) && !(target is Monster)))
                {
                    return result;
                }

                if (AttackConditionCheck(user, target, CannotRepeatCharacter, isMainTarget))
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// The target must not be dead or asleep and must not be the excluded character. TeamSearch
        /// accepts only local entities. FriendSearch accepts local entities, or teammates,
        /// same-battle-camp characters and guild-PVP guild members who also pass the duel camp
        /// check. OwnerPetSelf accepts only a local SkillPet. Any other search type fails.
        /// </summary>
        private static bool assientAoeSkillConditionCheck(Character user, Character target, SkillProtoClient skillDef, Character CannotRepeatCharacter)
        {
            bool conditionPass = false;
            if (!target.IsDeadOrSleep() && (target != CannotRepeatCharacter))
            {
                if ((skillDef.m_targetSearchType == TargetSearchType.TeamSearch) && (target.IsLocal()))
                {
                    conditionPass = true;
                }
                else if (skillDef.m_targetSearchType == TargetSearchType.FriendSearch)
                {
                    if (target.IsLocal() || ((CheckIsTeammate(target) ||
                        CheckAssientAoeSkillCamp(target.scene.GetLocalPlayer(), target) ||
                        CheckAssientAssociationInPanles(user, target)) && CheckDuelPanles(user,target))) 
                    {
                        conditionPass = true;
                    }
                }
                else if (skillDef.m_targetSearchType == TargetSearchType.OwnerPetSelf)
                {
                    if (target.IsLocal())
                    {
                        Pet pet = target as Pet;
                        if ((pet != null) && (pet.petType == PetType.SkillPet))
                        {
                            conditionPass = true;
                        }
                    }
                }
            }

            return conditionPass;
        }

        private static bool CheckDuelPanles(Character user, Character target)
        {
            // Passes when the target is not in a duel or shares the user's Camp base prop. Any
            // missing props fail.
            return (user != null) && (target != null) && (target.props != null) && (user.props != null) && (!target.props.IsInDuel || (target.props.GetBaseProp<int>(RolebaseAttribute.Camp) == user.props.GetBaseProp<int>(RolebaseAttribute.Camp)));
        }

        /// <summary>
        /// Passes only when the user's PK mode is GuildMode, the two share a guild (pets counted as
        /// their hosts) and the user is in guild PVP.
        /// </summary>
        private static bool CheckAssientAssociationInPanles(Character user, Character target)
        {
            bool conditionPass = false;

            if (user != null && user.props != null)
            {
                PKFlag pkMode = (PKFlag)user.props.GetBaseProp<int>(RolebaseAttribute.PKMode);
                conditionPass = (pkMode == PKFlag.GuildMode) && IsInAssociation(user, target) && user.props.IsInGuildPVP;
            }

            return conditionPass;
        }

        /// <summary>
        /// Base visibility rules, the exclusion and the camp and PK rules apply to every target.
        /// Main targets must also not be in the courage countdown state, which sets
        /// skill_pkProtectShow. A Player user inside a safety zone cannot attack players or pets,
        /// and no one can attack a target that is inside a safety zone. Only the countdown case
        /// writes a message in that block.
        /// </summary>
        private static bool AttackConditionCheck(Character user, Character target, Character CannotRepeatCharacter, bool isMainTarget = false)
        {
            bool conditionPass = false;
            if (target != null && target.scene != null)
            {
                conditionPass = attackPlayerBaseConditionCheck(target) &&(target != CannotRepeatCharacter) &&CheckCampKill(user, target);
                if (isMainTarget)
                {
                    if(conditionPass){
                        bool isInCountDown = target.pfsm.IsExistState(EntityFSMDefine.Entity_ST_Courage_CountDown);
                        if (isInCountDown)
                        {
                            m_sysCheckMsg = Locale.TextManager.GetText_S(Locale.TextDef.skill_pkProtectShow);
                        }

                        bool user_state = (user is Player)
                                          && user.pfsm.IsExistState(EntityFSMDefine.Entity_ST_safetyZone)
                                          && (target is Player || target is Pet);
                        bool target_state = target.pfsm.IsExistState(EntityFSMDefine.Entity_ST_safetyZone);
                        conditionPass = conditionPass && !isInCountDown && !(user_state || target_state);
                    }
                }
            }

            return conditionPass;
        }

        /// <summary>
        /// Requires a model, a living and awake target and an fsm. A stunned target sets
        /// attack_blur and fails; stealthed, Npc and local targets also fail. The stun message is
        /// written before the other rejections, so it can remain even when stealth would also have
        /// failed the target.
        /// </summary>
        private static bool attackPlayerBaseConditionCheck(Character target)
        {
            if (target != null && target.model != null && !target.IsDeadOrSleep() && target.fsm != null)
            {
                bool targetIsDiZZ = target.pfsm.IsExistState(EntityFSMDefine.Entity_ST_Stun);
                if (targetIsDiZZ)
                {
                    m_sysCheckMsg = Locale.TextManager.GetText_S(Locale.TextDef.attack_blur);
                }

                bool targetIsHide = target.pfsm.IsExistState(EntityFSMDefine.Entity_ST_IsStealth);
                return  !targetIsHide && !targetIsDiZZ && !(target is Npc) && !target.IsLocal();
            }

            return false;
        }

        /// <summary>
        /// Pets are replaced by their host codes on both sides before GuildManager compares guilds,
        /// so a pet shares its host's guild. Neither argument is null-checked, so callers must pass
        /// real characters.
        /// </summary>
        public static bool IsInAssociation(Character owner, Character target)
        {
            ulong targetCode = target.code;
            ulong ownerCode = owner.code;
            
            Pet petTarget = target as Pet;
            if (petTarget != null)
            {
                targetCode = petTarget.hostCode;
            }

            Pet petOwner = owner as Pet;
            if (petOwner != null)
            {
                ownerCode = petOwner.hostCode;
            }

            return Singleton<GuildManager>.Instance.IsInSameGuild(ownerCode, targetCode);
        }

        /// <summary>
        /// A pet target is judged by its host, and a hostless pet fails. Passes only when the local
        /// player and the target are both CampRedBattle or both CampBlueBattle. Equal camps of any
        /// other kind do not pass.
        /// </summary>
        private static bool CheckAssientAoeSkillCamp(LocalPlayer owner, Character target)
        {
            bool conditionPass = false;
            if (owner != null && target != null && !(target is Npc))
            {
                Pet pet = target as Pet;
                if (pet != null)
                {
                    if (pet.hostEntity != null)
                    {
                        target = pet.hostEntity;
                    }
                    else
                    {
                        return conditionPass;
                    }
                }
                Camp campMain = (Camp)owner.props.GetBaseProp<int>(RolebaseAttribute.Camp);
                Camp campOrder = (Camp)target.props.GetBaseProp<int>(RolebaseAttribute.Camp);
                
                if (campMain == Camp.CampRedBattle && campOrder == Camp.CampRedBattle || campMain == Camp.CampBlueBattle && campOrder == Camp.CampBlueBattle)
                {
                    conditionPass = true;
                }
            }

            return conditionPass;
        }

        /// <summary>
        /// Decides whether owner may attack target and records why not. Red camp may attack Blue or
        /// MonsterEnemies, and Blue may attack Red or MonsterEnemies; anything else gets
        /// attack_campWrong. All other camps follow the duel, PK and monster rules below. Targets
        /// that are neither remote players, pets nor monsters fail without a message.
        /// </summary>
        public static bool CheckCampKill(Character owner, Character target)
        {
            bool conditionPass = false;
            if (owner != null && owner.props != null && target != null && !(target is Npc))
            {
                Camp campMain = (Camp)owner.props.GetBaseProp<int>(RolebaseAttribute.Camp);
                Camp campOrder = (Camp)target.props.GetBaseProp<int>(RolebaseAttribute.Camp);
                if (campMain == Camp.CampRedBattle)
                {
                    if (campOrder == Camp.CampBlueBattle || campOrder == Camp.CampMonsterEnemies)
                    {
                        conditionPass = true;
                    }
                    else
                    {
                        m_sysCheckMsg = Locale.TextManager.GetText_S(Locale.TextDef.attack_campWrong);
                    }
                }
                else if (campMain == Camp.CampBlueBattle)
                {
                    if (campOrder == Camp.CampRedBattle || campOrder == Camp.CampMonsterEnemies)
                    {
                        conditionPass = true;
                    }
                    else
                    {
                        m_sysCheckMsg = Locale.TextManager.GetText_S(Locale.TextDef.attack_campWrong);
                    }
                }
                else
                {
                    // An owner in a duel panel clears the message but still returns false from
                    // this branch.
                    if (owner.props.IsInDuelPanles())
                    {
                        m_sysCheckMsg = string.Empty;
                    }
                    else if (target is RemotePlayer || target is Pet)
                    {
                        // Teammates, with pets counted as their hosts, cannot be attacked and get
                        // skill_attackFriend.
                        if (!CheckIsTeammate(target))
                        {
                            // The PK rules below apply only on maps where IsMapCanKill is true;
                            // elsewhere attack_in_peaceMap is set.
                            if (IsMapCanKill())
                            {
                                PKFlag pkMode = (PKFlag)owner.props.GetBaseProp<int>(RolebaseAttribute.PKMode);
                                // Counter-attack permission overrides the PK mode, so the target
                                // can be hit back in any mode.
                                if (IsInCounterAttack(owner, target))
                                {
                                    return true;
                                }

                                // Targets in the PKProtect state may be attacked unless the owner
                                // is in guild mode and shares a guild with them. In that case the
                                // checks continue to the mode rules.
                                if (IsRedName(target))
                                {
                                    if (!(pkMode == PKFlag.GuildMode && IsInAssociation(owner, target)))
                                    {
                                        return true;
                                    }
                                }
                                // Example: a neutral-camp owner in TeamMode on a map with pkflag 2
                                // may attack any non-teammate remote player. In GuildMode only
                                // players outside the guild pass, and any other mode is refused.
                                if (pkMode == PKFlag.TeamMode)
                                {
                                    return true;
                                }
                                else if (pkMode == PKFlag.GuildMode)
                                {
                                    if (!IsInAssociation(owner, target))
                                    {
                                        Debug.LogError("!IsInAssociation(owner, target)");
                                        return true;
                                    }
                                    else
                                    {
                                        m_sysCheckMsg = Locale.TextManager.GetText_S(Locale.TextDef.skill_teamKillUnValid);
                                    }
                                }
                                else
                                {
                                    m_sysCheckMsg = Locale.TextManager.GetText_S(Locale.TextDef.attack_NotAllowedNotMatchState);
                                }
                            }
                            else
                            {
                                m_sysCheckMsg = Locale.TextManager.GetText_S(Locale.TextDef.attack_in_peaceMap);
                            }
                        }
                        else
                        {
                            m_sysCheckMsg = Locale.TextManager.GetText_S(Locale.TextDef.skill_attackFriend);
                        }
                    }
                    else if (target is Monster)
                    {
                        // Monsters must be in CampMonsterEnemies and outside the owner's guild;
                        // otherwise attack_campFriendly is set.
                        if ((campOrder == Camp.CampMonsterEnemies) && !IsInAssociation(owner, target))
                        {
                            conditionPass = true;
                        }
                        else
                        {
                            m_sysCheckMsg = Locale.TextManager.GetText_S(Locale.TextDef.attack_campFriendly);
                        }
                    }
                }
            }
           
            return conditionPass;
        }

        /// <summary>
        /// Pets on either side are replaced by their hosts, and a hostless pet gives false. The
        /// answer comes from the attacker's props for the resolved target.
        /// </summary>
        private static bool IsInCounterAttack(Character user, Character target)
        {
            if ((user != null) && (target != null))
            {
                Character attacker = user;
                Character beenKilled = target;

                Pet userPet = user as Pet;
                if (userPet != null)
                {
                    attacker = userPet.hostEntity;
                }

                Pet targetPet = target as Pet;
                if (targetPet != null)
                {
                    beenKilled = targetPet.hostEntity;
                }

                if ((attacker != null) && (beenKilled != null))
                {
                    return attacker.props.IsInCounterAttack(beenKilled);
                } 
            }

            return false;
        }

        /// <summary>
        /// Reads the active world scene rather than the owner's scene. Map settings with pkflag 2
        /// or 3 allow killing; a missing scene or config gives false.
        /// </summary>
        private static bool IsMapCanKill()
        {
            bool canKill = false;
            Scene activeScene = WorldState.activeScene;

            if (activeScene != null)
            {
                Cfgmapsetting mapSet = Cfgmapsetting.Get(activeScene.mapId);
                if (mapSet != null)
                {
                    if (mapSet.pkflag == 2 || mapSet.pkflag == 3)
                    {
                        canKill = true;
                    }
                }
            }

            return canKill;
        }

        /// <summary>
        /// Runs the initiator checks, then the target checks, stopping at the first failure. Each
        /// check sets its out text, so tips ends up holding the failing check's message, or empty
        /// when everything passes. A non-empty text is shown as a system prompt. An invalid
        /// initiator leaves tips null, so nothing is shown.
        /// </summary>
        public static bool IsCanDuel(Character initiator, Character target)
        {
            bool result = false;
            string tips = null;
            if ((initiator != null) && initiator.transform != null && (initiator.scene != null) && (initiator.props != null))
            {
                result = (CheckDuelInitiator(initiator, out tips)) && (CheckDuelTarget(target, out tips));
            }

            if (!string.IsNullOrEmpty(tips))
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, tips, null, null, 0, MsgPriority.Low);
            }

            return result;
        }

        private static bool CheckDuelInitiator(Character initiator,out string msg)
        {
            // Order: initiator alive, not already in a duel plane, outside the request interval,
            // map allows duels, level high enough.
            return (CheckDuelInitiatorDead(initiator, out msg)) && (CheckDuelInitiatorInDuel(initiator, out msg)) && (CheckDuelInitiatorInRequestDuelInterval(initiator, out msg)) && (CheckMapCanNotDuel(initiator, out msg)) && (CheckInitiatorDuelLevel(initiator, out msg));
        }

        private static bool CheckDuelTarget(Character target, out string msg)
        {
            // The existence check runs first because every later check dereferences target or
            // target.props.
            return (CheckDuelDistanceFar(target, out msg)) && (CheckDuelTargetIsPlayer(target, out msg)) && (CheckDuelTargetDead(target, out msg)) && (CheckTargetInDuel(target, out msg)) && (CheckInBlack(target, out msg)) && (CheckDuelTargetLevel(target, out msg));
        }

        private static bool CheckDuelInitiatorDead(Character initiator,out string msg)
        {
            msg = string.Empty;
            if (!initiator.IsDeadOrSleep())
                return true;

            msg = Locale.TextManager.GetText_S(Locale.TextDef.duel_targetDead);
            return false;
        }

        /// <summary>
        /// The initiator counts as dueling when the map setting for its PlaneID prop is a duel
        /// plane. A missing setting counts as not dueling.
        /// </summary>
        private static bool CheckDuelInitiatorInDuel(Character initiator, out string msg)
        {
            msg = string.Empty;
            int planeId = initiator.props.GetBaseProp<int>(RolebaseAttribute.PlaneID);
            Cfgmapsetting planeSetting = Cfgmapsetting.Get(planeId);
            if ((planeSetting == null) || !MapUtil.MapIsDuelPlanes(planeSetting))
            {
                return true;
            }

            msg = Locale.TextManager.GetText_S(Locale.TextDef.duel_hostDueling);
            return false;
        }

        private static bool CheckDuelInitiatorInRequestDuelInterval(Character initiator, out string msg)
        {
            msg = string.Empty;
            if (!initiator.props.IsInRequestDuelInterval)
                return true;

            msg = Locale.TextManager.GetText_S(Locale.TextDef.duel_timeInveterl);
                
            return false;
        }

        private static bool CheckDuelDistanceFar(Character target, out string msg)
        {
            msg = string.Empty;
            if ((target != null) && target.transform != null && (target.props != null))
                return true;

            msg = Locale.TextManager.GetText_S(Locale.TextDef.duel_distanceFar);
            return false;
        }

        /// <summary>
        /// Fails with an empty message, so IsCanDuel shows no prompt for a target that is not a
        /// RemotePlayer.
        /// </summary>
        private static bool CheckDuelTargetIsPlayer(Character target,out string msg)
        {
            msg = string.Empty;
            if (target is RemotePlayer)
                return true;

            return false;
        }

        private static bool CheckDuelTargetDead(Character target, out string msg)
        {
            msg = string.Empty;
            if (!target.IsDeadOrSleep())
                return true;

            msg = Locale.TextManager.GetText_S(Locale.TextDef.duel_targetDead);
            return false;
        }

        /// <summary>
        /// Map settings with pkflag 1 or 3 allow duels; other values set duel_mapCantDuel. A
        /// missing setting sets duel_mapWrong.
        /// </summary>
        private static bool CheckMapCanNotDuel(Character initiator, out string msg)
        {
            msg = string.Empty;
            Cfgmapsetting cfgMapSetting = Cfgmapsetting.Get(initiator.scene.mapId);
            if (cfgMapSetting != null)
            {
                if ((cfgMapSetting.pkflag == 1) || (cfgMapSetting.pkflag == 3))
                    return true;

                msg = Locale.TextManager.GetText_S(Locale.TextDef.duel_mapCantDuel);
            }
            else
            {
                msg = Locale.TextManager.GetText_S(Locale.TextDef.duel_mapWrong);
            }

            return false;
        }

        private static bool CheckInitiatorDuelLevel(Character initiator, out string msg)
        {
            msg = string.Empty;
            // Example: if wildpk_openlevel is 30, a level-29 initiator fails and the message is
            // formatted with 30.
            int level = Cfgglobalsetup.GetInt("wildpk_openlevel");
            if (initiator.props.GetBaseProp<int>(RolebaseAttribute.Level) >= level)
                return true;

            msg = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.duel_hostLevelLow),level);
            return false;
        }

        private static bool CheckDuelTargetLevel(Character target, out string msg)
        {
            msg = string.Empty;
            int level = Cfgglobalsetup.GetInt("wildpk_openlevel");
            if (target.props.GetBaseProp<int>(RolebaseAttribute.Level) >= level)
                return true;

            msg = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.duel_targetLevelLow),level);
            return false;
        }

        private static bool CheckInBlack(Character target, out string msg)
        {
            msg = string.Empty;
            // Blacklist lookup by the target's RoleID base prop.
            if (!Singleton<FriendsManager>.Instance.IsInBlack(target.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID)))
                return true;

            msg = Locale.TextManager.GetText_S(Locale.TextDef.duel_targetInBlack);
            return false;
        }

        private static bool CheckTargetInDuel(Character target, out string msg)
        {
            msg = string.Empty;
            int planeId = target.props.GetBaseProp<int>(RolebaseAttribute.PlaneID);
            Cfgmapsetting planeSetting = Cfgmapsetting.Get(planeId);
            if ((planeSetting == null) || !MapUtil.MapIsDuelPlanes(planeSetting))
            {
                return true;
            }

            msg = Locale.TextManager.GetText_S(Locale.TextDef.duel_targetDueling);
            return false;
        }

        /// <summary>
        /// Shows a PK invitation naming the sender. Confirm acknowledges the request code with
        /// result 1 and clears the task manager's running data. Cancel acknowledges with result 0.
        /// Both handlers capture msg for its code.
        /// </summary>
        public static void ReceiveDuelRequest(GS2U_BattleLearnRequest msg)
        {
            ButtonInformation btnYes = new ButtonInformation();
            ButtonInformation btnNo = new ButtonInformation();

            btnYes.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();
            btnYes.buttonDelegate = delegate(GameObject go) {
                U2GS_BattleLearnAck msgAck = new U2GS_BattleLearnAck();
                msgAck.m_code = msg.m_code;
                msgAck.m_result = 1;
                Networker.Instance.SendMessage(msgAck);
                TaskManager.GetInstance().ClearTaskRunningData();
            };

            btnNo.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
            btnNo.buttonDelegate = delegate(GameObject go) {
                U2GS_BattleLearnAck msgAck = new U2GS_BattleLearnAck();
                msgAck.m_code = msg.m_code;
                msgAck.m_result = 0;
                Networker.Instance.SendMessage(msgAck);
            };

            string tips = string.Format(Locale.TextManager.GetText_S(TextDef.duel_invitation), msg.m_name);
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.PK, tips, btnYes, btnNo, 0, MsgPriority.Low);
        }

        public static void ReceiveMount(GS2U_DoublePetMountInvite msg)
        {
            ButtonInformation btnYes = new ButtonInformation();
            ButtonInformation btnNo = new ButtonInformation();

            btnYes.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();
            btnYes.buttonDelegate = delegate(GameObject go)
            {
               // Acceptance is blocked when the local player is in state 21 and its logicScale
               // differs from that of the inviter found by m_srcRoleID. In that case a prompt is
               // shown and no acknowledgement is sent.
               if(WorldState.activeScene.GetLocalPlayer().pfsm.IsExistState(21)&& WorldState.activeScene.GetLocalPlayer().logicScale != (WorldState.activeScene.entities.FindByID(msg.m_srcRoleID) as Character).logicScale)
                {
                   Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(TextDef.distortion_pet_togeter_text2), null, null, 0, MsgPriority.Low);
                   return;
                }

                U2GS_DoublePetMountInviteAck msgAck = new U2GS_DoublePetMountInviteAck();
                msgAck.m_srcRoleID = msg.m_srcRoleID;
                msgAck.m_agree = 1;
                Networker.Instance.SendMessage(msgAck);
                
            };

            btnNo.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
            btnNo.buttonDelegate = delegate(GameObject go)
            {
                U2GS_DoublePetMountInviteAck msgAck = new U2GS_DoublePetMountInviteAck();
                msgAck.m_srcRoleID = msg.m_srcRoleID;
                msgAck.m_agree = 0;
                Networker.Instance.SendMessage(msgAck);

            };

            // The invitation text combines the inviter's name with the pet's configured name. It
            // is shown as a MountInvite panel at Highest priority.
            Cfgpet petData = Cfgpet.Get(msg.m_petID);
            string tips = string.Format(Locale.TextManager.GetText_S(TextDef.pet_futali), msg.m_srcName,petData.PetName);
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.MountInvite, tips, btnYes, btnNo, 1, MsgPriority.Highest);
        }

        /// <summary>
        /// For each input character, tests its body circle against the skill's search shape,
        /// validates it with IsSecondTargetValid and appends it with its squared distance.
        /// Distances are measured from the main target for MainTargetSearch and EllipsePartner and
        /// from the user for all other types. Shapes that need a missing user or main target break
        /// out and add nothing. Unlisted search types return without adding anything.
        /// </summary>
        private static void targetSearching(List<Character> input, ref List<SearchTargetInfo> output, UInt32 skillID, Character user, Character mainlyTarget)
        {
            // The proto is not null-checked here; the only caller chain reaches this after
            // MatchSecondlyTargetList has confirmed a proto.
            SkillProtoClient skillProto = Singleton<SkillManager>.Instance.GetSkillProto(skillID);
            switch (skillProto.m_targetSearchType)
            {
                case TargetSearchType.MainTargetSearch:
                case TargetSearchType.EllipsePartner:
                    {
                       if (user == null || (user.transform == null) || mainlyTarget == null || (mainlyTarget.transform == null))
                       {
                           break;
                       }

                       // The search area is a circle of radius AoeRange centred on the main
                       // target.
                       var searchEllipse = new Circle(mainlyTarget.position2d, skillProto.m_baseData.AoeRange);
                       for (int count = 0; count < input.Count; ++count)
                       {
                           Character secondCharacter = input[count];
                           var Entity = new Circle(secondCharacter.position2d, secondCharacter.logicBodyRadius);

                           if (Common.Math2d.CollisionTest(ref searchEllipse, ref Entity))
                           {
                               if (IsSecondTargetValid(secondCharacter,skillID,user,mainlyTarget))
                               {
                                   float secondlyTargetDistance = mainlyTarget.GetSqrDistance2d(secondCharacter.position2d);
                                   output.Add(new SearchTargetInfo(secondCharacter, secondlyTargetDistance));
                               }
                           }
                       }
                    }
                    break;
                case TargetSearchType.OwnerPetSelf:
                case TargetSearchType.SelfCentEllipe:
                case TargetSearchType.FriendSearch:
                    {
                        if (user == null || (user.transform == null))
                        {
                            break;
                        }

                        // The same AoeRange circle, but centred on the user.
                        var searchEllipse = new Circle(user.position2d, skillProto.m_baseData.AoeRange);
                        for (int count = 0; count < input.Count; ++count)
                        {
                            Character secondCharacter = input[count];
                            var second = new Circle(secondCharacter.position2d, secondCharacter.logicBodyRadius);

                            if (Common.Math2d.CollisionTest(ref searchEllipse, ref second))
                            {
                                if (IsSecondTargetValid(secondCharacter, skillID, user, mainlyTarget))
                                {
                                    float secondlyTargetDistance = user.GetSqrDistance2d(secondCharacter.position2d);
                                    output.Add(new SearchTargetInfo(secondCharacter, secondlyTargetDistance));
                                }
                            }
                        }
                    }
                    break;
                case TargetSearchType.TriangleSelf:
                    {
                        if (user == null || (user.transform == null))
                        {
                            break;
                        }

                        // A sector from the user of radius Ranger + AoeRange around the facing
                        // direction, with half angle AoeAngle / 2 converted to radians. Example:
                        // AoeAngle 90 gives a 45° half angle, about 0.785 rad.
                        var sector = new Sector(user.position2d, skillProto.m_baseData.Ranger + skillProto.m_baseData.AoeRange, user.GetFacingDirection2d(), skillProto.m_baseData.AoeAngle * Mathf.Deg2Rad* 0.5f);
                        for (int count = 0; count < input.Count; ++count)
                        {
                            Character secondCharacter = input[count];
                            var second = new Circle(secondCharacter.position2d, secondCharacter.logicBodyRadius);
                            if (Common.Math2d.CollisionTest(ref sector, ref second))
                            {
                                if (IsSecondTargetValid(secondCharacter, skillID, user, mainlyTarget))
                                {
                                    float secondlyTargetDistance = user.GetSqrDistance2d(secondCharacter.position2d);
                                    output.Add(new SearchTargetInfo(secondCharacter, secondlyTargetDistance));
                                }
                            }
                        }
                    }
                    break;
                
                case TargetSearchType.TriangleParner:
                case TargetSearchType.YRectangleParner :
                    {
                        if (user == null || (user.transform == null) || mainlyTarget == null || (mainlyTarget.transform == null))
                        {
                            break;
                        }

                        // Same sector shape as TriangleSelf, but aimed from the user toward the
                        // main target instead of along the facing direction.
                        var Sector = new Sector(user.position2d, skillProto.m_baseData.Ranger + skillProto.m_baseData.AoeRange, MathLib.GetDirection(user.position2d, mainlyTarget.position2d), skillProto.m_baseData.AoeAngle * Mathf.Deg2Rad * 0.5f);
                        for (int count = 0; count < input.Count; ++count)
                        {
                            Character secondCharacter = input[count];
                            var secondColliderInfo = new Circle(secondCharacter.position2d, secondCharacter.logicBodyRadius);
                            if (Common.Math2d.CollisionTest(ref Sector, ref secondColliderInfo))
                            {
                                if (IsSecondTargetValid(secondCharacter, skillID, user, mainlyTarget))
                                {
                                    float secondlyTargetDistance = user.GetSqrDistance2d(secondCharacter.position2d);
                                    output.Add(new SearchTargetInfo(secondCharacter, secondlyTargetDistance));
                                }
                            }
                        }
                    }
                    break;
                case TargetSearchType.IRectangleSelf:
                    {
                        if (user == null || (user.transform == null))
                        {
                            break;
                        }
                        // The box is built from the user position, the facing axis, half of
                        // AoeAngle and Ranger + AoeRange.
                        var Obb = new Obb(user.position2d, user.GetFacingDirection2d(), skillProto.m_baseData.AoeAngle * 0.5f, skillProto.m_baseData.Ranger + skillProto.m_baseData.AoeRange);
                        for (int count = 0; count < input.Count; ++count)
                        {
                            Character secondCharacter = input[count];
                            var second = new Circle(secondCharacter.position2d, secondCharacter.logicBodyRadius);
                            if (Common.Math2d.CollisionTest(Obb, second))
                            {
                                if (IsSecondTargetValid(secondCharacter, skillID, user, mainlyTarget))
                                {
                                    float secondlyTargetDistance = user.GetSqrDistance2d(secondCharacter.position2d);
                                    output.Add(new SearchTargetInfo(secondCharacter, secondlyTargetDistance));
                                }
                            }
                        }
                    }
                    break;
                case TargetSearchType.IRectangleParner:
                    {
                        if (user == null || (user.transform == null) || mainlyTarget == null || (mainlyTarget.transform == null))
                        {
                            break;
                        }
                        // Same box shape as IRectangleSelf, but with the axis pointing from the
                        // user toward the main target.
                        var Obb = new Obb(user.position2d, MathLib.GetDirection(user.position2d, mainlyTarget.position2d), skillProto.m_baseData.AoeAngle * 0.5f, skillProto.m_baseData.Ranger + skillProto.m_baseData.AoeRange); ;
                        for (int count = 0; count < input.Count; ++count)
                        {
                            Character secondCharacter = input[count];
                            var secondColliderInfo = new Circle(secondCharacter.position2d, secondCharacter.logicBodyRadius);
                            if (Common.Math2d.CollisionTest(Obb, secondColliderInfo))
                            {
                                if (IsSecondTargetValid(secondCharacter, skillID, user, mainlyTarget))
                                {
                                    float secondlyTargetDistance = user.GetSqrDistance2d(secondCharacter.position2d);
                                    output.Add(new SearchTargetInfo(secondCharacter, secondlyTargetDistance));
                                }
                            }
                        }
                    }
                    break;
                case TargetSearchType.XRectangleSelf:
                    {
                        if (user == null || (user.transform == null))
                        {
                            break;
                        }
                        var Obb = new Obb(user.position2d, user.GetFacingDirection2d(), skillProto.m_baseData.AoeAngle * 0.5f, skillProto.m_baseData.Ranger + skillProto.m_baseData.AoeRange); ;

                        var Obb1 = Obb;
                        var Obb2 = Obb;
                        var Obb3 = Obb;
                        var Obb4 = Obb;
                        // The four boxes use the facing axis with its x and/or y sign flipped. For
                        // facing (0.6, 0.8) the axes are (0.6, 0.8), (-0.6, 0.8), (0.6, -0.8) and
                        // (-0.6, -0.8). A candidate touching any of the four boxes counts as a
                        // hit.
                        Obb2.axis = new Vector2(-Obb1.axis.x, Obb1.axis.y);
                        Obb3.axis = new Vector2(Obb1.axis.x, -Obb1.axis.y);
                        Obb4.axis = new Vector2(-Obb1.axis.x, -Obb1.axis.y);
                        Obb[] obbArray = new Obb[4] { Obb1, Obb2, Obb3, Obb4 };
                        for (int count = 0; count < input.Count; ++count)
                        {
                            Character secondCharacter = input[count];
                            var secondColliderInfo = new Circle(secondCharacter.position2d, secondCharacter.logicBodyRadius);
                            if (Common.Math2d.CollisionTest(obbArray[0], secondColliderInfo) || Common.Math2d.CollisionTest(obbArray[1], secondColliderInfo) || Common.Math2d.CollisionTest(obbArray[2], secondColliderInfo) || Common.Math2d.CollisionTest(obbArray[3], secondColliderInfo))
                            {
                                if (IsSecondTargetValid(secondCharacter, skillID, user, mainlyTarget))
                                {
                                    float secondlyTargetDistance = user.GetSqrDistance2d(secondCharacter.position2d);
                                    output.Add(new SearchTargetInfo(secondCharacter, secondlyTargetDistance));
                                }
                            }
                        }
                    }
                    break;

                default:
                    return;
             }
        }
        /// <summary>
        /// Returns MaxEffectCount, or one less for half-lock skills. Example: MaxEffectCount 5 on a
        /// half-lock skill allows 4 secondary targets. A missing proto allows 0.
        /// </summary>
        private static int SecondlyMaxNum(UInt32 skillID)
        {
            SkillProtoClient skillProto = Singleton<SkillManager>.Instance.GetSkillProto(skillID);
            if (skillProto != null)
            {
                
                if (Singleton<SkillManager>.Instance.IsHalfLockSkill(skillID))
                {
                    return skillProto.m_baseData.MaxEffectCount - 1;
                }

                return skillProto.m_baseData.MaxEffectCount;
            }

            return 0;
        }

        /// <summary>
        /// Returns a new list, empty for a null entity list or skillID 0. Candidates are sorted by
        /// ascending squared distance and the first SecondlyMaxNum are taken, so nearer characters
        /// win the capped slots. List.Sort is not stable, so the order of equal distances is not
        /// fixed.
        /// </summary>
        private static List<Character> GetSecondlyTargetList(List<Character> entities,Character skillUser,Character mainlyTarget, UInt32 skillID)
        {
            List<SearchTargetInfo> searchList = new List<SearchTargetInfo>(32);
            List<Character> targetList = new List<Character>();
            if ((entities == null) || (skillID == 0))
            {
                return targetList;
            }
            
            targetSearching(entities, ref searchList, skillID, skillUser, mainlyTarget);

            searchList.Sort(delegate (SearchTargetInfo left,SearchTargetInfo right) {
                return left.distanceSq.CompareTo(right.distanceSq);
            });

            int maxSecondTargetNum = SecondlyMaxNum(skillID);
            for(int index = 0; index < maxSecondTargetNum  && index < searchList.Count; index++) {
                targetList.Add(searchList[index].target);
            }

            return targetList;
        }

        /// <summary>
        /// A cached skill on the player controller's blackboard is used only while it is valid for
        /// skillTarget and passes CheckSkillValid. CheckComboSkill may then map it to another id,
        /// and a result of 0 erases the cache. Otherwise the first usable skill from the auto list
        /// is taken. CheckSkillValid can write sysCheckMsg along the way.
        /// </summary>
        public static UInt32 MatchSkillID(LocalPlayer user,Character skillTarget = null)
        {
            UInt32 skillID = 0;
            if (user != null)
            {
                PlayerController combatController = user.actionCmdController as PlayerController;

                // Cache Skill Correctness Check
                if ((combatController != null) && (combatController.blackboard != null) && (combatController.blackboard.cacheSkillID != 0))
                {
                    if (IsMainTargetValid(user, combatController.blackboard.cacheSkillID,skillTarget) && CheckSkillValid(user,combatController.blackboard.cacheSkillID))
                    {
                        skillID = user.skills.CheckComboSkill(combatController.blackboard.cacheSkillID);
						
						if(skillID == 0){
							combatController.blackboard.Erase_CacheSkillID();
						}
                    }
                    else
                    {
                        combatController.blackboard.Erase_CacheSkillID();
                    }
                }
 
                if ((skillID == 0) && (user.skills != null))
                {
                    skillID = user.skills.GetUsableSkillFromAutoList(skillTarget);
                }
            }

            return skillID;
        }

        /// <summary>
        /// Pets have no cached skill and only use their auto list; 0 means no usable skill.
        /// </summary>
        public static UInt32 MatchSkillID(Pet user, Character skillTarget = null)
        {
            if ((user != null) && (user.skills != null))
            {
                return user.skills.GetUsableSkillFromAutoList(skillTarget);
            }

            return 0;
        }

        /// <summary>
        /// Returns the id of the skill component's generalSkill, or 0 when the user or component is
        /// missing.
        /// </summary>
        public static UInt32 MatchGeneralSkillID(Character user)
        {
            UInt32 skillID = 0;
            if (user != null && user.GetSkillCompent() != null)
            {
                skillID = user.GetSkillCompent().generalSkill.m_id;
            }
            return skillID;
        }

        /// <summary>
        /// Pets are judged by their host's code. The entity must be non-null.
        /// </summary>
        public static bool CheckIsTeammate(Character entity)
        {
            ulong targetCode = entity.code;
            Pet petTarget = entity as Pet;
            if (petTarget != null)
            {
                targetCode = petTarget.hostCode;
            }

            return Singleton<NewTeamManager>.Instance.IsTeamMember(targetCode);
        }

        /// <summary>
        /// Resets the message, then checks user, main target, skill and state in that order,
        /// stopping at the first failure. The surviving message therefore comes from the failing
        /// stage, or from the last write inside it.
        /// </summary>
        public static bool CanUserUseSkill(Character user, Character target, UInt32 skillID)
        {
            bool result = false;
            if (user != null && skillID != 0)
            {
                m_sysCheckMsg = "";
                result =  CheckUserValid(user) &&IsMainTargetValid(user, skillID, target) && CheckSkillValid(user, skillID) && CheckStateValid(user, skillID);
            }
            return result;
        }

        /// <summary>
        /// Only a local entity with an fsm whose current state is not Dead may cast. A dead entity
        /// gets skill_hostDead; a non-local entity or one without an fsm gets skill_hostNoLead.
        /// </summary>
        private static bool CheckUserValid(Character entity)
        {
            bool canUse = false;
            if (entity != null && entity.IsLocal() && entity.fsm != null)
            {
                EntityFState topState = entity.fsm.GetCurrentState();
                if (topState != null && topState.GetId() != EntityFSMDefine.Entity_ST_Dead)
                {
                    canUse = true;
                }
                else
                {
                    m_sysCheckMsg = Locale.TextManager.GetText_S(Locale.TextDef.skill_hostDead);
                }
            }
            else
            {
                m_sysCheckMsg = Locale.TextManager.GetText_S(Locale.TextDef.skill_hostNoLead);
            }
            return canUse;
        }

        /// <summary>
        /// True only when the map setting exists and its type is 1.
        /// </summary>
        public static bool CheckCopyMapType(int mapId)
        {
            Cfgmapsetting mapSet = Cfgmapsetting.Get(mapId);
            if ((mapSet != null) && (mapSet.type == 1))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True only when the map setting exists and its type is 2.
        /// </summary>
        public static bool CheckPlanesMapType(int mapId)
        {
            Cfgmapsetting mapSet = Cfgmapsetting.Get(mapId);
            if ((mapSet != null) && (mapSet.type == 2))
            {
                return true;
            }

            return false;
        }

        public static void ClearCombatMsg()
        {
            m_sysCheckMsg = string.Empty;
        }

        /// <summary>
        /// Ignores empty text and the K_1, skill_cding and skill_noUserNumber texts, comparing them
        /// against the current localized strings. Any other text is shown as a low-priority system
        /// prompt. The message is cleared only after it is shown; ignored texts stay in
        /// sysCheckMsg.
        /// </summary>
        public static void SendCombatMsg(string msg, Character user)
        {
            if (String.IsNullOrEmpty(msg))
            {
                return;
            }

            if (String.Equals(msg, Locale.TextManager.GetText_S(TextDef.K_1)) || String.Equals(msg, Locale.TextManager.GetText_S(TextDef.skill_cding)) || String.Equals(msg, Locale.TextManager.GetText_S(TextDef.skill_noUserNumber)))
            {
                return;
            }

            if (String.Equals(msg, Locale.TextManager.GetText_S(TextDef.attack_noMonster)))
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, msg, null, null, 0, MsgPriority.Low);
            }
            else
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, msg, null, null, 0, MsgPriority.Low);
            }
            m_sysCheckMsg = string.Empty;
        }

        /// <summary>
        /// Requires a local user and a skill component. The energy, weapon, count and courage
        /// checks are combined with &amp;=, so all of them run and each can write its own message
        /// or panel. The cooldown or no-uses message is written last and overrides the others.
        /// Example: a skill in cooldown with too little energy ends with skill_cding.
        /// </summary>
        public static bool CheckSkillValid(Character user, SkillProtoClient skill)
        {
            bool result = false;
            if (user != null && skill != null && user.IsLocal())
            {
                SkillComponent skillComp = user.GetSkillCompent();
                if (skillComp != null)
                {
                    bool inCd = skillComp.IsSkillInCD(skill.m_baseData.SkillID);
                    bool hasNumber = skillComp.IsSkillHaveUsabelNumber((uint)skill.m_baseData.SkillID);
                    bool otherConditions = true;

                    otherConditions &= CheckEnergyValid(user, skill);
                    otherConditions &= CheckWeaponValid(user, skill);
                    otherConditions &= CheckSkillNumber(user, skill);
                    otherConditions &= CheckSkillCoursge(user, skill);
                    result = ((!inCd && hasNumber) && otherConditions);
                    if (inCd)
                    {
                        m_sysCheckMsg = Locale.TextManager.GetText_S(Locale.TextDef.skill_cding);
                    }
                    else if (!hasNumber)
                    {
                        m_sysCheckMsg = Locale.TextManager.GetText_S(Locale.TextDef.skill_noUserNumber);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// A skill with a courage cost is refused while current courage is below maximum, and a
        /// panel is shown at once rather than a stored message. Example: CostCourage 1 with courage
        /// 80 of 100 fails. Missing props pass.
        /// </summary>
        private static bool CheckSkillCoursge(Character user, SkillProtoClient skill)
        {
            bool coursgeIsOK = true;

            if ((user.props != null) && (skill.m_baseData.CostCourage != 0) && (user.props.GetBaseProp<int>(RolebaseAttribute.CurCourage) < user.props.GetBaseProp<int>(RolebaseAttribute.MaxCourage)))
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt,Locale.TextManager.GetText_S(Locale.TextDef.skill_noEnoughCourage), null, null, 0, MsgPriority.Low);
                coursgeIsOK = false;
            }

            return coursgeIsOK;
        }

        private static bool CheckSkillNumber(Character user, SkillProtoClient skill)
        {
            return CheckSkillNumber(user, (uint)skill.m_baseData.SkillID);
        }

        /// <summary>
        /// Non-local users and users without a skill component fail without a message. The
        /// usable-count result comes from the component.
        /// </summary>
        public static bool CheckSkillNumber(Character user, uint id)
        {
            bool result = false;
            if (user != null && user.IsLocal())
            {

                SkillComponent skillComp = user.GetSkillCompent();
                if (skillComp != null)
                {
                    result = skillComp.IsSkillHaveUsabelNumber(id);
                    if (!result)
                    {
                        m_sysCheckMsg = Locale.TextManager.GetText_S(Locale.TextDef.skill_noUserNumber);
                    }
                }
            }
            return result;
        }

        public static bool CheckSkillValid(Character user, uint id)
        {
            return CheckSkillValid(user, Singleton<SkillManager>.Instance.GetSkillProto(id));
        }

        /// <summary>
        /// The 2D distance minus the tolerance must not exceed length. Missing transforms fail.
        /// </summary>
        public static bool CheckDistanceValid(Character user, Character target,float length)
        {
            bool result = false;
            float tolerance = 0.01f;             // Tolerance, to avoid failure in distance test for not accurate enough distance
            
            if ((user != null) && (target != null) && user.transform != null && (target.transform != null))
            {
                // Example: length 5 and a distance of 5.005 give 4.995 ≤ 5, so the check passes.
                float d = user.GetDistance2d(target.position2d) - tolerance;
                if (d <= length)
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Compares the Sp base prop with CostActualEnergy. A shortfall sets K_1, which
        /// SendCombatMsg does not display. Non-local users or missing props fail without a message.
        /// </summary>
        public static bool CheckEnergyValid(Character user, SkillProtoClient skillProto)
        {
            bool result = false;

            if (user != null && user.IsLocal() && user.props != null)
            {
                float curEnergy = user.props.GetBaseProp<int>(RolebaseAttribute.Sp);
                float requiredEnergy = CostActualEnergy(user, skillProto);

                if (curEnergy >= requiredEnergy)
                {
                    result = true;
                }
                else
                {
                    m_sysCheckMsg = Locale.TextManager.GetText_S(Locale.TextDef.K_1);
                }
            }

            return result;
        }

        /// <summary>
        /// Only a positive CostEnergy counts; zero or negative gives 0. Channel skills multiply by
        /// DurationTimes + 1. Example: CostEnergy 10 on a channel with DurationTimes 3 gives 40.
        /// </summary>
        public static float GetEnergy(Character user, SkillProtoClient skillProto)
        {
            float result = 0f;
			if ((skillProto != null) && (user != null) && (user.props != null) && (skillProto.m_baseData.CostEnergy > 0))
            {
                int durationPlus = 1;
                if (skillProto.m_skillType == SkillType.Channel)
                {
                    durationPlus = skillProto.m_baseData.DurationTimes + 1;      
                }

                result = skillProto.m_baseData.CostEnergy * durationPlus;
            }

            return result;
        }

        /// <summary>
        /// Only a negative CostEnergy counts, as its absolute value, multiplied by DurationTimes +
        /// 1 for channels. The result is divided by 1 + EnergySave × engsavefactor, then multiplied
        /// by 1 minus the battle prop indexed by CastFactor when that is non-zero. Example:
        /// CostEnergy -20, EnergySave 50 and factor 0.01 give 20 / 1.5 ≈ 13.33, and a CastFactor
        /// prop of 0.1 reduces that to 12.0.
        /// </summary>
        public static float CostActualEnergy(Character user, SkillProtoClient skillProto)
        {
            float energySave = 0f;
            if ((skillProto != null) && (user != null) && (user.props != null))
            {
                int durationPlus = 1;
                if (skillProto.m_skillType == SkillType.Channel)
                {
                    durationPlus = skillProto.m_baseData.DurationTimes + 1;
                }

				float cost = skillProto.m_baseData.CostEnergy < 0 ? Math.Abs(skillProto.m_baseData.CostEnergy) : 0;
                energySave = cost * durationPlus;
                energySave /= 1.0f + user.props.GetBattleProp(AllBattleProp.EnergySave) * engsavefactor;

                if (skillProto.m_baseData.CastFactor != 0)
                {
                    energySave *= 1 - user.props.GetBattleProp((AllBattleProp)skillProto.m_baseData.CastFactor);
                }
            }

            return energySave;
        }

        private static bool CheckStateValid(Character user, uint skillId)
        {
            return CheckStateValid(user, Singleton<SkillManager>.Instance.GetSkillProto(skillId));
        }

        /// <summary>
        /// Needs a model, a pfsm, a proto and a user that is not dead or asleep. Each restriction
        /// below runs in turn and can clear canCast, so several may fire and the last message
        /// written survives.
        /// </summary>
        public static bool CheckStateValid(Character user, SkillProtoClient skillProto)
        {
            bool canCast = false;
            if ((user != null) && user.model != null && (user.pfsm != null) && (skillProto != null))
            {
                if (!user.IsDeadOrSleep())
                {
                    canCast = true;

                    // Non-combo skills in the Scale state are refused and open a confirm/cancel
                    // panel. Confirm asks the server to delete the scale buff if it is still
                    // present; cancel switches off the local player's auto fight.
                    if ((skillProto.m_skillType != SkillType.Combo) && (user.pfsm.IsExistState(EntityFSMDefine.Entity_ST_Scale)))
                    {
                        ButtonInformation action1 = new ButtonInformation();
                        action1.buttonName = Singleton<Locale.TextManager>.Instance.GetTextConfirm();
                        action1.buttonFunc = delegate ()
                        {
                            if ((user != null) && (user.buffCache != null) && (user.buffCache.FindBuffByType(BuffEffectType.BuffEffectScale) != null))
                            {
                                U2GS_DelBuff cancelMsg = new U2GS_DelBuff();
                                cancelMsg.m_code = user.code;
                                cancelMsg.m_buffID = (uint)user.buffCache.FindBuffByType(BuffEffectType.BuffEffectScale).m_id;
                                Networker.Instance.SendMessage(cancelMsg);
                            }                           
                        };
                        ButtonInformation action2 = new ButtonInformation();
                        action2.buttonName = Singleton<Locale.TextManager>.Instance.GetTextCancel();
                        action2.buttonFunc = delegate ()
                        {
                            if (WorldState.activeScene != null)
                            {
                                LocalPlayer player = WorldState.activeScene.GetLocalPlayer();
                                if (player != null && player.IsAutoFightOn())
                                {
                                    player.SetAutoFight(false);
                                }
                            }
                        };

                        string msg = Locale.TextManager.GetText_S(Locale.TextDef.distortion_skill_text);
                        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, msg, action1, action2, 0, MsgPriority.Low);
                        canCast = false;
                    }

                    if (user.pfsm.IsExistState(EntityFSMDefine.Entity_ST_Silence) && (skillProto.m_school == SkillSchool.SkillMagic))
                    {
                        m_sysCheckMsg = Locale.TextManager.GetText_S(Locale.TextDef.skill_silence);
                        canCast = false;
                    }

                    if (user.pfsm.IsExistState(EntityFSMDefine.Entity_ST_Disarm) && Singleton<SkillManager>.Instance.IsActiveSkill(skillProto.m_skillType) && Singleton<SkillManager>.Instance.IsNeedMainWeapon(skillProto))
                    {
                        m_sysCheckMsg = Locale.TextManager.GetText_S(Locale.TextDef.skill_disarm);
                        canCast = false;
                    }
                    
                    // Floating or Soaring blocks active skills without setting any message.
                    if (user.pfsm.IsExistState(EntityFSMDefine.Entity_ST_Floating) || user.pfsm.IsExistState(EntityFSMDefine.Entity_ST_Soaring))
                    {

                        if (Singleton<SkillManager>.Instance.IsActiveSkill(skillProto.m_skillType))
                        {
                            canCast = false;
                        }
                    }

                    // When pfsm.IsExistState(3u, 4u) is true and Use_Spec is 0, the cast is
                    // refused. State 3u sets skill_dizzy and state 4u sets skill_freeze; with
                    // both, the freeze text overwrites. With Use_Spec 1 the fsm is moved to
                    // CombatStand instead and canCast is left as is, even if an earlier check has
                    // already cleared it.
                    if (user.pfsm.IsExistState(3u, 4u) && (skillProto.m_baseData.Use_Spec == 0))
                    {
                        if (user.pfsm.IsExistState(3u))
                        {
                            m_sysCheckMsg = Locale.TextManager.GetText_S(Locale.TextDef.skill_dizzy);
                        }
                        if (user.pfsm.IsExistState(4u))
                        {
                            m_sysCheckMsg = Locale.TextManager.GetText_S(Locale.TextDef.skill_freeze);
						}

                        canCast = false;
                    }
                    else if (user.pfsm.IsExistState(3u, 4u) && (skillProto.m_baseData.Use_Spec == 1) && (user.fsm != null))
                    {
                        user.fsm.TransTo(EntityFSMDefine.Entity_ST_CombatStand);
                    }
                }
            }

            return canCast;
        }

        /// <summary>
        /// Skills without a weapon requirement pass. Otherwise the equipment id in the
        /// __EquipmentIDBegin slot must be non-zero (skill_weapon_limit2) and its config SubType
        /// must equal the required weapon type (skill_noMatchArms). Non-local users fail.
        /// </summary>
        private static bool CheckWeaponValid(Character user, SkillProtoClient skill)
        {
            bool passed = false;
            if (user != null && skill != null && user.IsLocal())
            {
                if (skill.m_needWeaponType != WeaponType.WeaponNone)
                {
                    int currentWeapon = user.props.GetBaseProp<int>(RolebaseAttribute.__EquipmentIDBegin);
                    if (currentWeapon != 0)
                    {
                        int weaponId = user.props.GetBaseProp<int>(RolebaseAttribute.__EquipmentIDBegin);

                        Cfgequipment weaponData = Cfgequipment.GetFromDict(weaponId);
                        if ((weaponData != null) && (weaponData.SubType == (int)skill.m_needWeaponType))
                        {
                            passed = true;
                        }
                        else
                        {
                            passed = false;
                            m_sysCheckMsg = Locale.TextManager.GetText_S(Locale.TextDef.skill_noMatchArms);
                        }
                    }
                    else
                    {
                        passed = false;
                        m_sysCheckMsg = Locale.TextManager.GetText_S(Locale.TextDef.skill_weapon_limit2);
                    }
                }
                else
                {
                    passed = true;
                }
            }

            return passed;
        }

        /// <summary>
        /// True when any bit overlaps. Example: flags 8 (Crit) with mask Crit|Hit = 24 gives 8, so
        /// the result is true.
        /// </summary>
        public static bool CheckAttackResultMask(UInt32 flags, UInt32 mask)
        {
            return ((flags & mask) != 0);
        }

        /// <summary>
        /// Tests bit (int)type; for example Treatment = 7 tests bit value 128.
        /// </summary>
        public static bool HasAttackResultFlag(UInt32 flags, AttackResultType type)
        {
            return ((flags & (1 << (int)type)) != 0);
        }

        /// <summary>
        /// Entry i is bit i for i from 0 to 7, matching AttackResultType values, and higher bits
        /// are ignored. Example: flags 0x11 sets entries 0 (Invincible) and 4 (Hit).
        /// </summary>
        public static bool[] ParseAttackResultFlags(UInt32 flags)
        {
            bool[] parsedFlags = new bool[8];
            for (int index = 0; index < 8; index++)
            {
                parsedFlags[index] = ((flags & (1 << index)) != 0);
            }
            return parsedFlags;
        }

        /// <summary>
        /// Erases the local player's locked target only if it is this target. The local player is
        /// found through the target's scene.
        /// </summary>
        public static void ClearLPLockAttackFlag(Character target)
        {
            if (target != null)
            {
                LocalPlayer lp = target.scene.GetLocalPlayer();
                if (lp != null)
                {
                    PlayerController playerCtrl = lp.actionCmdController as PlayerController;
                    if ((playerCtrl != null) && (playerCtrl.blackboard != null))
                    {
                        Character character = playerCtrl.blackboard.lockedTarget;
                        if ((character != null) && (character == target))
                        {
                            playerCtrl.blackboard.Erase_LockedTarget();
                        }
                    }
                }
            }
        }

        public static void ClearLPLockAttackFlag(PelnoTra.PlayerBT.Blackboard bd)
        {
        }

        /// <summary>
        /// Null-tolerant shortcut to the blackboard's EraseCombat.
        /// </summary>
        public static void StopLPCombat(PelnoTra.PlayerBT.Blackboard bd)
        {
            if (bd != null)
            {
                bd.EraseCombat();
            }
        }

        /// <summary>
        /// True for a living, modelled entity whose pfsm is in the PKProtect state. CheckCampKill
        /// uses it to let such targets be attacked.
        /// </summary>
        public static bool IsRedName(Character entity)
        {
            return (entity != null && entity.model != null && !entity.IsDeadOrSleep() && entity.pfsm != null && entity.pfsm.IsExistState(EntityFSMDefine.Entity_ST_PKProtect));
        }

        /// <summary>
        /// Allowed when not in global cooldown and not mounted. A mounted local player with
        /// autoAttack on is asked to dismount immediately, but this call still returns false.
        /// </summary>
        public static bool CanUseSkill(LocalPlayer lp, PelnoTra.PlayerBT.Blackboard bd)
        {
            bool result = (lp != null && lp.skills.IsNotInGlobalCD() && !lp.mounted);
            if (lp != null && lp.mounted && bd != null && bd.autoAttack)
            {
                lp.RequestMountDownImediately();
            }

            return result;
        }

        /// <summary>
        /// Pets only need to be outside the global cooldown.
        /// </summary>
        public static bool CanUseSkill(Pet pet)
        {
            return pet != null && pet.skills.IsNotInGlobalCD();
        }

        public static bool CheckUseSkillFsm(Character entity)
        {
            if (entity == null)
            {
                return false;
            }

            // Casting is allowed only when the entity can transition to state 16u.
            return entity.IsTransAble(16u);
        }

        /// <summary>
        /// Subtracts dashCost from Sp and clamps at 0. Example: Sp 30 with cost 50 leaves 0.
        /// Missing props leave Sp untouched.
        /// </summary>
        public static void CostSP(Character character, int dashCost)
        {
            if (character != null && character.props != null)
            {
                var sp = character.props.GetBaseProp<int>(RolebaseAttribute.Sp);
                var current = Mathf.Max(0, sp - dashCost);
                character.props.SetBaseProp(RolebaseAttribute.Sp, current);
            }

        }

        /// <summary>
        /// Same clamped subtraction as CostSP, applied to the CurEnergy property.
        /// </summary>
        public static void CostEnergy(Character character, int dashCost)
        {
            if (character != null && character.props != null)
            {
                var sp = character.props.GetBaseProp<int>(RolebaseAttribute.CurEnergy);
                var current = Mathf.Max(0, sp - dashCost);    
                character.props.SetBaseProp(RolebaseAttribute.CurEnergy, current);
            }
        
        }

        /// <summary>
        /// Pairs a candidate with its squared distance from the search origin used by
        /// targetSearching, so GetSecondlyTargetList can sort without recomputing distances.
        /// </summary>
        private struct SearchTargetInfo
        {
            public Character target;
            public float distanceSq;

            public SearchTargetInfo(Character target, float distanceSq)
            {
                this.target = target;
                this.distanceSq = distanceSq;
            }
        }

    }
}
