/*
 * Runs a one-to-one friend chat panel that composes text from a list of chat nodes kept in step
 * with the input field, records, compresses and slices voice clips, and sends both through
 * FriendsManager. InitObjs must run first: it finds the UI, reads the limits from config, wires
 * the handlers and subscribes to the chat and head-picture events, which OnPreDestroy later
 * removes. InitChatGrid2 opens a conversation from the FriendsManager cache, builds a pool of
 * MaxInitNode item slots on first use, and replays recent messages through ShowMessage.
 * ShowMessage reuses the slots as a ring, and OnDrag feeds it older or newer entries as the scroll
 * view moves. The ring position, the head and tail window counters and the up and down Y offsets
 * are shared by ShowMessage, OnDrag and ResetNodePos.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using GameResource;

using Common;
using GwClusters;
using PelnoTra;
using Network;
using Network.Messages;
using Database;

using Locale;
using MoPhoGames.USpeak.Core;
using Unity5AssetHandling;
using MoPhoGames.USpeak.Interface;
using MoPhoGames.USpeak.Core.Examples;
using Friends;
using BitStream;
using UnityEngine.SocialPlatforms;

public class NewFriendChatPanel : UIScene
{
	//UI
	Transform mTran;
	GameObject sendBtn = null;
	GameObject insertBtn = null;
	GameObject voiceBtn = null;
	UIInput uiInput = null;
	UIScrollView scrollView = null;
	GameObject gridTmp;
	GameObject otherTmp ;
	GameObject meTmp;

	/// <summary>
	/// Nodes that make up the message being typed; joining their display texts gives the input
	/// value (see ResetInputValue). Type 0 nodes are plain text held in m_param1.
	/// </summary>
	public List<ChatNode> m_chatContent = new List<ChatNode>();
	/// <summary>
	/// One entry per displayed item transform (SetHeadAndLV updates an existing entry rather than
	/// adding one), so head pictures can be refreshed when they finish downloading.
	/// </summary>
	public List<ChatInfoTrans> m_ChatInfoList = new List<ChatInfoTrans>();
	UIInput m_input;
	/// <summary>
	/// Drag distance past which releasing the voice button cancels the recording; InitObjs sets it
	/// to 80% of the voice sprite width.
	/// </summary>
	float m_voiceIconWidth = 50;
	/// <summary>
	/// Drag accumulated since the current recording started; StartRecord resets it.
	/// </summary>
	Vector2 m_move = Vector2.zero;

	const float ChatNodeInterval = 20f;
	const float ChatNodeDefault = 80f;
	/// <summary>
	/// Seconds: both the length limit passed to Microphone.Start and the cap applied to the
	/// measured duration.
	/// </summary>
	const int KMaxVoiceLen = 12;
	/// <summary>
	/// A recording must last strictly longer than this many seconds to be sent.
	/// </summary>
	const int KMinVoiceLen = 2;
	/// <summary>
	/// Slice size in bytes used when sending compressed voice.
	/// </summary>
	const int KMaxLenOfVoiceData = 10240;
	/// <summary>
	/// m_type value that ShowMessage gives the placeholder node standing for a voice message.
	/// </summary>
	const int VoiceNodeType = 7;
	float ChatNodeHeight;
	/// <summary>
	/// Only used in the text of the cooldown tip.
	/// </summary>
	int KVoiceInternal = 10;
	UISprite[] m_voiceCD = new UISprite[4];

	/// <summary>
	/// Role id of the friend whose conversation is open; 0 means none, and both send paths then
	/// show a prompt and return.
	/// </summary>
	ulong currentChatID;

	public void ClearCurrentChat()
	{
		currentChatID = 0;
	}

	//超过最大的消息数量
	int maxHistoryCount;

	/// <summary>
	/// Default only; InitObjs replaces it with the first value of the "friend2_ExpressionLimit"
	/// config array.
	/// </summary>
	int KMaxInsertItems = 3;

	/// <summary>
	/// Default only; InitObjs replaces it with the first value of "friend2_ChatWordLimit".
	/// </summary>
	int KMaxMsg = 50;

	/// <summary>
	/// OnPressVoice refuses to start recording while this is above zero.
	/// </summary>
	float s_voiceCD = 0;

	//聊天记录
	List<NewChatInfo> chats = new List<NewChatInfo>();
	//投票请求
	public void ReqestFriendForCharm()
	{
		FriendsManager.Instance.ReqestFriendForCharm(currentChatID);
	}

	public void UpdateCharm(GS2U_Friend2ForLook_Ack msg)
	{
	}

	/// <summary>
	/// Decides whether entry i shows a time label and a date. Entry 0 is compared with the current
	/// game time; later entries are compared with the previous entry's time (its text chat first,
	/// else its voice chat, else 0). A gap of 1800 seconds gives 30 minutes and shows the time,
	/// while 1799 gives 29 and does not. Times are unsigned seconds from GameTime.beginAt, so the
	/// subtraction expects the later time to be the larger one.
	/// </summary>
	void CompareTime(int i, uint chatTime, List<NewChatInfo> mchats, ref bool isShowTime, ref bool isShowMonth)
	{
		if (i == 0)
		{
			uint now = (uint)GameTime.GetCurTime;
			isShowTime = (now - chatTime) / 60 >= 30;
			DateTime nowDate = GameTime.beginAt.AddSeconds(now);
			DateTime chatDate = GameTime.beginAt.AddSeconds(chatTime);
			// The date is shown when the current year or month number is greater, or when year and
			// month match and the day is later.
			isShowMonth = nowDate.Year > chatDate.Year || nowDate.Month > chatDate.Month
				|| (nowDate.Year == chatDate.Year && nowDate.Month == chatDate.Month && nowDate.Day > chatDate.Day);
			return;
		}

		uint preTime = 0;
		if (mchats[i - 1].strChat != null)
		{
			preTime = mchats[i - 1].strChat.m_time;
		}
		else if (mchats[i - 1].voiceChat != null)
		{
			preTime = mchats[i - 1].voiceChat.m_time;
		}

		isShowTime = (chatTime - preTime) / 60 >= 30;
		DateTime preDate = GameTime.beginAt.AddSeconds(preTime);
		DateTime curDate = GameTime.beginAt.AddSeconds(chatTime);
		isShowMonth = curDate.Year > preDate.Year || curDate.Month > preDate.Month
			|| (preDate.Year == curDate.Year && preDate.Month == curDate.Month && curDate.Day > preDate.Day);
	}

	/// <summary>
	/// Opens the conversation with roleID. A roleID of 0 only hides every slot and resets the
	/// scroll state.
	/// </summary>
	public void InitChatGrid2(ulong roleID)
	{
		if (roleID == 0)
		{
			ResetNodePos();
			return;
		}

		bool changed = currentChatID != roleID;
		currentChatID = roleID;

		// The cache may hold the conversation under either order of the two role ids; the first
		// key found is used and marked read. If neither key exists, chats keeps its previous list.
		string key = PelnoTra.LPersistentData.lpRoleId.ToString () + roleID.ToString ();
		string key1 = roleID.ToString () + PelnoTra.LPersistentData.lpRoleId.ToString ();

		if (FriendsManager.Instance.cashAllChats.ContainsKey (key)) {
			chats = FriendsManager.Instance.cashAllChats [key].ChatInfo;
			FriendsManager.Instance.cashAllChats [key].isRead = true;
		} else if (FriendsManager.Instance.cashAllChats.ContainsKey (key1)) {
			chats = FriendsManager.Instance.cashAllChats [key1].ChatInfo;
			FriendsManager.Instance.cashAllChats [key1].isRead = true;
		}

		// The slot pool is built once, the first time the grid has no children.
		if (target.childCount <= 0)
		{
			InitData();
		}

		// Slots are rebuilt only when switching to a different friend; reopening the same one
		// keeps the displayed items and only refreshes the heads.
		if (changed)
		{
			ResetNodePos();
			if (chats.Count > MaxInitNode)
			{
				List<NewChatInfo> lastChats = new List<NewChatInfo>();
				// Starts at Count - MaxInitNode - 1, so with 30 chats i runs from 9 to 29, which
				// replays 21 entries.
				for (int i = chats.Count - MaxInitNode - 1; i < chats.Count; i++)
				{
					lastChats.Add(chats[i]);
				}
				InitMessage(lastChats);
			}
			else
			{
				InitMessage(chats);
			}
		}

		//设置头像
		InitRoleHead ();
	}

	/// <summary>
	/// Hides every slot and puts it back at the origin, scrolls to the start and clears the ring
	/// index, window counters and offsets, so the next ShowMessage uses slot 0 at Y 0.
	/// </summary>
	void ResetNodePos()
	{
		for (int i = 0; i < target.childCount; i++)
		{
			target.GetChild(i).localPosition = Vector3.zero;
			target.GetChild(i).gameObject.SetActive(false);
		}

		m_dragScrollView.scrollView.ResetPosition();
		m_needUpdateScroll = true;
		m_curShowIndex = 0;
		m_htmlOffsetY_Up = 0;
		m_htmlOffsetY_Down = 0;
		m_channelHeadIndex = 0;
		m_channelTailIndex = 0;
	}

	/// <summary>
	/// Unsubscribes from both managers so they stop calling into this panel, cancels a pending
	/// delayed start of recording, stops the microphone if it is recording, and restores the
	/// volumes if they are muted.
	/// </summary>
	protected override void OnPreDestroy()
	{
		if(FriendsManager.Instance != null)
		{
			FriendsManager.Instance.onUpdateChat -= CreatChat2;
		}
		if(RoleHeadPicManager.Instance != null)
		{
			RoleHeadPicManager.Instance.onPicDownload -= OnPicDownloadHandler;
		}

		// 停止语音录制
		TimerUtil.RemoveTimeOut(timerIdStartRecord);
		if (m_isRecording)
		{
			Microphone.End("");
			m_isRecording = false;
		}
		if (m_soundPaused)
			PauseSound(false);
	}

	int timerIdStartRecord;
	/// <summary>
	/// Runs when the voice button is released. It always cancels the pending start timer and
	/// restores the sound. The clip is handled only if recording actually began, so a release
	/// within 0.5 s of the press records nothing. The duration is capped at KMaxVoiceLen and must
	/// be greater than KMinVoiceLen, so exactly 2.0 s is rejected as too short.
	/// </summary>
	void EndAudio()
	{
		TimerUtil.RemoveTimeOut(timerIdStartRecord);
		PauseSound(false);
		if (m_audioClip != null && m_isRecording) 
		{			
			Microphone.End("");
			m_isRecording = false;

			float dur = Time.time - m_recordStartTime;
			dur = dur > KMaxVoiceLen ? KMaxVoiceLen : dur;
			if(dur > KMinVoiceLen)
			{
				// Dragging past m_voiceIconWidth cancels the send; this is the same threshold
				// OnMove uses to switch the record panel to Cancel.
				if(m_move.magnitude > m_voiceIconWidth)
				{
					string tip = Locale.TextManager.GetText_S(TextDef.chat_audio_cancel);
					SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, tip);
				}
				else
				{
					int dataLen = 0;
					// The whole compressed array is passed to SendAudio; dataLen is filled in by
					// the compressor but not used afterwards.
					byte[] data = USpeakAudioClipCompressor.CompressAudioClip(m_audioClip, ref dataLen, BandMode.Wide, 1.0f);
					SendAudio(ref data, dur);
				}
				AudioRecordPanel.Close();

			}
			else
			{
				string tipTooShort = Locale.TextManager.GetText_S(TextDef.chat_audio_record_too_short);
				tipTooShort =string.Format(tipTooShort, KMinVoiceLen);
				SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, tipTooShort);
				if(m_arpState != null)
					m_arpState.state = AudioRecordPanel.TState.Failed;
			}
			// Cleared whatever the outcome, so the next press starts a fresh clip and panel.
			m_audioClip = null;
			m_arpState = null;

		}
	}

	AudioRecordPanel m_arpState = null;

	/// <summary>
	/// Splits the compressed voice into slices of KMaxLenOfVoiceData bytes and sends one request
	/// per slice. Every slice shares the same send time and total count and carries a 1-based
	/// index. The full clip is kept in currentSendVoice under own id + receiver id + time, so
	/// CreatMyVoice can display it later.
	/// </summary>
	void SendAudio(ref byte[] data, float len)
	{
		if (currentChatID == 0)
		{
			SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt,  Locale.TextManager.GetText_S(TextDef.friend_13));
			return;
		}

		uint curTime = (uint)GameTime.GetCurTime;
		ulong receiverID = currentChatID;
		byte index = 0;
		byte cur = 0;
		//分片后的数量
		byte count = (byte)(data.Length / KMaxLenOfVoiceData);
		if(data.Length % KMaxLenOfVoiceData != 0)
			count += 1;

		//分片
		while((int)cur < count)
		{
			int startIndex = cur * KMaxLenOfVoiceData;
			int endIndex = KMaxLenOfVoiceData;
			if(startIndex + endIndex > data.Length)
				endIndex = data.Length - startIndex;

			index = (byte)(cur + 1);

			List<byte> slice = new List<byte> (endIndex);
			for (int i = startIndex; i < startIndex + endIndex; ++i)
			{
				slice.Add (data [i]);
			}

			if (slice != null)
			{
				string key = PelnoTra.LPersistentData.lpRoleId.ToString() + receiverID.ToString () + curTime.ToString ();
				NewChatAudio audio = new NewChatAudio();
				audio.m_count = count;
				audio.receiverID = receiverID;
				audio.senderID = PelnoTra.LPersistentData.lpRoleId;
				audio.m_time = curTime;
				audio.m_data = data;
				audio.m_len = len;
				// The same key is written on each slice pass, so the dictionary ends up holding a
				// single entry per send.
				if (currentSendVoice.ContainsKey(key))
				{
					currentSendVoice[key] = audio;
				}
				else
				{
					currentSendVoice.Add(key, audio);
				}

				FriendsManager.Instance.RequestSendFriendVoice (receiverID, curTime, count, index, slice, len);
			}

			cur++;
		}
	}

	/// <summary>
	/// Returns false and shows the throttled tip when the current input length plus add exceeds
	/// KMaxMsg. With add 0 it only checks the existing text.
	/// </summary>
	public bool ValidInputLenght(int add)
	{
		string txt = m_input.value;
		int msgLen = KMaxMsg;

		//验证是否字符串长度已经超过了限制
		if (m_input.value.Length + add> msgLen)
		{
			InputMoreThanValidChar(msgLen);
			return false;
		}

		return true;
	}

	/// <summary>
	/// Shows the tip at most once every 3 seconds, using s_lastMaxWorldTipsTime.
	/// </summary>
	void InputMoreThanValidChar(int max)
	{
		if (Time.time - s_lastMaxWorldTipsTime > 3.0f)
		{
			s_lastMaxWorldTipsTime = Time.time;
			//字符不能超过最大限制
			string msg = TextManager.Instance.GetText(TextDef.B_11);
			msg = string.Format(msg, max);
			SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, msg);
		}
	}

	/// <summary>
	/// Counts the nodes that count toward the KMaxInsertItems limit, using a fixed type mask.
	/// </summary>
	private int GetObjectCount( List<ChatNode> msgs)
	{
		int mask = 548;

		return GetChatNodeCount(msgs, mask);
	}

	/// <summary>
	/// A node is counted when bit 1 &lt;&lt; m_type is set in mask. If the mask's lowest bit is
	/// set, every node is counted regardless of its type.
	/// </summary>
	private int GetChatNodeCount(List<ChatNode> msgs, int mask)
	{
		int count = 0;
		int typeMask = 1;
		for (int i = 0; i< msgs.Count; ++i )
		{
			int maskTyp = 1 << msgs[i].m_type;
			if ((mask & typeMask) != 0 || (mask & maskTyp) !=0)
			{
				count++;
			}
		}

		return count;
	}

	private void InputItemsCountError()
	{	
		string msg = TextManager.Instance.GetText(TextDef.C_11);
		msg = string.Format(msg, KMaxInsertItems);
		SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, msg); 
	}

	public void OnEditSubmit()
	{
		m_input.isSelected = false;
	}

	/// <summary>
	/// Keeps m_chatContent in line with the edited input. start is a cursor into the full text. A
	/// non-text node still found at start keeps its span. Otherwise the span ends where the next
	/// node's text is found, or at the end of the text. A text node takes its new span and is
	/// removed if empty. A non-text node that no longer matches is removed, or has the text before
	/// or after it split into a new text node. Any such change rewrites the input through
	/// ResetInputValue. Exceptions are swallowed.
	/// </summary>
	public void OnInputChange()
	{
		try
		{
			// 找到内容改变的点，并移除以后的内容
			bool changed = false;
			// The first characters typed become a single text node.
			if (m_chatContent.Count == 0)
			{
				if (m_input.value.Length > 0)
				{
					ChatNode newNode = ChatManager.Instance.GetTextNode(m_input.value);
					m_chatContent.Add(newNode);
				}
			}
			else
			{
				// Emptying the field drops every node, including inserted items.
				if (m_input.value.Length == 0)
				{
					m_chatContent.Clear();
					return;
				}

				string fullText = m_input.value;
				int start = 0;
				int last = 0;
				int index = 0;

				for (index = 0; index < m_chatContent.Count; ++index)
				{
					ChatNode node = m_chatContent[index];
					string nodeString = node.GetDisplayText();
					var nextNode = (index + 1) < m_chatContent.Count ? m_chatContent[index + 1] : null;

					if (node.m_type != 0 && start + nodeString.Length <= fullText.Length && fullText.Substring(start, nodeString.Length) == nodeString)
					{
						last = start + nodeString.Length;
					}
					else if (nextNode != null && (start + 1) < fullText.Length)
					{
						// IndexOf returns -1 when the next node's text is missing; the node is
						// then left unchanged and only the cursor advances.
						last = fullText.IndexOf(nextNode.GetDisplayText(), start + 1);
					}
					else
					{
						last = fullText.Length;
					}

					if (last >= 0)
					{
						// The span length differs from the node's old display length, so the edit
						// happened inside or next to this node.
						if (last - start != nodeString.Length)
						{
						    // 文本修改
							if (node.m_type == 0)
							{
								node.m_param1 = fullText.Substring(start, last - start);						
								if (node.m_param1.Length == 0)
								{
									m_chatContent.Remove(node);
								}
								start = last;
								changed = true;
								break;
							}

							// 移除表情
							int textIndex = fullText.IndexOf(nodeString, start);
							if (textIndex < 0)
							{
								// 没有匹配到表情，移除
								m_chatContent.Remove(node);
								changed = true;
								break;
							}

							ChatNode newTextNode = ChatManager.Instance.GetTextNode("");

							// 把文本加到前面
							if (textIndex > start)
							{
								newTextNode.m_param1 = fullText.Substring(start, textIndex - start);
								m_chatContent.Insert(index, newTextNode);
							}
							else if (last - textIndex - nodeString.Length > 0)
							{
								newTextNode.m_param1 = fullText.Substring(textIndex + nodeString.Length, last - textIndex - nodeString.Length);
								m_chatContent.Insert(index + 1, newTextNode);
							}

							changed = true;
							break;
						}							
						else
						{
							// For a span of equal length a text node still takes the current
							// substring, which covers a replacement that keeps the same length.
							if (node.m_type == 0)
							{
								node.m_param1 = fullText.Substring(start, last - start);
							}
						}			
					}

					// Advances by the node's old display length rather than by the span found.
					start += nodeString.Length;
				}

				// Trailing text becomes a new node only after a non-text node; a trailing text
				// node already took the rest of the text through last = fullText.Length.
				if (!changed && start < fullText.Length)
				{
					int idx = m_chatContent.Count - 1;
					if (m_chatContent[idx].m_type != 0)
					{
						ChatNode newNode = ChatManager.Instance.GetTextNode(fullText.Substring(start));
						m_chatContent.Add(newNode);
					}				
				}
			}

			if (changed)
			{
				ResetInputValue();
			}
		}
		catch (Exception) { /* ignore as no need act on each modify */ }
	}

	/// <summary>
	/// Writes the joined display texts of the nodes into the input, so the field matches
	/// m_chatContent after structural edits.
	/// </summary>
	public void ResetInputValue()
	{
		var content = Common.StringUtils.newStringBuilder;
		for (int i = 0; i < m_chatContent.Count; ++i)
		{
			content.Append(m_chatContent[i].GetDisplayText());
		}
		m_input.value = content.ToString();
	}

	/// <summary>
	/// Records the pairing of item and sender, shows the downloaded head picture or the sprite, and
	/// fills in the head icon and level. For the local player these come from persistent props. For
	/// others it searches friends, then temporary friends, then cross-server friends, and stops at
	/// the first id match; with no match the icon and level label keep whatever they held.
	/// </summary>
	void SetHeadAndLV(Transform tran, ulong id, bool isMe)
	{
		ChatInfoTrans m_ChatInfoTran = m_ChatInfoList.Find (x => x.trans == tran);
		if (m_ChatInfoTran == null) {
			m_ChatInfoList.Add (new ChatInfoTrans (id, tran));
		} else {
			m_ChatInfoTran.sendId = id;
		}
		SetHeadPic (id, tran.FindChild ("headBg/headIcon").GetComponent<UISprite> (), tran.FindChild ("headBg/HeadTexture").GetComponent<UITexture> ());
		if (isMe)
		{
			int race = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Race);
			int sex = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Sex);
			int career = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Career);
			int head = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.BaseHeadID);

			int level = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);

			PlayerCareer.SetHeadIcon(race, sex, career, head, tran.Find("headBg/headIcon").GetComponent<UISprite>());

			tran.Find("headBg/lv").GetComponent<UILabel>().text = level.ToString();
		}
		else
		{
			//先查好友系统
			if (FriendsManager.Instance.friendListInfo != null && FriendsManager.Instance.friendListInfo.m_listInfo != null)
			{
				for (int i = 0; i < FriendsManager.Instance.friendListInfo.m_listInfo.Count; i++)
				{
					Friend2InfoSimple cur = FriendsManager.Instance.friendListInfo.m_listInfo[i].m_base.m_simple;
					if (id == cur.m_id)
					{
						PlayerCareer.SetHeadIcon(cur.m_race, cur.m_sex, cur.m_career, cur.m_head,
							tran.Find("headBg/headIcon").GetComponent<UISprite>());

						tran.Find("headBg/lv").GetComponent<UILabel>().text = cur.m_level.ToString();
						return;
					}
				}
			}
			//再查临时好友系统
			if(FriendsManager.Instance.tempFriendListInfo != null && FriendsManager.Instance.tempFriendListInfo.m_listInfo != null)
			{
				for (int i = 0; i < FriendsManager.Instance.tempFriendListInfo.m_listInfo.Count; i++)
				{
					Friend2InfoSimple cur = FriendsManager.Instance.tempFriendListInfo.m_listInfo[i].m_simple;
					if (id == cur.m_id)
					{
						PlayerCareer.SetHeadIcon(cur.m_race, cur.m_sex, cur.m_career, cur.m_head,
							tran.Find("headBg/headIcon").GetComponent<UISprite>());

						tran.Find("headBg/lv").GetComponent<UILabel>().text = cur.m_level.ToString();
						return;
					}
				}
			}
			// 查询跨服好友
			if (FriendsManager.Instance.crossFriendListInfo != null)
			{
				for (int i = 0; i < FriendsManager.Instance.crossFriendListInfo.Count; ++i)
				{
					Friend2InfoCross cur = FriendsManager.Instance.crossFriendListInfo[i];
					if (id == cur.m_id)
					{
						PlayerCareer.SetHeadIcon(cur.m_race, cur.m_sex, cur.m_career, cur.m_head,
							tran.Find("headBg/headIcon").GetComponent<UISprite>());
						
						tran.Find("headBg/lv").GetComponent<UILabel>().text = cur.m_level.ToString();
						return;
					}
				}
				
			}
		}
	}

	/// <summary>
	/// Needs an open chat and non-empty input and rejects sensitive words. It sends the transfer
	/// encoding of the nodes rather than the raw input text, and clears the input and nodes only
	/// when the length check passes.
	/// </summary>
	void ClickSend(GameObject obj)
	{
		if (currentChatID == 0)
		{
			SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt,  Locale.TextManager.GetText_S(TextDef.friend_13));
			return;
		}

		string inputText = uiInput.value;
		if(inputText == "")
			return;


        if (Database.Cfgoffstringingame.IsContainsSensitiveWord(inputText))
        {
            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt,  Locale.TextManager.GetText_S(TextDef.pet_rename_has_invalid_word));
            return;
        }


		// Built from m_chatContent, which is why OnInputChange must keep the nodes in step with
		// the field.
		string transferContent = GetTransferContent(m_chatContent);

		if (ValidInputLenght(0))
		{
            FriendsManager.Instance.RequestSendFriendChat(currentChatID, transferContent, (uint)GameTime.GetCurTime);
			this.uiInput.value = "";
			
			m_input.value = "";
			m_chatContent.Clear();
		}
	}

	/// <summary>
	/// Opens the insert panel and routes its text, item and history clicks to this panel; it also
	/// hands over the shared history list.
	/// </summary>
	void OnInsertPanel(GameObject obj)
	{		
		InsertPanel panel = InsertPanel.Open();
		if (panel != null)
		{
			panel.OnClickText = InsertText;
			panel.OnClickNode = InsertNode;
			panel.SetHistorys(FriendsManager.Instance.historyChat);
			panel.OnClickHistory = OnAddHistory;
			panel.ResetDeleget();
		}
	}

	/// <summary>
	/// Refuses once the counted items reach KMaxInsertItems (3 of 3 blocks a fourth). The length
	/// check uses text.Length, while the input grows by the node's display text.
	/// </summary>
	void InsertNode(ChatNode node, string text)
	{
		int insertCount = GetObjectCount(m_chatContent);
		if (insertCount >= KMaxInsertItems)
		{
			InputItemsCountError();
			return;
		}

		if (ValidInputLenght(text.Length))
		{
			m_chatContent.Add(node);
			m_input.value += node.GetDisplayText();
		}
	}

	/// <summary>
	/// Reuses a trailing text node, or adds one, sets its text to the inserted text, and appends
	/// that node's display text to the input.
	/// </summary>
	void InsertText(string text)
	{
		if (ValidInputLenght(text.Length))
		{
			ChatNode lastItem = m_chatContent.Count == 0 ? null : (m_chatContent[m_chatContent.Count-1].m_type == 0 ? m_chatContent[m_chatContent.Count-1] : null);
			if (lastItem == null)
			{
				lastItem = ChatManager.Instance.GetTextNode("");
				m_chatContent.Add(lastItem);
			}
			lastItem.m_param1 = text;
			m_input.value += lastItem.GetDisplayText();
		}		
	}

	/// <summary>
	/// Joins each node's transfer text in order; this is the form sent to the server.
	/// </summary>
	private string GetTransferContent(List<ChatNode> msg)
	{
		string content = "";
		for (int i = 0; i < msg.Count; ++i)
		{
			content += msg[i].GetTransferText();
		}
		return content;
	}

	/// <summary>
	/// On press it checks the cooldown and microphone permission, mutes music, and starts recording
	/// after 0.5 s through a timer, so that EndAudio can cancel a quick tap before recording
	/// begins. Without permission nothing happens and the sound is not muted. On release it calls
	/// EndAudio.
	/// </summary>
	public void OnPressVoice(GameObject go, bool state)
	{
		if(state == true)
		{
			if(s_voiceCD > 0 )
			{
				string tip = Locale.TextManager.GetText_S(TextDef.chat_audio_cd);
				tip = tip+ KVoiceInternal + Locale.TextManager.GetText_S(TextDef.B_4);
				SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, tip);
				return;
			} 

			if(PlatformHelper.DeviceSetting.hasAudioRecordPermission(""))
			{
				// 录音时关闭背景音乐
				PauseSound(true);
				// 延时录音
				timerIdStartRecord = TimerUtil.SetTimeOut(0.5f, StartRecord);
			}
		}
		else
		{
			EndAudio();
		}
	}

	/// <summary>
	/// Logs the device names and starts a non-looping recording on the default device for
	/// KMaxVoiceLen seconds at 16000 Hz. It records the start time for EndAudio's duration check,
	/// resets the drag and opens the recording animation.
	/// </summary>
	void StartRecord()
	{
		m_isRecording = true;

		string[] devices = Microphone.devices;
		for (int i = 0; i < devices.Length; ++i)
		{
			Common.ULogFile.sharedInstance.Log(devices[i]);
		}
		//停止前一个录音
		m_audioClip = null;

		//开始录音
		m_audioClip = Microphone.Start("", false, KMaxVoiceLen, 16000);
		m_recordStartTime = Time.time;
		m_move = Vector2.zero;

		//开始录音动画
		m_arpState = AudioRecordPanel.Open(KMaxVoiceLen);
	}

	/// <summary>
	/// Adds each non-zero drag delta to m_move and flips the record panel between Cancel and Record
	/// at m_voiceIconWidth.
	/// </summary>
	public void OnMove(GameObject go, Vector2 delta)
	{
		if(Vector2.Distance(delta, Vector2.zero) != 0)
		{
			m_move += delta;


			if(m_arpState != null)
				m_arpState.state = m_move.magnitude > m_voiceIconWidth ? AudioRecordPanel.TState.Cancel
					: AudioRecordPanel.TState.Record;
		}
	}
	
	float oldBgMusicVolume = 0;
	float oldOtherMusicVolume = 0;
	bool m_soundPaused = false;
	/// <summary>
	/// Pausing saves the current music and effect volumes and sets both to 0; unpausing writes back
	/// the values saved by the last pause.
	/// </summary>
	void PauseSound(bool pause)
	{
		m_soundPaused = pause;
		if (pause)
		{
			oldBgMusicVolume = SoundSystem.bgMusicVolume;
			oldOtherMusicVolume = SoundSystem.otherMusicVolume;
			
			SoundSystem.bgMusicVolume = 0f;
			SoundSystem.otherMusicVolume = 0f;
		}
		else
		{
			SoundSystem.bgMusicVolume = oldBgMusicVolume;
			SoundSystem.otherMusicVolume = oldOtherMusicVolume;
		}
	}

	/// <summary>
	/// Handler for FriendsManager.onUpdateChat: wraps the text ack and appends it at the bottom,
	/// passing false for the time flags.
	/// </summary>
	void CreatChat2(GS2U_Friend2FormalChat_Ack msg, bool showTime = false, bool showMonth = false)
	{
		NewChatInfo newinfo = new NewChatInfo ();
		newinfo.strChat = msg;
		this.ShowMessage (newinfo, true, false, false);
	}

	public void CreatVoice(NewChatAudio audio, bool showTime = false, bool showMonth = false)
	{
		NewChatInfo newinfo = new NewChatInfo ();
		newinfo.voiceChat = audio;
		this.ShowMessage (newinfo, true, false, false);
	}

	/// <summary>
	/// Looks up a pending voice message the player sent by key and displays it. It then drops it
	/// from currentSendVoice and appends it to the cached conversation under key1 or key2, or under
	/// a new key1 entry, marking that conversation read.
	/// </summary>
	public void CreatMyVoice(string key, string key1, string key2, bool showTime = false, bool showMonth = false)
	{
		if (!currentSendVoice.ContainsKey(key))
			return;

		NewChatAudio audio = currentSendVoice[key];
		if (audio == null)
			return;

		CreatVoice(audio, showTime, showMonth);

		currentSendVoice.Remove(key);
		NewChatInfo info = new NewChatInfo();
		info.voiceChat = audio;
		if(FriendsManager.Instance.cashAllChats.ContainsKey (key1))
		{
			FriendsManager.Instance.cashAllChats[key1].ChatInfo.Add(info);
			FriendsManager.Instance.cashAllChats[key1].isRead = true;
		}
		else if(FriendsManager.Instance.cashAllChats.ContainsKey (key2))
		{
			FriendsManager.Instance.cashAllChats[key2].ChatInfo.Add(info);
			FriendsManager.Instance.cashAllChats[key2].isRead = true;
		}
		else
		{
			FriendsManager.Instance.cashAllChats.Add(key1, new NewChatList());
			FriendsManager.Instance.cashAllChats[key1].ChatInfo.Add(info);
			FriendsManager.Instance.cashAllChats[key1].isRead = true;
		}
	}

	/// <summary>
	/// 播放语音
	/// </summary>
	/// <param name="obj"></param>
	void PlayVoice(GameObject obj)
	{
		// Reads the NewChatAudio that ShowMessage attached to the clicked voice icon, skips null
		// or empty data, decompresses it and opens the player under this panel's parent.
		NewChatAudio audio = UICustomDataHolder.Get (obj).data as NewChatAudio;
		if (audio.m_data == null)
			return;

		if (audio.m_data.Length == 0)
			return;
		//解压语音
		AudioClip result = USpeakAudioClipCompressor.DecompressAudioClip(audio.m_data, 0, 1, false, BandMode.Wide, 1.0f);

		//播放
		AudioPlayPanel.Open(result, audio.m_len, this.gameObject.transform.parent.gameObject);
	}

	/// <summary>
	/// 设置时间
	/// </summary>
	/// <param name="label"></param>
	/// <param name="showTime"></param>
	/// <param name="showMonth"></param>
	/// <param name="time"></param>
	void SetTime(UILabel label, bool showTime, bool showMonth, uint time)
	{
		var ct = GameTime.beginAt;
		DateTime dt = ct.AddSeconds(time);
		
		if (showMonth){
			label.text = string.Format(Locale.TextManager.GetText_S(TextDef.friend_14),dt.Month, dt.Day)
				 + " " + dt.Hour + ":" + dt.Minute;
			label.gameObject.SetActive(true);
		}
		else if (showTime)
		{
			label.text = dt.Hour + ":" + dt.Minute;
			label.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Finds the tallest widget and aligns every object not named "Image" or "ImageEx" against it.
	/// With a tallest height of 40 and an item height of 20, the item's Y becomes the tallest's Y
	/// minus 10.
	/// </summary>
	static void UpdatePos(ref List<GameObject> objlist)
	{
		float maxHeight = 0;
		Transform highest = null;
		for (int i = 0; i < objlist.Count; i++)
		{
			if (maxHeight < objlist[i].GetComponent<UIWidget>().height)
			{
				highest = objlist[i].transform;
				maxHeight = objlist[i].GetComponent<UIWidget>().height;
			}
		}

		for (int i = 0; i < objlist.Count; i++)
		{
			if (objlist[i].name != "Image" && objlist[i].name != "ImageEx")
			{
				Vector3 pos = objlist[i].transform.localPosition;
				objlist[i].transform.localPosition = new Vector3(pos.x,
					highest.transform.localPosition.y - (maxHeight - objlist[i].GetComponent<UIWidget>().height) / 2f, pos.z);
			}
		}
	}

	#region 消息处理部分

	private void SetHeadPic(ulong id, UISprite spr, UITexture texture)
	{
		// A downloaded picture replaces the default sprite icon; without one the sprite is shown
		// and the texture hidden.
		Texture2D texture2D = RoleHeadPicManager.Instance.GetRoleHeadPic (id, true,true);
		if (texture2D != null) 
		{
			spr.gameObject.SetActive (false);
			texture.gameObject.SetActive (true);
			texture.mainTexture = texture2D;
		} 
		else 
		{
			spr.gameObject.SetActive (true);
			texture.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// When a head picture finishes downloading, refreshes every recorded item whose sender matches
	/// the id.
	/// </summary>
	private void OnPicDownloadHandler(ulong id)
	{
		if (m_ChatInfoList.Count > 0) 
		{
			for (int i = 0; i < m_ChatInfoList.Count ; ++i) 
			{
				if (id == m_ChatInfoList [i].sendId) 
				{
					Texture2D texture = RoleHeadPicManager.Instance.GetRoleHeadPic (m_ChatInfoList[i].sendId, true,true);
					UITexture headTexture = m_ChatInfoList[i].trans.FindChild ("headBg/HeadTexture").GetComponent<UITexture>();
					GameObject roleSpr = m_ChatInfoList[i].trans.FindChild("headBg/headIcon").gameObject;
					if (texture != null && headTexture != null) {
						roleSpr.SetActive (false);
						headTexture.gameObject.SetActive (true);
						headTexture.mainTexture = texture;
					} else {
						roleSpr.SetActive (true);
						headTexture.gameObject.SetActive (false);
					}
				}
			}
		}
	}

	/// <summary>
	/// Refreshes the head picture of every recorded item, whether or not its picture is ready yet.
	/// </summary>
	private void InitRoleHead()
	{
		if (m_ChatInfoList.Count > 0) 
		{
			for (int i = 0; i < m_ChatInfoList.Count ; ++i) 
			{
				Texture2D texture = RoleHeadPicManager.Instance.GetRoleHeadPic (m_ChatInfoList[i].sendId, true,true);
				UITexture headTexture = m_ChatInfoList[i].trans.FindChild ("headBg/HeadTexture").GetComponent<UITexture>();
				GameObject roleSpr = m_ChatInfoList[i].trans.FindChild("headBg/headIcon").gameObject;
				if (texture != null && headTexture != null) {
					roleSpr.SetActive (false);
					headTexture.gameObject.SetActive (true);
					headTexture.mainTexture = texture;
				} else {
					roleSpr.SetActive (true);
					headTexture.gameObject.SetActive (false);
				}
			}
		}
	}

	/// <summary>
	/// Links an item transform to the sender shown in it, so picture downloads can find the items
	/// to update.
	/// </summary>
	public class ChatInfoTrans
	{
		public ulong sendId;
		public Transform trans;
		public ChatInfoTrans(ulong sendId, Transform trans)
		{
			this.sendId = sendId;
			this.trans = trans;
		}
	}

	//添加一个消息
	int m_curShowIndex = 0;
	/// <summary>
	/// Per-slot height, including 50 units of spacing, used to move the up and down offsets when a
	/// slot is placed or reused.
	/// </summary>
	float[] m_ShowHeight;
	Transform target;
	List<Transform> m_ItemList;
	/// <summary>
	/// Ring of MaxInitNode slot transforms, indexed by m_curShowIndex; a slot whose name lacks
	/// "Node" is swapped for the first entry of m_ItemList.
	/// </summary>
	Transform[] m_ShowList;
	/// <summary>
	/// Shows a message only if it involves the open conversation. It fills the slot at
	/// m_curShowIndex and positions it. Appending (isNext) places the slot at m_htmlOffsetY_Down
	/// and moves that offset down. Prepending places it at m_htmlOffsetY_Up after moving the
	/// offsets up. The head and tail counters track the window of chats shown, counted from the
	/// newest entry, which OnDrag uses to fetch neighbours.
	/// </summary>
	private void ShowMessage(NewChatInfo msg, bool isNext = true, bool showTime = false, bool showMonth = false)
	{
		ulong sendId = msg.strChat == null ? msg.voiceChat.senderID : msg.strChat.m_senderID;
		ulong recId = msg.strChat == null ? msg.voiceChat.receiverID : msg.strChat.m_receiverID;
		
		if (this.currentChatID != sendId && this.currentChatID != recId)
			return;
		
		uint time = msg.strChat == null ? msg.voiceChat.m_time : msg.strChat.m_time;
		PelnoTra.LocalPlayer player = WorldState.activeScene == null ? null : WorldState.activeScene.GetLocalPlayer();
		// Without an active scene the local id is 0, so every message is laid out as someone
		// else's.
		ulong myId = player == null ? 0 : player.props.GetBaseProp<ulong> (RolebaseAttribute.RoleID);
		bool isMe = myId == sendId;

		// When the direction flips from the previous call, the index first moves one step in the
		// new direction, wrapping within 0..MaxInitNode-1.
		if (preDir != isNext)
		{
			if (isNext)
			{
				m_curShowIndex++;
				if (m_curShowIndex >= MaxInitNode)
					m_curShowIndex = 0;
			}
			else
			{
				m_curShowIndex--;
				if (m_curShowIndex < 0)
					m_curShowIndex = MaxInitNode - 1;
			}
		}

		preDir = isNext;

		if (isNext)
			m_lastMsgKey = time;

		Transform useNode = null;
		ulong id = sendId;
		List<ChatNode> content = new List<ChatNode> ();
		// A voice message gets a single placeholder node; text is parsed into nodes, and the
		// player's own text is also checked against the history.
		if (msg.voiceChat != null) 
		{
			ChatNode voiceNode = ChatManager.Instance.GetEmptyNode ();
			voiceNode.m_type = VoiceNodeType;
			content.Add(voiceNode);
		}
		else
		{
			content = HTMLUtilities.ParseContent (msg.strChat.m_content); 		// 解析文本得到聊天表情及物品显示		
			CheckHistory (isMe, content);
		}

		//设置字体颜色
		string textColor = "FFFFFF";
		ChatManager.Instance.CheckTextColor (content, out textColor);
		if (string.IsNullOrEmpty (textColor))
			textColor = ChatManager.Instance.curColor2;

		float offsetY = 0;
		float preOffset = 0;
		if(!m_ShowList[m_curShowIndex].name.Contains("Node"))
		{
			useNode = m_ShowList[m_curShowIndex];
			useNode.parent = target;
			useNode = m_ItemList[0];
			m_ShowList[m_curShowIndex] = useNode;
			m_ItemList.RemoveAt(0);
		}
		else
		{
			useNode = m_ShowList[m_curShowIndex];
		}

		if(useNode == null)
			Debug.LogError(m_curShowIndex + "is null");

		useNode.parent = target;
		useNode.gameObject.SetActive(true);
		UnityUtils.Reset(useNode);

		//设置每一项的样式
		SetItemStyle(useNode, isMe);
		//设置头像和等级
		SetHeadAndLV(useNode, sendId, isMe);

		SetTime(useNode.Find("time").GetComponent<UILabel>(), showTime, showMonth, time);

		useNode.Find("voiceTmp").gameObject.SetActive(false);
		//判断语音
		for (int i = 0; i < content.Count; i++)
		{
			var cur = content[i];
			if (cur.m_type == VoiceNodeType)
			{
				// 语音
				GameObject voiceGo = useNode.Find("voiceTmp").gameObject;
				voiceGo.SetActive(true);  
				UIEventListener tListener = UIEventListener.Get(voiceGo);
				tListener.onClick = this.PlayVoice;  
				
				UICustomDataHolder customData = UICustomDataHolder.Get(voiceGo); 
				customData.data = msg.voiceChat; 
			}
		}
		

		for (int i = 0; i < content.Count; i++) 
		{
			content[i].m_ownerCode = id;
		}

		Transform tran = useNode.Find("chat");

		//先删除子节点
		Transform child = null;
		// Slots are reused, so the drawn content of the previous message is destroyed before the
		// new one is drawn.
		while(tran.childCount > 0)
		{
			child = tran.GetChild(0);
			child.parent = null;
			GameObject.Destroy(child.gameObject);
		}

		if(msg.voiceChat == null)
		{
			offsetY = AddMsg(content, time, tran, textColor);
		}
		else
		{
			offsetY = 10;
		}
		
		// Draw returns a signed offset; for example -35 gives 35, which is raised to the 60
		// minimum, so the bubble is 60 high and the slot height 110. A voice message uses 10,
		// which also becomes 60.
		offsetY = Mathf.Abs (offsetY);
		if (offsetY < 60)
			offsetY = 60;

		// The height the slot had before reuse; it is removed from the opposite edge because that
		// message leaves the window.
		preOffset = m_ShowHeight[m_curShowIndex];
		m_ShowHeight [m_curShowIndex] = offsetY + 50;

		useNode.Find ("chatBg").GetComponent<UISprite> ().height = (int)offsetY;

		if (isNext == true)
		{
			useNode.localPosition = new Vector3(useNode.localPosition.x, m_htmlOffsetY_Down, 0);
			// Until the window holds MaxInitNode items (tail - head up to 19), an append only
			// grows the tail; after that, the top edge also moves down by the height of the
			// evicted message.
			if(m_channelTailIndex - m_channelHeadIndex <= MaxInitNode-1)
			{
				m_channelTailIndex++;
				m_htmlOffsetY_Down -= m_ShowHeight[m_curShowIndex];
			}
			else
			{
				if (m_channelHeadIndex > 0)
				{
					m_channelHeadIndex--;
					m_channelTailIndex--;
					m_htmlOffsetY_Up -= preOffset;
					m_htmlOffsetY_Down -= m_ShowHeight[m_curShowIndex];
				}
				else
				{
					m_htmlOffsetY_Up = m_htmlOffsetY_Up - preOffset;
					m_htmlOffsetY_Down = m_htmlOffsetY_Down - m_ShowHeight[m_curShowIndex];

				}
			} 

			m_curShowIndex++;
			if (m_curShowIndex >= MaxInitNode) 
				m_curShowIndex = 0;


		}
		else
		{
			// A prepend shifts the window counters and offsets up only while the tail is at most
			// 100.
			if (m_channelTailIndex <= 100)
			{
				m_channelHeadIndex++;
				m_channelTailIndex++;
				m_htmlOffsetY_Up += m_ShowHeight[m_curShowIndex];
				m_htmlOffsetY_Down += preOffset;
			} 

			m_curShowIndex--;
			if (m_curShowIndex < 0) 
				m_curShowIndex = MaxInitNode-1;

			useNode.localPosition = new Vector3(useNode.localPosition.x, m_htmlOffsetY_Up, 0);
		}

		StartCoroutine (SetScrollAmount (m_dragScrollView.scrollView));

		// The content nodes are released only after drawing and history checks, so neither step
		// may keep a reference that outlives this call; CheckHistory stores its own copy in
		// historyChat.
		for(int i = 0; i < content.Count; i++)
		{
			content[i].Release();
		}
	}

	/// <summary>
	/// Waits two frames so the new widgets have been laid out, then, if m_needUpdateScroll is set,
	/// sets the vertical drag amount to 0 when the content fits and to 1 otherwise.
	/// </summary>
	IEnumerator SetScrollAmount(UIScrollView scroll)
	{
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		if (m_needUpdateScroll && scroll != null) {
			if(scroll.isVerticallyFits)
				scroll.SetDragAmount (0f, 0f, false);
			else
				scroll.SetDragAmount (0f, 1f, false);
		}
	}

	// 创建一个新的聊天数据项
	void InitData()
	{
		m_ItemList = new List<Transform>();
		m_ShowHeight = new float[MaxInitNode];
		m_ShowList = new Transform[MaxInitNode];
		
		for (int i = 0; i < MaxInitNode; ++i)
		{
			GameObject item = GameObject.Instantiate (meTmp) as GameObject;
			item.transform.parent = target;
			item.name = "Node->" + i;
			item.SetActive(false);
			UnityUtils.Reset(item.transform);
			m_ShowList[i] = item.transform;
		}
	}

	//初始化聊天窗口
	void InitMessage(List<NewChatInfo> msgList)
	{
		m_curShowIndex = 0;
		ulong sendId = 0;
		ulong recId = 0;
		if (msgList != null) 
		{
			for (int i = 0; i < msgList.Count; i++) 
			{
				if (msgList[i].strChat != null)
				{
					sendId = msgList[i].strChat.m_senderID;
					recId = msgList[i].strChat.m_receiverID;
				}
				else if (msgList[i].voiceChat != null)
				{
					sendId = msgList[i].voiceChat.senderID;
					recId = msgList[i].voiceChat.receiverID;
				}

				if(sendId == currentChatID || recId == currentChatID)
				{
					this.ShowMessage(msgList[i],true,false,false);
				}
			}
		}


		StartCoroutine (SetScrollAmount (m_dragScrollView.scrollView));
	}

	// 设置聊天数据项的样式
	void SetItemStyle(Transform useNode, bool isSelf)
	{
		Transform headBg = useNode.Find("headBg");
		Transform chatBg = useNode.Find("chatBg");
		Transform chat = useNode.Find("chat");
		Transform voiceTmp = useNode.Find("voiceTmp");

		useNode.localPosition = new Vector3(-30, 0, 0);
		headBg.localPosition = meTmp.transform.Find("headBg").localPosition;
		chatBg.localEulerAngles = Vector3.zero;
		chatBg.localPosition = meTmp.transform.Find("chatBg").localPosition;
		chat.localPosition = meTmp.transform.Find("chat").localPosition;
		voiceTmp.localPosition = meTmp.transform.Find("voiceTmp").localPosition;

		if(!isSelf)
		{
			useNode.localPosition += new Vector3(36, 0, 0);
			headBg.localPosition += new Vector3(-514, 0, 0);
			useNode.Find("chatBg").localEulerAngles = new Vector3(0, 180, 0);
			voiceTmp.localPosition += new Vector3(-270, 0, 0);
			m_needUpdateScroll = true;
		}

	}

	// 将新的文本添加到一个项中
	float AddMsg(List<ChatNode> content, uint kye, Transform parent, string textColor, float offsetY = 0)
	{
		float rOff = offsetY;
		int maxWidth = 400;
		rOff = HTMLUtilities.Draw(parent, content, maxWidth, rOff, Singleton<ChatManager>.Instance.OnClickContent, false, false, textColor);
		
		//如果偏移量发生变化，那么重新定位
		offsetY = rOff;

		return offsetY;
	}

	/// <summary>
	/// Runs on scroll momentum. Below a drag amount of 0.35 it prepends the next older chat, at
	/// index tail + 1; above 0.65 it appends the next newer one, at index head - 1. Automatic
	/// scrolling stays on only at 0.8 or more.
	/// </summary>
	void OnDrag()
	{
		if (m_dragScrollView != null)
		{
			float dragAmount = m_dragScrollView.scrollView.curDragAmountY;
			if (dragAmount < 0.35f)
			{
				NewChatInfo info = GetNewChatInfo(m_channelTailIndex + 1);
				if (info != null)
					ShowMessage(info, false, false, false);
			}
			else if (dragAmount > 0.65f)
			{
				NewChatInfo info = GetNewChatInfo(m_channelHeadIndex - 1);
				if (info != null)
					ShowMessage(info, true, false, false);
			}

			if (dragAmount < 0.8f)
				m_needUpdateScroll = false;
			else
				m_needUpdateScroll = true;

			m_dragScrollView.scrollView.UpdatePosition();
		}
	}

	/// <summary>
	/// index counts back from the newest chat: with 30 chats, index 0 is chats[29] and index 2 is
	/// chats[27]; an index outside the range gives null.
	/// </summary>
	NewChatInfo GetNewChatInfo(int index)
	{
		if (chats == null)
			return null;

		if (index >= 0 && index < chats.Count)
			return chats[chats.Count - 1 - index];

		return null;
	}
	
	/// <summary>
	/// Size of the slot pool, the most items shown at once, and the basis of how many recent chats
	/// InitChatGrid2 replays.
	/// </summary>
	const int MaxInitNode = 20;

	#endregion



	
	/// <summary>
	/// Each config limit is the first element of its array. The handlers and subscriptions set here
	/// are paired with the removals in OnPreDestroy, and target, meTmp and m_dragScrollView must be
	/// set before InitChatGrid2 runs.
	/// </summary>
	public void InitObjs()
	{
		KMaxInsertItems = Database.Cfgglobalsetup.GetIntArray("friend2_ExpressionLimit")[0];
		KMaxMsg = Database.Cfgglobalsetup.GetIntArray("friend2_ChatWordLimit")[0];
		maxHistoryCount = Database.Cfgglobalsetup.GetInt ("kmaxhistorymsg");

		mTran = transform;
		
		sendBtn = mTran.Find ("Input/Button-Send").gameObject;
		UIEventListener.Get(sendBtn).onClick = ClickSend; 


		insertBtn = mTran.Find ("Input/Button-Insert").gameObject; 
		voiceBtn = mTran.Find ("Input/Voice").gameObject;
		UIEventListener tListener = UIEventListener.Get(voiceBtn);
		tListener.onPress += this.OnPressVoice;
		tListener.onDrag += this.OnMove;

		UISprite iconSprite = voiceBtn.GetComponent<UISprite>();
		m_voiceIconWidth = (iconSprite != null) ? (iconSprite.width * 0.8f) : m_voiceIconWidth;		

		uiInput = mTran.Find ("Input/Input").GetComponent<UIInput>();
		m_input = uiInput;

		scrollView = mTran.Find ("panel").GetComponent<UIScrollView>();
		gridTmp = mTran.Find ("panel/grid").gameObject;

		otherTmp = mTran.Find ("otherTmp").gameObject;
		meTmp = mTran.Find ("meTmp").gameObject;

		target = mTran.Find ("panel/grid");

		m_dragScrollView = mTran.Find ("Background1").GetComponent<UIDragScrollView>();
		UIScrollView scroll = m_dragScrollView.scrollView;
		// Momentum movement drives the lazy loading of older and newer messages in OnDrag.
		scroll.onMomentumMove += OnDrag;

		UIEventListener.Get (insertBtn).onClick = OnInsertPanel;
		EventDelegate.Add(uiInput.onSubmit, OnEditSubmit);
		EventDelegate.Add (uiInput.onChange, OnInputChange);

		FriendsManager.Instance.onUpdateChat += CreatChat2;
		//接受图片消息
		RoleHeadPicManager.Instance.onPicDownload += OnPicDownloadHandler;
	}

	/// <summary>
	/// Checks the combined item count against KMaxInsertItems and the byte length of the history's
	/// display text against the length limit. It merges text that follows a text node into that
	/// node, and adds every other node as a copy, so the stored history entry is not shared with
	/// the input.
	/// </summary>
	void OnAddHistory(List<ChatNode> msg)
	{

		if (msg == null)
			return;

		int insertCount = GetObjectCount(m_chatContent);
		int msgCount = GetObjectCount(msg);
		if (insertCount + msgCount > KMaxInsertItems)
		{
			InputItemsCountError();
			return;
		}

		if (ValidInputLenght(Common.StringUtils.ByteLength(ChatManager.Instance.GetDisplayContent(msg))))
		{
			// 1.创建节点，2.复制文本
			for (int i = 0; i < msg.Count; ++i)
			{
				if (msg[i].m_type == 0 && m_chatContent.Count > 0 && m_chatContent[m_chatContent.Count - 1].m_type == 0)
				{
					m_chatContent[m_chatContent.Count - 1].m_param1 += msg[i].m_param1;
				}
				else
				{
					ChatNode newNode = ChatManager.Instance.GetEmptyNode();
					newNode.Set(msg[i]);
					m_chatContent.Add(newNode);
				}				
			}

			ResetInputValue();
		}
	}

	/// <summary>
	/// Applies only to the player's own messages. Their concatenated m_param1 text is compared with
	/// each stored entry, and an exact match is not added again. The list keeps at most 5 entries:
	/// when there are 5, the oldest is dropped before adding. Entries are copies, because
	/// ShowMessage releases the parsed nodes afterwards.
	/// </summary>
	void CheckHistory(bool isMe, List<ChatNode> content)
	{
		string cur = "";
		for (int i = 0; i < content.Count; ++i)
		{
			cur += content[i].m_param1;
		}
		
		if (isMe)
		{
			bool bAdd = true;
			for (int i = 0; i < FriendsManager.Instance.historyChat.Count; ++i)
			{
				string old = "";
				List<ChatNode> msg = FriendsManager.Instance.historyChat[i];
				for (int j = 0; j < msg.Count; ++j)
				{
					old += msg[j].m_param1;
				}
				if (cur == old)
				{
					bAdd = false;
					break;
				}
			}
			if (bAdd)
			{
				if (FriendsManager.Instance.historyChat.Count == 5)
				{
					FriendsManager.Instance.historyChat.RemoveAt(0);
					FriendsManager.Instance.historyChat.Add(CopyNodes(content));
				}
				else if (FriendsManager.Instance.historyChat.Count < 5)
				{
					FriendsManager.Instance.historyChat.Add(CopyNodes(content));
				}
			}
		}
	}

	/// <summary>
	/// Makes new pooled nodes with the same contents, so releasing the source nodes leaves the
	/// copies intact.
	/// </summary>
	private List<ChatNode> CopyNodes(List<ChatNode> src)
	{
		List<ChatNode> copy = new List<ChatNode>(src.Count);
		for (int i = 0; i < src.Count; ++i)
		{
			ChatNode node = ChatManager.Instance.GetEmptyNode();
			node.Set(src[i]);
			copy.Add(node);
		}
		return copy;
	}

	/// <summary>
	/// Time of the last length-limit tip, used by InputMoreThanValidChar to throttle it to once per
	/// 3 seconds.
	/// </summary>
	float s_lastMaxWorldTipsTime = 0;

	float m_recordStartTime;
	bool m_isRecording = false;
	
	/// <summary>
	/// 语音片段
	/// </summary>
	AudioClip m_audioClip;
	
	/// <summary>
	/// Voice messages this player sent, keyed by own id + receiver id + send time, each held until
	/// CreatMyVoice displays it and removes it.
	/// </summary>
	Dictionary<string, NewChatAudio> currentSendVoice = new Dictionary<string, NewChatAudio>();
	/// <summary>
	/// m_data holds the whole compressed clip, not a slice; m_count is the number of slices it was
	/// sent in.
	/// </summary>
	public class NewChatAudio
	{
		public byte[] m_data;		//数据
		public byte m_count;		//总片数
		public byte m_index;		//片序号
		public byte m_cur;			//当前
		public float m_len;   //语音长度
		public ulong senderID; //发送者id;
		public ulong receiverID; //接受者id;
		public uint m_time;
	}
	
	/// <summary>
	/// When set, SetScrollAmount moves the view after layout. OnDrag clears it below a drag amount
	/// of 0.8; ResetNodePos and other people's messages set it.
	/// </summary>
	bool m_needUpdateScroll = true;

	UIDragScrollView m_dragScrollView;
	
	ulong m_lastMsgKey;

	float[] m_dragAmounts;

	/// <summary>
	/// Window of chats shown, counted back from the newest entry: the head is the newest index
	/// shown and the tail grows as older ones are added.
	/// </summary>
	int m_channelHeadIndex = 0;
	int m_channelTailIndex = 0;
	/// <summary>
	/// Top and bottom Y of the laid-out items; prepends go at the top edge and appends at the
	/// bottom edge.
	/// </summary>
	float m_htmlOffsetY_Up = 0;
	float m_htmlOffsetY_Down = 0;
	/// <summary>
	/// Direction of the previous ShowMessage call, which ShowMessage uses to apply the extra ring
	/// step when the direction flips.
	/// </summary>
	bool preDir = true;
}
