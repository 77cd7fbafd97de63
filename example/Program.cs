/*
 * Runs one simulated controller through CSWiimote from start to end. It puts the controller in
 * range, connects, and plays button reports that reach the printing callback. It then sets the
 * LEDs, disconnects twice and tries to connect with nothing in range.
 */
using System;
using WiimoteHandler;
using WiimoteLib;

namespace WiimoteExample
{
	/// <summary>
	/// Drives one stand-in controller through CSWiimote, as a robot's control program would.
	/// </summary>
	public static class Program
	{
		public static void Main()
		{
			Wiimote controller = new Wiimote();
			controller.WiimoteState.BatteryRaw = 192;
			// The search reads InRange, so the controller must be added before Connect; with the
			// list empty, FindAllWiimotes throws.
			WiimoteCollection.InRange.Add(controller);

			IWiimote wiimote = new CSWiimote();
			wiimote.SetCallback((subject, button, isPressed) =>
				Console.WriteLine("  " + button + (isPressed ? " pressed" : " released")), IntPtr.Zero);

			Console.WriteLine("Connect: " + wiimote.Connect());
			Console.WriteLine("IsConnected: " + wiimote.IsConnected());
			Console.WriteLine("LEDStatus: " + wiimote.LEDStatus);
			Console.WriteLine("BatteryState: " + wiimote.BatteryState);

			Console.WriteLine("Pressing A and B together, then releasing A, then B:");
			controller.WiimoteState.ButtonState.A = true;
			controller.WiimoteState.ButtonState.B = true;
			// SendReport reaches handlers only while the controller is connected, so these presses
			// need the earlier Connect.
			controller.SendReport();
			controller.WiimoteState.ButtonState.A = false;
			controller.SendReport();
			controller.WiimoteState.ButtonState.B = false;
			controller.SendReport();

			wiimote.LEDStatus = 9;
			Console.WriteLine("LEDStatus set to 9; the controller shows " + controller.LEDs);

			Console.WriteLine("Disconnect: " + wiimote.Disconnect());
			Console.WriteLine("Disconnect again: " + wiimote.Disconnect());
			WiimoteCollection.InRange.Clear();
			Console.WriteLine("Connect with nothing in range: " + wiimote.Connect());
		}
	}
}
