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
