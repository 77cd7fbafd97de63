using System;
using System.Linq;
using WiimoteLib;
using System.Runtime.InteropServices;

namespace WiimoteHandler
{
	/// <summary>
	/// Mock implementation of an IWiimote, for testing purposes.
	/// Does not use a physical Wiimote device and will not cause any 
	/// physical changes to devices that it is connected to.
	/// </summary>
	[ComVisible(false)]
	public class MockWiimote : IWiimote
	{
		/// <summary>
		/// Whether the wiimote can be connected. Used for testing.
		/// </summary>
		private bool canConnect;

		/// <summary>
		/// Whether the wiimote has been connected. Used for testing.
		/// </summary>
		private bool isConnected;

		/// <summary>
		/// The LED status. Used for testing.
		/// </summary>
		public int LEDStatus { get; set; }

		/// <summary>
		/// The battery state. Used for testing.
		/// </summary>
		public byte BatteryState { get; set; }


		/// <summary>
		/// Constructor.
		/// Uses a default value of true for canConnect.
		/// Sets isConnected to false and uses an unset LED status.
		/// </summary>
		public MockWiimote() : this(true) { }

		/// <summary>
		/// Constructor.
		/// Sets isConnected to false and uses an unset LED status.
		/// </summary>
		/// <param name="shouldConnect">Whether the wiimote can be connected.</param>
		public MockWiimote(bool shouldConnect)
		{
			canConnect = shouldConnect;
			isConnected = false;
		}

		/// <summary>
		/// Connects to the device. Has no physical effect, instead, sets isConnected 
		/// to true.
		/// </summary>
		/// <returns>True if successful, false if not.</returns>
		public bool Connect()
		{
			// isConnected is set even when canConnect is false. That lets a test check Disconnect
			// returning false after a failed Connect.
			isConnected = true;
			return canConnect;
		}


		/// <summary>
		/// Disconnects from the device. Has no physical effect, instead, sets isConnected 
		/// to false.
		/// </summary>
		/// <returns>True if successfully disconnected, false if unsuccessful, e.g. 
		/// if canConnect is true but isConnected is false.</returns>
		public bool Disconnect()
		{
			if (isConnected)
			{
				isConnected = false;
				// The result follows canConnect, so a mock built to fail connection also reports a
				// failed disconnect.
				return canConnect;
			}
			// Disconnecting when not connected always fails, matching the real wrapper, which
			// returns false when it holds no handle.
			return false;
		}


		/// <summary>
		/// Finds out whether the device is connected, based on the values of canConnect 
		/// and isConnected.
		/// </summary>
		/// <returns>The value of canConnect && isConnected</returns>
		public bool IsConnected()
		{
			// Both flags are needed, so a mock that cannot connect never reports a connection,
			// even after Connect has been called.
			return canConnect && isConnected;
		}


		/// <summary>
		/// Doesn't do anything.
		/// </summary>
		public void SetCallback(IntPtr callback, IntPtr obj)
		{ }

		
		/// <summary>
		/// Doesn't do anything.
		/// </summary>
		public void SetCallback(WiiCallback aDelegate, IntPtr obj)
		{ }


		/// <summary>
		/// Doesn't do anything.
		/// </summary>
		public void WiimoteChanged(object sender, WiimoteChangedEventArgs args)
		{ }
	}
}
