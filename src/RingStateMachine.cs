/*
 * Three ring states, declared in the order Ready, Incoming, Connected.
 */
namespace GSMDemo
{
	public enum RingStateMachine
	{
		Ready,
		Incoming,
		Connected
	};
}
