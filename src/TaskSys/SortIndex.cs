/*
 * Maps task types to their sort slots and back. The constructor and SetSortID give each type the
 * same slot, and every unlisted type falls into Eighth. GetTaskTypeBySortIndex reverses the
 * mapping and sends Eighth, and any other slot, to SpecialTask.
 */
namespace TaskSys
{
    public struct SortIndex
    {
        /// <summary>
        /// Kept in step with taskType by the constructor and SetSortID; assigning either field
        /// directly can break the pairing.
        /// </summary>
        public eSortIndexType sortIndex;
        public eTaskType taskType;

        /// <summary>
        /// Each of the eight types named in the constructor survives a round trip, for example
        /// Lovers → Five → Lovers. A type outside that list lands in Eighth and comes back as
        /// SpecialTask.
        /// </summary>
        public static eTaskType GetTaskTypeBySortIndex(eSortIndexType index)
        {
            switch (index)
            {
                case eSortIndexType.First:
                    return eTaskType.MainThread;
                case eSortIndexType.Second:
                    return eTaskType.PoetRequest;
                case eSortIndexType.Third:
                    return eTaskType.FloatingStone;
                case eSortIndexType.Fourth:
                    return eTaskType.Everyday;
                case eSortIndexType.Five:
                    return eTaskType.Lovers;
                case eSortIndexType.Six:
                    return eTaskType.HuntingTask;
                case eSortIndexType.Seven:
                    return eTaskType.Branch;
                default:
                    return eTaskType.SpecialTask;
            }
        }

        /// <summary>
        /// Sets both fields, so a value built this way pairs the type with its slot.
        /// </summary>
        public SortIndex(eTaskType taskType)
        {
            this.taskType = taskType;
            switch (taskType)
            {
                case eTaskType.MainThread:
                    sortIndex = eSortIndexType.First;
                    break;
                case eTaskType.Branch:
                    sortIndex = eSortIndexType.Seven;
                    break;
                case eTaskType.Everyday:
                    sortIndex = eSortIndexType.Fourth;
                    break;
                case eTaskType.Lovers:
                    sortIndex = eSortIndexType.Five;
                    break;
                case eTaskType.SpecialTask:
                    // SpecialTask gets slot Eighth, as in SetSortID.
                    sortIndex = eSortIndexType.Eighth;
                    break;
                case eTaskType.HuntingTask:
                    sortIndex = eSortIndexType.Six;
                    break;
                case eTaskType.FloatingStone:
                    sortIndex = eSortIndexType.Third;
                    break;
                case eTaskType.PoetRequest:
                    sortIndex = eSortIndexType.Second;
                    break;
                // Types not named above share the last slot with SpecialTask.
                default:
                    sortIndex = eSortIndexType.Eighth;
                    break;
            }
        }
        /// <summary>
        /// Same mapping as the constructor; SpecialTask sorts into Eighth.
        /// </summary>
        public void SetSortID(eTaskType taskType)
        {
            this.taskType = taskType;
            switch (taskType)
            {
                case eTaskType.MainThread:
                    sortIndex = eSortIndexType.First;
                    break;
                case eTaskType.Branch:
                    sortIndex = eSortIndexType.Seven;
                    break;
                case eTaskType.Everyday:
                    sortIndex = eSortIndexType.Fourth;
                    break;
                case eTaskType.Lovers:
                    sortIndex = eSortIndexType.Five;
                    break;
                case eTaskType.SpecialTask:
                    sortIndex = eSortIndexType.Eighth;
                    break;
                case eTaskType.HuntingTask:
                    sortIndex = eSortIndexType.Six;
                    break;
                case eTaskType.FloatingStone:
                    sortIndex = eSortIndexType.Third;
                    break;
                case eTaskType.PoetRequest:
                    sortIndex = eSortIndexType.Second;
                    break;
                default:
                    sortIndex = eSortIndexType.Eighth;
                    break;
            }
        }
    };

}
