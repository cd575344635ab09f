using System;

namespace Goods
{
    /// <summary>
    /// An item to show in a reward list (ItemShowPanel): item id, count, quality, whether it is
    /// bound (1) and an extra description.
    /// </summary>
    public class ShowItemInfo
    {
        public uint id;
        public uint num;
        public byte quality;
        public byte isBind;
        /// <summary>Extra text shown under the item (e.g. a critical multiplier).</summary>
        public string describe = string.Empty;
    }
}
