/*
 * SIM authentication states, from Undefined through Ready to needing PIN or PUK.
 */
namespace GSMDemo
{
	public enum AuthenticationStates
	{
		Undefined,
		Ready,
		SimPin,
		SimPuk
	};
}
