namespace UICommon
{
    /// <summary>
    /// ItemSet under the name UICommon.ItemSet (same static helpers).
    /// </summary>
    public class ItemSet : global::ItemSet
    {
    }

    /// <summary>
    /// UIData under the name UICommon.UIData (same static helpers).
    /// </summary>
    public class UIData : global::UIData
    {
    }

    /// <summary>
    /// UIResourPath under the name UICommon.UIResourPath (same static helpers).
    /// </summary>
    public class UIResourPath : global::UIResourPath
    {
    }
}

namespace Res
{
    /// <summary>
    /// ItemSet under the name Res.ItemSet (same static helpers).
    /// </summary>
    public class ItemSet : global::ItemSet
    {
    }
}

namespace Common
{
    /// <summary>
    /// UIData under the name Common.UIData (same static helpers), with the time unit constants.
    /// </summary>
    public class UIData : global::UIData
    {
        public const int MINUTE_SECONDS = 60;
        public const int HOUR_SECONDS = 3600;
        public const int DAY_SECONDS = 86400;
    }
}
