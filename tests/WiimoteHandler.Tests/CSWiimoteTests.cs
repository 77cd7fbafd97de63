/*
 * Checks CSWiimote against simulated controllers placed in the static InRange list, playing
 * reports with SendReport and asserting on return values and on each controller's LEDs, report
 * type and handlers.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using WiimoteLib;
using Xunit;

namespace WiimoteHandler.Tests
{
	/// <summary>
	/// CSWiimote on stand-in controllers. One class, as the tests share the controllers in range.
	/// </summary>
	public class CSWiimoteTests
	{
		private readonly CSWiimote cs = new CSWiimote();
		private readonly Wiimote controller = new Wiimote();

		public CSWiimoteTests()
		{
			// InRange is static and outlives each test instance, so it is emptied before every
			// test.
			WiimoteCollection.InRange.Clear();
		}

		[Fact]
		public void ConnectFindsAcceptingController()
		{
			// With nothing in range the search throws, and Connect is expected to report false
			// instead.
			Assert.False(cs.Connect());

			controller.Accepts = false;
			WiimoteCollection.InRange.Add(controller);
			Assert.False(cs.Connect());
			Assert.False(cs.IsConnected());

			// The refused handle was cleared, so this Connect searches again and finds the new one.
			Wiimote other = new Wiimote();
			// Inserting at index 0 puts the accepting controller ahead of the refusing one in the
			// search order.
			WiimoteCollection.InRange.Insert(0, other);
			Assert.True(cs.Connect());
			Assert.True(cs.IsConnected());
			Assert.Equal(1, other.LEDs);
			Assert.Equal(InputReport.Buttons, other.ReportType);

			// Connecting again on the live controller leaves it one handler.
			Assert.True(cs.Connect());
			// The event's handlers sit in a private field of the same name, read here by
			// reflection to count them.
			Delegate handlers = (Delegate)typeof(Wiimote)
				.GetField("WiimoteChanged", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(other);
			Assert.Single(handlers.GetInvocationList());
		}

		[Fact]
		public void DisconnectReleasesHeldHandle()
		{
			Assert.False(cs.Disconnect());
			WiimoteCollection.InRange.Add(controller);
			cs.Connect();
			Assert.True(cs.Disconnect());
			Assert.False(cs.IsConnected());
			Assert.False(controller.IsConnected());
		}

		[Fact]
		public void LEDStatusKeepsLowFourBits()
		{
			WiimoteCollection.InRange.Add(controller);
			cs.Connect();
			cs.LEDStatus = 6;
			Assert.Equal(6, controller.LEDs);
			// 17 is binary 10001; keeping the low four bits leaves 0001, so both the controller
			// and the getter show 1.
			cs.LEDStatus = 17;
			Assert.Equal(1, controller.LEDs);
			Assert.Equal(1, cs.LEDStatus);
		}

		[Fact]
		public void BatteryStateFollowsEachReport()
		{
			controller.WiimoteState.BatteryRaw = 200;
			WiimoteCollection.InRange.Add(controller);
			cs.Connect();
			Assert.Equal(200, cs.BatteryState);

			int calls = 0;
			cs.SetCallback((subject, button, pressed) => calls++, IntPtr.Zero);
			controller.WiimoteState.BatteryRaw = 150;
			controller.SendReport();
			Assert.Equal(150, cs.BatteryState);
			// The battery changed but no button did, so the report updates BatteryState without
			// any callback.
			Assert.Equal(0, calls);
		}

		[Fact]
		public void DelegateHearsEachChangedButton()
		{
			List<string> calls = new List<string>();
			cs.SetCallback((subject, button, pressed) => calls.Add($"{subject} {button} {pressed}"), (IntPtr)7);
			// A and Up pressed in one report give two calls, A first; the next report changes only
			// A, giving one more.
			Assert.Equal(new[] { "7 A True", "7 Up True", "7 A False" }, PlayAAndUp(calls));
		}

		[Fact]
		public void FunctionPointerHearsEachChangedButton()
		{
			List<string> calls = new List<string>();
			WiiCallback callback = (subject, button, pressed) => calls.Add($"{subject} {button} {pressed}");
			cs.SetCallback(Marshal.GetFunctionPointerForDelegate(callback), (IntPtr)7);
			Assert.Equal(new[] { "7 A True", "7 Up True", "7 A False" }, PlayAAndUp(calls));
			// Keeps the delegate alive until the pointer has been used, since the pointer alone
			// does not hold it from collection.
			GC.KeepAlive(callback);
		}

		/// <summary>
		/// Connects, presses A and Up together, then releases A.
		/// </summary>
		private List<string> PlayAAndUp(List<string> calls)
		{
			WiimoteCollection.InRange.Add(controller);
			cs.Connect();
			controller.WiimoteState.ButtonState.A = true;
			controller.WiimoteState.ButtonState.Up = true;
			controller.SendReport();
			controller.WiimoteState.ButtonState.A = false;
			controller.SendReport();
			return calls;
		}
	}
}
