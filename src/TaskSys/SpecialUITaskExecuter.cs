/*
 * Handles tasks whose action is a special UI flow, chosen by task config id. Id 0x5dd runs the
 * guild flow immediately, and id 0xbb9 queues a walk to the NPC in the first target value. Any
 * other id does nothing beyond the base setup.
 */
namespace TaskSys
{
    using Daily;
    using Database;
    using PelnoTra;
    using Network.Messages;

    internal class SpecialUITaskExecuter : TaskExecuter
    {
        public SpecialUITaskExecuter(Cfgtask cfg, ITask taskInterface) : base(eTaskSubType.None, taskInterface)
        {
        }

        private void CyclePanel()
        {
            Scene activeScene = WorldState.activeScene;
            LocalPlayer player = null;
            if (activeScene != null)
            {
                player = activeScene.GetLocalPlayer();
            }
            if (player != null)
            {
                // A GuildID of 0 means no guild, so the player gets a request for the first page
                // of the guild list. Guild members get a request to open their guild form instead.
                // Nothing is sent when there is no scene or local player.
                ulong guildId = player.props.GetBaseProp<ulong>(RolebaseAttribute.GuildID);
                if (guildId == 0UL)
                {
                    U2GS_GuildList pkg = new U2GS_GuildList();
                    pkg.m_requestPageNumber = 1;
                    Network.Networker.Instance.SendMessage(pkg);
                }
                else
                {
                    U2GS_OpenGuildForm formPkg = new U2GS_OpenGuildForm();
                    Network.Networker.Instance.SendMessage(formPkg);
                }
            }
        }

        public override void Execute()
        {
            base.Execute();
            if (this.mCfg.id == 0x5dd)
            {
                this.CyclePanel();
            }
            else if (this.mCfg.id == 0xbb9)
            {
                this.MarriagePanel();
            }
        }

        private void MarriagePanel()
        {
            this.mRootActuator.NextActuator = new Actuator(delegate {
                DailyManager.Instance.MoveToNpcById(this.mCfg.target_conf[0]);
                return true;
            }
            );
        }
    }
}
