using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace GSMDemo
{
	/// <summary>
	/// Imports data from C++ dll, defines GSM wrapper and errors
	/// </summary>
	public class DLGSM
	{
		[DllImport("gsmsdk.dll")]
		private static extern ErrorCodes DLGSM_Open();
		[DllImport("gsmsdk.dll")]
		private static extern ErrorCodes DLGSM_Close();
		[DllImport("gsmsdk.dll")]
		private static extern ErrorCodes DLGSM_GetAuthStatus(out AuthenticationStates AuthStatus);
		[DllImport("gsmsdk.dll")]
		private static extern ErrorCodes DLGSM_EnterPIN(string PIN);
		[DllImport("gsmsdk.dll")]
		private static extern ErrorCodes DLGSM_EnterPUK(string PUK, string NewPIN);
		[DllImport("gsmsdk.dll")]
		private static extern ErrorCodes DLGSM_Initialize();
		[DllImport("gsmsdk.dll")]
		private static extern ErrorCodes DLGSM_SendSMS(string PhoneNumber, string Message);
		[DllImport("gsmsdk.dll")]
		private static extern ErrorCodes DLGSM_DialNumber(string PhoneNumber);
		[DllImport("gsmsdk.dll")]
		private static extern ErrorCodes DLGSM_CheckForConnection(out ConnectionStates ConnectionStatus);
		[DllImport("gsmsdk.dll")]
		private static extern ErrorCodes DLGSM_CancelDialling();
		[DllImport("gsmsdk.dll")]
		private static extern ErrorCodes DLGSM_Answer();
		[DllImport("gsmsdk.dll")]
		private static extern ErrorCodes DLGSM_HangUp();
		[DllImport("gsmsdk.dll")]
		private static extern IntPtr DLGSM_GetLastErrorMessage();
		[DllImport("gsmsdk.dll", CharSet = CharSet.Unicode)]
		private static extern bool DLGSM_IsRinging(out IntPtr PhoneNumber);
		[DllImport("gsmsdk.dll")]
		private static extern bool DLGSM_NoCarrier();
		[DllImport("gsmsdk.dll")]
		private static extern bool DLGSM_IsInitialized();
		[DllImport("gsmsdk.dll")]
		private static extern ErrorCodes DLGSM_GetRSSI(out int RSSI);
		[DllImport("dl_bsp_api.dll", EntryPoint = "StartGsm", CharSet = CharSet.Unicode)]
		private static extern void dllPowerOn();
		[DllImport("dl_bsp_api.dll", EntryPoint = "StopGsm")]
		private static extern void dllShutdown();
		[DllImport("gsmsdk.dll")]
		public static extern ErrorCodes DLGSM_GetSMSCount(MessageType mt, out int Count);
		[DllImport("gsmsdk.dll", CharSet = CharSet.Unicode)]
		public static extern bool DLGSM_GetSMSTime(int idx, string tm);
		[DllImport("gsmsdk.dll", CharSet = CharSet.Unicode)]
		public static extern bool DLGSM_GetSMSDate(int idx, string dt);
		[DllImport("gsmsdk.dll", CharSet = CharSet.Unicode)]
		public static extern bool DLGSM_GetSMSNumber(int idx, string num);
		[DllImport("gsmsdk.dll", CharSet = CharSet.Unicode)]
		public static extern bool DLGSM_ReadSMS(int idx, string txt);
		[DllImport("gsmsdk.dll")]
		public static extern bool DLGSM_DeleteSMS(int idx);
		[DllImport("gsmsdk.dll")]
		public static extern bool DLGSM_GetSMSID(int idx, out int ID);

		/// <summary>
		/// RingState for incomimg call indication
		/// </summary>
		public static RingStateMachine RingState;

		/// <summary>
		/// Errors
		/// </summary>
		public class GsmException : ApplicationException
		{
			private ErrorCodes err;

			public GsmException(ErrorCodes error) { err = error; }
			public GsmException(string message, ErrorCodes error) : base(message) {	err = error; }
		
			public ErrorCodes Error
			{
				get { return err; }
			}

			public static void Throw(ErrorCodes error)
			{
				if (error != ErrorCodes.Ok)
				{
					IntPtr s = DLGSM_GetLastErrorMessage();
					throw new GsmException(Marshal.PtrToStringUni(s), error);
				}
			}
		}
	
		/// <summary>
		/// wrappers 
		/// </summary>
		public static void Open()
		{
			GsmException.Throw(DLGSM_Open());
		}
		public static void Close()
		{
			GsmException.Throw(DLGSM_Close());
		}
		public static void GetAuthStatus(out AuthenticationStates AuthStatus)
		{
			GsmException.Throw(DLGSM_GetAuthStatus(out AuthStatus));
		}
		public static void EnterPIN(string PIN)
		{
			GsmException.Throw(DLGSM_EnterPIN(PIN));
		}
		public static void EnterPUK(string PUK, string NewPIN)
		{
			GsmException.Throw(DLGSM_EnterPUK(PUK, NewPIN));
		}
		public static void Initialize()
		{
			GsmException.Throw(DLGSM_Initialize());
		}
		public static void SendSMS(string PhoneNumber, string Message)
		{
			GsmException.Throw(DLGSM_SendSMS(PhoneNumber, Message));
		}
		public static void DialNumber(string PhoneNumber)
		{
			GsmException.Throw(DLGSM_DialNumber(PhoneNumber));
		}
		public static void CheckForConnection(out ConnectionStates ConnectionStatus)
		{
			GsmException.Throw(DLGSM_CheckForConnection(out ConnectionStatus));
		}
		public static void CancelDialling()
		{
			GsmException.Throw(DLGSM_CancelDialling());
		}
		public static void Answer()
		{
			GsmException.Throw(DLGSM_Answer());
		}
		public static void HangUp()
		{
			GsmException.Throw(DLGSM_HangUp());
		}
		public static void GetRSSI(out int RSSI)
		{
			GsmException.Throw(DLGSM_GetRSSI(out RSSI));
		}
		public static bool IsRinging(out string PhoneNumber)
		{
			bool b;
			IntPtr i;
			b = DLGSM_IsRinging(out i);
			PhoneNumber = Marshal.PtrToStringUni(i);
			return b;
		}
		public static bool NoCarrier()
		{
			return DLGSM_NoCarrier();
		}
		public static bool IsInitialized()
		{
			return DLGSM_IsInitialized();
		}
		public static void PowerOn()
		{
			dllPowerOn();
			Thread.Sleep(4000);
		}
		public static void Shutdown()
		{
			dllShutdown();
			Thread.Sleep(1000);
		}
		public static void GetSMSCount(MessageType mt, out int Count)
		{
			DLGSM.GsmException.Throw(DLGSM_GetSMSCount(mt, out Count));
		}
		public static bool  GetSMSTime(int idx, string tm)
		{
			return DLGSM_GetSMSTime( idx, tm);
		}
		public static bool  GetSMSDate(int idx, string dt)
		{
			return DLGSM_GetSMSDate(idx, dt);
		}
		public static bool  GetSMSNumber(int idx, string num)
		{
			return DLGSM_GetSMSNumber(idx, num);
		}
		public static bool  ReadSMS(int idx, string txt)
		{
			return DLGSM_ReadSMS(idx, txt);
		}
		public static bool  Delete(int idx)
		{
			return DLGSM_DeleteSMS(idx);
		}
		public static bool  GetSMSID(int idx, out int ID)
		{
			return DLGSM_GetSMSID(idx, out ID);
		}
	}
}
