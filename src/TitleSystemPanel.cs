using System;
using System.Collections.Generic;
using Database;
using PelnoTra;
using Locale;
using Network;
using Network.Messages;
using Res;
using UnityEngine;

public class TitleSystemPanel : MonoBehaviour
{
    private void Awake()
    {
        Transform transform = base.transform.FindChild("Word/List/Grid");
        this.m_wordGrid = ((transform == null) ? null : transform.GetComponent<UIGrid>());
        transform = base.transform.FindChild("Effect/List/Grid");
        this.m_effectGrid = ((transform == null) ? null : transform.GetComponent<UIGrid>());
        transform = base.transform.FindChild("Title/Val");
        this.m_titleView = ((transform == null) ? null : transform.GetComponent<UILabel>());
        transform = base.transform.FindChild("Slot");
        if (transform)
        {
            for (int i = 0; i < 3; i++)
            {
                Transform transform2 = transform.FindChild("Slot" + (i + 1));
                if (transform2)
                {
                    UIEventListener uieventListener = UIEventListener.Get(transform2.gameObject);
                    uieventListener.parameter = i + 1;
                    uieventListener.onClick = new UIEventListener.VoidDelegate(this.OnClickSlot);
                }
                Transform transform3 = (transform2 == null) ? null : transform2.FindChild("Val");
                this.m_titleLabel[i] = ((transform3 == null) ? null : transform3.GetComponent<UILabel>());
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
        // TType.End makes SetupUI rebuild both the word grid and the effect grid.
        this.SetupUI(TitleSystemPanel.TType.End);
        this.SetupEquiped();
        // Only one panel instance receives the static callbacks. Any later Awake replaces them,
        // and OnDestroy sets them back to null.
        TitleSystemPanel._OnTitleStateChanged = new TitleSystemPanel.OnTitleStateChanged(this.OnStateChanged);
        TitleSystemPanel._OnGetTitle = new TitleSystemPanel.OnGetTitle(this.OnGetNewTitle);
        Game.Sig.property.slot_AttributeChange_int += new Game.SigDef.AttributeChange_int(this.OnLpAttrChanged_int);
    }

    private void OnDestroy()
    {
        Game.Sig.property.slot_AttributeChange_int -= new Game.SigDef.AttributeChange_int(this.OnLpAttrChanged_int);
        TitleSystemPanel._OnTitleStateChanged = null;
        TitleSystemPanel._OnGetTitle = null;
        // When the panel closes, the current slot and effect choices are sent to the server in one
        // message. Colour is taken from index 1 and floor from index 3, matching the indices
        // SetupEquiped fills.
        if (TitleSystemPanel.s_info != null && TitleSystemPanel.s_info.m_titleInfoList != null)
        {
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

    private void OnLpAttrChanged_int(Character owner, RolebaseAttribute attr, int value, bool relativeValue)
    {
        if (owner != null && owner.IsLocal())
        {
            if (attr == RolebaseAttribute.TitleSlot1 || attr == RolebaseAttribute.TitleSlot2 || attr == RolebaseAttribute.TitleSlot3 || attr == RolebaseAttribute.TitleColorSlot || attr == RolebaseAttribute.TitleFloorSlot)
            {
                // Converts a slot attribute into a 1-based slot number by assuming TitleSlot1 has
                // the value 9 and the slots follow it in order, so TitleSlot1 gives 1, TitleSlot2
                // gives 2 and TitleSlot3 gives 3. Colour and floor attributes give numbers above
                // 3, so OnStateChanged plays no fly animation for them and only refreshes.
                this.OnStateChanged(value, (int)attr - 9 + 1);
            }
        }
    }

    private void OnStateChanged(int id, int state)
    {
        Cfgtitlesystem cfgtitlesystem = Cfgtitlesystem.Get(id);
        if (cfgtitlesystem != null && cfgtitlesystem.type1 == 1 && this.m_wordGrid != null)
        {
            Transform transform = this.m_wordGrid.transform;
            Transform transform2 = transform.FindChild(cfgtitlesystem.id.ToString());
            Transform transform3;
            if (state > 0 && state <= 3 && this.m_titleLabel[state - 1] != null)
            {
                transform3 = this.m_titleLabel[state - 1].transform;
            }
            else
            {
                transform3 = null;
            }
            // A title that is already flying toward a slot is not started again. Labels are
            // matched by their title text.
            UILabel uilabel = this.m_flyLabel.Find((UILabel o) => o.text == cfgtitlesystem.title);
            if (transform2 != null && transform3 != null && uilabel == null)
            {
                GameObject gameObject = UnityEngine.Object.Instantiate(transform2.FindChild("Val").gameObject) as GameObject;
                gameObject.transform.parent = base.transform;
                gameObject.transform.localRotation = Quaternion.identity;
                gameObject.transform.localScale = Vector3.one;
                gameObject.transform.position = transform2.position;
                UILabel word = NGUITools.AddMissingComponent<UILabel>(gameObject);
                word.text = cfgtitlesystem.title;
                this.m_flyLabel.Add(word);
                // The tween duration grows with distance at 0.5 seconds per world unit, so a gap
                // of 2 units takes 1 second.
                float num = Vector3.Distance(transform2.position, transform3.position);
                TweenPosition tweenPosition = TweenPosition.Begin(gameObject, 0.5f * num, transform3.position, true);
                // SetupEquiped is deferred until the label lands, so the slot text updates when
                // the animation ends rather than when it starts. The early return below skips the
                // immediate refresh.
                tweenPosition.onFinished.Add(new EventDelegate(delegate
                {
                    if (TitleSystemPanel.s_info != null)
                    {
                        this.SetupEquiped();
                    }
                    if (gameObject != null)
                    {
                        UnityEngine.Object.DestroyImmediate(gameObject);
                    }
                    this.m_flyLabel.Remove(word);
                }));
                return;
            }
        }
        if (TitleSystemPanel.s_info != null)
        {
            this.SetupEquiped();
        }
    }

    private void OnGetNewTitle(int id, int state)
    {
        Cfgtitlesystem cfgtitlesystem = Cfgtitlesystem.Get(id);
        if (TitleSystemPanel.s_info != null)
        {
            this.SetupUI((cfgtitlesystem == null) ? TitleSystemPanel.TType.End : ((TitleSystemPanel.TType)cfgtitlesystem.type1));
        }
    }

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

    private void SetupEquiped()
    {
        Scene activeScene = WorldState.activeScene;
        LocalPlayer localPlayer = (activeScene == null) ? null : activeScene.GetLocalPlayer();
        if (localPlayer != null)
        {
            this.m_slotSetting[0] = localPlayer.props.GetBaseProp<int>(RolebaseAttribute.TitleSlot1);
            this.m_slotSetting[1] = localPlayer.props.GetBaseProp<int>(RolebaseAttribute.TitleSlot2);
            this.m_slotSetting[2] = localPlayer.props.GetBaseProp<int>(RolebaseAttribute.TitleSlot3);
            this.m_effectSetting[1] = localPlayer.props.GetBaseProp<int>(RolebaseAttribute.TitleColorSlot);
            this.m_effectSetting[3] = localPlayer.props.GetBaseProp<int>(RolebaseAttribute.TitleFloorSlot);
        }
        // m_titleLabel entries may be null when a slot object is missing from the prefab. This
        // loop checks for that, but the next loop writes to the label of an empty slot without a
        // null check.
        for (int num = 0; num < this.m_slotSetting.Length; num++)
        {
            if (this.m_titleLabel[num] != null)
            {
                if (this.m_slotSetting[num] == 0)
                {
                    this.m_titleLabel[num].text = TextManager.GetText_S(TextDef.title_empty);
                }
                else
                {
                    Cfgtitlesystem cfgtitlesystem = Cfgtitlesystem.Get(this.m_slotSetting[num]);
                    if (cfgtitlesystem != null)
                    {
                        this.m_titleLabel[num].text = cfgtitlesystem.title;
                    }
                }
            }
        }
        string text = string.Empty;
        for (int i = 0; i < 3; i++)
        {
            if (this.m_slotSetting[i] == 0)
            {
                this.m_titleLabel[i].text = TextManager.GetText_S(TextDef.title_empty);
            }
            else if (this.m_titleLabel[i] != null)
            {
                text += this.m_titleLabel[i].text;
            }
        }
        if (this.m_titleView)
        {
            // Every sibling of the title label is hidden first, including old "effect" and "edge"
            // children, and SetupEffect then turns back on only the ones that apply.
            for (int j = 0; j < this.m_titleView.transform.parent.childCount; j++)
            {
                this.m_titleView.transform.parent.GetChild(j).gameObject.SetActive(false);
            }
            this.m_titleView.text = text;
            this.m_titleView.color = Color.white;
            this.m_titleView.transform.gameObject.SetActive(true);
            for (int k = 0; k < this.m_effectSetting.Length; k++)
            {
                Cfgtitlesystem cfgtitlesystem2 = Cfgtitlesystem.Get(this.m_effectSetting[k]);
                if (cfgtitlesystem2 != null)
                {
                    // The effect area is the label size plus 20 in width and 10 in height.
                    // SetupEffect uses that width to place left and right edge sprites.
                    TitleSystemPanel.SetupEffect(cfgtitlesystem2, this.m_titleView.transform.parent.gameObject, text, 5, this.m_titleView.width + 20, this.m_titleView.height + 10, Color.white);
                }
            }
        }
    }

    private void SetupUI(TitleSystemPanel.TType type = TitleSystemPanel.TType.End)
    {
        // Titles are split by whether the player owns them (the dictionary key). The first
        // dictionary holds words (type1 1) and the second holds effects (type1 2). Limited titles
        // (type1 3) appear in neither grid.
        Dictionary<bool, List<Cfgtitlesystem>> dictionary = new Dictionary<bool, List<Cfgtitlesystem>>();
        Dictionary<bool, List<Cfgtitlesystem>> dictionary2 = new Dictionary<bool, List<Cfgtitlesystem>>();
        dictionary[true] = new List<Cfgtitlesystem>();
        dictionary[false] = new List<Cfgtitlesystem>();
        dictionary2[true] = new List<Cfgtitlesystem>();
        dictionary2[false] = new List<Cfgtitlesystem>();
        Cfgtitlesystem[] all = Cfgtitlesystem.GetAll();
        for (int i = 0; i < all.Length; i++)
        {
            Cfgtitlesystem title = all[i];
            bool key = TitleSystemPanel.s_info.m_titleInfoList.Exists((TitleInfo info) => info.m_titleID == title.id);
            if (title.type1 == 1)
            {
                dictionary[key].Add(title);
            }
            else if (title.type1 == 2)
            {
                dictionary2[key].Add(title);
            }
        }
        if (type == TitleSystemPanel.TType.Word || type == TitleSystemPanel.TType.End)
        {
            this.SetupList(dictionary, this.m_wordGrid);
        }
        if (type == TitleSystemPanel.TType.Effect || type == TitleSystemPanel.TType.End)
        {
            this.SetupList(dictionary2, this.m_effectGrid);
        }
    }

    private void SetupList(Dictionary<bool, List<Cfgtitlesystem>> titles, UIGrid grid)
    {
        if (grid != null)
        {
            if (titles != null)
            {
                int i = 0;
                float offy = 0f;
                Transform transform = grid.transform;
                // The grid's first child serves as the prefab for extra cells, so the grid needs
                // at least one child in the scene.
                Transform transform2 = (transform == null) ? null : transform.GetChild(0);
                UIScrollView uiscrollView = (transform == null) ? null : transform.parent.GetComponent<UIScrollView>();
                UIPanel uipanel = (transform == null) ? null : transform.parent.GetComponent<UIPanel>();
                Vector2 vector = new Vector2((float)grid.cellWidth, (float)grid.cellHeight);
                // The cell layout is anchored to the top edge of the scroll panel's clip region,
                // so the first row starts half a clip height above the centre.
                Vector2 zero = (uiscrollView == null) ? Vector2.zero : new Vector2(uipanel.finalClipRegion.z, uipanel.finalClipRegion.w);
                // The enumeration order of a Dictionary<bool, ...> is not guaranteed. In practice
                // the order of the key insertions above, true then false, puts owned titles ahead
                // of locked ones. The shared index i keeps both groups on one continuous grid.
                foreach (KeyValuePair<bool, List<Cfgtitlesystem>> keyValuePair in titles)
                {
                    keyValuePair.Value.Sort(new Comparison<Cfgtitlesystem>(this.CompareRank));
                    this.SetupTitle(transform, transform2.gameObject, ref i, keyValuePair.Value, keyValuePair.Key, offy, ref zero, ref vector, grid.maxPerLine);
                }
                grid.Reposition();
            }
        }
    }

    private void SetupTitle(Transform parent, GameObject prefab, ref int i, List<Cfgtitlesystem> titles, bool isGeted, float offy, ref Vector2 scrollSize, ref Vector2 gridSize, int maxPerLine)
    {
        if (titles != null)
        {
            for (int j = 0; j < titles.Count; j++)
            {
                int num = i;
                i = num + 1;
                this.SetupGrid(parent, prefab, num, titles[j], isGeted, offy, ref scrollSize, ref gridSize, maxPerLine);
            }
        }
    }

    private void SetupGrid(Transform parent, GameObject prefab, int i, Cfgtitlesystem title, bool isGeted, float offy, ref Vector2 scrollSize, ref Vector2 gridSize, int maxPerline)
    {
        GameObject gameObject = null;
        // Existing children are reused by index. Children past the current title count are never
        // hidden, so stale cells can remain if the title count goes down.
        if (i < parent.childCount)
        {
            gameObject = parent.GetChild(i).gameObject;
        }
        else
        {
            gameObject = NGUITools.AddChild(parent.gameObject, prefab);
        }
        gameObject.SetActive(true);
        gameObject.name = title.id.ToString();
        if (maxPerline > 1)
        {
            // Columns are centred on x = 0. With maxPerLine 3 and cell width 100, columns land at
            // -100, 0 and 100. Rows step down one cell height from the top of the clip region.
            gameObject.transform.localPosition = new Vector3(((float)(i % maxPerline) - (float)maxPerline / 2f + 0.5f) * gridSize.x, scrollSize.y / 2f + ((float)(-i / maxPerline) - 0.5f) * gridSize.y - offy, 0f);
        }
        else
        {
            // Here maxPerline is 1 or less. A value of 0 would cause a divide by zero in -i /
            // maxPerline.
            gameObject.transform.localPosition = new Vector3(0f, scrollSize.y / 2f + ((float)(-i / maxPerline) - 0.5f) * gridSize.y - offy, 0f);
        }
        NGUITools.AddMissingComponent<UIDragScrollView>(gameObject);
        NGUITools.AddMissingComponent<BoxCollider>(gameObject).size = gridSize;
        Title title2 = NGUITools.AddMissingComponent<Title>(gameObject);
        title2.Setup(title, isGeted);
        UIEventListener uieventListener = NGUITools.AddMissingComponent<UIEventListener>(gameObject);
        uieventListener.onClick = new UIEventListener.VoidDelegate(this.OnClickTitle);
        uieventListener.parameter = title;
    }

    private void SetupDetail(Cfgtitlesystem title, bool isGeted)
    {
        if (title != null)
        {
            Transform transform = base.transform.FindChild("ItemDetail/Name");
            UILabel uilabel = (transform == null) ? null : transform.GetComponent<UILabel>();
            if (uilabel)
            {
                // A hidden title that the player does not own shows as "????". Its source
                // description is still shown.
                uilabel.text = ((isGeted || title.hide == 0) ? title.title : "????");
            }
            transform = base.transform.FindChild("ItemDetail/From");
            uilabel = ((transform == null) ? null : transform.GetComponent<UILabel>());
            if (uilabel)
            {
                uilabel.text = title.describe;
            }
            transform = base.transform.FindChild("ItemDetail/Time");
            uilabel = ((transform == null) ? null : transform.GetComponent<UILabel>());
            if (uilabel)
            {
                // A time of zero or less means the title never expires. Any other value is shown
                // as a number of hours.
                if (title.time <= 0)
                {
                    uilabel.text = TextManager.GetText_S(TextDef.title_time_no_limit);
                    return;
                }
                uilabel.text = title.time + TextManager.GetText_S(TextDef.hour);
            }
        }
    }

    private void OnClickTitle(GameObject go)
    {
        UIEventListener component = go.GetComponent<UIEventListener>();
        Title component2 = go.GetComponent<Title>();
        Cfgtitlesystem cfgtitlesystem = (component == null) ? null : ((Cfgtitlesystem)component.parameter);
        if (cfgtitlesystem != null)
        {
            this.OnSelectTitle(cfgtitlesystem, component2.enable);
            // The grid to update is picked from the clicked title's type, and every Title in it is
            // told which one is now selected.
            Transform transform = (cfgtitlesystem.type1 == 1) ? this.m_wordGrid.transform : this.m_effectGrid.transform;
            for (int i = 0; i < transform.childCount; i++)
            {
                Title component3 = transform.GetChild(i).GetComponent<Title>();
                if (component3)
                {
                    component3.Select(component2);
                }
            }
            if (component2.enable)
            {
                Scene activeScene = WorldState.activeScene;
                LocalPlayer localPlayer = (activeScene == null) ? null : activeScene.GetLocalPlayer();
                int num = 0;
                int num2 = this.m_selectSlot;
                for (int j = 0; j < this.m_slotSetting.Length; j++)
                {
                    if (this.m_slotSetting[j] == cfgtitlesystem.id)
                    {
                        num = j + 1;
                    }
                }
                switch (cfgtitlesystem.type1)
                {
                    case 1:
                        // When no slot is selected, the title goes into the first empty slot. If
                        // all three are full, num2 stays 0 and the "select a slot" prompt is
                        // shown.
                        if (num2 == 0)
                        {
                            for (int k = 0; k < this.m_slotSetting.Length; k++)
                            {
                                if (this.m_slotSetting[k] == 0)
                                {
                                    num2 = k + 1;
                                    break;
                                }
                            }
                        }
                        if (num2 > 0)
                        {
                            // Turns the 1-based slot number into its attribute value, with slot 1
                            // becoming 9 (TitleSlot1). The hard-coded 12 and 13 below rely on the
                            // colour and edge slots being the attributes that follow.
                            num2 += 8;
                        }
                        break;
                    case 2:
                        // type2 indexes m_effectSetting, which has 4 entries, so only subtypes 1
                        // to 3 are accepted. Index 0 is never used.
                        if (0 < cfgtitlesystem.type2 && cfgtitlesystem.type2 < 4)
                        {
                            switch ((TitleSystemPanel.TSubType)cfgtitlesystem.type2)
                            {
                                case TitleSystemPanel.TSubType.Color:
                                    num2 = 12;
                                    break;
                                case TitleSystemPanel.TSubType.Edge:
                                    num2 = 13;
                                    break;
                                case TitleSystemPanel.TSubType.Effect:
                                    num2 = 0;
                                    break;
                            }
                            // Clicking the effect that is already applied for this subtype removes
                            // it. The attribute is cleared and num2 is set to 0 so the write
                            // further down is skipped. TSubType.Effect gives num2 0, so toggling
                            // it only changes the local array and no attribute.
                            if (this.m_effectSetting[cfgtitlesystem.type2] != cfgtitlesystem.id)
                            {
                                this.m_effectSetting[cfgtitlesystem.type2] = cfgtitlesystem.id;
                            }
                            else
                            {
                                this.m_effectSetting[cfgtitlesystem.type2] = 0;
                                localPlayer.props.SetBaseProp((RolebaseAttribute)num2, 0);
                                num2 = 0;
                            }
                        }
                        break;
                }
                // With no slot selected, clicking a title that is already equipped only shows a
                // prompt and changes nothing. To move a title, a slot has to be picked first.
                if (num > 0 && this.m_selectSlot == 0)
                {
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.title_equiped), null, null, 0, MsgPriority.Low, true, true);
                    return;
                }

                if (num > 0 && this.m_selectSlot != num && localPlayer != null)
                {
                    // Slot numbers are 1-based and TitleSlot1 is assumed to equal 9, so slot 2
                    // maps to attribute 10. This clears the slot that already holds the title
                    // before the title is written to the chosen slot, which keeps one title from
                    // sitting in two slots.
                    localPlayer.props.SetBaseProp((RolebaseAttribute)(num - 1 + 9), 0);
                }
                if (num2 > 0)
                {
                    if (localPlayer != null)
                    {
                        localPlayer.props.SetBaseProp((RolebaseAttribute)num2, cfgtitlesystem.id);
                        return;
                    }
                }
                else if (cfgtitlesystem.type1 == 1)
                {
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.title_select_slot), null, null, 0, MsgPriority.Low, true, true);
                    return;
                }
            }
            else
            {
                string content = (cfgtitlesystem.type1 == 1) ? TextManager.GetText_S(TextDef.title_tips_ungeted_word) : TextManager.GetText_S(TextDef.title_tips_ungeted_effect);
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, content, null, null, 0, MsgPriority.Low, true, true);
            }
        }
    }

    private void OnSelectTitle(Cfgtitlesystem title, bool isGeted)
    {
        this.m_selectTitle = title;
        this.SetupDetail(title, isGeted);
    }

    private void OnClickSlot(GameObject go)
    {
        UIEventListener component = go.GetComponent<UIEventListener>();
        if (component)
        {
            int num = (int)component.parameter;
            // Clicking the slot that is already selected deselects it. If it holds a title, that
            // title is unequipped as well, using the same base-9 attribute mapping.
            if (this.m_selectSlot == num)
            {
                if (this.m_selectSlot > 0 && this.m_selectSlot <= 3 && this.m_slotSetting[this.m_selectSlot - 1] > 0)
                {
                    Scene activeScene = WorldState.activeScene;
                    LocalPlayer localPlayer = (activeScene == null) ? null : activeScene.GetLocalPlayer();
                    if (localPlayer != null)
                    {
                        localPlayer.props.SetBaseProp((RolebaseAttribute)(this.m_selectSlot + 9 - 1), 0);
                    }
                }
                this.m_selectSlot = 0;
            }
            else
            {
                this.m_selectSlot = num;
            }
            for (int i = 0; i < 3; i++)
            {
                Transform transform = (this.m_titleLabel[i] == null) ? null : this.m_titleLabel[i].transform.parent.FindChild("Sel");
                if (transform)
                {
                    transform.gameObject.SetActive(i == this.m_selectSlot - 1);
                }
            }
        }
    }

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
            // Limited titles go into the s_limiyeInfo dictionary keyed by id, where a later entry
            // replaces an earlier one. Other titles are appended to the owned list with no
            // duplicate check, so receiving the list twice without ClearTitleData adds every entry
            // again.
            TitleSystemPanel.TType ttype = TitleSystemPanel.TType.Limite;
            int i = 0;
            int count = info.m_titleInfoList.Count;
            while (i < count)
            {
                TitleInfo titleInfo = info.m_titleInfoList[i];
                if (titleInfo != null)
                {
                    Cfgtitlesystem cfgtitlesystem = Cfgtitlesystem.Get((int)titleInfo.m_titleID);
                    if (cfgtitlesystem != null)
                    {
                        if (cfgtitlesystem.type1 == (int)ttype)
                        {
                            TitleSystemPanel.s_limiyeInfo[(int)titleInfo.m_titleID] = titleInfo;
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
        // Both callbacks get id 0. State 0 skips the fly animation, and a null config makes
        // SetupUI rebuild both grids.
        if (TitleSystemPanel._OnTitleStateChanged != null)
        {
            TitleSystemPanel._OnTitleStateChanged(0, 0);
        }
        if (TitleSystemPanel._OnGetTitle != null)
        {
            TitleSystemPanel._OnGetTitle(0, 0);
        }
    }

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
            Cfgtitlesystem cfgtitlesystem = Cfgtitlesystem.Get((int)info.m_titleID);
            if (cfgtitlesystem != null)
            {
                TitleInfo titleInfo = new TitleInfo();
                titleInfo.m_titleID = info.m_titleID;
                titleInfo.m_endTime = info.m_endTime;
                string str = string.Empty;
                // Limited titles notify TitleLimitePanel and do not trigger a grid rebuild. The
                // prompt reuses the effect text for them.
                if (cfgtitlesystem.type1 == 3)
                {
                    str = TextManager.GetText_S(TextDef.title_get_effect);
                    TitleSystemPanel.s_limiyeInfo[(int)info.m_titleID] = titleInfo;
                    TitleLimitePanel.ChangeLimiteTitle(info.m_titleID, titleInfo);
                }
                else
                {
                    if (cfgtitlesystem.type1 == 1)
                    {
                        str = TextManager.GetText_S(TextDef.title_get_word);
                    }
                    else
                    {
                        str = TextManager.GetText_S(TextDef.title_get_effect);
                    }
                    // A title gained a second time is not added again, but the prompt is still
                    // shown.
                    TitleInfo titleInfo2 = TitleSystemPanel.s_info.m_titleInfoList.Find((TitleInfo o) => o.m_titleID == info.m_titleID);
                    if (titleInfo2 == null)
                    {
                        TitleSystemPanel.s_info.m_titleInfoList.Add(titleInfo);
                    }
                    if (TitleSystemPanel._OnGetTitle != null)
                    {
                        TitleSystemPanel._OnGetTitle((int)info.m_titleID, 0);
                    }
                }
                str = str + ": " + cfgtitlesystem.title;
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, str, null, null, 0, MsgPriority.Low, true, true);
            }
            return;
        }
    }

    public static void OnRecvDelTitleInfo(GS2U_DelTitle info)
    {
        if (info != null)
        {
            TitleInfo titleInfo = null;
            // Only limited titles are removed here. Ids from the owned list are left untouched.
            if (TitleSystemPanel.s_limiyeInfo.TryGetValue((int)info.m_titleID, out titleInfo))
            {
                TitleSystemPanel.s_limiyeInfo.Remove((int)info.m_titleID);
                TitleLimitePanel.ChangeLimiteTitle(info.m_titleID, null);
            }
            return;
        }
    }

    /// <summary>
    /// Returns the three slot titles joined with no separator. Empty or unknown slots add nothing,
    /// because null strings concatenate as empty. Effects hold the colour and floor configs in that
    /// order, when they exist.
    /// </summary>
    public static string GetTitle(out List<Cfgtitlesystem> effects)
    {
        effects = new List<Cfgtitlesystem>();
        string[] array = new string[3];
        Scene activeScene = WorldState.activeScene;
        LocalPlayer localPlayer = (activeScene == null) ? null : activeScene.GetLocalPlayer();
        if (localPlayer != null)
        {
            Cfgtitlesystem cfgtitlesystem = Cfgtitlesystem.Get(localPlayer.props.GetBaseProp<int>(RolebaseAttribute.TitleSlot1));
            if (cfgtitlesystem != null)
            {
                array[0] = cfgtitlesystem.title;
            }
            cfgtitlesystem = Cfgtitlesystem.Get(localPlayer.props.GetBaseProp<int>(RolebaseAttribute.TitleSlot2));
            if (cfgtitlesystem != null)
            {
                array[1] = cfgtitlesystem.title;
            }
            cfgtitlesystem = Cfgtitlesystem.Get(localPlayer.props.GetBaseProp<int>(RolebaseAttribute.TitleSlot3));
            if (cfgtitlesystem != null)
            {
                array[2] = cfgtitlesystem.title;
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
        string text = string.Empty;
        for (int i = 0; i < 3; i++)
        {
            text += array[i];
        }
        return text;
    }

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
        TitleSystemPanel.TSubType ttype = (TitleSystemPanel.TSubType)effect.type2;
        if (ttype != TitleSystemPanel.TSubType.Color)
        {
            if (ttype != TitleSystemPanel.TSubType.Edge)
            {
                if (ttype == TitleSystemPanel.TSubType.Effect)
                {
                    Transform transform = go.transform.FindChild("effect");
                    if (transform == null)
                    {
                        GameObject gameObject = NGUITools.AddChild(go);
                        gameObject.name = "effect";
                        transform = gameObject.transform;
                    }
                    transform.gameObject.SetActive(true);
                    while (0 < transform.childCount)
                    {
                        UnityEngine.Object.DestroyImmediate(transform.GetChild(0).gameObject);
                    }
                    // The previous effect's children are destroyed first so that only one loaded
                    // effect stays under the "effect" node.
                    UnityEngine.Object @object = ResManager.Instance.LoadAsset(effect.param, null, 0);
                    if (@object != null)
                    {
                        NGUITools.AddChild(transform.gameObject, UnityEngine.Object.Instantiate(@object) as GameObject);
                        return;
                    }
                }
            }
            else
            {
                string text2 = effect.param;
                // Only the part after the first backslash, or after the first slash if there is
                // none, is used as the sprite name in the title atlas.
                int num = text2.IndexOf('\\');
                if (num < 0)
                {
                    num = text2.IndexOf('/');
                }
                if (num >= 0)
                {
                    text2 = text2.Substring(num + 1);
                }
                Transform transform2 = go.transform.FindChild("edge");
                if (transform2 == null)
                {
                    GameObject gameObject2 = NGUITools.AddChild(go);
                    gameObject2.name = "edge";
                    transform2 = gameObject2.transform;
                }
                transform2.gameObject.SetActive(true);
                UISprite uisprite = NGUITools.AddMissingComponent<UISprite>(transform2.gameObject);
                UIResourPath.SetAllSprite(ResourceType.Tittle, uisprite, text2);
                uisprite.depth = depth + 1;
                uisprite.color = clr;
                UISpriteData sprite = (uisprite.atlas == null) ? null : uisprite.atlas.GetSprite(text2);
                if (sprite == null)
                {
                    return;
                }
                switch ((TitleSystemPanel.TShowType)effect.position)
                {
                    case TitleSystemPanel.TShowType.Slide:
                        {
                            uisprite.type = UIBasicSprite.Type.Sliced;
                            uisprite.width = 30;
                            uisprite.height = 30;
                            transform2.transform.localPosition = new Vector3(0f, 0f, 0f);
                            break;
                        }
                    case TitleSystemPanel.TShowType.Left:
                        {
                            uisprite.type = UIBasicSprite.Type.Simple;
                            if (sprite != null)
                            {
                                uisprite.width = 30;
                                uisprite.height = 30;
                            }
                            // Integer halving places the sprite just outside the label. With w 120
                            // and a 30-wide sprite, x is -75.
                            transform2.transform.localPosition = new Vector3((float)((-w - uisprite.width) / 2), 0f, 0f);
                            break;
                        }
                    case TitleSystemPanel.TShowType.Center:
                        {
                            uisprite.type = UIBasicSprite.Type.Simple;
                            if (sprite != null)
                            {
                                uisprite.width = 30;
                                uisprite.height = 30;
                            }
                            transform2.transform.localPosition = new Vector3(0f, 0f, 0f);
                            break;
                        }
                    case TitleSystemPanel.TShowType.Right:
                        {
                            uisprite.type = UIBasicSprite.Type.Simple;
                            if (sprite != null)
                            {
                                uisprite.width = 30;
                                uisprite.height = 30;
                            }
                            transform2.transform.localPosition = new Vector3((float)((w + uisprite.width) / 2), 0f, 0f);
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
            Transform transform3 = go.transform.FindChild("Val");
            if (transform3 == null)
            {
                GameObject gameObject3 = NGUITools.AddChild(go);
                gameObject3.name = "Val";
                transform3 = gameObject3.transform;
            }
            UILabel uilabel = NGUITools.AddMissingComponent<UILabel>(transform3.gameObject);
            UIResourPath.SetNormalFont(uilabel, FontStyle.Normal);
            uilabel.depth = depth + 20;
            // The param is wrapped as an NGUI colour tag around the text and closed with [-], so
            // param should hold a colour code the label markup accepts.
            uilabel.text = "[" + effect.param + "]" + text + "[-]";
            uilabel.color = clr;
            return;
        }
    }

    private UILabel[] m_titleLabel = new UILabel[3];

    private int[] m_slotSetting = new int[3];

    private int[] m_effectSetting = new int[4];

    private UIGrid m_wordGrid;

    private UIGrid m_effectGrid;

    private UILabel m_titleView;

    private Cfgtitlesystem m_selectTitle;

    private int m_selectSlot;

    private const int KMaxSlot = 3;

    private List<UILabel> m_flyLabel = new List<UILabel>();

    private static GS2U_OwnTitleList s_info = null;

    public static Dictionary<int, TitleInfo> s_limiyeInfo = new Dictionary<int, TitleInfo>();

    private static TitleSystemPanel.OnTitleStateChanged _OnTitleStateChanged = null;

    private static TitleSystemPanel.OnGetTitle _OnGetTitle = null;

    private delegate void OnTitleStateChanged(int id, int state);

    public enum TShowType
    {
        Slide,
        Left,
        Center,
        Right
    }

    public enum TSubType
    {
        None,
        Color,
        Effect,
        Edge,
        End
    }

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
