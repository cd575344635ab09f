using System.Collections.Generic;
using UnityEngine;

namespace Furniture
{
    /// <summary>
    /// The placement cursor of the home builder: a footprint (its own, or that of the piece being
    /// placed) that moves over the grid, with a marker skin on every cell it covers.
    /// </summary>
    public class FurnitureCursor : FurnitureBase
    {
        /// <summary>The marker on one covered cell (or, first in the list, the cursor's own skin).</summary>
        public class CellSkin
        {
            public FurnitureSkin skin;
            public CellData cell;
        }

        public List<CellSkin> m_skinList = new List<CellSkin>();
        private int m_layer;

        public FurnitureCursor(int id, CellData cell, int unitLength, FurnitureBase baseFurniture)
            : base(id, 0, 0, 0, cell, unitLength)
        {
            if (baseFurniture != null)
            {
                TakeFootprint(baseFurniture);
            }
        }

        /// <summary>
        /// Moving the cursor while no piece is carried tells the builder
        /// (FurnitureDataManager.CursorFindFurniture) the placed piece on the cells it covers, or
        /// null when they are free.
        /// </summary>
        public override Vector3 Position
        {
            get { return base.Position; }
            set
            {
                base.Position = value;
                FurnitureDataManager data = Singleton<FurnitureDataManager>.Instance;
                if (data.CursorFindFurniture == null || FurnitureManager.Instance.m_curContrlFurniture != null) return;
                FurnitureBase found = null;
                for (int i = 0; i < m_cellList.Count && found == null; ++i)
                {
                    if (m_cellList[i].m_furnitureList.Count > 0) found = m_cellList[i].m_furnitureList[0];
                }
                data.CursorFindFurniture(found);
            }
        }

        /// <summary>Shows the cursor with its own skin on the given layer.</summary>
        public void SetFurnitureSkin(int layer)
        {
            m_layer = layer;
            if (m_skin == null)
            {
                m_skin = FurnitureManager.Instance.NewFurnitureSkin<FurnitureSkin>(layer, this, null);
                // It heads the list of markers, so FurnitureDataManager.UnloadCursor unloads it with them.
                m_skinList.Add(new CellSkin { skin = m_skin });
            }
            m_skin.SetSkin(m_assetsPath);
            m_skin.Root.localPosition = m_position;
            m_skin.Root.eulerAngles = m_rotation;
            UpdateCellList();
        }

        private void TakeFootprint(FurnitureBase furniture)
        {
            m_length = furniture.Length;
            m_width = furniture.Width;
            m_type = furniture.m_type;
            Part = furniture.m_part;
        }

        /// <summary>
        /// Puts the cursor on a cell; with a piece given, the cursor takes that piece's footprint
        /// first.
        /// </summary>
        public void ResetCursorToCell(CellData cell, FurnitureBase furniture = null)
        {
            if (cell == null)
            {
                return;
            }
            if (furniture != null)
            {
                TakeFootprint(furniture);
            }
            SetFurnitureToCell(cell);
            UpdateCellList();
        }

        /// <summary>Moves the cursor a cell (BuildRoomPanel.FurnSkinMove); its markers go with it.</summary>
        public override void UpdatePos(MoveDir dir, bool needChange = true)
        {
            base.UpdatePos(dir, needChange);
            UpdateCellList();
        }

        /// <summary>
        /// The centre of a cell in its plane, where a piece of one cell stands on it
        /// (SetFurnitureTRS: the footprint's centre from the main cell).
        /// </summary>
        private Vector3 CellCentre(CellData cell)
        {
            Vector3 half;
            switch (cell.m_part)
            {
                case FurnitureConst.Part_Z:
                    half = new Vector3(0.0f, 0.5f, 0.5f);
                    break;
                case FurnitureConst.Part_X:
                    half = new Vector3(0.5f, 0.5f, 0.0f);
                    break;
                default:
                    half = new Vector3(0.5f, 0.0f, 0.5f);
                    break;
            }
            return (cell.m_pos + half) * m_uintLength;
        }

        /// <summary>Puts a marker on the centre of every covered cell (and takes them off the others).</summary>
        public void UpdateCellList()
        {
            int own = m_skin != null ? 1 : 0; // the cursor's own skin, first in the list
            while (m_skinList.Count > own + m_cellList.Count)
            {
                CellSkin last = m_skinList[m_skinList.Count - 1];
                if (last.skin != null) last.skin.Unload();
                m_skinList.RemoveAt(m_skinList.Count - 1);
            }
            for (int i = 0; i < m_cellList.Count; ++i)
            {
                if (own + i >= m_skinList.Count)
                {
                    CellSkin cs = new CellSkin();
                    cs.skin = FurnitureManager.Instance.NewFurnitureSkin<FurnitureSkin>(m_layer, this, null);
                    cs.skin.SetSkin(m_assetsPath);
                    m_skinList.Add(cs);
                }
                CellSkin c = m_skinList[own + i];
                c.cell = m_cellList[i];
                if (c.skin != null && c.skin.Root != null)
                {
                    c.skin.Root.localPosition = CellCentre(c.cell);
                }
            }
        }
    }
}
