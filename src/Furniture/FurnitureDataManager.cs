/*
 * Keeps the client-side model of a home interior: a grid of numbered cells covering two walls and
 * the floor, the server's saved layout rows, and the furniture and tile objects built from them.
 * Server messages bound in Initialize fill and update this state (full sync, save, delete,
 * decoration mode, seat use, invites), and the Req methods send the matching requests. Editing
 * goes through two pending lists, new pieces and moved pieces, which a save turns into add and
 * change rows and a reset rolls back to the saved rows. Two arithmetic methods convert cell ids
 * and positions each way and must agree; InitData and UpgradeHomeSize build the grid with them.
 * Leaving the home map unloads everything and clears the grid and layout, so the next full sync
 * starts empty.
 */
namespace Furniture
{
    using Common;
    using Database;
    using PelnoTra;
    using JsonFx.Json;
    using myt;
    using Network;
    using Network.Messages;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class FurnitureDataManager : Singleton<FurnitureDataManager>
    {
        /// <summary>
        /// Taken once when the instance is built; it supplies the own-home id for save, delete,
        /// expand and decoration requests and the current-map home id for use and invite requests.
        /// </summary>
        private HomeManager m_homeManager = Singleton<HomeManager>.Instance;
        /// <summary>
        /// Number of cell rows along each floor side; the default is replaced from area[0] of the
        /// level config on each full sync.
        /// </summary>
        public int m_homeSize = 10;
        /// <summary>
        /// Wall height in cells; the default is replaced from area[1] of the level config on each
        /// full sync and never changed by an upgrade.
        /// </summary>
        public int m_homeHeight = 4;
        /// <summary>
        /// InitData adds ids from 1 upward in order and UpgradeHomeSize appends consecutive ids, so
        /// list index is id - 1, though GetCellById still scans. Only LeaveMap empties it, so
        /// InitData must run on an empty list.
        /// </summary>
        public List<CellData> m_homeCellList = new List<CellData>();
        /// <summary>
        /// Layout rows as last confirmed by the server; pending edits are compared against these
        /// rows when saving or resetting.
        /// </summary>
        private List<HomeLayoutInfo> m_houseData = new List<HomeLayoutInfo>();
        /// <summary>
        /// Loaded pieces that have a saved row; GetFurnitureByUid searches only this list, so tiles
        /// and unsaved pieces are never found by uid.
        /// </summary>
        public List<FurnitureBase> m_houseFurnitureList = new List<FurnitureBase>();
        /// <summary>
        /// Wall id currently shown; 1 stands for the server's 0, since RefreshFloorOrWall maps 0 to
        /// 1 and ReqSaveFurnitureInfo maps 1 back to 0.
        /// </summary>
        public int m_curWall = 1;
        /// <summary>
        /// One tile object per wall cell (parts 1 and 3), rebuilt whole by RefreshFloorOrWall.
        /// </summary>
        public List<FurnitureBase> m_houseWallList = new List<FurnitureBase>();
        /// <summary>
        /// One tile object per floor cell (part 2), rebuilt whole by RefreshFloorOrWall.
        /// </summary>
        public List<FurnitureBase> m_houseFloorList = new List<FurnitureBase>();
        /// <summary>
        /// Set from each full sync; the greeting reply handler leaves it unchanged.
        /// </summary>
        public string m_greetingWord = "";
        /// <summary>
        /// New pieces placed since the last save; Recv_SaveFurnitrueResult matches them to added
        /// rows by main cell id to give them their server uid.
        /// </summary>
        public List<FurnitureBase> m_tmpAddList = new List<FurnitureBase>();
        /// <summary>
        /// Saved pieces touched since the last save; only those whose cell or direction differs
        /// from their row are sent as changes.
        /// </summary>
        public List<FurnitureBase> m_tmpChangeList = new List<FurnitureBase>();
        /// <summary>
        /// Seat occupancy per piece; seat ids here start at 1 and are passed as seatID - 1 to
        /// StartInteraction and EndInteraction.
        /// </summary>
        public List<FurniInteractTrueData> m_interactionDataList = new List<FurniInteractTrueData>();
        /// <summary>
        /// World units per cell side: a home 10 cells wide is 40 units wide.
        /// </summary>
        public const int m_unitLength = 4;
        public int m_houseLevel;
        /// <summary>
        /// World sizes (cells times m_unitLength) set by InitData; UpgradeHomeSize updates only
        /// m_houseSize because the height stays fixed.
        /// </summary>
        public int m_houseSize;
        public int m_houseHeight;
        /// <summary>
        /// Saved wall and floor ids from the server; ReqSaveFurnitureInfo compares them with
        /// m_curWall and m_curFloor to decide whether anything changed.
        /// </summary>
        public int m_houseWall;
        public int m_houseFloor;
        /// <summary>
        /// Floor id currently shown; UnloadAll sets it to 0 so the next refresh is not skipped as
        /// unchanged.
        /// </summary>
        public int m_curFloor;
        /// <summary>
        /// Set only when the server confirms decoration mode, and cleared by a full sync or by any
        /// save result, success or not.
        /// </summary>
        public bool m_isBuildingStage;
        public CursorGetFurniture CursorFindFurniture;
        /// <summary>
        /// Raised with (success, noChange); noChange is true for a save skipped locally and for a
        /// delete result.
        /// </summary>
        public SaveResult GetSaveResult;
        public FurInfoChange FurInfoChangeHandle;
        /// <summary>
        /// Invoked once per Update call; UnloadAll drops all its subscribers.
        /// </summary>
        public UpdateFurniture FurnitureUpdateList;
        public FurnitureClick FurnitureOnClick;
        public DeleteFurniture FurnitureDeleteList;
        public GetFurnitureInteractionResult GetSelfInteractionResult;
        /// <summary>
        /// Created on the first Initialize call and kept across later calls.
        /// </summary>
        protected NetMessageReg m_msgReg;

        public delegate void CursorGetFurniture(FurnitureBase furniture);
        public delegate void DeleteFurniture(ulong uid);
        public delegate void FurInfoChange();
        public delegate void FurnitureClick(FurnitureBase furniture);
        /// <summary>
        /// isUp is true when a role takes a seat, isLoaclPlayer tells whether that role is the
        /// local player, and isDouble comes from the server reply and is false when stored
        /// occupancy is replayed.
        /// </summary>
        public delegate void GetFurnitureInteractionResult(FurnitureInteraction furniture, bool isUp, bool isLoaclPlayer, bool isDouble);
        public delegate void SaveResult(bool isSuccess, bool noChange);
        public delegate void UpdateFurniture();

        public int houseWall
        {
            get { return this.m_houseWall; }
        }

        public int houseFloor
        {
            get { return this.m_houseFloor; }
        }

        public List<HomeLayoutInfo> houseFurInfoList
        {
            // Returns the internal list itself, so changes made by callers alter the saved rows
            // used for saving and resetting.
            get { return this.m_houseData; }
        }

        /// <summary>
        /// True if any saved piece is of a plant-holding kind (IsPlant), whether or not it holds a
        /// plant; IsFurnitureHasPlant checks for an actual plant.
        /// </summary>
        public bool HasPlant
        {
            get
            {
                for (int i = 0; i < this.m_houseFurnitureList.Count; i++)
                {
                    if (this.m_houseFurnitureList[i].IsPlant)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Applies one seat change from the server. Replies for pieces not loaded are dropped
        /// without touching m_interactionDataList. Getting up removes the role from the item's
        /// player list and ends its interaction at the seat stored there, not the one in the
        /// message.
        /// </summary>
        public void ChangeFurnitureInteractionInfo(GS2U_UseFurnitrueResult data)
        {
            FurnitureInteraction furniture = GetFurnitureByUid(data.m_itemUID) as FurnitureInteraction;
            if (furniture != null)
            {
                // found marks that the item already has an entry, so a sit-down reply adds to it
                // instead of creating a second entry.
                bool found = false;
                for (int j = 0; j < this.m_interactionDataList.Count; j++)
                {
                    if (this.m_interactionDataList[j].m_itemUID == data.m_itemUID)
                    {
                        if (data.m_isUp)
                        {
                            // Server seat ids start at 1: seat 1 is index 0 on the piece.
                            furniture.StartInteraction(data.m_roleID, data.m_seatID - 1);
                            FurniTruePlayerInfo playerInfo = new FurniTruePlayerInfo();
                            playerInfo.m_roleID = data.m_roleID;
                            playerInfo.m_seatID = data.m_seatID;
                            if (this.m_interactionDataList[j].m_playerList == null)
                            {
                                this.m_interactionDataList[j].m_playerList = new List<FurniTruePlayerInfo>();
                            }
                            this.m_interactionDataList[j].m_playerList.Add(playerInfo);
                        }
                        else if (this.m_interactionDataList[j].m_playerList != null)
                        {
                            // A role that is not in the list is ignored and no EndInteraction runs
                            // for it.
                            for (int i = 0; i < this.m_interactionDataList[j].m_playerList.Count; i++)
                            {
                                if (data.m_roleID == this.m_interactionDataList[j].m_playerList[i].m_roleID)
                                {
                                    furniture.EndInteraction(data.m_roleID, this.m_interactionDataList[j].m_playerList[i].m_seatID - 1);
                                    this.m_interactionDataList[j].m_playerList.RemoveAt(i);
                                }
                            }
                        }
                        found = true;
                    }
                }
                // First occupant of an item with no entry: a new entry is created holding just
                // this role and seat.
                if (data.m_isUp && !found)
                {
                    furniture.StartInteraction(data.m_roleID, data.m_seatID - 1);
                    FurniInteractTrueData interactData = new FurniInteractTrueData();
                    interactData.m_roleID = data.m_roleID;
                    interactData.m_itemUID = data.m_itemUID;
                    interactData.m_playerList = new List<FurniTruePlayerInfo>();
                    FurniTruePlayerInfo newPlayerInfo = new FurniTruePlayerInfo();
                    newPlayerInfo.m_roleID = data.m_roleID;
                    newPlayerInfo.m_seatID = data.m_seatID;
                    interactData.m_playerList.Add(newPlayerInfo);
                    this.m_interactionDataList.Add(interactData);
                }
                // Raised for every occupant change on a loaded piece, local or not; receivers use
                // the third argument to single out the local player.
                if (this.GetSelfInteractionResult != null)
                {
                    this.GetSelfInteractionResult(furniture, data.m_isUp, data.m_roleID == LPersistentData.localPlayer.props.id, data.m_isdoubleSleep);
                }
            }
        }

        /// <summary>
        /// Inverse of CalculatePartById for whole-number coordinates. Ids run row by row: row r
        /// holds H cells of part 1, then 2r+1 floor cells, then H cells of part 3, 2H+2r+1 in all,
        /// so the rows before r take 2Hr + r*r ids. Part 1 lies on x = 0 and uses (z, y), part 3
        /// lies on z = 0 and uses (x, y), and part 2 uses (x, z). Horizontal coordinates are only
        /// checked for being negative; an id past the grid finds no cell in GetCellById.
        /// </summary>
        public int CalculateCellIdByPosition(int part, Vector3 pos)
        {
            Vector2 coord = Vector2.zero;
            int cellId = 0;
            if (part == 1)
            {
                coord = new Vector2(pos.z, pos.y);
                if (((coord.x < 0f) || (coord.y < 0f)) || (coord.y >= ((float)this.m_homeHeight)))
                {
                    return -1;
                }
                // With H = 4 and z = 1 this adds the 9 ids of row 0.
                for (int j = 0; j < coord.x; j++)
                {
                    cellId += (this.m_homeHeight * 2) + ((j * 2) + 1);
                }
                // Part 1 is numbered top down: y = H-1 is the first id of its block and y = 0 the
                // last. Example H = 4, (z=1, y=3): 9 + 1 = 10.
                cellId += this.m_homeHeight - ((int)coord.y);
                return cellId;
            }
            if (part == 2)
            {
                coord = new Vector2(pos.z, pos.x);
                if ((coord.x < 0f) || (coord.y < 0f))
                {
                    return -1;
                }
                // The floor block of row r is the L of cells whose larger coordinate is r. Cells
                // with z greater than x lie on the z = r side and come first, ordered by x; the
                // rest lie on x = r, from the corner (r, r) down to z = 0.
                if (coord.x > coord.y)
                {
                    for (int i = 0; i < coord.x; i++)
                    {
                        cellId += (this.m_homeHeight * 2) + ((i * 2) + 1);
                    }
                    // Offset x+1 into the floor block, after the H part-1 ids. Example H = 4,
                    // (x=0, z=1): 9 + 4 + 1 = 14.
                    cellId += this.m_homeHeight + (((int)coord.y) + 1);
                    return cellId;
                }
                for (int k = 0; k < coord.y; k++)
                {
                    cellId += (this.m_homeHeight * 2) + ((k * 2) + 1);
                }
                // Offset x+1 reaches the corner, and each step of z below x adds one. Example H =
                // 4, (x=1, z=0): 9 + 4 + 2 + 1 = 16, the last of row 1's three floor cells.
                cellId += (this.m_homeHeight + (((int)coord.y) + 1)) + (((int)coord.y) - ((int)coord.x));
                return cellId;
            }
            if (part == 3)
            {
                coord = new Vector2(pos.x, pos.y);
                if (((coord.x < 0f) || (coord.y < 0f)) || (coord.y >= ((float)this.m_homeHeight)))
                {
                    return -1;
                }
                for (int m = 0; m < coord.x; m++)
                {
                    cellId += (this.m_homeHeight * 2) + ((m * 2) + 1);
                }
                // Skips the part-1 block and the 2x+1 floor cells of row x; part 3 is numbered
                // bottom up from y = 0. Example H = 4, (x=1, y=0): 9 + 4 + 3 + 1 = 17.
                cellId += this.m_homeHeight + ((2 * ((int)coord.x)) + 1) + (((int)coord.y) + 1);
                return cellId;
            }
            return -1;
        }

        /// <summary>
        /// Walks the id sequence block by block, subtracting H, then 2r+1, then H for each row r,
        /// until the remainder drops to zero or below. The remainder then counts back from the end
        /// of the block holding the id (0 means its last cell), and step is one past that block, so
        /// step % 3 gives the part: 1 for the first wall block, 2 for the floor, 0 (reported as 3)
        /// for the second wall block. Ids of 0 or less skip the loop and come back as part 3 with x
        /// = -1.
        /// </summary>
        public int CalculatePartById(int cellId, out Vector3 pos)
        {
            pos = Vector3.zero;
            int part = 0;
            int step = 0;
            int remain = cellId;
            for (; remain > 0; step++)
            {
                switch (step % 3)
                {
                    case 0:
                    case 2:
                        remain -= this.m_homeHeight;
                        break;

                    case 1:
                        // step / 3 is integer division, the row number, so this subtracts 2r+1;
                        // the float cast and FloorToInt leave the value unchanged.
                        remain -= Mathf.FloorToInt(((float)(step / 3)) * 2f) + 1;
                        break;
                }
            }
            // For parts 1 and 2 this is the row of the block; after the last block of row r, step
            // is already 3r+3, hence row - 1 for part 3.
            int row = Mathf.FloorToInt((float)(step / 3));
            part = step % 3;
            if ((step % 3) == 1)
            {
                // Example H = 4, id 10: after 4, 1, 4 and 4 are taken the remainder is -3 with
                // step 4, giving part 1 at (0, 3, 1).
                pos = new Vector3(0f, (float)-remain, (float)row);
            }
            else if ((step % 3) == 2)
            {
                // The remainder runs from -2r to 0 over the floor block. Below -r the cell lies on
                // the z = r side with x = 2r + remainder; from -r up it lies on x = r with z =
                // -remainder. Example H = 4: id 14 leaves -2 in row 1, giving (0, 0, 1); id 16
                // leaves 0, giving (1, 0, 0).
                if (Mathf.Abs(remain) > row)
                {
                    pos = new Vector3((float)(((row + 1) * 2) - 2 + remain), 0f, (float)row);
                }
                else
                {
                    pos = new Vector3((float)row, 0f, (float)Mathf.Abs(remain));
                }
            }
            else
            {
                part = 3;
                // Example H = 4, id 17: remainder -3, step 6, row 2, so part 3 at (1, 0, 0).
                pos = new Vector3((float)(row - 1), (float)((this.m_homeHeight + remain) - 1), 0f);
            }
            return part;
        }

        /// <summary>
        /// Message handlers are bound only on the first call, but the map signal handlers are added
        /// on every call; Uninitialize removes them.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            if (this.m_msgReg == null)
            {
                this.m_msgReg = new NetMessageReg(new KeyValuePair<MessageType, NetMessageHandler>[] { NetMessageReg.Bind<GS2U_SendAllFurniInfo_Sync>(new Action<GS2U_SendAllFurniInfo_Sync>(this.Recv_InitFurniture)), NetMessageReg.Bind<GS2U_UseFurnitrueResult>(new Action<GS2U_UseFurnitrueResult>(this.Recv_GetPlayerUseFurniture)), NetMessageReg.Bind<GS2U_SetGreetingsResult_Sync>(new Action<GS2U_SetGreetingsResult_Sync>(this.Recv_MasterGreetings)), NetMessageReg.Bind<GS2U_SaveFurniTrueResult_Sync>(new Action<GS2U_SaveFurniTrueResult_Sync>(this.Recv_SaveFurnitrueResult)), NetMessageReg.Bind<GS2U_DelSenceTheFurniTrueResult>(new Action<GS2U_DelSenceTheFurniTrueResult>(this.Recv_DeleteFurnitureResult)), NetMessageReg.Bind<GS2U_ChangedecorateModelResult>(new Action<GS2U_ChangedecorateModelResult>(this.Recv_ChangeBuildingState)), NetMessageReg.Bind<GS2U_Invitefriendstobed>(new Action<GS2U_Invitefriendstobed>(this.Recv_FurnitureInteractionInvite)) });
            }
            Game.Sig.scene.slot_ChangeMap += new Game.SigDef.ChangeMap(this.EnterMap);
            Game.Sig.scene.slot_LeaveWorldState += new Game.SigDef.LeaveWorldState(this.LeaveMap);
        }

        public void Update(float deltaTime)
        {
            if (this.FurnitureUpdateList != null)
            {
                this.FurnitureUpdateList();
            }
        }

        public override void Uninitialize()
        {
            Game.Sig.scene.slot_ChangeMap -= new Game.SigDef.ChangeMap(this.EnterMap);
            Game.Sig.scene.slot_LeaveWorldState -= new Game.SigDef.LeaveWorldState(this.LeaveMap);
            // Before the manager goes away it asks the server to leave decoration mode and ends
            // the local player's seat use.
            this.ReqChangeBuildingState(false);
            this.EndLocalFurnitureInteraction();
        }

        /// <summary>
        /// Full sync of the visited home. The grid size comes from the level config of the current
        /// map's home, and layout rows and seat data are replaced only when the message carries
        /// them. InitData appends to m_homeCellList, so it relies on LeaveMap having cleared the
        /// previous home.
        /// </summary>
        private void Recv_InitFurniture(GS2U_SendAllFurniInfo_Sync msg)
        {
            this.m_greetingWord = msg.m_greetings;
            this.m_houseLevel = (int)Singleton<HomeManager>.Instance.GetCurrMapHomeInfo().m_homeLvl;
            if (msg.m_betweenExampleData != null)
            {
                this.m_houseData = msg.m_betweenExampleData;
            }
            Cfghome_level levelCfg = Cfghome_level.Get(this.m_houseLevel);
            this.m_homeSize = levelCfg.area[0];
            this.m_homeHeight = levelCfg.area[1];
            this.m_houseFloor = msg.m_floorID;
            this.m_houseWall = msg.m_wallID;
            this.m_isBuildingStage = false;
            this.InitData();
            if (msg.m_interactList != null)
            {
                this.m_interactionDataList = msg.m_interactList;
                // Seat occupancy is applied one second later through TimerUtil, not straight after
                // the pieces are built.
                TimerUtil.SetTimeOut(1f, delegate
                {
                    this.InitAllFurnitureInteraction();
                });
            }
            if (this.FurInfoChangeHandle != null)
            {
                this.FurInfoChangeHandle();
            }
        }

        /// <summary>
        /// Takes the server's wall, floor and rows whether or not isSucc is set. Changed rows
        /// replace saved rows with the same uid. Added rows are appended, and each is matched to a
        /// pending new piece whose main cell id equals the row's grid id; that piece gets the
        /// server uid and moves into m_houseFurnitureList.
        /// </summary>
        private void Recv_SaveFurnitrueResult(GS2U_SaveFurniTrueResult_Sync msg)
        {
            bool isSucc = msg.m_isSucc;
            this.m_isBuildingStage = false;
            this.m_houseWall = msg.m_change_wallID;
            this.m_houseFloor = msg.m_chang_floorID;
            if (msg.m_change_furnitrueData != null)
            {
                List<HomeLayoutInfo> changeList = msg.m_change_furnitrueData;
                for (int i = this.m_houseData.Count - 1; i >= 0; i--)
                {
                    for (int j = 0; j < changeList.Count; j++)
                    {
                        if (this.m_houseData[i].m_uid == changeList[j].m_uid)
                        {
                            this.m_houseData[i] = changeList[j];
                            break;
                        }
                    }
                }
            }
            if (msg.m_add_furnitrueData != null)
            {
                List<HomeLayoutInfo> addList = msg.m_add_furnitrueData;
                for (int i = 0; i < addList.Count; i++)
                {
                    this.m_houseData.Add(addList[i]);
                    for (int j = 0; j < this.m_tmpAddList.Count; j++)
                    {
                        // The first pending piece on that cell wins; the piece stays in
                        // m_tmpAddList here, and the whole list is cleared below.
                        if (this.m_tmpAddList[j].MainCell.m_cellId == addList[i].m_gridID)
                        {
                            this.m_tmpAddList[j].m_uid = addList[i].m_uid;
                            this.m_houseFurnitureList.Add(this.m_tmpAddList[j]);
                            this.m_tmpAddList[j].OnFurnitureStart(0);
                            break;
                        }
                    }
                }
            }
            this.m_tmpChangeList.Clear();
            this.m_tmpAddList.Clear();
            if (this.GetSaveResult != null)
            {
                this.GetSaveResult(isSucc, false);
            }
            if (this.FurInfoChangeHandle != null)
            {
                this.FurInfoChangeHandle();
            }
        }

        /// <summary>
        /// On success the saved row is removed before UnloadFurniture runs. The order matters:
        /// UnloadFurniture sends a delete request for any piece that still has a saved row, so with
        /// the row gone it takes the local path, unloading the skin and dropping the piece from
        /// every list. A failed delete changes nothing and raises no callback.
        /// </summary>
        private void Recv_DeleteFurnitureResult(GS2U_DelSenceTheFurniTrueResult msg)
        {
            if (msg.m_isSucc)
            {
                for (int i = 0; i < this.m_houseData.Count; i++)
                {
                    if (this.m_houseData[i].m_uid == msg.m_uid)
                    {
                        this.m_houseData.Remove(this.m_houseData[i]);
                        break;
                    }
                }
                this.UnloadFurniture(this.GetFurnitureByUid(msg.m_uid));
                if (this.FurnitureDeleteList != null)
                {
                    this.FurnitureDeleteList(msg.m_uid);
                }
                if (this.FurInfoChangeHandle != null)
                {
                    this.FurInfoChangeHandle();
                }
                if (this.GetSaveResult != null)
                {
                    this.GetSaveResult(msg.m_isSucc, true);
                }
            }
        }

        private void Recv_MasterGreetings(GS2U_SetGreetingsResult_Sync msg)
        {
        }

        /// <summary>
        /// The mask panel opens and local seat use ends whatever the result; only m_isBuildingStage
        /// depends on m_isSucc.
        /// </summary>
        private void Recv_ChangeBuildingState(GS2U_ChangedecorateModelResult msg)
        {
            if (msg.m_isSucc)
            {
                this.m_isBuildingStage = true;
            }
            OtherRoomPanel panel = UIManager.Instance.FindUISceneByType<OtherRoomPanel>(false);
            if (panel != null)
            {
                panel.OpenMaskPanel();
            }
            this.EndLocalFurnitureInteraction();
        }

        private void Recv_GetPlayerUseFurniture(GS2U_UseFurnitrueResult msg)
        {
            this.ChangeFurnitureInteractionInfo(msg);
        }

        /// <summary>
        /// Shows a prompt only if the inviter is among the active scene's players and the piece is
        /// loaded; confirming sends a request to take a seat on it, and cancelling sends nothing.
        /// </summary>
        private void Recv_FurnitureInteractionInvite(GS2U_Invitefriendstobed msg)
        {
            PelnoTra.Scene scene = WorldState.activeScene;
            for (int i = 0; i < scene.entities.listPlayer.Count; i++)
            {
                if (scene.entities.listPlayer[i].props.id == msg.m_roleID)
                {
                    string playerName = scene.entities.listPlayer[i].props.GetBaseProp<string>(RolebaseAttribute.Name);
                    FurnitureBase furn = this.GetFurnitureByUid(msg.m_itemUID);
                    if (furn == null)
                    {
                        return;
                    }
                    ButtonInformation confirmButton = new ButtonInformation();
                    ButtonInformation cancelButton = new ButtonInformation();
                    string inviteText = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.sleep_invite), playerName, furn.Name);
                    confirmButton.buttonFunc = delegate
                    {
                        this.ReqUseFurniture(msg.m_itemUID, true);
                    };
                    confirmButton.buttonName = Singleton<Locale.TextManager>.Instance.GetTextConfirm();
                    cancelButton.buttonName = Singleton<Locale.TextManager>.Instance.GetTextCancel();
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, inviteText, confirmButton, cancelButton, 0, MsgPriority.Low, true, true);
                    return;
                }
            }
        }

        /// <summary>
        /// Sends the request only; no local state changes here.
        /// </summary>
        public void ReqExpandHouse()
        {
            U2GS_UpgradeHomeArea req = new U2GS_UpgradeHomeArea();
            GS2U_HomeInfo homeInfo = this.m_homeManager.GetMyHomeInfo();
            req.m_homeID = homeInfo.m_homeID;
            req.m_areaID = 1;
            Networker.Instance.SendMessage(req);
        }

        /// <summary>
        /// When nothing is pending, the floor is unchanged and the wall is unchanged (the default
        /// wall 1 is saved as 0), success with noChange is reported locally and no request is sent.
        /// </summary>
        public void ReqSaveFurnitureInfo()
        {
            if (this.m_tmpAddList.Count == 0 && this.m_tmpChangeList.Count == 0 && this.m_curFloor == this.m_houseFloor)
            {
                if (this.m_curWall == this.m_houseWall || this.m_curWall == 1 && this.m_houseWall == 0)
                {
                    if (this.GetSaveResult != null)
                    {
                        this.GetSaveResult(true, true);
                    }
                    return;
                }
            }
            // Past the check, a request is sent even when every pending piece sits back where it
            // was, in which case the change list goes out empty.
            List<HomeLayoutInfo> addList = new List<HomeLayoutInfo>();
            List<HomeLayoutInfo> changeList = new List<HomeLayoutInfo>();
            this.GetFurnitureChangeInfo(ref addList, ref changeList);
            U2GS_SaveFurniTrueScheme req = new U2GS_SaveFurniTrueScheme();
            req.m_add_furnitrueData = addList;
            req.m_change_furnitrueData = changeList;
            req.m_chang_floorID = (ushort)this.m_curFloor;
            // 1 and 0 both mean the default wall; the server gets 0.
            req.m_change_wallID = (ushort)(this.m_curWall == 1 ? 0 : this.m_curWall);
            GS2U_HomeInfo homeInfo = this.m_homeManager.GetMyHomeInfo();
            req.m_homeID = homeInfo.m_homeID;
            req.m_areaType = 1;
            Networker.Instance.SendMessage(req);
        }

        public void ReqDeleteFurniture(ulong uid)
        {
            U2GS_DelSenceTheFurniTrue req = new U2GS_DelSenceTheFurniTrue();
            GS2U_HomeInfo homeInfo = this.m_homeManager.GetMyHomeInfo();
            req.m_homeID = homeInfo.m_homeID;
            req.m_areaType = 1;
            req.m_uid = uid;
            Networker.Instance.SendMessage(req);
        }

        /// <summary>
        /// Local seat use ends before the request goes out, for entering and leaving decoration
        /// mode alike.
        /// </summary>
        public void ReqChangeBuildingState(bool isBuilding)
        {
            this.EndLocalFurnitureInteraction();
            U2GS_ChangedecorateModel req = new U2GS_ChangedecorateModel();
            GS2U_HomeInfo homeInfo = this.m_homeManager.GetMyHomeInfo();
            req.m_homeID = homeInfo.m_homeID;
            req.m_areaType = 1;
            req.m_isDecorate = isBuilding;
            Networker.Instance.SendMessage(req);
        }

        /// <summary>
        /// Unlike save, delete and expand, which use the own home's id, use and invite requests
        /// carry the id of the home on the current map.
        /// </summary>
        public void ReqUseFurniture(ulong uid, bool isUp)
        {
            U2GS_UseFurnitrue req = new U2GS_UseFurnitrue();
            GS2U_HomeInfo homeInfo = this.m_homeManager.GetCurrMapHomeInfo();
            req.m_homeID = homeInfo.m_homeID;
            req.m_areaType = 1;
            req.m_itemUID = uid;
            req.m_isUp = isUp;
            Networker.Instance.SendMessage(req);
        }

        public void ReqInviteUseFurniture(ulong uid, ulong roleId)
        {
            U2GS_Invitefriendstobed req = new U2GS_Invitefriendstobed();
            GS2U_HomeInfo homeInfo = this.m_homeManager.GetCurrMapHomeInfo();
            req.m_homeID = homeInfo.m_homeID;
            req.m_areaType = 1;
            req.m_itemUID = uid;
            req.m_roleID = roleId;
            Networker.Instance.SendMessage(req);
        }

        /// <summary>
        /// Builds N*N + 2*N*H cells, one per id, taking part and position from CalculatePartById; N
        /// = 10 and H = 4 give 100 + 80 = 180 cells. World sizes are then set, and the furniture
        /// manager is initialised before walls, floor and pieces are built.
        /// </summary>
        public void InitData()
        {
            int cellCount = (int)Math.Pow((double)this.m_homeSize, 2d) + 2 * (this.m_homeSize * this.m_homeHeight);
            for (int cellId = 1; cellId <= cellCount; cellId++)
            {
                Vector3 pos;
                int part = this.CalculatePartById(cellId, out pos);
                this.m_homeCellList.Add(new CellData(cellId, pos, part));
            }
            this.m_houseSize = this.m_homeSize * m_unitLength;
            this.m_houseHeight = this.m_homeHeight * m_unitLength;
            FurnitureManager.Instance.Init();
            Singleton<FurnitureDataManager>.Instance.InitFurniture();
        }

        /// <summary>
        /// Does nothing when the level is unchanged or no home is shown (no cells; entering the home
        /// reads its level). If the level has no config, only m_houseLevel changes and the barrier
        /// is still refreshed.
        /// </summary>
        public void UpgradeHomeSize(int newLevel)
        {
            if (this.m_houseLevel == newLevel || this.m_homeCellList.Count == 0)
            {
                return;
            }
            this.m_houseLevel = newLevel;
            Cfghome_level levelCfg = Cfghome_level.Get(this.m_houseLevel);
            if (levelCfg != null)
            {
                int newSize = levelCfg.area[0];
                int sizeDelta = newSize - this.m_homeSize;
                // New rows N to M-1 add the sum of 2H+2r+1, which is 2H(M-N) + M*M - N*N ids.
                // Example N = 10, M = 12, H = 4: 16 + 44 = 60 new cells.
                int addCount = 2 * (sizeDelta * this.m_homeHeight) + (int)Mathf.Pow((float)newSize, 2f) - (int)Math.Pow((double)this.m_homeSize, 2d);
                // Rows are appended at the end of the id order, so existing ids and the furniture
                // on them keep their cells; new ids continue from the last one (181 to 240 in the
                // example).
                int lastCellId = this.m_homeCellList[this.m_homeCellList.Count - 1].m_cellId;
                for (int i = 1; i <= addCount; i++)
                {
                    Vector3 pos;
                    int part = this.CalculatePartById(lastCellId + i, out pos);
                    this.m_homeCellList.Add(new CellData(lastCellId + i, pos, part));
                }
                this.m_homeSize = newSize;
                this.m_houseSize = this.m_homeSize * m_unitLength;
                // Forced rebuild so floor and wall tiles cover the new cells.
                this.InitFloorAndWall(true);
            }
            FurnitureManager.Instance.UpdateBarrier();
        }

        /// <summary>
        /// Linear scan without early exit: returns the last cell with the id, or null when none has
        /// it, as for -1 from CalculateCellIdByPosition.
        /// </summary>
        public CellData GetCellById(int cellId)
        {
            CellData cell = null;
            for (int i = 0; i < this.m_homeCellList.Count; i++)
            {
                if (this.m_homeCellList[i].m_cellId == cellId)
                {
                    cell = this.m_homeCellList[i];
                }
            }
            return cell;
        }

        /// <summary>
        /// Uses integer halves of size and height. Example N = 10, H = 4: part 1 gives id 67 at (0,
        /// 2, 5), part 2 id 75 at (5, 0, 5), part 3 id 83 at (5, 2, 0). Any other part leaves id 0,
        /// for which no cell exists, so null is returned.
        /// </summary>
        public CellData GetCenterCell(int part)
        {
            int halfSize = this.m_homeSize / 2;
            int halfHeight = this.m_homeHeight / 2;
            int cellId = 0;
            switch (part)
            {
                case 1:
                    cellId = this.CalculateCellIdByPosition(part, new Vector3(0f, (float)halfHeight, (float)halfSize));
                    break;

                case 2:
                    cellId = this.CalculateCellIdByPosition(part, new Vector3((float)halfSize, 0f, (float)halfSize));
                    break;

                case 3:
                    cellId = this.CalculateCellIdByPosition(part, new Vector3((float)halfSize, (float)halfHeight, 0f));
                    break;
            }
            return this.GetCellById(cellId);
        }

        /// <summary>
        /// Floor placement types fit only part 2 and wall types only parts 1 and 3; any other type
        /// returns false.
        /// </summary>
        public bool CanPutFurnitureIntoCurCell(CellData curCell, FurniturePutType furnitureType)
        {
            int part = curCell.m_part;
            switch (furnitureType)
            {
                case FurniturePutType.Floor:
                case FurniturePutType.FurnitureOnFloor:
                    if (part == 2)
                    {
                        return true;
                    }
                    break;

                case FurniturePutType.Wall:
                case FurniturePutType.FurnitureOnWall:
                    if (part == 1 || part == 3)
                    {
                        return true;
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Floor first, then wall; isUpgrade bypasses the unchanged-id check in RefreshFloorOrWall.
        /// </summary>
        public void InitFloorAndWall(bool isUpgrade = false)
        {
            this.RefreshFloorOrWall(true, this.m_houseFloor, isUpgrade);
            this.RefreshFloorOrWall(false, this.m_houseWall, isUpgrade);
        }

        /// <summary>
        /// Shows a floor or wall id without saving it; ReqSaveFurnitureInfo later compares
        /// m_curFloor and m_curWall with the saved ids. A wall id of 0 becomes 1. An unchanged id
        /// returns early unless isUpgrade, and an id without config changes nothing.
        /// </summary>
        public void RefreshFloorOrWall(bool isFloor = true, int furnitureId = 0, bool isUpgrade = false)
        {
            furnitureId = isFloor ? furnitureId : (furnitureId == 0 ? 1 : furnitureId);
            if (furnitureId == (isFloor ? this.m_curFloor : this.m_curWall) && !isUpgrade)
            {
                return;
            }
            Cfghome_furniture furnitureCfg = Cfghome_furniture.Get(furnitureId);
            if (furnitureCfg == null)
            {
                return;
            }
            List<FurnitureBase> targetList = isFloor ? this.m_houseFloorList : this.m_houseWallList;
            // Old tiles are unloaded before new ones are built, one FurnitureBase per matching
            // cell with uid 0 and owner 0; tiles whose creation fails are left out of the list.
            this.ClearAllFurniture(ref targetList);
            List<CellData> cells = new List<CellData>();
            for (int i = 0; i < this.m_homeCellList.Count; i++)
            {
                if (this.m_homeCellList[i].m_part == 2 && isFloor)
                {
                    cells.Add(this.m_homeCellList[i]);
                }
                else if (this.m_homeCellList[i].m_part != 2 && !isFloor)
                {
                    cells.Add(this.m_homeCellList[i]);
                }
            }
            FurnitureBase furniture = null;
            for (int i = 0; i < cells.Count; i++)
            {
                furniture = new FurnitureBase(furnitureCfg.id, 0ul, 0ul, 0, cells[i], m_unitLength);
                if (furniture.m_furnitureCreateSuccess)
                {
                    furniture.Available = true;
                    furniture.SetFurnitureSkin(furniture);
                    furniture.m_skin.id = furnitureCfg.id;
                    targetList.Add(furniture);
                }
            }
            if (isFloor)
            {
                this.m_curFloor = furnitureId;
                return;
            }
            this.m_curWall = furnitureId;
            // Only the wall path passes a tile on: the last one built in the loop, or null when
            // there are no wall cells.
            FurnitureManager.Instance.UpdateFakeWall(furniture);
        }

        /// <summary>
        /// Builds a piece for each saved row whose grid id has a cell, registers it in
        /// m_houseFurnitureList and puts it down. The homestead panel, if open, is refreshed
        /// afterwards.
        /// </summary>
        public void InitFurnitureList()
        {
            if (this.m_houseData.Count > 0)
            {
                for (int i = 0; i < this.m_houseData.Count; i++)
                {
                    HomeLayoutInfo info = this.m_houseData[i];
                    CellData cell = this.GetCellById(info.m_gridID);
                    if (cell != null)
                    {
                        // Creation fails (null) for an item without config or a piece that does
                        // not fit; that row is skipped.
                        FurnitureBase furniture = this.CreateFurniture(info.m_itemID, info.m_roleID, info.m_uid, info.m_rotationY, cell, true);
                        if (furniture != null)
                        {
                            furniture.OnFurniturePut();
                        }
                    }
                }
            }
            HomesteadPanel panel = UIManager.Instance.FindUISceneByType<HomesteadPanel>(false);
            if (panel != null)
            {
                panel.UpdateUI();
            }
        }

        /// <summary>
        /// Undo of unsaved edits: each moved piece goes back to its saved cell and direction, and
        /// every pending new piece is unloaded. Moved pieces without a saved row stay where they
        /// are but leave the change list.
        /// </summary>
        public void ResetAllFurniture()
        {
            for (int i = 0; i < this.m_tmpChangeList.Count; i++)
            {
                FurnitureBase furniture = this.m_tmpChangeList[i];
                for (int j = 0; j < this.m_houseData.Count; j++)
                {
                    if (this.m_houseData[j].m_uid == furniture.m_uid)
                    {
                        furniture.ClearCellInfo();
                        CellData cell = this.GetCellById(this.m_houseData[j].m_gridID);
                        if (cell != null)
                        {
                            furniture.SetFurnitureToCell(cell);
                        }
                        furniture.Direction = this.m_houseData[j].m_rotationY;
                        furniture.OnFurniturePut();
                        break;
                    }
                }
            }
            this.m_tmpChangeList.Clear();
            this.ClearAllFurniture(ref this.m_tmpAddList);
        }

        /// <summary>
        /// Same rollback for one piece; nothing happens when its uid has no saved row, as for
        /// pieces not yet saved.
        /// </summary>
        public void ResetFurnitureToUid(FurnitureBase tmpFurn)
        {
            for (int i = 0; i < this.m_houseData.Count; i++)
            {
                if (this.m_houseData[i].m_uid == tmpFurn.m_uid)
                {
                    tmpFurn.ClearCellInfo();
                    CellData cell = this.GetCellById(this.m_houseData[i].m_gridID);
                    if (cell != null)
                    {
                        tmpFurn.SetFurnitureToCell(cell);
                    }
                    tmpFurn.Direction = this.m_houseData[i].m_rotationY;
                    tmpFurn.OnFurniturePut();
                    return;
                }
            }
        }

        /// <summary>
        /// FurnitureFactory picks the concrete class from the config's function value. Returns null
        /// when there is no config or creation fails. Only with isInit is the piece registered in
        /// m_houseFurnitureList; otherwise the caller decides where it is tracked.
        /// </summary>
        public FurnitureBase CreateFurniture(int furnitureId, ulong ownerId, ulong uId, int dir, CellData cell, bool isInit = false)
        {
            Cfghome_furniture furnitureCfg = Cfghome_furniture.Get(furnitureId);
            if (furnitureCfg != null)
            {
                FurnitureInfo info = new FurnitureInfo(furnitureCfg.id, ownerId, uId, dir, cell, m_unitLength);
                FurnitureBase furniture = FurnitureFactory.Create((FurnitureFunctionType)furnitureCfg.function, info);
                if (furniture.m_furnitureCreateSuccess)
                {
                    furniture.Available = true;
                    furniture.SetFurnitureSkin(furniture);
                    furniture.m_skin.id = furnitureCfg.id;
                    if (isInit)
                    {
                        this.m_houseFurnitureList.Add(furniture);
                    }
                    return furniture;
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Two paths. A piece with a nonzero uid that has a saved row is not unloaded here: a
        /// delete request goes to the server, behind a confirm prompt if it holds a plant or a
        /// breed, and the local unload happens when Recv_DeleteFurnitureResult comes back. Anything
        /// else, such as pending new pieces or tiles with uid 0, is unloaded at once and taken out
        /// of all three piece lists.
        /// </summary>
        public void UnloadFurniture(FurnitureBase furn)
        {
            if (furn == null)
            {
                return;
            }
            if (furn.m_uid != 0ul)
            {
                for (int i = 0; i < this.m_houseData.Count; i++)
                {
                    if (this.m_houseData[i].m_uid == furn.m_uid)
                    {
                        if (this.IsFurnitureHasPlant(furn) || this.IsFurnitureHasBreed(furn))
                        {
                            ButtonInformation confirmButton = new ButtonInformation();
                            ButtonInformation cancelButton = new ButtonInformation();
                            // The plant text is chosen when the piece is a plant holder, the breed
                            // text otherwise.
                            string deleteTip = Locale.TextManager.GetText_S(furn.IsPlant ? Locale.TextDef.home_delete_plant_tips : Locale.TextDef.home_delete_breed_tips);
                            confirmButton.buttonFunc = delegate
                            {
                                this.ReqDeleteFurniture(this.m_houseData[i].m_uid);
                            };
                            confirmButton.buttonName = Singleton<Locale.TextManager>.Instance.GetTextConfirm();
                            cancelButton.buttonName = Singleton<Locale.TextManager>.Instance.GetTextCancel();
                            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, deleteTip, confirmButton, cancelButton, 0, MsgPriority.Low, true, true);
                            return;
                        }
                        this.ReqDeleteFurniture(this.m_houseData[i].m_uid);
                        return;
                    }
                }
            }
            FurnitureManager.Instance.UnloadSkin(furn.m_skin);
            furn.OnFurnitureRemove();
            if (this.m_houseFurnitureList.Contains(furn))
            {
                this.m_houseFurnitureList.Remove(furn);
            }
            if (this.m_tmpAddList.Contains(furn))
            {
                this.m_tmpAddList.Remove(furn);
            }
            if (this.m_tmpChangeList.Contains(furn))
            {
                this.m_tmpChangeList.Remove(furn);
            }
        }

        /// <summary>
        /// Walks backwards so removals do not shift the entries still to visit; each skin is
        /// unloaded and OnFurnitureRemove called before the entry goes.
        /// </summary>
        private void ClearAllFurniture(ref List<FurnitureBase> curList)
        {
            for (int i = curList.Count - 1; i >= 0; i--)
            {
                FurnitureManager.Instance.UnloadSkin(curList[i].m_skin);
                curList[i].OnFurnitureRemove();
                curList.Remove(curList[i]);
            }
            curList.Clear();
        }

        /// <summary>
        /// Builds the cursor from config 1000 and returns null without it. Given a base piece, the
        /// cursor starts on that piece's main cell and the cell argument is ignored.
        /// </summary>
        public FurnitureCursor CreateFurnitureCursor(CellData cell, FurnitureBase baseFurniture = null)
        {
            Cfghome_furniture cursorCfg = Cfghome_furniture.Get(1000);
            if (cursorCfg != null)
            {
                cell = baseFurniture == null ? cell : baseFurniture.m_mainCell;
                FurnitureCursor cursor = new FurnitureCursor(1000, cell, m_unitLength, baseFurniture);
                cursor.SetFurnitureSkin(UniScene.LayerUtils.TerrainMesh);
                cursor.m_skin.id = cursorCfg.id;
                return cursor;
            }
            return null;
        }

        /// <summary>
        /// Unloads each skin in the cursor's list and then empties it; a null cursor is ignored.
        /// </summary>
        public void UnloadCursor(FurnitureCursor cursor)
        {
            if (cursor == null)
            {
                return;
            }
            if (cursor.m_skinList != null && cursor.m_skinList.Count > 0)
            {
                for (int i = 0; i < cursor.m_skinList.Count; i++)
                {
                    cursor.m_skinList[i].skin.Unload();
                }
            }
            cursor.m_skinList.Clear();
        }

        /// <summary>
        /// Turns pending edits into rows for ReqSaveFurnitureInfo. Every pending new piece becomes
        /// an add row at its main cell and direction. A moved piece becomes a change row only if
        /// its cell or direction differs from its saved row, keeping that row's uid, role, item and
        /// type; pieces without a saved row are skipped.
        /// </summary>
        private void GetFurnitureChangeInfo(ref List<HomeLayoutInfo> addList, ref List<HomeLayoutInfo> changeList)
        {
            for (int i = 0; i < this.m_tmpAddList.Count; i++)
            {
                FurnitureBase furniture = this.m_tmpAddList[i];
                HomeLayoutInfo addInfo = new HomeLayoutInfo();
                addInfo.m_uid = furniture.m_uid;
                addInfo.m_roleID = furniture.m_roleId;
                // Item id and function type are narrowed to ushort and byte to fit the row fields.
                addInfo.m_itemID = (ushort)furniture.m_id;
                addInfo.m_type = (byte)furniture.FunctionType;
                addInfo.m_gridID = furniture.MainCell.m_cellId;
                addInfo.m_rotationY = furniture.Direction;
                addList.Add(addInfo);
            }
            for (int i = 0; i < this.m_tmpChangeList.Count; i++)
            {
                for (int j = 0; j < this.m_houseData.Count; j++)
                {
                    if (this.m_houseData[j].m_uid == this.m_tmpChangeList[i].m_uid)
                    {
                        HomeLayoutInfo oldInfo = this.m_houseData[j];
                        FurnitureBase furniture = this.m_tmpChangeList[i];
                        if (oldInfo.m_gridID == furniture.MainCell.m_cellId && oldInfo.m_rotationY == furniture.Direction)
                        {
                            break;
                        }
                        HomeLayoutInfo changeInfo = new HomeLayoutInfo();
                        changeInfo.m_uid = oldInfo.m_uid;
                        changeInfo.m_roleID = oldInfo.m_roleID;
                        changeInfo.m_itemID = oldInfo.m_itemID;
                        changeInfo.m_type = oldInfo.m_type;
                        changeInfo.m_gridID = furniture.MainCell.m_cellId;
                        changeInfo.m_rotationY = furniture.Direction;
                        changeList.Add(changeInfo);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Empties every piece and tile list, unloads all skins and resets the shown floor to 0 and
        /// wall to 1, so a later refresh of a saved floor is not skipped as unchanged. Subscribers
        /// of FurnitureUpdateList are dropped as well; cells and saved rows stay until LeaveMap
        /// clears them.
        /// </summary>
        public void UnloadAll()
        {
            this.ClearAllFurniture(ref this.m_houseFurnitureList);
            this.ClearAllFurniture(ref this.m_tmpAddList);
            this.ClearAllFurniture(ref this.m_tmpChangeList);
            this.ClearAllFurniture(ref this.m_houseWallList);
            this.ClearAllFurniture(ref this.m_houseFloorList);
            FurnitureManager.Instance.UnloadAllSkin();
            this.m_curFloor = 0;
            this.m_curWall = 1;
            this.FurnitureUpdateList = null;
        }

        /// <summary>
        /// First match in m_houseFurnitureList, or null; pending new pieces and tiles are not
        /// searched.
        /// </summary>
        public FurnitureBase GetFurnitureByUid(ulong uid)
        {
            for (int i = 0; i < this.m_houseFurnitureList.Count; i++)
            {
                if (this.m_houseFurnitureList[i].m_uid == uid)
                {
                    return this.m_houseFurnitureList[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Ignored unless the uid maps to a loaded FurniturePlant. An empty resUrl clears the shown
        /// plant by passing null.
        /// </summary>
        public void UpdatePlantOnFurniture(Plant plant, PlantTrans plantTrans)
        {
            FurniturePlant furniture = this.GetFurnitureByUid(plant.m_itemUid) as FurniturePlant;
            if (furniture == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(plantTrans.resUrl))
            {
                furniture.UpdatePlant(plant);
                return;
            }
            furniture.UpdatePlant(null);
        }

        /// <summary>
        /// Needs both the plant-holder flag and an actual plant; a plant holder of another class
        /// counts as empty.
        /// </summary>
        public bool IsFurnitureHasPlant(FurnitureBase furn)
        {
            if (!furn.IsPlant)
            {
                return false;
            }
            FurniturePlant plant = furn as FurniturePlant;
            return plant != null && plant.HasPlant;
        }

        /// <summary>
        /// Needs both the breed flag and an actual breed; a breed holder of another class counts as
        /// empty.
        /// </summary>
        public bool IsFurnitureHasBreed(FurnitureBase furn)
        {
            if (!furn.IsBreed)
            {
                return false;
            }
            FurnitureBreed breed = furn as FurnitureBreed;
            return breed != null && breed.HasBreed;
        }

        /// <summary>
        /// Floor and wall are forced first, then saved pieces, then the local player is placed; all
        /// of it needs the cells InitData built.
        /// </summary>
        public void InitFurniture()
        {
            this.InitFloorAndWall(true);
            this.InitFurnitureList();
            this.SetPlayerToDoor();
        }

        /// <summary>
        /// Places the local player at the far floor corner, (N-1)*4 on x and z: N = 10 puts it at
        /// (36, 0, 36). The teleport request carries that same value in both m_x and m_y.
        /// </summary>
        public void SetPlayerToDoor()
        {
            LPersistentData.localPlayer.SetPosition(new Vector3((float)((this.m_homeSize - 1) * m_unitLength), 0f, (float)((this.m_homeSize - 1) * m_unitLength)));
            LPersistentData.localPlayer.SetTargetPosition(Vector3.zero);
            U2GS_Telesport req = new U2GS_Telesport();
            req.m_x = (this.m_homeSize - 1) * m_unitLength;
            req.m_y = (this.m_homeSize - 1) * m_unitLength;
            Networker.Instance.SendMessage(req);
        }

        /// <summary>
        /// Replays stored occupancy onto loaded pieces, raising GetSelfInteractionResult once per
        /// seated role with isDouble false; entries for pieces not loaded are skipped.
        /// </summary>
        public void InitAllFurnitureInteraction()
        {
            for (int i = 0; i < this.m_interactionDataList.Count; i++)
            {
                FurnitureInteraction furniture = this.GetFurnitureByUid(this.m_interactionDataList[i].m_itemUID) as FurnitureInteraction;
                if (furniture != null && this.m_interactionDataList[i].m_playerList != null)
                {
                    for (int j = 0; j < this.m_interactionDataList[i].m_playerList.Count; j++)
                    {
                        furniture.StartInteraction(this.m_interactionDataList[i].m_playerList[j].m_roleID, this.m_interactionDataList[i].m_playerList[j].m_seatID - 1);
                        if (this.GetSelfInteractionResult != null)
                        {
                            this.GetSelfInteractionResult(furniture, true, this.m_interactionDataList[i].m_playerList[j].m_roleID == LPersistentData.localPlayer.props.id, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The panel is always reset; the rest runs only while the local player's state machine is
        /// in state 33. It finds the piece whose player list holds the local role, ends the
        /// interaction locally and tells the server to get up. The entry stays in
        /// m_interactionDataList until the server's reply passes through
        /// ChangeFurnitureInteractionInfo.
        /// </summary>
        public void EndLocalFurnitureInteraction()
        {
            FurnitureInteractionPanel panel = UIManager.Instance.FindUISceneByType<FurnitureInteractionPanel>(false);
            if (panel != null)
            {
                panel.ResetPanel();
            }
            if (LPersistentData.localPlayer.fsm.GetCurrentState().GetId() == 33u)
            {
                ulong itemUid = 0ul;
                for (int i = 0; i < this.m_interactionDataList.Count; i++)
                {
                    if (this.m_interactionDataList[i].m_playerList != null)
                    {
                        for (int j = 0; j < this.m_interactionDataList[i].m_playerList.Count; j++)
                        {
                            if (this.m_interactionDataList[i].m_playerList[j].m_roleID == LPersistentData.localPlayer.props.id)
                            {
                                itemUid = this.m_interactionDataList[i].m_itemUID;
                                // This break leaves only the inner loop, so the last entry holding
                                // the local role wins.
                                break;
                            }
                        }
                    }
                }
                if (itemUid != 0ul)
                {
                    FurnitureInteraction furniture = this.GetFurnitureByUid(itemUid) as FurnitureInteraction;
                    furniture.EndInteraction();
                    furniture.ClearEffect();
                    this.ReqUseFurniture(itemUid, false);
                }
            }
        }

        /// <summary>
        /// Acts only on maps whose config has type 3 and subtype 31, the same check LeaveMap uses.
        /// </summary>
        private void EnterMap(Cfgmapsetting map)
        {
            if (map.type == 3 && map.subtype == 31)
            {
                FurnitureManager.Instance.InitOrEndBuildCameraSet(false);
            }
        }

        /// <summary>
        /// Tear-down for the same map kind: the local player object is activated again, the
        /// homestead panel cleared and all pieces and tiles unloaded. Clearing m_homeCellList and
        /// m_houseData here lets the next InitData and sync start from an empty grid.
        /// </summary>
        private void LeaveMap(PelnoTra.Scene scene)
        {
            if (scene != null)
            {
                Cfgmapsetting mapCfg = Cfgmapsetting.Get(scene.mapId);
                if (mapCfg.type == 3 && mapCfg.subtype == 31)
                {
                    WorldState.activeScene.GetLocalPlayer().gameObject.SetActive(true);
                    HomesteadPanel panel = UIManager.Instance.FindUISceneByType<HomesteadPanel>(false);
                    if (panel != null)
                    {
                        panel.ClearData();
                    }
                    this.UnloadAll();
                    this.m_homeCellList.Clear();
                    this.m_houseData.Clear();
                    FurnitureManager.Instance.PreDestroy();
                }
            }
        }
    }
}
