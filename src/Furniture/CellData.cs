using System.Collections.Generic;
using UnityEngine;

namespace Furniture
{
    /// <summary>
    /// One cell of a home's grid: its id, its position in cells and the plane it lies in (floor
    /// or one of the walls, FurnitureConst.Part_*), and the furniture pieces standing on it.
    /// </summary>
    public class CellData
    {
        public int m_cellId;
        public Vector3 m_pos;
        public int m_part;
        public List<FurnitureBase> m_furnitureList = new List<FurnitureBase>();

        public CellData(int cellId, Vector3 pos, int part)
        {
            m_cellId = cellId;
            m_pos = pos;
            m_part = part;
        }

        /// <summary>Whether a piece other than except stands on the cell.</summary>
        public bool IsOccupied(FurnitureBase except = null)
        {
            foreach (FurnitureBase f in m_furnitureList)
            {
                if (f != except) return true;
            }
            return false;
        }

        /// <summary>
        /// Whether furniture may stand on the cell: nothing else stands there, or what stands there
        /// is a surface (floor or wall piece) and furniture is put on a surface.
        /// </summary>
        public bool CheckCanPutInCurCell(FurnitureBase furniture)
        {
            bool onSurface = furniture != null && (furniture.m_type == FurniturePutType.FurnitureOnFloor || furniture.m_type == FurniturePutType.FurnitureOnWall);
            foreach (FurnitureBase f in m_furnitureList)
            {
                if (f == furniture) continue;
                bool isSurface = f.m_type == FurniturePutType.Floor || f.m_type == FurniturePutType.Wall;
                if (!(onSurface && isSurface)) return false;
            }
            return true;
        }

        public void AddFurniture(FurnitureBase furniture)
        {
            if (furniture != null && !m_furnitureList.Contains(furniture))
            {
                m_furnitureList.Add(furniture);
            }
        }

        public void RemoveFurniture(FurnitureBase furniture)
        {
            m_furnitureList.Remove(furniture);
        }
    }
}
