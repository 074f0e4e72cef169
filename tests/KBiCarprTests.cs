/*
 * Checks each remote method of KBiCarpr against a fresh app server started for every test. The
 * server echoes the method name, its flattened arguments and the session's user and company, so
 * each assertion compares against a fixed string. Arrays are joined with "|", and DBNull and null
 * are echoed as empty text. The constructor starts the server and connects a logged-in client, and
 * Dispose tears down the client first, then the server.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KBiCarprBD.Tests
{
    public class KBiCarprTests : IDisposable
    {
        /// <summary>
        /// Suffix that every echoed answer ends with. The company stays empty until AsignaEmpresa
        /// sets it.
        /// </summary>
        private const string Session = " user=ana company=";
        private readonly AppServerProcess server;
        private readonly KBiCarpr kbi;
        /// <summary>
        /// Used only as out targets. xUnit creates a new instance for each test, so no value
        /// carries over between tests.
        /// </summary>
        private object dataOut;
        private string error;

        // A server a test: Mono's net.tcp listener can drop a connection that arrives while it is
        // closing an earlier session, which leaves that client waiting.
        public KBiCarprTests()
        {
            server = new AppServerProcess();
            kbi = server.Connect();
        }

        /// <summary>
        /// The client is disposed before the server so its session closes while the server still
        /// listens. ACallAfterDisposeFails has already disposed kbi, so in that test
        /// KBiCarpr.Dispose runs twice.
        /// </summary>
        public void Dispose()
        {
            kbi.Dispose();
            server.Dispose();
        }

        [Fact]
        public void ProgramLoginReturnsTheServersDataOrItsRefusal()
        {
            // Uses a separate client that has not logged in. With a password, login returns 0 and
            // the server's data. With an empty password it returns 1 and the server's message in
            // error.
            using (var client = new KBiCarpr())
            {
                client.Set_Appserver("127.0.0.1", server.Port);
                Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
                Assert.Equal(new object[] { "ana" }, dataOut);
                Assert.Equal(1, client.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
                Assert.Equal("ProgramLogin: user and password are required", error);
            }
        }

        [Fact]
        public void AS_GetProviderNamesReturnsTheServersAnswer()
        {
            Assert.Equal("AS_GetProviderNames()" + Session, kbi.AS_GetProviderNames());
        }

        [Fact]
        public void AS_GetRecordsReturnsTheAnswerAndRecordCount()
        {
            int records;
            object parameters = new object[] { "a", "b" }, ownerData = "o";
            // records counts the elements of parameters, so two elements give 2. ownerData comes
            // back holding the answer, and parameters comes back as empty text.
            object answer = kbi.AS_GetRecords("dsp", 5, out records, 0, "cmd", ref parameters, ref ownerData);
            Assert.Equal("AS_GetRecords(dsp, 5, 0, cmd, a|b, o)" + Session, answer);
            Assert.Equal(2, records);
            Assert.Equal(answer, ownerData);
            Assert.Equal("", parameters);
        }

        [Fact]
        public void AS_ApplyUpdatesReturnsTheAnswerAndErrorCount()
        {
            int errors;
            object ownerData = "o";
            // An empty delta is echoed as nothing between the commas, and errors comes back as 1.
            Assert.Equal("AS_ApplyUpdates(dsp, , 10, o)" + Session, kbi.AS_ApplyUpdates("dsp", "", 10, out errors, ref ownerData));
            Assert.Equal(1, errors);
        }

        [Fact]
        public void AS_DataRequestReturnsTheServersAnswer()
        {
            Assert.Equal("AS_DataRequest(dsp, a|b)" + Session, kbi.AS_DataRequest("dsp", new object[] { "a", "b" }));
        }

        [Fact]
        public void AS_GetParamsReturnsOwnerData()
        {
            object ownerData = "o";
            Assert.Equal("AS_GetParams(dsp, o)" + Session, kbi.AS_GetParams("dsp", ref ownerData));
            Assert.Equal("AS_GetParams(dsp, o)" + Session, ownerData);
        }

        [Fact]
        public void AS_RowRequestReturnsTheServersAnswer()
        {
            object ownerData = "o";
            Assert.Equal("AS_RowRequest(dsp, row, 2, o)" + Session, kbi.AS_RowRequest("dsp", "row", 2, ref ownerData));
        }

        [Fact]
        public void AS_ExecuteReturnsParamsAndOwnerDataAsTheServerSetThem()
        {
            object parameters = "p", ownerData = "o";
            // The answer is not read from the return value. The server writes it into both ref
            // arguments.
            kbi.AS_Execute("dsp", "cmd", ref parameters, ref ownerData);
            Assert.Equal("AS_Execute(dsp, cmd, p, o)" + Session, ownerData);
            Assert.Equal(ownerData, parameters);
        }

        [Fact]
        public void GenericReturnsTheCodeAndDataOut()
        {
            // The code is the number of input elements. dataOut is the input with the answer
            // appended, so two inputs give code 2 and three elements.
            Assert.Equal(2, kbi.Generic(new object[] { "a", "b" }, out dataOut));
            Assert.Equal(new object[] { "a", "b", "Generic(a|b)" + Session }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidorReturnsTheServersDate()
        {
            // Allows a minute either way between the server's clock and the test's. This holds
            // because the server runs on the loopback host.
            Assert.InRange(kbi.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasIsRecordedForTheSession()
        {
            kbi.ActualizarSalidas("PROG01");
            // ActualizarSalidas returns nothing, so the test looks for the echoed call in the
            // server's printed output.
            Assert.True(server.Printed("ActualizarSalidas(PROG01)" + Session));
        }

        [Fact]
        public void BuscarPathProgramaArregloReturnsTheDataOut()
        {
            kbi.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "prm", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "P1", "P2", "BuscarPathProgramaArreglo(P1|P2, prm, A, ana)" + Session }, dataOut);
        }

        [Fact]
        public void GenerarRMTReturnsTheServersCode()
        {
            Assert.Equal(2, kbi.GenerarRMT(new object[] { "2026", "12" }));
        }

        [Fact]
        public void AsignaEmpresaSetsTheSessionsCompany()
        {
            // Sets the company to "01". It then follows "company=" in every later answer on this
            // session.
            kbi.AsignaEmpresa(new object[] { "01" });
            Assert.Equal("AS_GetProviderNames()" + Session + "01", kbi.AS_GetProviderNames());
        }

        [Fact]
        public void EjecutarSQLReturnsTheCodeDataOutAndError()
        {
            // A non-empty statement returns 0 and echoes the statement and its parameter. An empty
            // statement returns 1 with the server's message.
            Assert.Equal(0, kbi.EjecutarSQL(new object[] { "SELECT a FROM t WHERE b = @b", "1" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT a FROM t WHERE b = @b", "1", "EjecutarSQL(SELECT a FROM t WHERE b = @b|1)" + Session }, dataOut);
            Assert.Equal(1, kbi.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("EjecutarSQL: the SQL statement is empty", error);
        }

        [Fact]
        public void DBNullSingleAndNullValuesAreConverted()
        {
            int count;
            // DBNull parameters and a null command are echoed as empty text, and a single string
            // counts as one record. A DBNull input to Generic gives code 1 with one empty element.
            // A non-empty delta returns DBNull with zero errors.
            object parameters = DBNull.Value, ownerData = "o";
            Assert.Equal("AS_GetRecords(dsp, 5, 0, , , o)" + Session, kbi.AS_GetRecords("dsp", 5, out count, 0, null, ref parameters, ref ownerData));
            Assert.Equal(1, count);
            Assert.Equal("", parameters);
            parameters = "x";
            ownerData = "o";
            Assert.Equal("AS_GetRecords(dsp, 5, 0, cmd, x, o)" + Session, kbi.AS_GetRecords("dsp", 5, out count, 0, "cmd", ref parameters, ref ownerData));
            Assert.Equal(1, count);
            Assert.Equal("AS_DataRequest(dsp, )" + Session, kbi.AS_DataRequest("dsp", DBNull.Value));
            Assert.Equal(1, kbi.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "", "Generic()" + Session }, dataOut);
            Assert.Equal(DBNull.Value, kbi.AS_ApplyUpdates("dsp", "delta", 10, out count, ref ownerData));
            Assert.Equal(0, count);
        }

        [Fact]
        public void AValueThatIsNotAnArrayIsRefused()
        {
            // A string where an array is expected throws InvalidCastException from AS_DataRequest
            // and Generic, but COMException from GenerarRMT and EjecutarSQL.
            Assert.Throws<InvalidCastException>(() => kbi.AS_DataRequest("dsp", "x"));
            Assert.Throws<InvalidCastException>(() => kbi.Generic("x", out dataOut));
            Assert.Throws<COMException>(() => kbi.GenerarRMT("x"));
            Assert.Throws<COMException>(() => kbi.EjecutarSQL("x", out dataOut, out error));
        }

        [Fact]
        public void AServerFaultReachesTheCallerAsACOMException()
        {
            // This client never calls ProgramLogin. The server's fault text therefore reaches the
            // caller unchanged as the COMException message.
            using (var client = new KBiCarpr())
            {
                client.Set_Appserver("127.0.0.1", server.Port);
                var e = Assert.Throws<COMException>(() => client.AS_GetProviderNames());
                Assert.Equal("AS_GetProviderNames: there is no login on this session", e.Message);
            }
        }

        [Fact]
        public void ACallAfterDisposeFails()
        {
            // After disposal even a call without arguments throws COMException.
            kbi.Dispose();
            Assert.Throws<COMException>(() => kbi.BuscarFechaServidor());
        }
    }
}
