/*
 * Implements a title panel that lists word and effect titles, shows which ones the player owns,
 * and lets the player equip word titles into three slots and apply effect titles to a preview.
 * Static handlers keep the owned-title cache from server messages up to date. While a panel
 * exists, they call its refresh methods through two static delegates. Equipping works by writing
 * local-player attributes. The attribute-change signal then calls back into the panel, which plays
 * a fly-in animation and redraws the equipped slots and the preview. When the panel is destroyed,
 * it sends the final slot and effect choices to the server in one message.
 */
using System;
using System.Collections.Generic;
using Database;
using PelnoTra;
using Locale;
using Network;
using Network.Messages;
using Res;
using UnityEngine;

/// <summary>
/// Instance fields hold the UI references and the choices made while the panel is open. The static
/// fields keep owned and limited title data between openings, and the receive handlers fill them
/// even when no panel exists.
/// </summary>
public class TitleSystemPanel : MonoBehaviour
{
    /// <summary>
    /// The order of steps matters here. The slot labels must be found before SetupEquiped writes to
    /// them, and s_info must be non-null before SetupUI, which reads its list without checks.
    /// </summary>
    private void Awake()
    {
        Transform node = base.transform.FindChild("Word/List/Grid");
        this.m_wordGrid = ((node == null) ? null : node.GetComponent<UIGrid>());
        node = base.transform.FindChild("Effect/List/Grid");
        this.m_effectGrid = ((node == null) ? null : node.GetComponent<UIGrid>());
        node = base.transform.FindChild("Title/Val");
        this.m_titleView = ((node == null) ? null : node.GetComponent<UILabel>());
        node = base.transform.FindChild("Slot");
        if (node)
        {
            // Slot children are looked up by the names Slot1 to Slot3. Each listener carries the
            // 1-based slot number, the same numbering m_selectSlot uses, with 0 meaning no
            // selection.
            for (int i = 0; i < TitleSystemPanel.KMaxSlot; i++)
            {
                Transform slot = node.FindChild("Slot" + (i + 1));
                if (slot)
                {
                    UIEventListener listener = UIEventListener.Get(slot.gameObject);
                    listener.parameter = i + 1;
                    listener.onClick = new UIEventListener.VoidDelegate(this.OnClickSlot);
                }
                // If a slot node or its Val child is missing, its m_titleLabel entry stays null,
                // and the slot-label code checks for that before writing.
                Transform slotVal = (slot == null) ? null : slot.FindChild("Val");
                this.m_titleLabel[i] = ((slotVal == null) ? null : slotVal.GetComponent<UILabel>());
            }
        }
        if (TitleSystemPanel.s_info == null)
        {
            TitleSystemPanel.s_info = new GS2U_OwnTitleList();
        }
        if (TitleSystemPanel.s_info.m_titleInfoList == null)
        {
            TitleSystemPanel.s_info.m_titleInfoList = new List<TitleInfo>();
        }
        this.SetupUI(TitleSystemPanel.TType.End);
        this.SetupEquiped();
        // The static delegates now point at this instance, so the receive handlers refresh this
        // panel. Another panel created later would replace them.
        TitleSystemPanel._OnTitleStateChanged = new TitleSystemPanel.OnTitleStateChanged(this.OnStateChanged);
        TitleSystemPanel._OnGetTitle = new TitleSystemPanel.OnGetTitle(this.OnGetNewTitle);
        Game.Sig.property.slot_AttributeChange_int += new Game.SigDef.AttributeChange_int(this.OnLpAttrChanged_int);
    }

    /// <summary>
    /// Clears the static delegates so the handlers stop calling a destroyed panel. If title data
    /// exists, it sends the current slot ids and the color and floor effect ids to the server in
    /// one message.
    /// </summary>
    private void OnDestroy()
    {
        Game.Sig.property.slot_AttributeChange_int -= new Game.SigDef.AttributeChange_int(this.OnLpAttrChanged_int);
        TitleSystemPanel._OnTitleStateChanged = null;
        TitleSystemPanel._OnGetTitle = null;
        if (TitleSystemPanel.s_info != null && TitleSystemPanel.s_info.m_titleInfoList != null)
        {
            // Indexes 1 and 3 of m_effectSetting hold the Color and Edge subtypes, which are
            // filled from the color and floor attributes. The entry at index 2, used by the Effect
            // subtype, is not part of the message.
            U2GS_ChangeTitleState message = new U2GS_ChangeTitleState
            {
                m_titleSlot1 = (ushort)this.m_slotSetting[0],
                m_titleSlot2 = (ushort)this.m_slotSetting[1],
                m_titleSlot3 = (ushort)this.m_slotSetting[2],
                m_colorSlot = (ushort)this.m_effectSetting[1],
                m_floorSlot = (ushort)this.m_effectSetting[3]
            };
            Networker.Instance.SendMessage(message);
            return;
        }
    }

    /// <summary>
    /// Only changes to the local player's five title attributes reach the panel. The new attribute
    /// value is passed on as the title id.
    /// </summary>
    private void OnLpAttrChanged_int(Character owner, RolebaseAttribute attr, int value, bool relativeValue)
    {
        if (owner != null && owner.IsLocal())
        {
            if (attr == RolebaseAttribute.TitleSlot1 || attr == RolebaseAttribute.TitleSlot2 || attr == RolebaseAttribute.TitleSlot3 || attr == RolebaseAttribute.TitleColorSlot || attr == RolebaseAttribute.TitleFloorSlot)
            {
                // Subtracting 8 turns the attribute into a slot number. This uses the same
                // numbering as the writes below, where slot n is attribute 8 + n, so attribute 10
                // gives slot 2. The color and floor attributes give numbers above KMaxSlot, which
                // OnStateChanged treats as having no target slot.
                this.OnStateChanged(value, (int)attr - 9 + 1);
            }
        }
    }

    /// <summary>
    /// For a word title going into a valid slot, this animates a copy of the title text from its
    /// list cell to the slot label and redraws the equipped state only when the flight ends. In
    /// every other case it redraws at once.
    /// </summary>
    private void OnStateChanged(int id, int state)
    {
        Cfgtitlesystem cfgtitlesystem = Cfgtitlesystem.Get(id);
        if (cfgtitlesystem != null && cfgtitlesystem.type1 == (int)TitleSystemPanel.TType.Word && this.m_wordGrid != null)
        {
            Transform gridTransform = this.m_wordGrid.transform;
            // SetupGrid names each list cell after the title id, so the cell can be found from the
            // id alone.
            Transform wordCell = gridTransform.FindChild(cfgtitlesystem.id.ToString());
            Transform slotTransform;
            // state is a 1-based slot number. Anything outside 1 to KMaxSlot, or a slot without a
            // label, leaves slotTransform null and skips the animation.
            if (state > 0 && state <= TitleSystemPanel.KMaxSlot && this.m_titleLabel[state - 1] != null)
            {
                slotTransform = this.m_titleLabel[state - 1].transform;
            }
            else
            {
                slotTransform = null;
            }
            // A title whose text is already in flight is not animated a second time. This stops
            // repeated attribute changes from stacking copies.
            UILabel flyingLabel = this.m_flyLabel.Find((UILabel o) => o.text == cfgtitlesystem.title);
            if (wordCell != null && slotTransform != null && flyingLabel == null)
            {
                // The clone comes from the cell's Val child, so the flying text looks like the
                // list entry. It is parented to the panel so it can travel outside the scroll
                // list.
                GameObject flyObject = UnityEngine.Object.Instantiate(wordCell.FindChild("Val").gameObject);
                flyObject.transform.parent = base.transform;
                flyObject.transform.localRotation = Quaternion.identity;
                flyObject.transform.localScale = Vector3.one;
                flyObject.transform.position = wordCell.position;
                UILabel word = NGUITools.AddMissingComponent<UILabel>(flyObject);
                word.text = cfgtitlesystem.title;
                this.m_flyLabel.Add(word);
                // The duration grows with distance: 0.5 times the world-space distance. A distance
                // of 2 world units gives a 1-second flight.
                float distance = Vector3.Distance(wordCell.position, slotTransform.position);
                TweenPosition tweenPosition = TweenPosition.Begin(flyObject, 0.5f * distance, slotTransform.position, true);
                // When the flight finishes, the slots are redrawn, the clone is destroyed, and the
                // label is removed from m_flyLabel, so the same title can be animated again later.
                tweenPosition.onFinished.Add(new EventDelegate(delegate
                {
                    if (TitleSystemPanel.s_info != null)
                    {
                        this.SetupEquiped();
                    }
                    if (flyObject != null)
                    {
                        UnityEngine.Object.DestroyImmediate(flyObject);
                    }
                    this.m_flyLabel.Remove(word);
                }));
                // Returning here delays SetupEquiped until the tween ends, so the slot text
                // changes only when the flying copy arrives.
                return;
            }
        }
        if (TitleSystemPanel.s_info != null)
        {
            this.SetupEquiped();
        }
    }

    /// <summary>
    /// Rebuilds only the list for the new title's type. An id with no config rebuilds both lists
    /// through TType.End.
    /// </summary>
    private void OnGetNewTitle(int id, int state)
    {
        Cfgtitlesystem cfgtitlesystem = Cfgtitlesystem.Get(id);
        if (TitleSystemPanel.s_info != null)
        {
            this.SetupUI((cfgtitlesystem == null) ? TitleSystemPanel.TType.End : ((TitleSystemPanel.TType)cfgtitlesystem.type1));
        }
    }

    /// <summary>
    /// Sorts titles by ascending rank. A rank of 2 comes before a rank of 5, and equal ranks
    /// compare as 0.
    /// </summary>
    private int CompareRank(Cfgtitlesystem a, Cfgtitlesystem b)
    {
        int result;
        if (a.rank > b.rank)
        {
            result = 1;
        }
        else if (a.rank == b.rank)
        {
            result = 0;
        }
        else
        {
            result = -1;
        }
        return result;
    }

    /// <summary>
    /// Reads the equipped ids from the local player, fills the three slot labels, and rebuilds the
    /// preview: the joined word titles plus each applied effect.
    /// </summary>
    private void SetupEquiped()
    {
        Scene activeScene = WorldState.activeScene;
        LocalPlayer localPlayer = (activeScene == null) ? null : activeScene.GetLocalPlayer();
        // Without a local player, the arrays keep their previous values, so the labels show the
        // last known choices.
        if (localPlayer != null)
        {
            this.m_slotSetting[0] = localPlayer.props.GetBaseProp<int>(RolebaseAttribute.TitleSlot1);
            this.m_slotSetting[1] = localPlayer.props.GetBaseProp<int>(RolebaseAttribute.TitleSlot2);
            this.m_slotSetting[2] = localPlayer.props.GetBaseProp<int>(RolebaseAttribute.TitleSlot3);
            this.m_effectSetting[1] = localPlayer.props.GetBaseProp<int>(RolebaseAttribute.TitleColorSlot);
            this.m_effectSetting[3] = localPlayer.props.GetBaseProp<int>(RolebaseAttribute.TitleFloorSlot);
        }
        for (int slot = 0; slot < this.m_slotSetting.Length; slot++)
        {
            if (this.m_titleLabel[slot] != null)
            {
                // An id of 0 means an empty slot. A non-zero id with no config leaves the label's
                // existing text unchanged.
                if (this.m_slotSetting[slot] == 0)
                {
                    this.m_titleLabel[slot].text = TextManager.GetText_S(TextDef.title_empty);
                }
                else
                {
                    Cfgtitlesystem cfgtitlesystem = Cfgtitlesystem.Get(this.m_slotSetting[slot]);
                    if (cfgtitlesystem != null)
                    {
                        this.m_titleLabel[slot].text = cfgtitlesystem.title;
                    }
                }
            }
        }
        // The preview text joins the filled slots in order, with no separator. For example, slot 1
        // "Brave", an empty slot 2 and slot 3 "Knight" give "BraveKnight".
        string titleText = string.Empty;
        for (int i = 0; i < TitleSystemPanel.KMaxSlot; i++)
        {
            if (this.m_slotSetting[i] == 0)
            {
                this.m_titleLabel[i].text = TextManager.GetText_S(TextDef.title_empty);
            }
            else if (this.m_titleLabel[i] != null)
            {
                titleText += this.m_titleLabel[i].text;
            }
        }
        if (this.m_titleView)
        {
            // Hides every sibling of the preview label, including any edge or effect nodes added
            // earlier. It then shows only the label, so an effect that was removed no longer
            // appears.
            for (int j = 0; j < this.m_titleView.transform.parent.childCount; j++)
            {
                this.m_titleView.transform.parent.GetChild(j).gameObject.SetActive(false);
            }
            this.m_titleView.text = titleText;
            this.m_titleView.color = Color.white;
            this.m_titleView.transform.gameObject.SetActive(true);
            // Effects are applied to the preview label's parent. A Color effect writes into that
            // parent's Val child, which is the preview label itself, so the plain text is replaced
            // by the colored markup.
            for (int k = 0; k < this.m_effectSetting.Length; k++)
            {
                Cfgtitlesystem effectCfg = Cfgtitlesystem.Get(this.m_effectSetting[k]);
                if (effectCfg != null)
                {
                    // The width and height are padded by 20 and 10 so that edge sprites placed to
                    // the left or right sit just outside the text.
                    TitleSystemPanel.SetupEffect(effectCfg, this.m_titleView.transform.parent.gameObject, titleText, 5, this.m_titleView.width + 20, this.m_titleView.height + 10, Color.white);
                }
            }
        }
    }

    /// <summary>
    /// Splits every configured title into owned and not-owned groups for the word list and the
    /// effect list, then rebuilds the list or lists that type asks for. Limite titles and other
    /// types are left out of both lists.
    /// </summary>
    private void SetupUI(TitleSystemPanel.TType type = TitleSystemPanel.TType.End)
    {
        Dictionary<bool, List<Cfgtitlesystem>> wordTitles = new Dictionary<bool, List<Cfgtitlesystem>>();
        Dictionary<bool, List<Cfgtitlesystem>> effectTitles = new Dictionary<bool, List<Cfgtitlesystem>>();
        wordTitles[true] = new List<Cfgtitlesystem>();
        wordTitles[false] = new List<Cfgtitlesystem>();
        effectTitles[true] = new List<Cfgtitlesystem>();
        effectTitles[false] = new List<Cfgtitlesystem>();
        Cfgtitlesystem[] all = Cfgtitlesystem.GetAll();
        for (int i = 0; i < all.Length; i++)
        {
            Cfgtitlesystem title = all[i];
            // A title counts as owned when its id appears in the cached owned list. The bool key
            // chooses the group.
            bool key = TitleSystemPanel.s_info.m_titleInfoList.Exists((TitleInfo info) => info.m_titleID == title.id);
            if (title.type1 == (int)TitleSystemPanel.TType.Word)
            {
                wordTitles[key].Add(title);
            }
            else if (title.type1 == (int)TitleSystemPanel.TType.Effect)
            {
                effectTitles[key].Add(title);
            }
        }
        // TType.End acts as "both lists".
        if (type == TitleSystemPanel.TType.Word || type == TitleSystemPanel.TType.End)
        {
            this.SetupList(wordTitles, this.m_wordGrid);
        }
        if (type == TitleSystemPanel.TType.Effect || type == TitleSystemPanel.TType.End)
        {
            this.SetupList(effectTitles, this.m_effectGrid);
        }
    }

    /// <summary>
    /// Fills a grid from the two groups. One running cell index carries across the groups, so the
    /// second group's cells continue after the first group's.
    /// </summary>
    private void SetupList(Dictionary<bool, List<Cfgtitlesystem>> titles, UIGrid grid)
    {
        if (grid != null)
        {
            if (titles != null)
            {
                int i = 0;
                float offy = 0f;
                Transform gridTransform = grid.transform;
                // The grid's first child serves both as the template for new cells and as cell 0,
                // which SetupGrid reuses.
                Transform cellPrefab = (gridTransform == null) ? null : gridTransform.GetChild(0);
                UIScrollView scrollView = (gridTransform == null) ? null : gridTransform.parent.GetComponent<UIScrollView>();
                UIPanel clipPanel = (gridTransform == null) ? null : gridTransform.parent.GetComponent<UIPanel>();
                Vector2 cellSize = new Vector2(grid.cellWidth, grid.cellHeight);
                // The z and w of the clip region give the visible width and height. The height
                // sets where row 0 starts.
                Vector2 scrollSize = (scrollView == null) ? Vector2.zero : new Vector2(clipPanel.finalClipRegion.z, clipPanel.finalClipRegion.w);
                foreach (KeyValuePair<bool, List<Cfgtitlesystem>> titleGroup in titles)
                {
                    // Each group is sorted by rank in place before its cells are laid out.
                    titleGroup.Value.Sort(new Comparison<Cfgtitlesystem>(this.CompareRank));
                    this.SetupTitle(gridTransform, cellPrefab.gameObject, ref i, titleGroup.Value, titleGroup.Key, offy, ref scrollSize, ref cellSize, grid.maxPerLine);
                }
                grid.Reposition();
            }
        }
    }

    /// <summary>
    /// Hands each title its own cell index and moves the shared counter forward by one, so the
    /// caller's index ends at the total number of cells used.
    /// </summary>
    private void SetupTitle(Transform parent, GameObject prefab, ref int i, List<Cfgtitlesystem> titles, bool isGeted, float offy, ref Vector2 scrollSize, ref Vector2 gridSize, int maxPerLine)
    {
        if (titles != null)
        {
            for (int j = 0; j < titles.Count; j++)
            {
                int cellIndex = i;
                i = cellIndex + 1;
                this.SetupGrid(parent, prefab, cellIndex, titles[j], isGeted, offy, ref scrollSize, ref gridSize, maxPerLine);
            }
        }
    }

    /// <summary>
    /// Reuses the child at index i, or clones the prefab when there are not yet enough children. It
    /// then positions the cell and attaches drag, collider, title and click components.
    /// </summary>
    private void SetupGrid(Transform parent, GameObject prefab, int i, Cfgtitlesystem title, bool isGeted, float offy, ref Vector2 scrollSize, ref Vector2 gridSize, int maxPerline)
    {
        GameObject cell = null;
        if (i < parent.childCount)
        {
            cell = parent.GetChild(i).gameObject;
        }
        else
        {
            cell = NGUITools.AddChild(parent.gameObject, prefab);
        }
        cell.SetActive(true);
        // The id as the name is what OnStateChanged searches for.
        cell.name = title.id.ToString();
        if (maxPerline > 1)
        {
            // Columns are centered around x = 0. With 2 per line and a cell width of 100, index 0
            // goes to -50 and index 1 to 50. Rows go down from the top of the clip area. With a
            // height of 400 and a cell height of 60, index 2 is in row 1 at y = 200 - 1.5 * 60 =
            // 110.
            cell.transform.localPosition = new Vector3(((float)(i % maxPerline) - (float)maxPerline / 2f + 0.5f) * gridSize.x, scrollSize.y / 2f + ((float)(-i / maxPerline) - 0.5f) * gridSize.y - offy, 0f);
        }
        else
        {
            // With one cell per line, x stays at 0 and each index gets its own row.
            cell.transform.localPosition = new Vector3(0f, scrollSize.y / 2f + ((float)(-i / maxPerline) - 0.5f) * gridSize.y - offy, 0f);
        }
        NGUITools.AddMissingComponent<UIDragScrollView>(cell);
        // The collider matches the cell size so that clicks and drags hit the whole cell.
        NGUITools.AddMissingComponent<BoxCollider>(cell).size = gridSize;
        Title titleCell = NGUITools.AddMissingComponent<Title>(cell);
        titleCell.Setup(title, isGeted);
        // The config object is stored as the listener parameter, and OnClickTitle reads it back.
        UIEventListener listener = NGUITools.AddMissingComponent<UIEventListener>(cell);
        listener.onClick = new UIEventListener.VoidDelegate(this.OnClickTitle);
        listener.parameter = title;
    }

    /// <summary>
    /// Fills the detail area for a title. Each part is written only if its node and label exist.
    /// </summary>
    private void SetupDetail(Cfgtitlesystem title, bool isGeted)
    {
        if (title != null)
        {
            Transform detailNode = base.transform.FindChild("ItemDetail/Name");
            UILabel detailLabel = (detailNode == null) ? null : detailNode.GetComponent<UILabel>();
            if (detailLabel)
            {
                // A title that is not owned and has a non-zero hide flag shows placeholder marks
                // instead of its name.
                detailLabel.text = ((isGeted || title.hide == 0) ? title.title : "????");
            }
            detailNode = base.transform.FindChild("ItemDetail/From");
            detailLabel = ((detailNode == null) ? null : detailNode.GetComponent<UILabel>());
            if (detailLabel)
            {
                detailLabel.text = title.describe;
            }
            detailNode = base.transform.FindChild("ItemDetail/Time");
            detailLabel = ((detailNode == null) ? null : detailNode.GetComponent<UILabel>());
            if (detailLabel)
            {
                // A time of 0 or less shows the "no limit" text. Otherwise it shows the number of
                // hours, so 24 gives "24" followed by the hour text.
                if (title.time <= 0)
                {
                    detailLabel.text = TextManager.GetText_S(TextDef.title_time_no_limit);
                    return;
                }
                detailLabel.text = title.time + TextManager.GetText_S(TextDef.hour);
            }
        }
    }

    /// <summary>
    /// Selects the clicked title, highlights it in its list and, if the cell is enabled, equips it.
    /// A word title goes into a slot. An effect title is toggled on or off for its subtype.
    /// </summary>
    private void OnClickTitle(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        Title clickedTitle = go.GetComponent<Title>();
        Cfgtitlesystem cfgtitlesystem = (listener == null) ? null : ((Cfgtitlesystem)listener.parameter);
        if (cfgtitlesystem != null)
        {
            // The enable flag of the cell's Title component is used as "owned" for the detail view
            // and as the condition for equipping.
            this.OnSelectTitle(cfgtitlesystem, clickedTitle.enable);
            Transform gridTransform = (cfgtitlesystem.type1 == (int)TitleSystemPanel.TType.Word) ? this.m_wordGrid.transform : this.m_effectGrid.transform;
            for (int i = 0; i < gridTransform.childCount; i++)
            {
                Title cellTitle = gridTransform.GetChild(i).GetComponent<Title>();
                if (cellTitle)
                {
                    cellTitle.Select(clickedTitle);
                }
            }
            if (clickedTitle.enable)
            {
                Scene activeScene = WorldState.activeScene;
                LocalPlayer localPlayer = (activeScene == null) ? null : activeScene.GetLocalPlayer();
                // equipedSlot is the 1-based slot that already holds this title, or 0 if none
                // does. When several slots match, the last one wins.
                int equipedSlot = 0;
                int slotAttr = this.m_selectSlot;
                for (int j = 0; j < this.m_slotSetting.Length; j++)
                {
                    if (this.m_slotSetting[j] == cfgtitlesystem.id)
                    {
                        equipedSlot = j + 1;
                    }
                }
                switch (cfgtitlesystem.type1)
                {
                    case (int)TitleSystemPanel.TType.Word:
                        // When no slot is selected, the title goes into the first empty slot. If
                        // all three are full, slotAttr stays 0 and the "select a slot" prompt is
                        // shown.
                        if (slotAttr == 0)
                        {
                            for (int k = 0; k < this.m_slotSetting.Length; k++)
                            {
                                if (this.m_slotSetting[k] == 0)
                                {
                                    slotAttr = k + 1;
                                    break;
                                }
                            }
                        }
                        if (slotAttr > 0)
                        {
                            // Converts slot number to attribute value: slot 2 becomes 10. The same
                            // mapping appears where attributes are cleared.
                            slotAttr += 8;
                        }
                        break;
                    case (int)TitleSystemPanel.TType.Effect:
                        // Only subtypes 1 to 3 are handled, and the subtype number also indexes
                        // m_effectSetting.
                        if (0 < cfgtitlesystem.type2 && cfgtitlesystem.type2 < 4)
                        {
                            switch ((TitleSystemPanel.TSubType)cfgtitlesystem.type2)
                            {
                                case TitleSystemPanel.TSubType.Color:
                                    slotAttr = 12;
                                    break;
                                case TitleSystemPanel.TSubType.Edge:
                                    slotAttr = 13;
                                    break;
                                case TitleSystemPanel.TSubType.Effect:
                                    slotAttr = 0;
                                    break;
                            }
                            // Clicking the effect that is already applied for this subtype removes
                            // it. The attribute is cleared and slotAttr is set to 0 so the write
                            // further down is skipped. TSubType.Effect gives slotAttr 0, so toggling
                            // it only changes the local array and no attribute.
                            if (this.m_effectSetting[cfgtitlesystem.type2] != cfgtitlesystem.id)
                            {
                                this.m_effectSetting[cfgtitlesystem.type2] = cfgtitlesystem.id;
                            }
                            else
                            {
                                this.m_effectSetting[cfgtitlesystem.type2] = 0;
                                localPlayer.props.SetBaseProp((RolebaseAttribute)slotAttr, 0);
                                slotAttr = 0;
                            }
                        }
                        break;
                }
                // A title that is already equipped cannot be placed again when no slot is
                // selected. A prompt is shown and nothing is written.
                if (equipedSlot > 0 && this.m_selectSlot == 0)
                {
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.title_equiped), null, null, 0, MsgPriority.Low, true, true);
                    return;
                }

                // Moves a title between slots. If title 5 is in slot 1 and slot 3 is selected,
                // slot 1's attribute is set to 0 before slot 3 gets 5. If the selected slot is the
                // one it is already in, nothing is cleared.
                if (equipedSlot > 0 && this.m_selectSlot != equipedSlot && localPlayer != null)
                {
                    localPlayer.props.SetBaseProp((RolebaseAttribute)(equipedSlot - 1 + 9), 0);
                }
                // Writing the attribute fires the attribute-change signal. That signal drives the
                // fly animation and the refresh, so nothing is redrawn here.
                if (slotAttr > 0)
                {
                    if (localPlayer != null)
                    {
                        localPlayer.props.SetBaseProp((RolebaseAttribute)slotAttr, cfgtitlesystem.id);
                        return;
                    }
                }
                else if (cfgtitlesystem.type1 == (int)TitleSystemPanel.TType.Word)
                {
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.title_select_slot), null, null, 0, MsgPriority.Low, true, true);
                    return;
                }
            }
            else
            {
                // A title that is not owned shows a hint matched to its type, and nothing is
                // equipped.
                string content = (cfgtitlesystem.type1 == (int)TitleSystemPanel.TType.Word) ? TextManager.GetText_S(TextDef.title_tips_ungeted_word) : TextManager.GetText_S(TextDef.title_tips_ungeted_effect);
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, content, null, null, 0, MsgPriority.Low, true, true);
            }
        }
    }

    private void OnSelectTitle(Cfgtitlesystem title, bool isGeted)
    {
        this.m_selectTitle = title;
        this.SetupDetail(title, isGeted);
    }

    /// <summary>
    /// Clicking the selected slot again deselects it and, if it holds a title, unequips it.
    /// Clicking a different slot selects that slot.
    /// </summary>
    private void OnClickSlot(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener)
        {
            int slot = (int)listener.parameter;
            if (this.m_selectSlot == slot)
            {
                if (this.m_selectSlot > 0 && this.m_selectSlot <= TitleSystemPanel.KMaxSlot && this.m_slotSetting[this.m_selectSlot - 1] > 0)
                {
                    Scene activeScene = WorldState.activeScene;
                    LocalPlayer localPlayer = (activeScene == null) ? null : activeScene.GetLocalPlayer();
                    if (localPlayer != null)
                    {
                        // Uses the same slot-to-attribute mapping as equipping: slot 2 is cleared
                        // through attribute 10.
                        localPlayer.props.SetBaseProp((RolebaseAttribute)(this.m_selectSlot + 9 - 1), 0);
                    }
                }
                this.m_selectSlot = 0;
            }
            else
            {
                this.m_selectSlot = slot;
            }
            // Only the Sel child beside the selected slot's label is shown. With m_selectSlot at
            // 0, every marker is hidden.
            for (int i = 0; i < TitleSystemPanel.KMaxSlot; i++)
            {
                Transform selMark = (this.m_titleLabel[i] == null) ? null : this.m_titleLabel[i].transform.parent.FindChild("Sel");
                if (selMark)
                {
                    selMark.gameObject.SetActive(i == this.m_selectSlot - 1);
                }
            }
        }
    }

    /// <summary>
    /// Merges a full owned-title list from the server into the static caches, then tells an open
    /// panel to redraw.
    /// </summary>
    public static void OnRecvTitleInfoList(GS2U_OwnTitleList info)
    {
        if (TitleSystemPanel.s_info == null)
        {
            TitleSystemPanel.s_info = new GS2U_OwnTitleList();
        }
        if (TitleSystemPanel.s_info.m_titleInfoList == null)
        {
            TitleSystemPanel.s_info.m_titleInfoList = new List<TitleInfo>();
        }
        if (info != null && info.m_titleInfoList != null)
        {
            // Limited titles are keyed by id, so a repeated id replaces the earlier entry. Other
            // titles are appended to the owned list without checking for an existing entry.
            TitleSystemPanel.TType limiteType = TitleSystemPanel.TType.Limite;
            int i = 0;
            int count = info.m_titleInfoList.Count;
            while (i < count)
            {
                TitleInfo titleInfo = info.m_titleInfoList[i];
                if (titleInfo != null)
                {
                    Cfgtitlesystem cfgtitlesystem = Cfgtitlesystem.Get(titleInfo.m_titleID);
                    if (cfgtitlesystem != null)
                    {
                        if (cfgtitlesystem.type1 == (int)limiteType)
                        {
                            TitleSystemPanel.s_limiyeInfo[titleInfo.m_titleID] = titleInfo;
                        }
                        else
                        {
                            TitleSystemPanel.s_info.m_titleInfoList.Add(titleInfo);
                        }
                    }
                }
                i++;
            }
        }
        // Calls both panel callbacks with id 0: one redraws the equipped slots and the other
        // rebuilds the lists. If no panel is open, the delegates are null and only the caches
        // change.
        if (TitleSystemPanel._OnTitleStateChanged != null)
        {
            TitleSystemPanel._OnTitleStateChanged(0, 0);
        }
        if (TitleSystemPanel._OnGetTitle != null)
        {
            TitleSystemPanel._OnGetTitle(0, 0);
        }
    }

    /// <summary>
    /// Records one newly gained title and shows a prompt built from the title's name. An id with no
    /// config changes nothing and shows no prompt.
    /// </summary>
    public static void OnRecvAddTitleInfo(GS2U_AddTitle info)
    {
        if (TitleSystemPanel.s_info == null)
        {
            TitleSystemPanel.s_info = new GS2U_OwnTitleList();
        }
        if (info != null)
        {
            if (TitleSystemPanel.s_info.m_titleInfoList == null)
            {
                TitleSystemPanel.s_info.m_titleInfoList = new List<TitleInfo>();
            }
            Cfgtitlesystem cfgtitlesystem = Cfgtitlesystem.Get(info.m_titleID);
            if (cfgtitlesystem != null)
            {
                TitleInfo titleInfo = new TitleInfo();
                titleInfo.m_titleID = info.m_titleID;
                titleInfo.m_endTime = info.m_endTime;
                string prompt = string.Empty;
                // Limited titles are stored by id and sent to TitleLimitePanel. They do not
                // trigger a rebuild of this panel's lists.
                if (cfgtitlesystem.type1 == (int)TitleSystemPanel.TType.Limite)
                {
                    prompt = TextManager.GetText_S(TextDef.title_get_effect);
                    TitleSystemPanel.s_limiyeInfo[info.m_titleID] = titleInfo;
                    TitleLimitePanel.ChangeLimiteTitle(info.m_titleID, titleInfo);
                }
                else
                {
                    if (cfgtitlesystem.type1 == (int)TitleSystemPanel.TType.Word)
                    {
                        prompt = TextManager.GetText_S(TextDef.title_get_word);
                    }
                    else
                    {
                        prompt = TextManager.GetText_S(TextDef.title_get_effect);
                    }
                    // The owned list gets the title only if its id is missing, but the open panel
                    // is told to rebuild either way.
                    TitleInfo ownedInfo = TitleSystemPanel.s_info.m_titleInfoList.Find((TitleInfo o) => o.m_titleID == info.m_titleID);
                    if (ownedInfo == null)
                    {
                        TitleSystemPanel.s_info.m_titleInfoList.Add(titleInfo);
                    }
                    if (TitleSystemPanel._OnGetTitle != null)
                    {
                        TitleSystemPanel._OnGetTitle(info.m_titleID, 0);
                    }
                }
                // The prompt is the type-specific text, then a colon, then the title name.
                prompt = prompt + ": " + cfgtitlesystem.title;
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, prompt, null, null, 0, MsgPriority.Low, true, true);
            }
            return;
        }
    }

    /// <summary>
    /// Only limited titles are removed. A removed id that is not in s_limiyeInfo leaves every cache
    /// unchanged.
    /// </summary>
    public static void OnRecvDelTitleInfo(GS2U_DelTitle info)
    {
        if (info != null)
        {
            TitleInfo titleInfo = null;
            if (TitleSystemPanel.s_limiyeInfo.TryGetValue(info.m_titleID, out titleInfo))
            {
                TitleSystemPanel.s_limiyeInfo.Remove(info.m_titleID);
                TitleLimitePanel.ChangeLimiteTitle(info.m_titleID, null);
            }
            return;
        }
    }

    /// <summary>
    /// Builds the local player's title string and effect list directly from the player's
    /// attributes, so it works without a panel. Without a local player, it returns an empty string
    /// and an empty list.
    /// </summary>
    public static string GetTitle(out List<Cfgtitlesystem> effects)
    {
        effects = new List<Cfgtitlesystem>();
        string[] slotTitles = new string[TitleSystemPanel.KMaxSlot];
        Scene activeScene = WorldState.activeScene;
        LocalPlayer localPlayer = (activeScene == null) ? null : activeScene.GetLocalPlayer();
        if (localPlayer != null)
        {
            // Slots whose id has no config keep a null entry in slotTitles.
            Cfgtitlesystem cfgtitlesystem = Cfgtitlesystem.Get(localPlayer.props.GetBaseProp<int>(RolebaseAttribute.TitleSlot1));
            if (cfgtitlesystem != null)
            {
                slotTitles[0] = cfgtitlesystem.title;
            }
            cfgtitlesystem = Cfgtitlesystem.Get(localPlayer.props.GetBaseProp<int>(RolebaseAttribute.TitleSlot2));
            if (cfgtitlesystem != null)
            {
                slotTitles[1] = cfgtitlesystem.title;
            }
            cfgtitlesystem = Cfgtitlesystem.Get(localPlayer.props.GetBaseProp<int>(RolebaseAttribute.TitleSlot3));
            if (cfgtitlesystem != null)
            {
                slotTitles[2] = cfgtitlesystem.title;
            }
            cfgtitlesystem = Cfgtitlesystem.Get(localPlayer.props.GetBaseProp<int>(RolebaseAttribute.TitleColorSlot));
            if (cfgtitlesystem != null)
            {
                effects.Add(cfgtitlesystem);
            }
            cfgtitlesystem = Cfgtitlesystem.Get(localPlayer.props.GetBaseProp<int>(RolebaseAttribute.TitleFloorSlot));
            if (cfgtitlesystem != null)
            {
                effects.Add(cfgtitlesystem);
            }
        }
        string joined = string.Empty;
        for (int i = 0; i < TitleSystemPanel.KMaxSlot; i++)
        {
            // Concatenating a null entry adds nothing, so empty slots drop out of the joined text.
            joined += slotTitles[i];
        }
        return joined;
    }

    /// <summary>
    /// Empties both caches but keeps the objects, so later handlers and panels can keep adding to
    /// them.
    /// </summary>
    public static void ClearTitleData()
    {
        if (TitleSystemPanel.s_limiyeInfo != null)
        {
            TitleSystemPanel.s_limiyeInfo.Clear();
        }
        if (TitleSystemPanel.s_info != null && TitleSystemPanel.s_info.m_titleInfoList != null)
        {
            TitleSystemPanel.s_info.m_titleInfoList.Clear();
        }
    }

    /// <summary>
    /// Draws one effect title onto go. The effect's subtype decides between colored text, an edge
    /// sprite and an attached effect object, and other subtypes draw nothing. Each drawing reuses a
    /// named child of go when one exists, or creates it.
    /// </summary>
    public static void SetupEffect(Cfgtitlesystem effect, GameObject go, string text, int depth, int w, int h, Color clr)
    {
        if (effect == null)
        {
            return;
        }
        if (go == null)
        {
            return;
        }
        TitleSystemPanel.TSubType subType = (TitleSystemPanel.TSubType)effect.type2;
        if (subType != TitleSystemPanel.TSubType.Color)
        {
            if (subType != TitleSystemPanel.TSubType.Edge)
            {
                if (subType == TitleSystemPanel.TSubType.Effect)
                {
                    Transform effectNode = go.transform.FindChild("effect");
                    if (effectNode == null)
                    {
                        GameObject effectObject = NGUITools.AddChild(go);
                        effectObject.name = "effect";
                        effectNode = effectObject.transform;
                    }
                    effectNode.gameObject.SetActive(true);
                    // Destroys the old effect objects one by one until none are left, so only one
                    // effect object remains after loading.
                    while (0 < effectNode.childCount)
                    {
                        UnityEngine.Object.DestroyImmediate(effectNode.GetChild(0).gameObject);
                    }
                    // The effect's param is the asset path. If it fails to load, the node is left
                    // active but empty.
                    UnityEngine.Object effectAsset = ResManager.Instance.LoadAsset(effect.param, null, 0);
                    if (effectAsset != null)
                    {
                        NGUITools.AddChild(effectNode.gameObject, UnityEngine.Object.Instantiate(effectAsset) as GameObject);
                        return;
                    }
                }
            }
            else
            {
                // Keeps only the part after the first backslash, or if there is none, after the
                // first slash. For example, "ui\\frame" becomes "frame".
                string spriteName = effect.param;
                int slash = spriteName.IndexOf('\\');
                if (slash < 0)
                {
                    slash = spriteName.IndexOf('/');
                }
                if (slash >= 0)
                {
                    spriteName = spriteName.Substring(slash + 1);
                }
                Transform edge = go.transform.FindChild("edge");
                if (edge == null)
                {
                    GameObject edgeObject = NGUITools.AddChild(go);
                    edgeObject.name = "edge";
                    edge = edgeObject.transform;
                }
                edge.gameObject.SetActive(true);
                UISprite edgeSprite = NGUITools.AddMissingComponent<UISprite>(edge.gameObject);
                UIResourPath.SetAllSprite(ResourceType.Tittle, edgeSprite, spriteName);
                edgeSprite.depth = depth + 1;
                edgeSprite.color = clr;
                // If the atlas does not have the sprite, the node stays at its current size and
                // position.
                UISpriteData sprite = (edgeSprite.atlas == null) ? null : edgeSprite.atlas.GetSprite(spriteName);
                if (sprite == null)
                {
                    return;
                }
                // The effect's position value picks the placement. Values outside the enum leave
                // the node where it is.
                switch ((TitleSystemPanel.TShowType)effect.position)
                {
                    case TitleSystemPanel.TShowType.Slide:
                        {
                            // Slide uses a 30 by 30 sliced sprite centered on the text.
                            edgeSprite.type = UIBasicSprite.Type.Sliced;
                            edgeSprite.width = 30;
                            edgeSprite.height = 30;
                            edge.transform.localPosition = new Vector3(0f, 0f, 0f);
                            break;
                        }
                    case TitleSystemPanel.TShowType.Left:
                        {
                            edgeSprite.type = UIBasicSprite.Type.Simple;
                            if (sprite != null)
                            {
                                edgeSprite.width = 30;
                                edgeSprite.height = 30;
                            }
                            // Places the sprite's center half its width beyond the left edge of
                            // the padded text. Integer division is used, so with w = 120 and width
                            // 30, x = -150 / 2 = -75.
                            edge.transform.localPosition = new Vector3((float)((-w - edgeSprite.width) / 2), 0f, 0f);
                            break;
                        }
                    case TitleSystemPanel.TShowType.Center:
                        {
                            edgeSprite.type = UIBasicSprite.Type.Simple;
                            if (sprite != null)
                            {
                                edgeSprite.width = 30;
                                edgeSprite.height = 30;
                            }
                            edge.transform.localPosition = new Vector3(0f, 0f, 0f);
                            break;
                        }
                    case TitleSystemPanel.TShowType.Right:
                        {
                            edgeSprite.type = UIBasicSprite.Type.Simple;
                            if (sprite != null)
                            {
                                edgeSprite.width = 30;
                                edgeSprite.height = 30;
                            }
                            // This mirrors Left, so with w = 120, x is 75.
                            edge.transform.localPosition = new Vector3((float)((w + edgeSprite.width) / 2), 0f, 0f);
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
            }
        }
        else
        {
            // Color effects rewrite the Val label's text with NGUI color markup around the given
            // text. Its depth is set 20 above the base depth so it is drawn over the other layers.
            Transform valNode = go.transform.FindChild("Val");
            if (valNode == null)
            {
                GameObject valObject = NGUITools.AddChild(go);
                valObject.name = "Val";
                valNode = valObject.transform;
            }
            UILabel valLabel = NGUITools.AddMissingComponent<UILabel>(valNode.gameObject);
            UIResourPath.SetNormalFont(valLabel, FontStyle.Normal);
            valLabel.depth = depth + 20;
            valLabel.text = "[" + effect.param + "]" + text + "[-]";
            valLabel.color = clr;
            return;
        }
    }

    /// <summary>
    /// One label per word slot. An entry is null when that slot's node is missing.
    /// </summary>
    private UILabel[] m_titleLabel = new UILabel[TitleSystemPanel.KMaxSlot];

    /// <summary>
    /// Equipped word title id for each slot. 0 means the slot is empty.
    /// </summary>
    private int[] m_slotSetting = new int[TitleSystemPanel.KMaxSlot];

    /// <summary>
    /// Applied effect title ids, indexed by TSubType value from 1 to 3. Index 0 is never set.
    /// </summary>
    private int[] m_effectSetting = new int[4];

    private UIGrid m_wordGrid;

    private UIGrid m_effectGrid;

    private UILabel m_titleView;

    private Cfgtitlesystem m_selectTitle;

    /// <summary>
    /// 1-based selected slot, with 0 meaning none is selected.
    /// </summary>
    private int m_selectSlot;

    private const int KMaxSlot = 3;

    /// <summary>
    /// Labels currently flying to a slot, used to avoid animating the same title twice.
    /// </summary>
    private List<UILabel> m_flyLabel = new List<UILabel>();

    /// <summary>
    /// Owned non-limited titles. This is static so it survives while the panel is closed.
    /// </summary>
    private static GS2U_OwnTitleList s_info = null;

    /// <summary>
    /// Limited titles, kept separately by id.
    /// </summary>
    public static Dictionary<int, TitleInfo> s_limiyeInfo = new Dictionary<int, TitleInfo>();

    /// <summary>
    /// Both delegates are non-null only while a panel is between Awake and OnDestroy.
    /// </summary>
    private static TitleSystemPanel.OnTitleStateChanged _OnTitleStateChanged = null;

    private static TitleSystemPanel.OnGetTitle _OnGetTitle = null;

    private delegate void OnTitleStateChanged(int id, int state);

    /// <summary>
    /// Compared with a title config's position value to place edge sprites.
    /// </summary>
    public enum TShowType
    {
        Slide,
        Left,
        Center,
        Right
    }

    /// <summary>
    /// Compared with a title config's type2. The numbers also index m_effectSetting.
    /// </summary>
    public enum TSubType
    {
        None,
        Color,
        Effect,
        Edge,
        End
    }

    /// <summary>
    /// Compared with a title config's type1. SetupUI uses End to mean both lists.
    /// </summary>
    public enum TType
    {
        None,
        Word,
        Effect,
        Limite,
        End
    }

    private delegate void OnGetTitle(int id, int state);
}
