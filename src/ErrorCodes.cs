/*
 * Modem result codes; ErrorCount's value, 11, equals the number of codes before it.
 */
namespace GSMDemo
{
	public enum ErrorCodes
	{
		Ok,
		Error,
		ErrorCME,
		ErrorCMS,
		ComAPI,
		Timeout,
		NotReady,
		OpeningComPort,
		GsmNotSupported,
		Unexpected,
		Sms2Big,
		ErrorCount
	};
}
