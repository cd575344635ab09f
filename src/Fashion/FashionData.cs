using System.Collections.Generic;

namespace Fashion
{
    /// <summary>
    /// A fashion piece as the inspect and tips screens show it: its table values, its kind, the
    /// time it is owned for (0: not owned) and the per-career data.
    /// </summary>
    public class FashionData
    {
        /// <summary>What a fashion piece looks like for one career.</summary>
        public class CareerData
        {
            public string modelName = string.Empty;
        }

        public int ID;
        public FashionType FashionType;
        public WeaponType WeaponType;
        public int Quality;
        public string OriginDes = string.Empty;
        public int gain;
        public int cost;
        public int limitTime;
        public int sortNum;
        public int exchangeResID;
        public int battlePower;
        public int limitDays;
        public string fashionName = string.Empty;
        /// <summary>The [race, sex] pairs that may wear the piece.</summary>
        public int[][] race;
        /// <summary>Owned until (server seconds); 0 when not owned.</summary>
        public int Time;
        public int Icon;
        public Dictionary<Career, CareerData> careerDate = new Dictionary<Career, CareerData>();
    }
}
