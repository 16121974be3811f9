/*
 * Message categories: Unread, Inbox, Outbox and Sent, declared in that order.
 */
namespace GSMDemo
{
	public enum MessageType
	{
		Unread,
		Inbox,
		Outbox,
		Sent
	};
}
