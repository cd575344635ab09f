/// <summary>What starts a cinema (cutscene).</summary>
public enum eCinemaTrigger
{
        TriggerByEnterScene,
        TriggerByNetMsg,
        TriggerByTaskSysExecuter,
        TriggerByTaskSysBegin,
        TriggerByTaskSysComplete,
}
