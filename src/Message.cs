/*
 * Plain data record for one SMS message: date, time, phone number, text, an integer ID, and its
 * read state.
 */
namespace GSMDemo
{
	/// <summary>
	/// Message object holds all the info regarding a single SMS message
	/// </summary>
	public class Message
	{
		
		#region public fields

		public string Date;
		public string Time;
		public string Number;
		public string Text;

		public int ID;
		public MessageState State;

		#endregion

	}

	#region enumerators

	public enum MessageState
	{
		Read,
		Unread,
	}   

	#endregion

}
