using System;

namespace Goods
{
    /// <summary>
    /// An item to show in a reward list (ItemShowPanel): item id, count, quality and whether it
    /// is bound (1).
    /// </summary>
    public class ShowItemInfo
    {
        public uint id;
        public uint num;
        public byte quality;
        public byte isBind;
    }
}
