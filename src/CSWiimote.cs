using System;
using System.Collections.Generic;
using System.Linq;
using WiimoteLib;
using System.Runtime.InteropServices;

namespace WiimoteHandler
{
	/// <summary>
	/// A wrapper around the WiimoteLib library implementing the IWiimote interface.
	/// Used to interact with a physical Nintendo Wii wiimote.
	/// </summary>
	[Guid("8159828a-38bc-4956-8861-cac237247b4f")]
	public class CSWiimote : IWiimote
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public CSWiimote()
		{
			myDelegate = null;
			wm = null;
		}

		/// <summary>
		/// Connect to the Wiimote.
		/// </summary>
		/// <returns>True if successful, False if not.</returns>
		public bool Connect()
		{
			try
			{
				// Only the first call searches for a controller; later calls reuse the stored
				// handle and just retry the connection if it has dropped.
				if (wm == null)
				{
					WiimoteCollection wc = new WiimoteCollection();
					wc.FindAllWiimotes();

					// If no controller is found, wm stays null, nothing below runs, and the method
					// returns false without throwing.
					if (wc.Count > 0) 
					{
						wm = wc[0];
					}
				}

				if (wm != null) 
				{
					if (!wm.IsConnected())
					{
						wm.Connect();
					}

					if (wm.IsConnected()) 
					{
						// Only button reports are requested, so WiimoteChanged sees button and
						// battery data rather than continuous motion data.
						wm.SetReportType(InputReport.Buttons, false);
						// A handler from an earlier call is removed first, so a second Connect, or a
						// reconnect after a dropped link, leaves the controller one handler.
						wm.WiimoteChanged -= new EventHandler<WiimoteChangedEventArgs>(WiimoteChanged);
						wm.WiimoteChanged += new EventHandler<WiimoteChangedEventArgs>(WiimoteChanged);
						// The status request prompts a report that fills in the battery level
						// before any button is pressed.
						wm.GetStatus();
						// This must come after the connection check, because the LED setter writes
						// straight to wm and would throw on null.
						LEDStatus = 1;
					}
					else
					{
						// A handle that was found but will not connect is disposed and cleared, so
						// the next Connect searches for a controller again.
						Disconnect();
					}
				}
			}
			catch (WiimoteNotFoundException)
			{
				Disconnect();
				return false;
			}
			catch (WiimoteException)
			{
				Disconnect();
				return false;
			}

			// The result only says whether a handle is held, not whether it is connected; callers
			// that need the link state should call IsConnected.
			return wm != null;
		}


		/// <summary>
		/// Disconnect from the Wiimote.
		/// </summary>
		/// <returns>True if successful, false if not.</returns>
		public bool Disconnect()
		{
			if (wm == null)
			{
				return false;
			}

			try
			{
				// The handle is cleared only after Dispose returns, so a Dispose that throws
				// leaves wm set and returns false.
				wm.Dispose();
				wm = null;
			}
			catch (WiimoteNotFoundException)
			{
				return false;
			}
			catch (WiimoteException)
			{
				return false;
			}

			return true;
		}


		/// <summary>
		/// Find out whether the wiimote is connected.
		/// </summary>
		/// <returns>True if connected, false if not.</returns>
		public bool IsConnected()
		{
			if (wm == null)
			{
				return false;
			}
			return wm.IsConnected();
		}

		
		/// <summary>
		/// Set the LED colors of the Wiimote by turning on the appropriate lights.
		/// </summary>
		public int LEDStatus
		{
			get
			{
				return nLEDStatus;
			}
			set
			{
				// Only the low four bits are kept, one per LED; for example 17 becomes 1. A
				// negative value stays negative after %, because C# keeps the sign of the
				// dividend.
				value = value % 16;

				// This throws if no controller handle is held, so set it only after a successful
				// Connect.
				wm.SetLEDs(value);
				nLEDStatus = value;
			}
		}


		/// <summary>
		/// Returns the raw Wiimote battery level.
		/// </summary>
		public byte BatteryState
		{
			get
			{
				return byBatteryState;
			}
			private set
			{
				byBatteryState = value;
			}
		}


		/// <summary>
		/// Set the delegate to a WiiCallback object given a pointer to a function.
		/// </summary>
		/// <param name="funcPtr">A function pointer that can be converted to  an 
		/// object of type WiiCallback.</param>
		/// <param name="obj">The subject whose state will be changed.</param>
		public void SetCallback(IntPtr funcPtr, IntPtr obj)
		{
			// The native function must match the WiiCallback signature. The delegate made here
			// does not keep the native code alive, so the caller must keep that function valid for
			// as long as it is registered.
			WiiCallback newCallback = Marshal.GetDelegateForFunctionPointer(funcPtr, typeof(WiiCallback)) as WiiCallback;
			SetCallback(newCallback, obj);
		}


		/// <summary>
		/// Set the delegate to a new WiiCallback.
		/// </summary>
		/// <param name="aDelegate">The new WiiCallback delegate.</param>
		/// <param name="obj">The subject whose state will be changed.</param>
		public void SetCallback(WiiCallback aDelegate, IntPtr obj)
		{
			this.myDelegate = aDelegate;
			this.objDelegate = obj;
		}
		

		/// <summary>
		/// Invoke the callback for each button that changed when the Wiimote sends a 
		/// new state.
		/// </summary>
		/// <param name="sender">The Wiimote that sent the new state.</param>
		/// <param name="args">The new Wiimote state.</param>
		public void WiimoteChanged(object sender, WiimoteChangedEventArgs args) 
		{
			// The battery level is refreshed on every report, including reports with no button
			// change, so BatteryState stays current.
			byBatteryState = args.WiimoteState.BatteryRaw;

			List<KeyValuePair<WiimoteButton, bool>> buttonChanges 
				= new List<KeyValuePair<WiimoteButton,bool>>();
			// lastState starts as the default ButtonState, so any button already held when the
			// first report arrives is reported as a press.
			ButtonState currentState = args.WiimoteState.ButtonState;

			// Build up a list of changed buttons.
			if (currentState.A != lastState.A) {
				buttonChanges.Add(new KeyValuePair<WiimoteButton, bool>(WiimoteButton.A, currentState.A));
			}

			if (currentState.B != lastState.B) {
				buttonChanges.Add(new KeyValuePair<WiimoteButton, bool>(WiimoteButton.B, currentState.B));
			}
			
			if (currentState.Up != lastState.Up) {
				buttonChanges.Add(new KeyValuePair<WiimoteButton, bool>(WiimoteButton.Up, currentState.Up));
			}
			
			if (currentState.Down != lastState.Down) {
				buttonChanges.Add(new KeyValuePair<WiimoteButton, bool>(WiimoteButton.Down, currentState.Down));
			}
			
			if (currentState.Left != lastState.Left) {
				buttonChanges.Add(new KeyValuePair<WiimoteButton, bool>(WiimoteButton.Left, currentState.Left));
			}
			
			if (currentState.Right != lastState.Right) {
				buttonChanges.Add(new KeyValuePair<WiimoteButton, bool>(WiimoteButton.Right, currentState.Right));
			}
			
			if (currentState.Plus != lastState.Plus) {
				buttonChanges.Add(new KeyValuePair<WiimoteButton, bool>(WiimoteButton.Plus, currentState.Plus));
			}
			
			if (currentState.Minus != lastState.Minus) {
				buttonChanges.Add(new KeyValuePair<WiimoteButton, bool>(WiimoteButton.Minus, currentState.Minus));
			}
			
			if (currentState.One != lastState.One) {
				buttonChanges.Add(new KeyValuePair<WiimoteButton, bool>(WiimoteButton.One, currentState.One));
			}
			
			if (currentState.Two != lastState.Two) {
				buttonChanges.Add(new KeyValuePair<WiimoteButton, bool>(WiimoteButton.Two, currentState.Two));
			}

			if (currentState.Home != lastState.Home) {
				buttonChanges.Add(new KeyValuePair<WiimoteButton, bool>(WiimoteButton.Home, currentState.Home));
			}

			// If we have a function pointer, alert the client code about each change.
			if (myDelegate != null) {
				foreach (KeyValuePair<WiimoteButton, bool> btnChange in buttonChanges) {
					// Changes are delivered one call per button, in the fixed order of the checks
					// above, and all on the thread that raised the event.
					myDelegate(objDelegate, btnChange.Key, btnChange.Value);
				}
			}

			// The state is saved after the callbacks run, so an exception from a callback stops
			// this update and the same changes are reported again on the next event.
			lastState = currentState;
		}

		/// <summary>
		/// The function pointer that will be called whenever the Wiimote changes state.
		/// </summary>
		private WiiCallback myDelegate;

		/// <summary>
		/// The object whose state will be changed.
		/// </summary>
		private IntPtr objDelegate;


		/// <summary>
		/// A handle to the physical Wiimote object.
		/// </summary>
		private Wiimote wm;


		/// <summary>
		/// Holds the last ButtonState, used for determining which buttons have 
		/// changed between this event and the last.
		/// </summary>
		private ButtonState lastState;

		/// <summary>
		/// An integer value representing the Wiimote LED status.
		/// </summary>
 		private int nLEDStatus;

		/// <summary>
		/// The Wiimote battery status.
		/// </summary>
		private byte byBatteryState;
	}
} // namespace
