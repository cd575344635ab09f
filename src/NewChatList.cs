/*
 * Groups chat entries in order with a flag that marks whether they were read.
 */
using System.Collections.Generic;

public class NewChatList
{
	public List<NewChatInfo> ChatInfo = new List<NewChatInfo>();

	public bool isRead;
}
