/*
 * Tests what KBiCarpr does when the app server restarts under a live connection. EjecutarSQL and
 * AS_GetRecords are expected to succeed with answers made under user ana on the new server.
 * Generic and BuscarFechaServidor are expected to throw a COMException carrying the inactivity
 * message. A login refused before the restart is expected to make the next retrying call throw
 * with the server's refusal.
 */
using System.Runtime.InteropServices;
using Xunit;

namespace KBiCarprBD.Tests
{
    public class ReconnectTests
    {
        private object dataOut;
        private string error;

        [Fact]
        public void RetryingCallsLogInAgainOnANewChannel()
        {
            using (var server = new AppServerProcess())
            {
                var kbi = server.Connect();
                server.Restart();
                Assert.Equal(0, kbi.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
                Assert.Equal("EjecutarSQL(SELECT 1) user=ana company=", ((object[])dataOut)[1]);
                server.Restart();
                int records;
                object parameters = "x", ownerData = "o";
                Assert.Equal("AS_GetRecords(dsp, 5, 0, cmd, x, o) user=ana company=", kbi.AS_GetRecords("dsp", 5, out records, 0, "cmd", ref parameters, ref ownerData));
            }
        }

        [Fact]
        public void CallsThatDoNotRetryReportInactivityAndTheChannelStillCloses()
        {
            using (var server = new AppServerProcess())
            {
                var kbi = server.Connect();
                var other = server.Connect();
                server.Restart();
                const string inactivity = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
                Assert.Contains(inactivity, Assert.Throws<COMException>(() => kbi.Generic(new object[] { "a" }, out dataOut)).Message);
                Assert.Contains(inactivity, Assert.Throws<COMException>(() => other.BuscarFechaServidor()).Message);
                // Disposing after the failed call must not throw, which shows the channel can
                // still be closed.
                kbi.Dispose();
            }
        }

        [Fact]
        public void ARefusedSecondLoginReachesTheRetryingCaller()
        {
            using (var server = new AppServerProcess())
            {
                var kbi = server.Connect();
                Assert.Equal(1, kbi.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
                server.Restart();
                var e = Assert.Throws<COMException>(() => kbi.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
                // The refusal message shows that the login repeated after the restart uses the
                // credentials of this last, refused login rather than the first one.
                Assert.Equal("ProgramLogin: user and password are required", e.Message);
            }
        }
    }
}
