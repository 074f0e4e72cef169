using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KBiCarprBD.Tests
{
    public class KBiCarprTests : IClassFixture<AppServerProcess>
    {
        private readonly AppServerProcess server;
        private object dataOut;
        private string error;

        public KBiCarprTests(AppServerProcess server)
        {
            this.server = server;
        }

        [Fact]
        public void ProgramLoginReturnsTheServersDataOrItsRefusal()
        {
            using (var client = new KBiCarpr())
            {
                client.Set_Appserver("127.0.0.1", server.Port);
                Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
                Assert.Equal(new object[] { "ana" }, dataOut);
                Assert.Equal(1, client.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
                Assert.Equal("ProgramLogin: user and password are required", error);
            }
        }
    }
}
