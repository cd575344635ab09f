/*
 * Sends the player to a system feature. After the legality check, the first target value picks a
 * menu type, the matching panel opens immediately, and a task-over action is queued.
 */
namespace TaskSys
{
    using Database;
    using PelnoTra;
    using ImproveFoece;

    internal class SystemFuncTaskExecuter : TaskExecuter
    {
        public SystemFuncTaskExecuter(Cfgtask cfg, ITask taskInterface) : base(eTaskSubType.SystemFunc, taskInterface)
        {
        }

        public override void Execute()
        {
            base.Execute();
            if (this.LegalityCheck(1, 1))
            {
                int tabId = this.mCfg.target_conf[0];
                // Values 1 to 11 map to the menus below; for example, 5 opens EquipInlayGem. Any
                // other value falls back to Notice.
                TMenuType type = TMenuType.Notice;
                switch (tabId)
                {
                    case 1:
                        type = TMenuType.EquipRefining;
                        break;

                    case 2:
                        type = TMenuType.EquipUpStar;
                        break;

                    case 3:
                        type = TMenuType.EquipSmelt;
                        break;

                    case 4:
                        type = TMenuType.EquipReplace;
                        break;

                    case 5:
                        type = TMenuType.EquipInlayGem;
                        break;

                    case 6:
                        type = TMenuType.ImproveForcePanel;
                        break;

                    case 7:
                        type = TMenuType.ResourceMake_Equip;
                        break;

                    case 8:
                        type = TMenuType.Friend;
                        break;

                    case 9:
                        type = TMenuType.Guild;
                        break;

                    case 10:
                        type = TMenuType.Closet;
                        break;

                    case 11:
                        type = TMenuType.Mount;
                        break;
                }
                // The panel opens during Execute itself rather than in a queued step, so the
                // task-over action is the only thing added to the actuator here.
                ImproveForcePanel.OpenOtherPanel(type, 0);
                this.AddAction_TaskOver(true);
            }
        }

        /// <summary>
        /// Empty override: calling this on this executer adds no step.
        /// </summary>
        protected override void AddAction_NotAutoAttack(Actuator actuator = null)
        {
        }
    }
}
