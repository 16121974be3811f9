/*
 * Connection results: still waiting, ok, busy, no dialtone, or no carrier.
 */
namespace GSMDemo
{
	public enum ConnectionStates
	{
		Waiting,
		Ok,
		Busy,
		NoDialtone,
		NoCarrier
	};
}
