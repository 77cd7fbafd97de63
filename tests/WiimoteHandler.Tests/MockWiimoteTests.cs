/*
 * Checks that MockWiimote connects only when built to: a connected mock disconnects once, and a
 * refusing one fails to connect and disconnect.
 */
using Xunit;

namespace WiimoteHandler.Tests
{
	public class MockWiimoteTests
	{
		[Fact]
		public void ConnectsOnlyWhenBuiltTo()
		{
			MockWiimote mock = new MockWiimote();
			Assert.True(mock.Connect());
			Assert.True(mock.IsConnected());
			Assert.True(mock.Disconnect());
			Assert.False(mock.Disconnect());

			MockWiimote refusing = new MockWiimote(false);
			Assert.False(refusing.Connect());
			Assert.False(refusing.IsConnected());
			Assert.False(refusing.Disconnect());
		}
	}
}
