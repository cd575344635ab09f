/*
 * Tracks the player's floating-stone progress on the client by combining server messages with the
 * CfgFloatingClue and CfgFloatingPiece config tables. Initialize binds three message handlers. A
 * schedule message sets the current stone, piece and clue, rebuilds the per-piece condition lists
 * and the list of opened menu functions, then fires the delegate callbacks and recomputes
 * progress. Award messages replace or patch the reward list that the Check methods read. UI code
 * reads state through the properties and query methods and receives events by assigning the public
 * delegate fields.
 */
using UnityEngine;
using System.Collections.Generic;
using Network.Messages;
using System;
using Database;
using Goods;

//漂浮之石管理类
public class FloatingStoneManager : Singleton<FloatingStoneManager>
{
    /// <summary>
    /// Created once in Initialize and disposed in Uninitialize; while it exists the schedule and
    /// award handlers below receive their messages.
    /// </summary>
    protected Network.NetMessageReg m_msgReg;

    /// <summary>
    /// Zero means no stone is known yet; Recv_FloatingSchedule only treats a change of piece or
    /// stone as an unlock when both this and m_curPiece are non-zero.
    /// </summary>
    private int m_curStone = 0;

    public int curStone
    {
        get
        {
            return m_curStone;
        }
    }
    private int m_curPiece = 0;
    public int curPiece
    {
        get
        {
            return m_curPiece;
        }
    }

    private int m_curClue = 0;
    public int curClue
    {
        get
        {
            return m_curClue;
        }
    }

    /// <summary>
    /// Progress and total hold the completed and overall condition counts of the current piece, set
    /// by UpdateProgress.
    /// </summary>
    private float m_curProgress = 0;
    public float curProgress
    {
        get
        {
            return m_curProgress;
        }
    }

    private float m_curtotal = 0;
    public float curTotal
    {
        get
        {
            return m_curtotal;
        }
    }

    /// <summary>
    /// Set only when the current piece is the last enabled piece in the table; in any other case it
    /// keeps its previous value until BackToLoginClearData.
    /// </summary>
    bool m_getAll = false;
    public bool getAll
    {
        get 
        {
            return m_getAll;
        }
    }

    List<Conditions> m_curConditions = new List<Conditions>();
    public List<Conditions> curConditions
    {
        get
        {
            return m_curConditions;
        }
    }
    /// <summary>
    /// Maps a piece id to one Conditions entry per configured clue of that piece, rebuilt on every
    /// schedule message; entries for the current piece come from the server and can be null.
    /// </summary>
    Dictionary<int, List<Conditions>> m_conditionDic = new Dictionary<int, List<Conditions>>();
    /// <summary>
    /// Holds openfunction values from CfgFloatingPiece rows that CheckMenuIsActive looks up.
    /// </summary>
    List<int> m_openMenu = new List<int>();
    List<FloatingAward> m_rewardList = new List<FloatingAward>();
  
    public override void Initialize()
    {
        base.Initialize();
        // The null check keeps a repeated Initialize from registering the handlers a second time.
        if(m_msgReg == null )
        {
            m_msgReg = new Network.NetMessageReg(
               Network.NetMessageReg.Bind<GS2U_FloatingSchedule>(Recv_FloatingSchedule),
               Network.NetMessageReg.Bind<GS2U_FloatingAward>(Recv_FloatingAward),
               Network.NetMessageReg.Bind<GS2U_ReceiveFloatingAward>(Recv_FloatingAward)
           );
        }
    }

    public override void Uninitialize()
    {
        if (m_msgReg != null)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }
        base.Uninitialize();
    }

    /// <summary>
    /// Resets the cached state on return to login; m_conditionDic, m_curProgress and m_curtotal are
    /// not touched here and are rebuilt by the next schedule message.
    /// </summary>
    public void BackToLoginClearData() 
    {
        m_curStone = 0;
        m_curPiece = 0;
        m_curClue = 0;
        m_getAll = false;
        m_curConditions.Clear();
        m_openMenu.Clear();
        m_rewardList.Clear();
    }
    /// <summary>
    /// Each handler is a single public field that callers assign directly, and every call site
    /// checks it for null before invoking it.
    /// </summary>
    public delegate void NewConditionsHandle();
    public NewConditionsHandle m_newPieceHandle;
    public delegate void GetRewardStoneHandle(bool geted);
    public GetRewardStoneHandle m_getRewardStoneHandle ;
    public delegate void UpdateStoneProgressHandle(int lastCuleId, int stoneId, int pieceId, float progress, float total, bool isInit);
    public UpdateStoneProgressHandle m_updateStoneProgressHandle;
    public delegate void PieceUnlock(int pieceID);
    public PieceUnlock m_PieceUnlock;
    /// <summary>
    /// 请求领取piece的奖励
    /// </summary>
    /// <param name="pieceID"></param>
    public void RequestFloatingAward(int pieceID)
    {
        U2GS_RequestFloatingAward req = new U2GS_RequestFloatingAward();
        // The piece id goes on the wire as a byte, so a value such as 256 is sent as 0.
        req.m_pieceID = (byte)pieceID;
        Network.Networker.Instance.SendMessage(req);
    }

    //主线信息
    void Recv_FloatingSchedule(GS2U_FloatingSchedule msg)
    {

        if (msg == null )
        {
            return;
        }
        // The piece, and through it the stone, is found from the first condition's clue id rather
        // than from m_lastcluesID.
        m_curClue= msg.m_lastcluesID;
        if (Database.CfgFloatingClue.Get((int)msg.m_condList[0].m_cluesID) == null)
        {
            Debug.LogError("漂浮之石----未在配置表中找到对应的线索！！（与策划确认一下）");
            return;
        }
        var  newClue = Database.CfgFloatingClue.Get((int)msg.m_condList[0].m_cluesID);
        
        var curentPiece = Database.CfgFloatingPiece.Get(newClue.pieceid);
       
        // When a previous piece and stone are known and the new clue belongs to another piece or
        // stone, the combine panel and unlock callback get the previous ids; for example moving
        // from piece 3 to piece 4 opens the panel for piece 3 and calls m_PieceUnlock(3).
        if (m_curPiece != 0 && m_curStone != 0 )
        {
            if (m_curPiece != newClue.pieceid || m_curStone != curentPiece.stoneid )
            {
                StoneCombinePanel.Open(m_curPiece, m_curStone);
                if (m_PieceUnlock != null )
                {
                    m_PieceUnlock(m_curPiece);
                }
            }
        }
         // The current ids are overwritten only after the comparison above, which needs the
         // previous values.
         m_curPiece = curentPiece.id;
        m_curStone = curentPiece.stoneid;

        if (msg.m_condList != null )
        {
            m_curConditions = msg.m_condList;
        }

        // Every configured clue gets an entry: clues of pieces below the current one are marked
        // complete, later ones incomplete, and the current piece uses the server's condition
        // objects.
        var allClue = Database.CfgFloatingClue.GetAll();
        
        m_conditionDic.Clear();
        for (int i = 0; i < allClue.Length; i++)
        {
            var cons = new Conditions();
            if (allClue[i].pieceid < m_curPiece)
            {
                cons.m_cluesID = (uint)allClue[i].id;
                cons.m_condComplete = true;
            }
                
            else if (allClue[i].pieceid > m_curPiece)
            {
                cons.m_cluesID = (uint)allClue[i].id;
                cons.m_condComplete =false;
            }
            else
            {
                // Find returns null when the server did not send this clue; the null is stored and
                // the sort comparers below place it last.
                cons = m_curConditions.Find(_a =>
                {
                    if (_a.m_cluesID == allClue[i].id)
                        return true;
                    return false;
                });
            }
               

            List<Conditions> cond = null;
            // ContainsKey has already succeeded here, so TryGetValue also succeeds and the entry
            // is appended to the existing list.
            if (m_conditionDic.ContainsKey(allClue[i].pieceid))
            {
                
                if (m_conditionDic.TryGetValue(allClue[i].pieceid, out cond))
                {
                    m_conditionDic[allClue[i].pieceid].Add(cons);
                }
                else
                {
                    cond = new List<Conditions>();
                    cond.Add(cons);
                    m_conditionDic.Add(allClue[i].pieceid, cond);
                }
            }
            else
            {
                cond = new List<Conditions>();
                cond.Add(cons);
                m_conditionDic.Add(allClue[i].pieceid, cond);
            }
        }

       foreach (var item in m_conditionDic)
       {
           if (item.Value == null || item.Value.Count <= 0)
           {
               continue;
           }
           // Sorts each piece's list in place: nulls last, then higher clue type first, then
           // higher clue id first; for example type 2 comes before type 1, and within one type id
           // 12 comes before id 10.
           item.Value.Sort((_a, _b)=>{
               if (_a == null || _b == null)
               {
                   return _a == _b ? 0 : (_a == null ? 1 : -1);
               }
              
               var levelInfo_a = Database.CfgFloatingClue.Get((int)_a.m_cluesID);
               var levelInfo_b = Database.CfgFloatingClue.Get((int)_b.m_cluesID);
               if (levelInfo_a.type == levelInfo_b.type)
               {
                   if (levelInfo_a.id > levelInfo_b.id)
                   {
                       return -1;
                   }
                   else
                   {
                       return levelInfo_a.id == levelInfo_b.id ? 0 : 1;
                   }
               }
               else
               {
                   if (levelInfo_a.type > levelInfo_b.type)
                   {
                       return -1;
                   }
                   else
                   {
                       return 1;
                   }
               }
                 
           });
       }


       // GetAllStoneData returns enabled pieces in table order, so the last element is taken as
       // the final piece.
       var stoneList = GetAllStoneData() ;
       if (m_curPiece == stoneList[stoneList.Count-1].id)
       {
           var getAll = true;
           // m_getAll becomes true only if every current-piece condition is complete; an empty
           // condition list also yields true.
           for (int i = 0; i < m_curConditions.Count; i++)
           {
               if (!m_curConditions[i].m_condComplete)
               {
                   getAll = false;
               }
           }
 
           m_getAll = getAll;
       }
       // For a live update rather than the initial sync, completing the final piece opens the
       // combine panel for that piece.
       if (msg.m_isInit == false && m_curStone != 0 &&m_getAll)
       {
           StoneCombinePanel.Open(m_curPiece, m_curStone);
           if (m_PieceUnlock != null)
           {
                    m_PieceUnlock(m_curPiece);
                }
       }


       if (stoneList != null)
       {
           // With m_getAll the loop covers all enabled pieces except the last two and includes ids
           // up to and including the current piece, even with openfunction 0. Otherwise it covers
           // all but the last and includes only lower ids with non-zero openfunction. For example,
           // with ids 1–5 and current piece 3, ids 1 and 2 are added.
           var count = m_getAll ? stoneList.Count - 2 : stoneList.Count - 1;
           for (int i = 0; i < count; i++)
           {
               var level = stoneList[i];
               if (m_getAll)
               {
                   if (m_curPiece >= level.id)
                   {
                       m_openMenu.Add(level.openfunction);
                   }
               }
               else
               {
                   if (m_curPiece > level.id)
                   {
                       if (level.openfunction != 0)
                       {
                           m_openMenu.Add(level.openfunction);
                       }
                   }
               }
             
           }
       }
       

        // The new-piece callback runs before UpdateProgress, so listeners see the rebuilt
        // conditions before the progress event arrives.
        if (m_newPieceHandle != null )
        {
            m_newPieceHandle();
        }
        UpdateProgress(msg.m_isInit);
        Singleton<RedPointManager>.Instance.MarkRedPointChange(RedPointType.FloatStone);    //漂浮之石红点
    }

    //宝石奖励信息
    void Recv_FloatingAward(GS2U_FloatingAward msg)
    {
        if (msg == null || msg.m_rewardList == null )
        {
            return;
        }
        // Replaces the whole reward list with the server's list object instead of merging it.
        m_rewardList = msg.m_rewardList;
        if (m_newPieceHandle != null) 
        {
            m_newPieceHandle();
        }
        Singleton<RedPointManager>.Instance.MarkRedPointChange(RedPointType.FloatStone);    //漂浮之石红点
    }

    void Recv_FloatingAward(GS2U_ReceiveFloatingAward msg)
    {
        if (msg == null || msg.m_reward == null)
        {
            return;

        }
        // On success the entry with the matching piece id is replaced and the items for that piece
        // are shown; if no entry matches, nothing is shown.
        if (msg.m_isSuccss)
        {
            for (int i = 0; i < m_rewardList.Count; i++)
            {
                if (msg.m_reward.m_pieceID == m_rewardList[i].m_pieceID)
                {
                    m_rewardList[i] = msg.m_reward;
                    var piece = Database.CfgFloatingPiece.Get(msg.m_reward.m_pieceID);
                    if (piece == null || piece.piecereward == null || piece.piecereward.Length <= 0)
                    {
                        break;
                    }
                    List<Goods.ShowItemInfo> infolist = new List<ShowItemInfo>();
                    Goods.ShowItemInfo item = null;
                    for (int j = 0; j < piece.piecereward.Length; j++) 
                    {
                        if(piece.piecereward[j] == null || piece.piecereward[j].Length <= 0)
                        {
                            continue;
                        }
                        
                        // Each piecereward row is read as [type, id, count]; types 1 and 2 become
                        // the same ShowItemInfo with quality 0, and other types are skipped.
                        switch (piece.piecereward[j][0])
                        {
                            case 1:
                            item = new ShowItemInfo();
                            item.id = (uint)piece.piecereward[j][1];
                            item.num =(uint)piece.piecereward[j][2];
                            item.quality = 0;
                            infolist.Add(item);
                                break;
                            case 2:
                            item = new ShowItemInfo();
                            item.id = (uint)piece.piecereward[j][1];
                            item.num =(uint)piece.piecereward[j][2];
                            item.quality = 0;
                            infolist.Add(item);
                                break;
                        }
                        
                    }
                    // The item list panel opens from inside the SpicalShowPanel.ItemShowOrdinary
                    // callback.
                    SpicalShowPanel.ItemShowOrdinary(()=>
                    {
                        ItemShowPanel.OpenWithList(infolist);
                    });
                    break;
                }
            }
        }

        // The callback runs with the success flag whether or not an entry matched, and also on
        // failure.
        if (m_getRewardStoneHandle != null)
        {
            m_getRewardStoneHandle(msg.m_isSuccss );
        }
        Singleton<RedPointManager>.Instance.MarkRedPointChange(RedPointType.FloatStone);    //漂浮之石红点
    }

    /// <summary>
    /// Counts only the current piece's conditions, for example 3 complete out of 4 gives progress 3
    /// and total 4, which are stored as floats and passed to the listener with the clue, stone and
    /// piece ids.
    /// </summary>
    void UpdateProgress(bool isInit) 
    {
        int total = 0;
        int complet = 0;
       if(m_curConditions != null )
       {
           total = m_curConditions.Count;
       }

       for (int i = 0; i < m_curConditions.Count; i++)
       {
           if (m_curConditions[i].m_condComplete)
           {
               complet++;
           }
       }
       m_curProgress = complet;
       m_curtotal = total;
        if (m_updateStoneProgressHandle != null)
        {
            m_updateStoneProgressHandle(m_curClue,m_curStone,m_curPiece, complet,total,isInit);
        }
     }

    /// <summary>
    /// Returns true when the menu type was recorded from a passed piece's openfunction in
    /// Recv_FloatingSchedule.
    /// </summary>
    public bool CheckMenuIsActive(int menutype) 
    {
        if (m_openMenu.IndexOf(menutype) != -1)
            return true;
        return false;
    }

    /// <summary>
    /// 检查奖励
    /// </summary>
    /// <param name="pieceID"></param>
    /// <returns>-1 ，宝石不存在 1，有可领取宝石 0，无宝石可领取，m_geted m_pieceID</returns>
    public int  CheckReward(int pieceID) 
    {
        // Only the first entry with the matching piece id is checked.
        for (int i = 0; i < m_rewardList.Count;i++ )
        {
            if (pieceID == m_rewardList[i].m_pieceID)
            {
                if (m_rewardList[i].m_isGeted == false)
                {
                    return 1;
                }
                return 0;
            }
        }
        return -1;
    }
    /// <summary>
    /// Returns 1 as soon as any enabled piece of the stone has an unclaimed reward entry; pieces
    /// without an entry, or a stone with no enabled pieces, give 0.
    /// </summary>
    public int CheckStoneReward(int stoneID) 
    {
        var piecedata = GetStoneAllPieceData(stoneID);
        for (int j = 0; j < piecedata.Count; j++)
        {
            for (int i = 0; i < m_rewardList.Count; i++)
            {
                if (piecedata[j].id == m_rewardList[i].m_pieceID)
                {
                    if (m_rewardList[i].m_isGeted == false)
                    {
                        return 1;
                    }
                }
            }
        }
        return 0;
    }

     /// <summary>
     /// True when any reward entry in the list is still unclaimed, whatever its stone.
     /// </summary>
     public bool CheckStoneRedPoint()
     {
         for (int i = 0; i < m_rewardList.Count; i++)
         {
             if (!m_rewardList[i].m_isGeted)
             {
                 return true;
             }
         }
         return false;
     }

    /// <summary>
    /// Counts distinct stone ids among enabled pieces, using a linear Contains check for each row.
    /// </summary>
    public int GetStonesCount()
    {
        List<int> stones = new List<int>();
        CfgFloatingPiece[] tbl = Database.CfgFloatingPiece.GetAll();
        for (int i = 0; i < tbl.Length; ++i)
        {
            if (!stones.Contains(tbl[i].stoneid) && tbl[i].isusing == 1)
            {
                stones.Add(tbl[i].stoneid);
            }
        }

        return stones.Count;
    }

    /// <summary>
    /// Returns the first enabled piece row of each stone in table order as that stone's
    /// representative.
    /// </summary>
    public List<Database.CfgFloatingPiece> GetStonesData()
    {
        List<int> stones = new List<int>();
        List<Database.CfgFloatingPiece> pieceList = new List<CfgFloatingPiece>();
        CfgFloatingPiece[] tbl = Database.CfgFloatingPiece.GetAll();
        for (int i = 0; i < tbl.Length; ++i)
        {
            if (!stones.Contains(tbl[i].stoneid) && tbl[i].isusing == 1)
            {
                stones.Add(tbl[i].stoneid);
                pieceList.Add(tbl[i]);
            }
        }

        return pieceList;
    }

    /// <summary>
    /// Returns the enabled piece rows of one stone in table order.
    /// </summary>
    public List<Database.CfgFloatingPiece> GetStoneAllPieceData(int StoneId)
    {
        List<Database.CfgFloatingPiece> pieceList = new List<CfgFloatingPiece>();
        var tbl = Database.CfgFloatingPiece.GetAll();
        for (int i = 0; i < tbl.Length; ++i)
        {
            if (tbl[i].stoneid == StoneId && tbl[i].isusing == 1)
            {
                pieceList.Add(tbl[i]);
            }
        }

        return pieceList;
    }

    /// <summary>
    /// Returns the list stored in m_conditionDic itself, so the in-place sort below also changes
    /// the order seen by later readers; an unknown piece id gives a new empty list.
    /// </summary>
    public List<Conditions> GetStonePieceAllData(int StonePiceId)
    {
        List<Conditions> pieceList = new List<Conditions>();
        if (!m_conditionDic.TryGetValue(StonePiceId, out pieceList))
        {
            return new List<Conditions>();
        }
        // Sorts in the opposite direction to Recv_FloatingSchedule: lower type first, then lower
        // clue id first, with nulls still last.
        pieceList.Sort((_a, _b) => {
            if (_a == null || _b == null)
            {
                return _a == _b ? 0 : (_a == null ? 1 : -1);
            }
            var levelInfo_a = Database.CfgFloatingClue.Get((int)_a.m_cluesID);
            var levelInfo_b = Database.CfgFloatingClue.Get((int)_b.m_cluesID);
            if (levelInfo_a.type == levelInfo_b.type)
            {
                if (levelInfo_a.id > levelInfo_b.id)
                {
                    return 1;
                }
                else
                {
                    return levelInfo_a.id == levelInfo_b.id ? 0 : -1;
                }
            }
            else
            {
                if (levelInfo_a.type > levelInfo_b.type)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }

        });
        return pieceList; 
        
    }
    /// <summary>
    /// 获取石头的碎片总数量
    /// </summary>
    /// <param name="stoneID"></param>
    /// <returns></returns>
    public int GetPieceCountByStone(int stoneID)
    {
        CfgFloatingPiece[] tbl = Database.CfgFloatingPiece.GetAll();
        int pieceCount = 0;
        for (int i = 0; i < tbl.Length; ++i)
        {
            if (tbl[i].stoneid == stoneID && tbl[i].isusing == 1)
            {
                pieceCount++;
            }
        }

        return pieceCount;
    }

    /// <summary>
    /// Returns every enabled piece row in table order; Recv_FloatingSchedule relies on this order
    /// to find the final piece.
    /// </summary>
    public List<Database.CfgFloatingPiece> GetAllStoneData()
    {
        List<Database.CfgFloatingPiece> pieceList = new List<CfgFloatingPiece>();
        CfgFloatingPiece[] tbl = Database.CfgFloatingPiece.GetAll();
        for (int i = 0; i < tbl.Length; ++i)
        {
            if (tbl[i].isusing == 1)
            {
                pieceList.Add(tbl[i]);
            }
        }

        return pieceList;
    }

    /// <summary>
    /// Counts enabled pieces of the stone whose id is below the current piece, the same rule
    /// Recv_FloatingSchedule uses to mark earlier pieces' clues complete.
    /// </summary>
    public int GetCompletPieceCountByStone(int stoneID)
    {
        CfgFloatingPiece[] tbl = Database.CfgFloatingPiece.GetAll();
        int pieceCount = 0;
        for (int i = 0; i < tbl.Length; ++i)
        {
            if (tbl[i].stoneid == stoneID && tbl[i].id < curPiece && tbl[i].isusing == 1)
            {
                pieceCount++;
            }
        }

        return pieceCount;
    }

}
