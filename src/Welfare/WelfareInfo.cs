/*
 * Holds one welfare entry: an id built from its type and parameter, a show state computed once by
 * the given delegate at construction, and display settings copied from the CfgWelfare row for the
 * type when that row exists.
 */
using Database;

namespace Welfare
{
    public class WelfareInfo
    {
        public WelfareInfo(WelfareType type, CheckIsValid ckeckDel, int param = 0)
        {
            // For example, type 3 with param 5 gives 305; ids stay distinct across types only
            // while param is between 0 and 99.
            uid = (int)type * 100 + param;
            this.param = param;
            this.type = type;
            this.ckeckDel = ckeckDel;
            showType = ckeckDel(type, param);

            CfgWelfare info = CfgWelfare.Get((int)type);
            if (info != null)
            {                
                sortId = info.sort;               
                needVfx = info.stars == 0 ? false : true;                
                openconditions = info.openconditions;                
                parameter = info.parameter;
                name = info.name;
            }
        }      

        public WelfareType type;
        public int sortId;
        public int openconditions;
        public int parameter;
        public WelfareShowType showType;
        public bool needVfx;
        public CheckIsValid ckeckDel;
        public int param;
        public string name = "";
        protected int uid;
        public int id { get { return uid; } }
    }
}
