using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace WiimoteHandler
{
	/// <summary>
	/// Interface for a Wiimote. Allows for easier testing without a physical Wiimote.
	/// </summary>
	[Guid("0efac265-dbfa-4947-885b-4c683b6758be")]
	public interface IWiimote
	{
		/// <summary>
		/// Connect to the Wiimote.
		/// </summary>
		/// <returns>True if successfully connects, false if not.</returns>
		bool Connect();


		/// <summary>
		/// Disconnect from the Wiimote.
		/// </summary>
		/// <returns>True if successfully disconnected, false if unsuccessful.</returns>
		bool Disconnect();


		/// <summary>
		/// Find out whether the Wiimote is currently connected.
		/// </summary>
		/// <returns>True if connected, false if not.</returns>
		bool IsConnected();


		/// <summary>
		/// The LED status as an integer.
		/// </summary>
		int LEDStatus { get; set; }


		/// <summary>
		/// Set the callback object using a function pointer.
		/// </summary>
		/// <param name="funcPtr">A function pointer that can be converted to  an 
		/// object of type WiiCallback.</param>
		/// <param name="objPointer">An object whose state is changed by a change in Wiimote 
		/// button state.</param>
		void SetCallback(IntPtr funcPtr, IntPtr objPointer);


		/// <summary>
		/// Set the callback object using a WiiCallback delegate.
		/// </summary>
		/// <param name="aDelegate">The WiiCallback delegate as an object.</param>
		/// <param name="objPointer">An object whose state is changed by a change in 
		/// Wiimote button state.</param>
		void SetCallback(WiiCallback aDelegate, IntPtr objPointer);


		/// <summary>
		/// The Wiimote battery state.
		/// </summary>
		/// <returns>A byte, where 0 indicates the lowest charge.</returns>
		byte BatteryState { get;  }
	}



	/// <summary>
	/// The callback delegate type. 
	/// </summary>
	/// <param name="subject">An object whose state is to be changed,
	/// typically a COM object or a function pointer.</param>
	/// <param name="changed">The button that changed.</param>
	/// <param name="isPressed">Whether the button is pressed or not. E.g. False if 
	///     the button was just released.</param>
	/// <remarks> Use this in conjunction with an IWiimote implementation, specifically, 
	///     pass an object of this type to IWiimote.SetCallback.</remarks>
	[Guid("591f2aa5-f49d-41d2-8566-e41390109026")]
	public delegate void WiiCallback(IntPtr subject, WiimoteButton changed, bool isPressed);


	/// <summary>
	/// An enumeration of the buttons that comprise the Wiimote.
	/// </summary>
	[Guid("c0d75578-a4a0-4f3a-8246-38f6c2a8609b")]
	public enum WiimoteButton {
        /// <summary>
        /// The member order sets the integer values that native and COM callers receive, so
        /// reordering the members changes what existing clients read.
        /// </summary>
        A, B, Up, Down, Left, Right, Plus, Minus, One, Two, Home
    }
}
