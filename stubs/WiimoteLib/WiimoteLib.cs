// Stand-in for the WiimoteLib library and the Nintendo Wii Remote it talks to, neither of which
// can be had here. It holds only the members that WiimoteHandler calls, and simulated controllers
// that a caller puts in range and plays: their buttons, battery byte and connection are set by
// hand, and SendReport passes their state to WiimoteChanged.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace WiimoteLib
{
	/// <summary>
	/// The controllers found by a search.
	/// </summary>
	public class WiimoteCollection : Collection<Wiimote>
	{
		/// <summary>
		/// The simulated controllers in range, in the order a search finds them.
		/// </summary>
		public static List<Wiimote> InRange { get; } = new List<Wiimote>();

		/// <summary>
		/// Fills the collection with the controllers in range.
		/// </summary>
		public void FindAllWiimotes()
		{
			if (InRange.Count == 0)
			{
				throw new WiimoteNotFoundException("No Wiimotes found.");
			}
			foreach (Wiimote wm in InRange)
			{
				Add(wm);
			}
		}
	}


	/// <summary>
	/// A simulated Wii Remote.
	/// </summary>
	public class Wiimote : IDisposable
	{
		/// <summary>
		/// Whether the controller accepts a connection.
		/// </summary>
		public bool Accepts = true;

		/// <summary>
		/// The controller's current buttons and battery byte.
		/// </summary>
		public WiimoteState WiimoteState = new WiimoteState();

		/// <summary>
		/// The LED bits last set.
		/// </summary>
		public int LEDs { get; private set; }

		/// <summary>
		/// The report type last set.
		/// </summary>
		public InputReport ReportType { get; private set; }

		/// <summary>
		/// Raised with each report while connected.
		/// </summary>
		public event EventHandler<WiimoteChangedEventArgs> WiimoteChanged;

		private bool connected;

		public void Connect()
		{
			if (!Accepts)
			{
				throw new WiimoteException("The Wiimote did not accept the connection.");
			}
			connected = true;
		}

		public bool IsConnected()
		{
			return connected;
		}

		public void SetReportType(InputReport type, bool continuous)
		{
			ReportType = type;
		}

		/// <summary>
		/// Asks for a status report, which carries the current state.
		/// </summary>
		public void GetStatus()
		{
			SendReport();
		}

		public void SetLEDs(int leds)
		{
			LEDs = leds;
		}

		/// <summary>
		/// Sends a report of the current state to WiimoteChanged, while connected.
		/// </summary>
		public void SendReport()
		{
			if (connected && WiimoteChanged != null)
			{
				WiimoteChanged(this, new WiimoteChangedEventArgs { WiimoteState = WiimoteState });
			}
		}

		/// <summary>
		/// Closes the handle: the controller is no longer connected, and earlier handlers get no
		/// more reports.
		/// </summary>
		public void Dispose()
		{
			connected = false;
			WiimoteChanged = null;
		}
	}


	public enum InputReport
	{
		Buttons
	}

	public struct ButtonState
	{
		public bool A, B, Up, Down, Left, Right, Plus, Minus, One, Two, Home;
	}

	public class WiimoteState
	{
		public ButtonState ButtonState;
		public byte BatteryRaw;
	}

	public class WiimoteChangedEventArgs : EventArgs
	{
		public WiimoteState WiimoteState;
	}

	public class WiimoteException : Exception
	{
		public WiimoteException(string message) : base(message) { }
	}

	public class WiimoteNotFoundException : WiimoteException
	{
		public WiimoteNotFoundException(string message) : base(message) { }
	}
}
