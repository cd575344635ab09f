/*
 * Places one piece of furniture on a grid of cells that spans three planes (Part_X, Part_Z and
 * Part_Floor). It loads the piece's size, function and permissions from the Cfghome_furniture
 * table, and keeps its model in a FurnitureSkin in step with its position and rotation. Placement
 * starts from a footprint of cell offsets around an anchor cell (SetFurnitureAbstractInfo).
 * SetMainCell then looks each cell up in the FurnitureDataManager singleton, and SetFurnitureTRS
 * turns the anchor into a position. Moves, turns and plane changes all reuse that path and nudge
 * the anchor inward when the footprint leaves the grid. ClearCellInfo detaches the piece from its
 * cells and OnFurniturePut attaches it again.
 */
using System.Collections.Generic;
using UnityEngine;

using UniScene;
using Database;
using System;
using Furniture;
using PelnoTra;
using Common;

namespace Furniture
{
    /// <summary>
    /// Fields and properties change together. The Part setter rebuilds the footprint from m_width
    /// and m_length, so the table sizes must be loaded first. The Position and Rotation setters
    /// only reach the model once m_skin and its Root exist, and SetFurnitureSkin makes up for this
    /// by copying both again.
    /// </summary>
    public class FurnitureBase
    {

        /// <summary>
        /// Prefix joined with the table's path to form m_assetsPath; being static, any change to it
        /// affects every instance built afterwards.
        /// </summary>
        public static string m_basePath = "Prefab/furniture/";
        /// <summary>
        /// Instance id handed in by the constructors, separate from m_id, which is the table row
        /// id.
        /// </summary>
        public ulong m_uid;
        public int m_id;

        public string Name { get { return m_name; } }
        /// <summary>
        /// Switching the plane turns the model to face it: Part_Z sets the y angle to 90 and Part_X
        /// sets it to 0, while Part_Floor keeps the current angle. The footprint is rebuilt for the
        /// new plane before Rotation is applied, but no cell placement is redone here.
        /// </summary>
        public virtual int Part
        {
            get
            {
                return m_part;
            }
            set
            {
                m_part = value;
                Vector3 rotation = m_rotation;
                switch (m_part)
                {
                    case FurnitureConst.Part_Z:
                        rotation.y = 90;
                        break;
                    case FurnitureConst.Part_X:
                        rotation.y = 0;
                        break;
                }

                SetFurnitureAbstractInfo();
                Rotation = rotation;
            }
        }

        /// <summary>
        /// Stores the position and moves the model's root in local space if the root exists;
        /// placement code reaches this through SetFurnitureTRS.
        /// </summary>
        public virtual Vector3 Position
        {
            get
            {
                return m_position;
            }

            set
            {
                m_position = value;
                if (m_skin != null && m_skin.Root != null)
                {
                    m_skin.Root.localPosition = m_position;
                }
            }
        }

        /// <summary>
        /// Only floor furniture turns, and a value of 0 returns at once. Each successful step swaps
        /// width and length through RotateFurniture and then stores the angle. A failed step nudges
        /// m_mainCell inward with GetNewOffsetCell and retries the same value.
        /// </summary>
        public virtual int Direction
        {
            get
            {
                return m_direction;
            }

            set
            {
                if (value == 0) return;

                if (m_part != FurnitureConst.Part_Floor) return;
                // 当前值除360，取余数
                int tempValue = value % 360;
                int tempD = tempValue - m_direction;
                // A difference above DEG90 is split into whole quarter steps, each a recursive
                // call that adds DEG90 to the current angle; integer division drops any remainder.
                // Writing DEG90 as d, with m_direction at 0 and a request of 3d taken below 360,
                // times is 3. The three calls ask for d, 2d and 3d, each differing by exactly d,
                // so each falls through to one RotateFurniture. A difference of d or less,
                // including a negative one, also takes a single swap.
                if (tempD > FurnitureConst.DEG90)
                {
                    int times = tempD / FurnitureConst.DEG90;
                    for (int i = 0; i < times; ++i)
                    {
                        Direction = Direction + FurnitureConst.DEG90;
                    }
                    return;
                }

                // RotateFurniture commits the swapped footprint and new position only when every
                // cell fits. Only then are the angle, m_rotation and the model's euler angles
                // updated.
                if (RotateFurniture())
                {
                    m_direction = tempValue;
                    Vector3 rotation = m_rotation;
                    rotation.y = m_direction;
                    m_rotation = rotation;
                    if (m_skin != null && m_skin.Root != null)
                    {
                        m_skin.Root.eulerAngles = rotation;
                    }
                }
                else
                {
                    // The failed SetMainCell inside RotateFurniture left the out-of-grid cell in
                    // m_tmpOutPos. GetNewOffsetCell uses it to step the anchor one cell inward
                    // before the same value is retried; if no such cell exists, the turn is
                    // dropped.
                    CellData tempMainCell = GetNewOffsetCell(m_mainCell);
                    if (tempMainCell != null)
                    {
                        m_mainCell = tempMainCell;
                        Direction = value;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike Direction, this sets the euler angles directly without touching the footprint or
        /// the cells.
        /// </summary>
        public Vector3 Rotation
        {
            get
            {
                return m_rotation;
            }


            set
            {
                m_rotation = value;
                if (m_skin != null && m_skin.Root != null)
                {
                    m_skin.Root.eulerAngles = m_rotation;
                }
            }
        }

        public int ShareType { get { return m_shareType; } }
        public bool Collsion { get { return m_collsion; } }
        public int Length { get { return m_length; } }
        public int Width { get { return m_width; } }
        public bool IsInteractive { get { return m_isInteractive; } }
        public bool IsPlant { get { return m_isPlant; } }
        public bool IsBreed { get { return m_isBreed; } }
        /// <summary>
        /// Must be true before SetFurnitureSkin runs, which otherwise logs an error and returns.
        /// </summary>
        public bool Available { get { return m_avilable; } internal set { m_avilable = value; } }
        /// <summary>
        /// Exposes m_roleId, the owner id that GetCanUse compares with the local player.
        /// </summary>
        public ulong OnwerFlag { get { return m_roleId; } internal set { m_roleId = value; } }
        public CellData MainCell { get { return m_mainCell; } }
        /// <summary>
        /// Table put type. It decides how cover is read into width and height, and whether a Floor
        /// or Wall piece goes to the build panel when selected.
        /// </summary>
        public FurniturePutType m_type;
        /// <summary>
        /// Setting it also sets IsInteractive: General clears it, the four interaction kinds set
        /// it, and any other value leaves it as it was.
        /// </summary>
        public FurnitureFunctionType FunctionType
        {
            get { return m_functionType; }
            set
            {
                m_functionType = value;
                switch (m_functionType)
                {
                    case FurnitureFunctionType.General:
                        m_isInteractive = false;
                        break;
                    case FurnitureFunctionType.SingleInteraction:
                    case FurnitureFunctionType.MultiplayerInteraction:
                    case FurnitureFunctionType.Feed:
                    case FurnitureFunctionType.Plant:
                        m_isInteractive = true;
                        break;
                }
            }
        }
        public ulong m_roleId;
        public int m_lifeSkillId;
        /// <summary>
        /// Default plane until a constructor assigns the cell's part through the Part setter;
        /// writing this field directly skips the footprint rebuild.
        /// </summary>
        public int m_part = FurnitureConst.Part_X;

        protected string m_name = "";
        public FurnitureFunctionType m_functionType;
        protected Vector3 m_position = Vector3.zero;
        protected Vector3 m_rotation = Vector3.zero;
        protected int m_length = 1;
        protected int m_width = 1;
        protected int m_height = 1;
        /// <summary>
        /// Last angle committed by the Direction setter; it starts at 0 and changes only after a
        /// successful rotation.
        /// </summary>
        protected int m_direction = 0;
        protected bool m_isInteractive = false;
        protected bool m_isPlant = false;
        protected bool m_isBreed = false;
        protected bool m_avilable;
        protected bool m_collsion = false;
        protected int m_shareType = 0;
        public string m_assetsPath = "";

        protected bool m_buildCanMove;
        /// <summary>
        /// Bit mask from the table's function_users. GetCanUse tests bit 1 for the owner, 2 for the
        /// owner's couple and 4 for anyone else.
        /// </summary>
        protected int m_permission;

        #region furniture corrd info
        /// <summary>
        /// Cells claimed by the last successful SetMainCell: the footprint plus any cells on
        /// adjoining planes from GetNearbyCellList. ClearCellInfo and OnFurniturePut walk this
        /// list.
        /// </summary>
        public List<CellData> m_cellList = new List<CellData>();

        /// <summary>
        /// Anchor cell; the offsets in m_cellInfoList are added to its position, and it sits at the
        /// footprint's rotation center.
        /// </summary>
        public CellData m_mainCell;

        /// <summary>
        /// Center of the footprint in cell units, half of each size, laid on the plane's two axes.
        /// </summary>
        public Vector3 m_furnitureCenter = Vector3.zero;

        /// <summary>
        /// Offset of the anchor cell from the footprint's corner; SetFurnitureTRS subtracts it from
        /// m_furnitureCenter.
        /// </summary>
        public Vector3 m_rotateCenter = Vector3.zero;

        /// <summary>
        /// Offset of each footprint cell from the anchor, width times length entries, mapped into
        /// the plane's axes.
        /// </summary>
        public List<Vector3> m_cellInfoList = new List<Vector3>();
        #endregion

        #region furniture shader info
        /// <summary>
        /// World length of one cell; positions in cell units are multiplied by it.
        /// </summary>
        public int m_uintLength;
        #endregion

        #region furniture skin
        /// <summary>
        /// Null until SetFurnitureSkin creates it; the setters check it before touching the model.
        /// </summary>
        public FurnitureSkin m_skin;
        #endregion
        #region height offset
        /// <summary>
        /// Grid position of the first footprint cell SetMainCell could not find. GetNewOffsetCell
        /// reads it to choose the inward step, and it is written only on failure.
        /// </summary>
        Vector3 m_tmpOutPos = Vector3.zero;

        /// <summary>
        /// Set to false by SetFurnitureToCell when no inward step lets the footprint fit.
        /// </summary>
        public bool m_furnitureCreateSuccess = true;
        #endregion
        /// <summary>
        /// Order matters here. Sizes come from the table before Part rebuilds the footprint, and
        /// m_uintLength is set before SetFurnitureToCell turns the anchor into a position. If the
        /// table has no row, the 1×1×1 defaults and an empty asset path are kept.
        /// </summary>
        public FurnitureBase(int furnitureId, ulong roleId, ulong uid, int dir, CellData mainCell, int unitLength)
        {
            Cfghome_furniture table = Cfghome_furniture.Get(furnitureId);
            if (table != null)
            {
                m_id = table.id;
                m_type = (FurniturePutType)table.type;
                FunctionType = (FurnitureFunctionType)table.function;
                m_lifeSkillId = table.poolid;
                m_assetsPath = m_basePath + table.path;
                // m_collsion is true only when crashbox is 0.
                m_collsion = table.crashbox == 0;
                m_shareType = table.share;
                // Length always comes from the length index, so the branch only matters for width
                // and height. Types at or above FURNITURE_TYPE_HOME and Wall read width and height
                // straight. Other types read them swapped, so their height comes from the width
                // slot.
                m_length = ((int)m_type >= FurnitureConst.FURNITURE_TYPE_HOME || m_type == FurniturePutType.Wall) ? table.cover[FurnitureConst.FURNITURE_LENGTH_INDEX] : table.cover[FurnitureConst.FURNITURE_LENGTH_INDEX];
                m_width = ((int)m_type >= FurnitureConst.FURNITURE_TYPE_HOME || m_type == FurniturePutType.Wall) ? table.cover[FurnitureConst.FURNITURE_WIDTH_INDEX] : table.cover[FurnitureConst.FURNITURE_HEIGHT_INDEX];
                m_height = ((int)m_type >= FurnitureConst.FURNITURE_TYPE_HOME || m_type == FurniturePutType.Wall) ? table.cover[FurnitureConst.FURNITURE_HEIGHT_INDEX] : table.cover[FurnitureConst.FURNITURE_WIDTH_INDEX];
                m_name = table.name;
                m_permission = table.function_users;
            }

            m_roleId = roleId;
            m_uid = uid;
            // Goes through the Part setter so the footprint is built for the anchor's plane before
            // placement.
            Part = mainCell.m_part;
            m_uintLength = unitLength;

            SetFurnitureToCell(mainCell);

            // Applied last, since turning needs a placed anchor; a dir of 0 leaves the piece
            // unturned.
            Direction = dir;
        }

        /// <summary>
        /// Same steps as the other constructor, fed from a FurnitureInfo.
        /// </summary>
        public FurnitureBase(FurnitureInfo info)
        {
            Cfghome_furniture table = Cfghome_furniture.Get(info.furnitureId);
            if (table != null)
            {
                m_id = table.id;
                m_lifeSkillId = table.poolid;
                m_type = (FurniturePutType)table.type;
                FunctionType = (FurnitureFunctionType)table.function;
                m_assetsPath = m_basePath + table.path;
                m_collsion = table.crashbox == 0;
                m_shareType = table.share;
                m_length = ((int)m_type >= FurnitureConst.FURNITURE_TYPE_HOME || m_type == FurniturePutType.Wall) ? table.cover[FurnitureConst.FURNITURE_LENGTH_INDEX] : table.cover[FurnitureConst.FURNITURE_LENGTH_INDEX];
                m_width = ((int)m_type >= FurnitureConst.FURNITURE_TYPE_HOME || m_type == FurniturePutType.Wall) ? table.cover[FurnitureConst.FURNITURE_WIDTH_INDEX] : table.cover[FurnitureConst.FURNITURE_HEIGHT_INDEX];
                m_height = ((int)m_type >= FurnitureConst.FURNITURE_TYPE_HOME || m_type == FurniturePutType.Wall) ? table.cover[FurnitureConst.FURNITURE_HEIGHT_INDEX] : table.cover[FurnitureConst.FURNITURE_WIDTH_INDEX];
                m_name = table.name;
                m_permission = table.function_users;
            }

            m_roleId = info.roleId;
            m_uid = info.uid;
            Part = info.mainCell.m_part;
            m_uintLength = info.unitLength;

            SetFurnitureToCell(info.mainCell);
            Direction = info.dir;
        }

        /// <summary>
        /// Leaves the footprint lists empty and m_mainCell null.
        /// </summary>
        public FurnitureBase() { }

        /// <summary>
        /// Builds the footprint from m_width and m_length on the current plane. On each axis the
        /// anchor is the cell at floor(size/2 + 0.5) - 1, and each offset is a cell index minus
        /// that anchor. For width 3 and length 2, the center is (1.5, 1), the anchor is (1, 0) and
        /// the six offsets run from (-1, 0) to (1, 1). A 1×1 piece gets the single offset (0, 0).
        /// </summary>
        protected void SetFurnitureAbstractInfo()
        {
            Vector2 center2D = new Vector2(m_width / 2.0f, m_length / 2.0f);
            Vector2 rotationCenter2D = new Vector2(Mathf.FloorToInt(center2D.x + 0.5f) - 1, Mathf.FloorToInt(center2D.y + 0.5f) - 1);
            List<Vector2> list2D = new List<Vector2>();
            for (int i = 0; i < m_width; ++i)
            {
                for (int j = 0; j < m_length; ++j)
                {
                    list2D.Add(new Vector2(i - rotationCenter2D.x, j - rotationCenter2D.y));
                }
            }

            // The list is cleared and refilled so offsets from an earlier plane or size do not
            // linger. A part matching none of the cases leaves it empty and the centers unchanged.
            m_cellInfoList.Clear();
            switch (m_part)
            {
                // Part_Z lies in the x = 0 plane: length runs along y and width along z.
                case FurnitureConst.Part_Z:
                    m_furnitureCenter = new Vector3(0.0f, center2D.y, center2D.x);
                    m_rotateCenter = new Vector3(0.0f, rotationCenter2D.y, rotationCenter2D.x);
                    for (int i = 0; i < list2D.Count; ++i)
                    {
                        m_cellInfoList.Add(new Vector3(0.0f, list2D[i].y, list2D[i].x));
                    }
                    break;
                // The floor lies in the y = 0 plane: length runs along x and width along z.
                case FurnitureConst.Part_Floor:
                    m_furnitureCenter = new Vector3(center2D.y, 0.0f, center2D.x);
                    m_rotateCenter = new Vector3(rotationCenter2D.y, 0.0f, rotationCenter2D.x);
                    for (int i = 0; i < list2D.Count; ++i)
                    {
                        m_cellInfoList.Add(new Vector3(list2D[i].y, 0.0f, list2D[i].x));
                    }
                    break;
                // Part_X lies in the z = 0 plane: width runs along x and length along y.
                case FurnitureConst.Part_X:
                    m_furnitureCenter = new Vector3(center2D.x, center2D.y, 0.0f);
                    m_rotateCenter = new Vector3(rotationCenter2D.x, rotationCenter2D.y, 0.0f);
                    for (int i = 0; i < list2D.Count; ++i)
                    {
                        m_cellInfoList.Add(new Vector3(list2D[i].x, list2D[i].y, 0.0f));
                    }
                    break;
            }
        }

        /// <summary>
        /// Same math as the other overload for a given size, but it writes only the out values and
        /// touches no field. This lets RotateFurniture try the swapped size before committing it. A
        /// part matching none of the cases yields zero centers and an empty list.
        /// </summary>
        protected void SetFurnitureAbstractInfo(int width, int length, out Vector3 outFurnitureCenter, out Vector3 outRotateCenter, out List<Vector3> outCellInfoList)
        {
            outFurnitureCenter = Vector3.zero;
            outRotateCenter = Vector3.zero;
            Vector2 center2D = new Vector2(width / 2.0f, length / 2.0f);
            Vector2 rotationCenter2D = new Vector2(Mathf.FloorToInt(center2D.x + 0.5f) - 1, Mathf.FloorToInt(center2D.y + 0.5f) - 1);
            List<Vector2> list2D = new List<Vector2>();
            for (int i = 0; i < width; ++i)
            {
                for (int j = 0; j < length; ++j)
                {
                    list2D.Add(new Vector2(i - rotationCenter2D.x, j - rotationCenter2D.y));
                }
            }

            outCellInfoList = new List<Vector3>();
            switch (m_part)
            {
                case FurnitureConst.Part_Z:
                    outFurnitureCenter = new Vector3(0.0f, center2D.y, center2D.x);
                    outRotateCenter = new Vector3(0.0f, rotationCenter2D.y, rotationCenter2D.x);
                    for (int i = 0; i < list2D.Count; ++i)
                    {
                        outCellInfoList.Add(new Vector3(0.0f, list2D[i].y, list2D[i].x));
                    }
                    break;
                case FurnitureConst.Part_Floor:
                    outFurnitureCenter = new Vector3(center2D.y, 0.0f, center2D.x);
                    outRotateCenter = new Vector3(rotationCenter2D.y, 0.0f, rotationCenter2D.x);
                    for (int i = 0; i < list2D.Count; ++i)
                    {
                        outCellInfoList.Add(new Vector3(list2D[i].y, 0.0f, list2D[i].x));
                    }
                    break;
                case FurnitureConst.Part_X:
                    outFurnitureCenter = new Vector3(center2D.x, center2D.y, 0.0f);
                    outRotateCenter = new Vector3(rotationCenter2D.x, rotationCenter2D.y, 0.0f);
                    for (int i = 0; i < list2D.Count; ++i)
                    {
                        outCellInfoList.Add(new Vector3(list2D[i].x, list2D[i].y, 0.0f));
                    }
                    break;
            }
        }

        /// <summary>
        /// Checks that every footprint cell exists on the current plane and gathers them; it tests
        /// existence only, not whether another piece is there. On the first missing cell it stores
        /// that position in m_tmpOutPos and returns false, leaving m_cellList and m_mainCell as
        /// they were. Only a full pass replaces both.
        /// </summary>
        protected bool SetMainCell(CellData value, List<Vector3> cellInfoList)
        {
            List<CellData> allCellList = new List<CellData>();
            for (int i = 0; i < cellInfoList.Count; ++i)
            {
                int id = Singleton<FurnitureDataManager>.Instance.CalculateCellIdByPosition(m_part, value.m_pos + cellInfoList[i]);
                CellData newMainCell = Singleton<FurnitureDataManager>.Instance.GetCellById(id);
                if (newMainCell != null)
                {
                    allCellList.Add(newMainCell);
                    // A height above zero also claims cells on the adjoining planes where a
                    // footprint cell touches a seam; Contains skips cells already gathered.
                    if (m_height > 0)
                    {
                        List<CellData> nearbyCellList = GetNearbyCellList(newMainCell);
                        if (nearbyCellList.Count > 0)
                        {
                            for (int j = 0; j < nearbyCellList.Count; ++j)
                            {
                                if (!allCellList.Contains(nearbyCellList[j]))
                                {
                                    allCellList.Add(nearbyCellList[j]);
                                }
                            }
                        }
                    }
                }
                else
                {
                    m_tmpOutPos = value.m_pos + cellInfoList[i];
                    return false;
                }
            }
            m_cellList = allCellList;
            m_mainCell = value;
            return true;

        }

        /// <summary>
        /// For a cell on an edge of its plane, returns up to m_height cells from each adjoining
        /// plane, stepping away from the seam. For example, a floor cell at x = 0 with height 2
        /// adds the Part_Z cells at y = 0 and 1 with the same z. A floor cell at z = 0 adds the
        /// Part_X cells at y = 0 and 1 with the same x. A corner cell gets both sets, and ids the
        /// manager has no cell for are skipped.
        /// </summary>
        protected List<CellData> GetNearbyCellList(CellData cell)
        {
            List<CellData> result = new List<CellData>();
            int id = 0;
            CellData nearbyCell = null;

            switch (m_part)
            {
                // A Part_Z cell at y = 0 borders the floor, and one at z = 0 borders Part_X; both
                // reach along x for the height.
                case FurnitureConst.Part_Z:
                    if (cell.m_pos.y == 0)
                    {
                        for (int i = 0; i < m_height; ++i)
                        {
                            id = Singleton<FurnitureDataManager>.Instance.CalculateCellIdByPosition(FurnitureConst.Part_Floor, new Vector3(i, 0.0f, cell.m_pos.z));
                            nearbyCell = Singleton<FurnitureDataManager>.Instance.GetCellById(id);
                            if (nearbyCell != null)
                            {
                                result.Add(nearbyCell);
                            }
                        }
                    }

                    if (cell.m_pos.z == 0)
                    {
                        for (int i = 0; i < m_height; ++i)
                        {
                            id = Singleton<FurnitureDataManager>.Instance.CalculateCellIdByPosition(FurnitureConst.Part_X, new Vector3(i, cell.m_pos.y, 0.0f));
                            nearbyCell = Singleton<FurnitureDataManager>.Instance.GetCellById(id);
                            if (nearbyCell != null)
                            {
                                result.Add(nearbyCell);
                            }
                        }
                    }
                    break;

                case FurnitureConst.Part_Floor:
                    if (cell.m_pos.x == 0)
                    {
                        for (int i = 0; i < m_height; ++i)
                        {
                            id = Singleton<FurnitureDataManager>.Instance.CalculateCellIdByPosition(FurnitureConst.Part_Z, new Vector3(0.0f, i, cell.m_pos.z));
                            nearbyCell = Singleton<FurnitureDataManager>.Instance.GetCellById(id);
                            if (nearbyCell != null)
                            {
                                result.Add(nearbyCell);
                            }
                        }
                    }

                    if (cell.m_pos.z == 0)
                    {
                        for (int i = 0; i < m_height; ++i)
                        {
                            id = Singleton<FurnitureDataManager>.Instance.CalculateCellIdByPosition(FurnitureConst.Part_X, new Vector3(cell.m_pos.x, i, 0.0f));
                            nearbyCell = Singleton<FurnitureDataManager>.Instance.GetCellById(id);
                            if (nearbyCell != null)
                            {
                                result.Add(nearbyCell);
                            }
                        }
                    }
                    break;

                // A Part_X cell at x = 0 borders Part_Z, and one at y = 0 borders the floor; both
                // reach along z for the height.
                case FurnitureConst.Part_X:
                    if (cell.m_pos.x == 0)
                    {
                        for (int i = 0; i < m_height; ++i)
                        {
                            id = Singleton<FurnitureDataManager>.Instance.CalculateCellIdByPosition(FurnitureConst.Part_Z, new Vector3(0.0f, cell.m_pos.y, i));
                            nearbyCell = Singleton<FurnitureDataManager>.Instance.GetCellById(id);
                            if (nearbyCell != null)
                            {
                                result.Add(nearbyCell);
                            }
                        }
                    }

                    if (cell.m_pos.y == 0)
                    {
                        for (int i = 0; i < m_height; ++i)
                        {
                            id = Singleton<FurnitureDataManager>.Instance.CalculateCellIdByPosition(FurnitureConst.Part_Floor, new Vector3(cell.m_pos.x, 0.0f, i));
                            nearbyCell = Singleton<FurnitureDataManager>.Instance.GetCellById(id);
                            if (nearbyCell != null)
                            {
                                result.Add(nearbyCell);
                            }
                        }
                    }
                    break;
            }

            return result;
        }

        /// <summary>
        /// Shows the given piece's model through this piece's skin, creating the skin on first use.
        /// The layer depends on the given piece's function type and is used only when the skin is
        /// created, so an existing skin keeps its layer. After SetSkin, the stored position and
        /// rotation are copied to the root, because the setters skipped the model while it did not
        /// exist.
        /// </summary>
        public void SetFurnitureSkin(FurnitureBase furniture)
        {
            if (!Available)
            {
                Debug.LogError("skin is unloaded");
                return;
            }

            if (!string.IsNullOrEmpty(furniture.m_assetsPath) && m_skin != null)
            {
                // A matching path means the model is already showing, so nothing is reloaded and
                // the component binding below is not redone either.
                if (furniture.m_assetsPath == m_assetsPath) return;
                // The root is kept: SetSkin below unloads the old model, so only its effects go here.
                m_skin.UnloadEffect();
            }
            // Function types outside the five listed cases leave the layer at 0.
            int layer = 0;
            switch (furniture.m_functionType)
            {
                case FurnitureFunctionType.General:
                    layer = LayerUtils.SceneObject;
                    break;

                case FurnitureFunctionType.SingleInteraction:
                case FurnitureFunctionType.MultiplayerInteraction:
                case FurnitureFunctionType.Feed:
                case FurnitureFunctionType.Plant:
                    layer = LayerUtils.MissionObjection;
                    break;
            }

            if (m_skin == null)
            {
                m_skin = FurnitureManager.Instance.NewFurnitureSkin<FurnitureSkin>(layer, this, null);
            }
            // 如果不是摆放动画播放中，修改播放状态
            if (FurnitureManager.Instance.Building == false)
            {
                m_skin.SetSkinChangeCallBack(OnFurnitureStart);
            }
            // SetSkin receives the given piece's path, and m_assetsPath follows it so that the
            // early return above sees the same path next time.
            m_skin.SetSkin(furniture.m_assetsPath);
            m_assetsPath = furniture.m_assetsPath;
            m_skin.Root.localPosition = m_position;
            m_skin.Root.eulerAngles = m_rotation;
            // The component is added only once per root, then bound to whichever piece was passed
            // in, which may differ from this one.
            FurnitureComponent fc = m_skin.Root.gameObject.GetComponent<FurnitureComponent>();
            if (fc == null)
            {
                fc = m_skin.Root.gameObject.AddComponent<FurnitureComponent>();
            }
            fc.SetFurniture(furniture);
        }

        /// <summary>
        /// Places the piece with the given cell as anchor, clearing the cell registrations first on
        /// each try. While the footprint leaves the grid, it nudges one step inward and recurses.
        /// It stops with m_furnitureCreateSuccess false when no cell lies inward or the nudge
        /// returns the same position. GetNewOffsetCell returns the same position when m_tmpOutPos
        /// is inside every bound, and without this check the call would recurse on one cell.
        /// </summary>
        public void SetFurnitureToCell(CellData cell)
        {
            ClearCellInfo();
            // The plane is aligned first so the footprint offsets match the anchor's plane.
            if (cell.m_part != m_part)
            {
                Part = cell.m_part;
            }
            if (!SetFurnitureTRS(cell))
            {
                CellData newMainCell = GetNewOffsetCell(cell);
                if (newMainCell == null || newMainCell.m_pos == cell.m_pos)
                {
                    m_furnitureCreateSuccess = false;
                    return;
                }
                SetFurnitureToCell(newMainCell);
            }
        }

        /// <summary>
        /// Steps the anchor one cell inward on each axis where m_tmpOutPos went out of bounds,
        /// using m_homeSize as the limit for x and z and m_homeHeight for y. Part_Z fixes only the
        /// first axis found, in the order low y, low z, high y, high z; the floor and Part_X can
        /// fix two axes at once. Example: on the floor, an anchor at x = m_homeSize - 1 with the
        /// footprint one cell further gives m_tmpOutPos.x = m_homeSize, and the anchor moves to
        /// m_homeSize - 2.
        /// </summary>
        private CellData GetNewOffsetCell(CellData cell)
        {
            Vector3 newMainCellPos = cell.m_pos;
            switch (m_part)
            {
                case FurnitureConst.Part_Z:
                    if (m_tmpOutPos.y < 0)
                    {
                        newMainCellPos.y = newMainCellPos.y + 1;
                    }
                    else if (m_tmpOutPos.z < 0)
                    {
                        newMainCellPos.z = newMainCellPos.z + 1;
                    }
                    else if (m_tmpOutPos.y >= Singleton<FurnitureDataManager>.Instance.m_homeHeight)
                    {
                        newMainCellPos.y = newMainCellPos.y - 1;
                    }
                    else if (m_tmpOutPos.z >= Singleton<FurnitureDataManager>.Instance.m_homeSize)
                    {
                        newMainCellPos.z = newMainCellPos.z - 1;
                    }
                    break;
                case FurnitureConst.Part_Floor:
                    if (m_tmpOutPos.x < 0)
                    {
                        newMainCellPos.x = newMainCellPos.x + 1;
                    }

                    if (m_tmpOutPos.z < 0)
                    {
                        newMainCellPos.z = newMainCellPos.z + 1;
                    }


                    if (m_tmpOutPos.x >= Singleton<FurnitureDataManager>.Instance.m_homeSize)
                    {
                        newMainCellPos.x = newMainCellPos.x - 1;
                    }

                    if (m_tmpOutPos.z >= Singleton<FurnitureDataManager>.Instance.m_homeSize)
                    {
                        newMainCellPos.z = newMainCellPos.z - 1;
                    }
                    break;
                case FurnitureConst.Part_X:
                    if (m_tmpOutPos.x < 0)
                    {
                        newMainCellPos.x = newMainCellPos.x + 1;
                    }

                    if (m_tmpOutPos.y < 0)
                    {
                        newMainCellPos.y = newMainCellPos.y + 1;
                    }

                    if (m_tmpOutPos.x >= Singleton<FurnitureDataManager>.Instance.m_homeSize)
                    {
                        newMainCellPos.x = newMainCellPos.x - 1;
                    }

                    if (m_tmpOutPos.y >= Singleton<FurnitureDataManager>.Instance.m_homeHeight)
                    {
                        newMainCellPos.y = newMainCellPos.y - 1;
                    }
                    break;
            }

            // The result is the manager's cell at the stepped position on the current plane, or
            // null if there is none.
            int id = Singleton<FurnitureDataManager>.Instance.CalculateCellIdByPosition(m_part, newMainCellPos);
            return Singleton<FurnitureDataManager>.Instance.GetCellById(id);
        }

        /// <summary>
        /// Detaches this piece from every cell in m_cellList but keeps the list, which the next
        /// successful SetMainCell replaces; OnFurniturePut reattaches it.
        /// </summary>
        public void ClearCellInfo()
        {
            for (int i = 0; i < m_cellList.Count; ++i)
            {
                m_cellList[i].RemoveFurniture(this);
            }
        }

        /// <summary>
        /// Places the footprint at mainCell and sets Position to (m_furnitureCenter -
        /// m_rotateCenter + anchor position) times m_uintLength, since the two translation matrices
        /// simply add. Example on the floor for width 3 and length 2: the centers (1, 0, 1.5) and
        /// (0, 0, 1) differ by (1, 0, 0.5). With the anchor at (2, 0, 3) and a cell length of 2,
        /// the position is (6, 0, 7). On failure nothing moves and false is returned.
        /// </summary>
        protected bool SetFurnitureTRS(CellData mainCell)
        {
            if (!SetMainCell(mainCell, m_cellInfoList)) return false;

            Vector3 pos = m_furnitureCenter - m_rotateCenter;
            Matrix4x4 posTRS = Matrix4x4.identity;
            posTRS *= Matrix4x4.TRS(pos * m_uintLength, Quaternion.identity, Vector3.one);
            posTRS *= Matrix4x4.TRS(m_mainCell.m_pos * m_uintLength, Quaternion.identity, Vector3.one);
            Position = posTRS.MultiplyPoint(Vector3.zero);
            return true;
        }

        /// <summary>
        /// Same as above for a trial footprint from RotateFurniture; by the time the position is
        /// computed, SetMainCell has already set m_mainCell to mainCell.
        /// </summary>
        protected bool SetFurnitureTRS(CellData mainCell, Vector3 furnitureCenter, Vector3 rotateCenter, List<Vector3> cellInfoList)
        {
            if (!SetMainCell(mainCell, cellInfoList)) return false;

            Vector3 pos = furnitureCenter - rotateCenter;
            Matrix4x4 posTRS = Matrix4x4.identity;
            posTRS *= Matrix4x4.TRS(pos * m_uintLength, Quaternion.identity, Vector3.one);
            posTRS *= Matrix4x4.TRS(mainCell.m_pos * m_uintLength, Quaternion.identity, Vector3.one);
            Position = posTRS.MultiplyPoint(Vector3.zero);
            return true;
        }

        /// <summary>
        /// Returns the anchor's neighbour one step up on its plane: y + 1 on Part_Z and Part_X, x -
        /// 1 on the floor. On the floor, when x - 1 would be negative and needChangePart is set, it
        /// returns the Part_Z cell (0, 0, z) instead. Null means no such cell.
        /// </summary>
        private CellData MoveUP(bool needChangePart = false)
        {
            Vector3 mainPos = m_mainCell.m_pos;
            int id = 0;
            CellData result = null;
            switch (m_part)
            {
                case FurnitureConst.Part_Z:
                    id = Singleton<FurnitureDataManager>.Instance.CalculateCellIdByPosition(m_part, new Vector3(mainPos.x, mainPos.y + 1.0f, mainPos.z));
                    break;
                case FurnitureConst.Part_Floor:
                    if ((mainPos.x - 1.0f) < 0 && needChangePart)
                    {
                        id = Singleton<FurnitureDataManager>.Instance.CalculateCellIdByPosition(FurnitureConst.Part_Z, new Vector3(0.0f, 0.0f, mainPos.z));
                    }
                    else
                    {
                        id = Singleton<FurnitureDataManager>.Instance.CalculateCellIdByPosition(m_part, new Vector3(mainPos.x - 1.0f, mainPos.y, mainPos.z));
                    }
                    break;
                case FurnitureConst.Part_X:
                    id = Singleton<FurnitureDataManager>.Instance.CalculateCellIdByPosition(m_part, new Vector3(mainPos.x, mainPos.y + 1.0f, mainPos.z));
                    break;
            }

            result = Singleton<FurnitureDataManager>.Instance.GetCellById(id);
            return result;
        }

        /// <summary>
        /// One step down: y - 1 on Part_Z and Part_X, x + 1 on the floor. At the y edge with
        /// needChangePart, Part_Z goes to the floor cell (0, 0, z) and Part_X to the floor cell (x,
        /// 0, 0). In the Part_X case, Part is also switched here, so the footprint is already
        /// rebuilt before placement.
        /// </summary>
        private CellData MoveDown(bool needChangePart = false)
        {
            Vector3 mainPos = m_mainCell.m_pos;
            int id = 0;
            CellData result = null;
            switch (m_part)
            {
                case FurnitureConst.Part_Z:
                    if ((mainPos.y - 1.0f) < 0 && needChangePart)
                    {
                        id = Singleton<FurnitureDataManager>.Instance.CalculateCellIdByPosition(FurnitureConst.Part_Floor, new Vector3(0.0f, 0.0f, mainPos.z));
                    }
                    else
                    {
                        id = Singleton<FurnitureDataManager>.Instance.CalculateCellIdByPosition(m_part, new Vector3(m_position.x, mainPos.y - 1.0f, mainPos.z));
                    }
                    break;
                case FurnitureConst.Part_Floor:
                    id = Singleton<FurnitureDataManager>.Instance.CalculateCellIdByPosition(m_part, new Vector3(mainPos.x + 1.0f, mainPos.y, mainPos.z));
                    break;
                case FurnitureConst.Part_X:
                    if ((mainPos.y - 1.0f) < 0 && needChangePart)
                    {
                        id = Singleton<FurnitureDataManager>.Instance.CalculateCellIdByPosition(FurnitureConst.Part_Floor, new Vector3(mainPos.x, 0.0f, 0.0f));
                        Part = FurnitureConst.Part_Floor;
                    }
                    else
                    {
                        id = Singleton<FurnitureDataManager>.Instance.CalculateCellIdByPosition(m_part, new Vector3(mainPos.x, mainPos.y - 1.0f, mainPos.z));
                    }
                    break;
            }

            result = Singleton<FurnitureDataManager>.Instance.GetCellById(id);
            return result;
        }

        /// <summary>
        /// One step left: z - 1 on Part_Z and the floor, x + 1 on Part_X. At the z edge with
        /// needChangePart, Part_Z goes to the Part_X cell (0, y, 0) and the floor to the Part_X
        /// cell (x, 0, 0).
        /// </summary>
        private CellData MoveLeft(bool needChangePart = false)
        {
            Vector3 mainPos = m_mainCell.m_pos;
            int id = 0;
            CellData result = null;
            switch (m_part)
            {
                case FurnitureConst.Part_Z:
                    if ((mainPos.z - 1.0f) < 0 && needChangePart)
                    {
                        id = Singleton<FurnitureDataManager>.Instance.CalculateCellIdByPosition(FurnitureConst.Part_X, new Vector3(0.0f, mainPos.y, 0.0f));
                    }
                    else
                    {
                        id = Singleton<FurnitureDataManager>.Instance.CalculateCellIdByPosition(m_part, new Vector3(mainPos.x, mainPos.y, mainPos.z - 1.0f));
                    }
                    break;
                case FurnitureConst.Part_Floor:
                    if ((mainPos.z - 1.0f) < 0 && needChangePart)
                    {
                        id = Singleton<FurnitureDataManager>.Instance.CalculateCellIdByPosition(FurnitureConst.Part_X, new Vector3(mainPos.x, 0.0f, 0.0f));
                    }
                    else
                    {
                        id = Singleton<FurnitureDataManager>.Instance.CalculateCellIdByPosition(m_part, new Vector3(mainPos.x, mainPos.y, mainPos.z - 1.0f));
                    }
                    break;
                case FurnitureConst.Part_X:
                    id = Singleton<FurnitureDataManager>.Instance.CalculateCellIdByPosition(m_part, new Vector3(mainPos.x + 1.0f, mainPos.y, mainPos.z));
                    break;
            }

            result = Singleton<FurnitureDataManager>.Instance.GetCellById(id);
            return result;
        }

        /// <summary>
        /// One step right: z + 1 on Part_Z and the floor, x - 1 on Part_X. At the x edge with
        /// needChangePart, Part_X goes to the Part_Z cell (0, y, 0).
        /// </summary>
        private CellData MoveRight(bool needChangePart = false)
        {
            Vector3 mainPos = m_mainCell.m_pos;
            int id = 0;
            CellData result = null;
            switch (m_part)
            {
                case FurnitureConst.Part_Z:
                    id = Singleton<FurnitureDataManager>.Instance.CalculateCellIdByPosition(m_part, new Vector3(mainPos.x, mainPos.y, mainPos.z + 1.0f));
                    break;
                case FurnitureConst.Part_Floor:
                    id = Singleton<FurnitureDataManager>.Instance.CalculateCellIdByPosition(m_part, new Vector3(mainPos.x, mainPos.y, mainPos.z + 1.0f));
                    break;
                case FurnitureConst.Part_X:
                    if ((mainPos.x - 1.0f) < 0 && needChangePart)
                    {
                        id = Singleton<FurnitureDataManager>.Instance.CalculateCellIdByPosition(FurnitureConst.Part_Z, new Vector3(0.0f, mainPos.y, 0.0f));
                    }
                    else
                    {
                        id = Singleton<FurnitureDataManager>.Instance.CalculateCellIdByPosition(m_part, new Vector3(mainPos.x - 1.0f, mainPos.y, mainPos.z));
                    }
                    break;
            }

            result = Singleton<FurnitureDataManager>.Instance.GetCellById(id);
            return result;
        }

        /// <summary>
        /// Moves the piece one cell in dir, possibly onto another plane. Cell registrations are
        /// cleared first and not restored here; that is left to OnFurniturePut. A null neighbour
        /// leaves the piece where it was but still detached.
        /// </summary>
        public virtual void UpdatePos(MoveDir dir, bool needChange = true)
        {
            ClearCellInfo();
            CellData newMainCell = null;

            switch (dir)
            {
                case MoveDir.Up:
                    newMainCell = MoveUP(needChange);
                    break;
                case MoveDir.Down:
                    newMainCell = MoveDown(needChange);
                    break;
                case MoveDir.Left:
                    // With needChange false, left and right still allow a plane change unless the
                    // piece is on the floor; up and down pass needChange unchanged.
                    if (needChange)
                    {
                        newMainCell = MoveLeft(needChange);
                    }
                    else
                    {
                        newMainCell = MoveLeft(!(m_part == FurnitureConst.Part_Floor));
                    }
                    break;
                case MoveDir.Right:
                    if (needChange)
                    {
                        newMainCell = MoveRight(needChange);
                    }
                    else
                    {
                        newMainCell = MoveRight(!(m_part == FurnitureConst.Part_Floor));
                    }
                    break;
                case MoveDir.None:
                    break;
            }

            if (newMainCell != null)
            {
                // The plane switch comes before placement so that the footprint is rebuilt for the
                // new plane.
                if (newMainCell.m_part != m_part)
                {
                    Part = newMainCell.m_part;
                }
                if (!SetFurnitureTRS(newMainCell))
                {
                    // When a piece off the floor does not fit, CheckChangePart tries the
                    // neighbouring plane; a floor piece keeps its last position.
                    if (m_part != FurnitureConst.Part_Floor)
                    {
                        if (dir != MoveDir.None) CheckChangePart(dir);
                    }
                }
            }
        }

        /// <summary>
        /// Moves a Part_Z piece going left onto Part_X, or a Part_X piece going right onto Part_Z.
        /// The old anchor's y is read before Part changes. The other coordinate comes from the
        /// center rebuilt by the Part setter, rounded by (int)(c + 0.5), so a width of 3 gives a
        /// center of 1.5 and coordinate 2. Part stays switched even when the target cell is missing
        /// or the footprint does not fit.
        /// </summary>
        private void CheckChangePart(MoveDir dir)
        {
            Vector3 mainPos = m_mainCell.m_pos;
            if (dir == MoveDir.Left && m_part == FurnitureConst.Part_Z)
            {
                Part = FurnitureConst.Part_X;
                int id = Singleton<FurnitureDataManager>.Instance.CalculateCellIdByPosition(FurnitureConst.Part_X, new Vector3((int)(m_furnitureCenter.x + 0.5f), mainPos.y, 0.0f));
                CellData targetCell = Singleton<FurnitureDataManager>.Instance.GetCellById(id);
                if (targetCell != null)
                {
                    SetFurnitureTRS(targetCell);
                }
            }
            else if (dir == MoveDir.Right && m_part == FurnitureConst.Part_X)
            {
                Part = FurnitureConst.Part_Z;
                int id = Singleton<FurnitureDataManager>.Instance.CalculateCellIdByPosition(FurnitureConst.Part_Z, new Vector3(0.0f, mainPos.y, (int)(m_furnitureCenter.z + 0.5f)));
                CellData targetCell = Singleton<FurnitureDataManager>.Instance.GetCellById(id);
                if (targetCell != null)
                {
                    SetFurnitureTRS(targetCell);
                }
            }
        }

        /// <summary>
        /// Tries a quarter turn by swapping width and length and building that footprint
        /// separately. Only if it fits at the current anchor are the size, centers and offsets
        /// committed, by which point SetFurnitureTRS has already updated the cells and Position. On
        /// failure every field stays as it was apart from m_tmpOutPos. The angle itself is left to
        /// the Direction setter.
        /// </summary>
        public bool RotateFurniture()
        {
            int tempWidth = m_length;
            int tempLength = m_width;
            Vector3 outFurnitureCenter;
            Vector3 outRotateCenter;
            List<Vector3> outCellInfoList;
            SetFurnitureAbstractInfo(tempWidth, tempLength, out outFurnitureCenter, out outRotateCenter, out outCellInfoList);
            bool result = SetFurnitureTRS(m_mainCell, outFurnitureCenter, outRotateCenter, outCellInfoList);
            if (result)
            {
                m_width = tempWidth;
                m_length = tempLength;
                m_furnitureCenter = outFurnitureCenter;
                m_rotateCenter = outRotateCenter;
                m_cellInfoList = outCellInfoList;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Attaches this piece to each claimed cell, the counterpart of ClearCellInfo.
        /// </summary>
        public virtual void OnFurniturePut()
        {
            for (int i = 0; i < m_cellList.Count; ++i)
            {
                m_cellList[i].AddFurniture(this);
            }
        }

        /// <summary>
        /// Empty hook for subclasses; SetFurnitureSkin also registers it as the skin change
        /// callback when not building.
        /// </summary>
        public virtual void OnFurnitureStart(int type = 0)
        {
        }

        /// <summary>
        /// In the building stage, Floor and Wall pieces only hand their anchor to an open
        /// BuildRoomPanel and stop. Otherwise only pieces in the manager's house list react: the
        /// local player is sent to the model unless already using furniture, and the click callback
        /// runs for interactive pieces.
        /// </summary>
        public virtual void OnFurnitureSelected()
        {
            if (Singleton<FurnitureDataManager>.Instance.m_isBuildingStage)
            {
                if (m_type == FurniturePutType.Floor || m_type == FurniturePutType.Wall)
                {
                    BuildRoomPanel buildRoom = UIManager.Instance.FindUISceneByType<BuildRoomPanel>(false);
                    if (buildRoom != null)
                    {
                        buildRoom.UpdateFurnitureToCell(m_mainCell);
                    }
                    return;
                }
            }

            if (!Singleton<FurnitureDataManager>.Instance.m_houseFurnitureList.Contains(this)) return;

            if (LPersistentData.localPlayer.fsm.GetCurrentState().GetId() != (uint)EntityState.UseFurniture)
            {
                LPersistentData.localPlayer.SetTargetPosition(m_skin.Root.position);
            }
            if (Singleton<FurnitureDataManager>.Instance.FurnitureOnClick != null && IsInteractive)
            {
                Singleton<FurnitureDataManager>.Instance.FurnitureOnClick(this);
            }
        }

        /// <summary>
        /// Detaches the piece from its cells; the skin is not touched here.
        /// </summary>
        public virtual void OnFurnitureRemove()
        {
            ClearCellInfo();
        }

        /// <summary>
        /// Maps the local player to one bit and tests it against m_permission: 1 for the owner, 2
        /// for the owner's couple and 4 for anyone else. With m_permission 3, the owner (1 &amp; 3
        /// = 1) and the couple (2 &amp; 3 = 2) may use the piece, while others get 4 &amp; 3 = 0.
        /// </summary>
        public bool GetCanUse()
        {
            int type = 0;
            if (WorldState.activeScene.GetLocalPlayer().props.id == m_roleId)
            {
                type = 1;
            }
            else if (Singleton<NewMarriageManager>.Instance.IsMyCouple(m_roleId))
            {
                type = 2;
            }
            else
            {
                type = 4;
            }

            return ((type & m_permission) >= 1);
        }
    }
}
