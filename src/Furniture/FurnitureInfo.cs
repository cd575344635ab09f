/*
 * Plain data holder for one placed furniture item: furnitureId, owning roleId, unique uid, dir,
 * mainCell and unitLength, all set once by the constructor.
 */
namespace Furniture 
{
    public class FurnitureInfo
    {

        public int furnitureId;
        public ulong roleId;
        public ulong uid;//唯一key
        public int dir;
        public CellData mainCell;
        public int unitLength;

        public FurnitureInfo(int _furnitureId, ulong _roleId, ulong _uid, int _dir, CellData _mainCell,int _unitLenght)
        {
            furnitureId = _furnitureId;
            roleId = _roleId;
            uid = _uid;
            dir = _dir;
            mainCell = _mainCell;
            unitLength = _unitLenght;
        }
    }
}
