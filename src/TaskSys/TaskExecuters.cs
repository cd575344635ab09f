/*
 * Turns a configured task into a chain of steps that run on their own, with one executer for each
 * task sub type. Each Execute first runs the base Execute and stops early if the legality check
 * fails. Otherwise it builds its chain on mRootActuator in order: a walking step that finds the
 * target's position in the brief map info, then arrival and story steps, an action at the target,
 * and a task-over step last. Game level, use item and do-something tasks skip the walking and only
 * set the story stage before the task-over step.
 */
namespace TaskSys
{
    using System.Collections.Generic;
    using Database;
    using MapElement;
    using PelnoTra;
    using UnityEngine;

    /// <summary>2) Gather a collection: walk to it, then ask the server to collect it.</summary>
    internal class CollectTaskExecuter : TaskExecuter
    {
        public CollectTaskExecuter(Cfgtask cfg, ITask taskInterface) : base(eTaskSubType.Collect, taskInterface) { }

        public override void Execute()
        {
            base.Execute();
            // The collection's id is read from target_conf[0] only after LegalityCheck(1, 1) has
            // passed.
            if (!LegalityCheck(1, 1))
                return;
            int id = mCfg.target_conf[0];
            // This walking step returns false when no brief map info holds this collection id, or
            // when that map lists no collection with it. Otherwise it moves to the listed
            // position, with 2 as the distance argument.
            mRootActuator.NextActuator = new Actuator(() =>
            {
                MapInfoData.MapBody map = TaskUtil.Instance.GetBriefMapInfo(id, eTaskItemType.Collection);
                if (map == null) return false;
                CollectionData data = map.mapCollections.Find(item => item.m_id == id);
                if (data == null) return false;
                this.MoveToTarget(data.m_pos, 2f);
                return true;
            });
            this.AddAction_SetArriveTargetAction(false);
            this.AddAction_SetTaskStory(eTaskStage.ArravalTarget);
            // After arrival, ExecuteDirect collects the nearest matching collection in the current
            // scene. This step returns true whether or not a request was sent.
            mRootActuator.NextActuator = new Actuator(() => { ExecuteDirect(); return true; });
            this.AddAction_TaskOver();
        }

        /// <summary>Collects the nearest collection of the task's kind at once.</summary>
        public void ExecuteDirect()
        {
            // Returns without sending a request when there is no target id, no active scene or no
            // local player.
            if (mCfg == null || mCfg.target_conf == null || mCfg.target_conf.Length == 0) return;
            Scene scene = global::WorldState.activeScene;
            LocalPlayer lp = scene != null ? scene.GetLocalPlayer() : null;
            if (lp == null) return;
            Collection best = null;
            float bestSq = float.MaxValue;
            // Compares squared 2D distances, which ranks them the same as real distances without
            // square roots. At 3 and 4 units away the values are 9 and 16, so the first is chosen.
            // On a tie the one found first is kept, because the comparison is strict.
            foreach (Collection c in scene.FindAll<Collection>())
            {
                if (c.id != mCfg.target_conf[0]) continue;
                float sq = (c.position2d - lp.position2d).sqrMagnitude;
                if (sq < bestSq) { bestSq = sq; best = c; }
            }
            // When no collection in the scene has the id, nothing is sent.
            if (best != null)
                TaskManager.GetInstance().RequestCollectionObj(best.code);
        }
    }

    /// <summary>3) Talk to an npc: walk to it and talk.</summary>
    internal class DialogueTaskExecuter : TaskExecuter
    {
        public DialogueTaskExecuter(Cfgtask cfg, ITask taskInterface) : base(eTaskSubType.Dialogue, taskInterface) { }

        public override void Execute()
        {
            base.Execute();
            if (!LegalityCheck(1, 1))
                return;
            int npcId = mCfg.target_conf[0];
            // Does the same lookup as the collect walk, but in the npc stubs and with 3 as the
            // distance argument. Unlike collect and gather, it then passes true to the arrival
            // action.
            mRootActuator.NextActuator = new Actuator(() =>
            {
                MapInfoData.MapBody map = TaskUtil.Instance.GetBriefMapInfo(npcId, eTaskItemType.Npc);
                if (map == null) return false;
                NpcStubData data = map.mapNpcStubs.Find(item => item.m_id == npcId);
                if (data == null) return false;
                this.MoveToTarget(data.m_pos, 3f);
                return true;
            });
            this.AddAction_SetArriveTargetAction(true);
            this.AddAction_SetTaskStory(eTaskStage.ArravalTarget);
            this.AddAction_TaskOver();
        }
    }

    /// <summary>4) Clear a copy map: the task ends when the copy is cleared (server side).</summary>
    internal class GameLevelTaskExecuter : TaskExecuter
    {
        public GameLevelTaskExecuter(Cfgtask cfg, ITask taskInterface) : base(eTaskSubType.GameLevel, taskInterface) { }

        public override void Execute()
        {
            base.Execute();
            // There is no walking step here, and TaskOver gets false, as in DoSthTaskExecuter.
            if (!LegalityCheckPure())
                return;
            this.AddAction_SetTaskStory(eTaskStage.ArravalTarget);
            this.AddAction_TaskOver(false);
        }
    }

    /// <summary>5) Gather at a usable object: walk to it and use it.</summary>
    internal class GatherTaskExecuter : TaskExecuter
    {
        public GatherTaskExecuter(Cfgtask cfg, ITask taskInterface) : base(eTaskSubType.Gather, taskInterface) { }

        public override void Execute()
        {
            base.Execute();
            if (!LegalityCheck(1, 1))
                return;
            int id = mCfg.target_conf[0];
            mRootActuator.NextActuator = new Actuator(() =>
            {
                MapInfoData.MapBody map = TaskUtil.Instance.GetBriefMapInfo(id, eTaskItemType.UseableObj);
                if (map == null) return false;
                UseableObjData data = map.mapUseableObjs.Find(item => item.m_id == id);
                if (data == null) return false;
                this.MoveToTarget(data.m_pos, 2f);
                return true;
            });
            this.AddAction_SetArriveTargetAction(false);
            // Picks the first usable object in the scene with the configured id, not the nearest
            // one as collect does. It returns false only when there is no active scene, and true
            // even when no object matched and nothing was sent.
            mRootActuator.NextActuator = new Actuator(() =>
            {
                Scene scene = global::WorldState.activeScene;
                if (scene == null) return false;
                UseableObject useableObj = scene.FindAll<UseableObject>().Find(o => o.id == id);
                if (useableObj != null)
                    TaskManager.GetInstance().RequestUseableObj(useableObj.code);
                return true;
            });
            this.AddAction_TaskOver();
        }
    }

    /// <summary>6) Fight in real time at a place: walk there and fight automatically.</summary>
    internal class RealTimeFightTaskExecuter : TaskExecuter
    {
        public RealTimeFightTaskExecuter(Cfgtask cfg, ITask taskInterface) : base(eTaskSubType.RealTimeFight, taskInterface) { }

        public override void Execute()
        {
            base.Execute();
            if (!LegalityCheck(1, 1))
                return;
            int monsterId = mCfg.target_conf[0];
            // Walks to the monster stub listed for the configured monster id. Arrival, the story
            // stage and automatic attack then run before the task-over step.
            mRootActuator.NextActuator = new Actuator(() =>
            {
                MapInfoData.MapBody map = TaskUtil.Instance.GetBriefMapInfo(monsterId, eTaskItemType.Monster);
                if (map == null) return false;
                MonsterStubData data = map.mapMonsterStubs.Find(item => item.m_id == monsterId);
                if (data == null) return false;
                this.MoveToTarget(data.m_pos, 3f);
                return true;
            });
            this.AddAction_SetArriveTargetAction();
            this.AddAction_SetTaskStory(eTaskStage.ArravalTarget);
            this.AddAction_AutoAttack();
            this.AddAction_TaskOver();
        }
    }

    /// <summary>7) Use an item (at the task's npc when it names one).</summary>
    internal class UseItemTaskExecuter : TaskExecuter
    {
        public UseItemTaskExecuter(Cfgtask cfg, ITask taskInterface) : base(eTaskSubType.UseItem, taskInterface) { }

        public override void Execute()
        {
            base.Execute();
            // Works like the game level executer, but TaskOver is called with its default
            // argument.
            if (!LegalityCheckPure())
                return;
            this.AddAction_SetTaskStory(eTaskStage.ArravalTarget);
            this.AddAction_TaskOver();
        }
    }

    /// <summary>8) Do something elsewhere in the game (open a screen, ...); the server tells when it is done.</summary>
    internal class DoSthTaskExecuter : TaskExecuter
    {
        public DoSthTaskExecuter(Cfgtask cfg, ITask taskInterface) : base(eTaskSubType.DoSth, taskInterface) { }

        public override void Execute()
        {
            base.Execute();
            if (!LegalityCheckPure())
                return;
            this.AddAction_SetTaskStory(eTaskStage.ArravalTarget);
            this.AddAction_TaskOver(false);
        }
    }
}
