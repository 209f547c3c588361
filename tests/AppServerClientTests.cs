/*
 * Tests AppServerClient end to end against a KGnLgmsiService host running in the same process on a
 * loopback port, plus two cases that never call Set_Appserver. The static constructor picks a free
 * port, sends Console output into one shared buffer so tests can read what the service logged, and
 * opens the host. ReiniciarServidor closes the host and reopens it on the same address, so the new
 * service holds no logged-in session. Conectar returns a client that is connected and has sent a
 * login. Most asserted strings are the service's echo of the call it received, so they show
 * exactly which arguments the client forwarded.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServerBridge;
using Xunit;

namespace AppServerBridge.Tests
{
    public class AppServerClientTests
    {
        private static readonly string g_server;
        /// <summary>
        /// Not readonly because ReiniciarServidor replaces the host.
        /// </summary>
        private static ServiceHost g_host;
        private static readonly StringWriter g_consola = new StringWriter();

        static AppServerClientTests()
        {
            // Port 0 makes the system pick a free port. The listener is stopped at once so that
            // the host can bind that port.
            TcpListener lListener = new TcpListener(IPAddress.Loopback, 0);
            lListener.Start();
            g_server = "127.0.0.1:" + ((IPEndPoint)lListener.LocalEndpoint).Port;
            lListener.Stop();
            // Wrapped with TextWriter.Synchronized because the service writes from WCF threads
            // while tests read. Every test shares this buffer, so checks on it use Contains.
            Console.SetOut(TextWriter.Synchronized(g_consola));
            g_host = AppServerHost.Program.AbrirServidor(g_server, "KGnLgmsi");
        }

        /// <summary>
        /// Closing the host ends the sessions of connected clients, so their next call on the old
        /// channel fails. The lost-session tests rely on this.
        /// </summary>
        private static void ReiniciarServidor()
        {
            g_host.Close();
            g_host = AppServerHost.Program.AbrirServidor(g_server, "KGnLgmsi");
        }

        /// <summary>
        /// The login result is ignored. With pClave "" the server refuses the login, yet the client
        /// keeps the credentials it sent; the replayed-login test depends on this.
        /// </summary>
        private static AppServerClient Conectar(string pClave = "clave")
        {
            AppServerClient lCliente = new AppServerClient();
            lCliente.Set_Appserver(g_server, "KGnLgmsi");
            object lDataOut;
            string lError;
            lCliente.ProgramLogin(new object[] { "user", pClave }, out lDataOut, out lError);
            return lCliente;
        }

        [Fact]
        public void DisposeBeforeSetAppserverDoesNothing()
        {
            // Dispose with no channel set up must not throw.
            new AppServerClient().Dispose();
        }

        [Fact]
        public void DataRequestWithANonArrayThrowsInvalidCastUnwrapped()
        {
            AppServerClient lCliente = new AppServerClient();
            Assert.Throws<InvalidCastException>(() => lCliente.AS_DataRequest("prov", "dato"));
        }

        [Fact]
        public void ConnectsAndLogsIn()
        {
            AppServerClient lCliente = new AppServerClient();
            lCliente.Set_Appserver(g_server, "KGnLgmsi");
            object lDataOut;
            string lError;
            Assert.Equal(0, lCliente.ProgramLogin(new object[] { "user", "clave" }, out lDataOut, out lError));
            Assert.Equal(new object[] { "user" }, lDataOut);
            Assert.Equal("", lError);
            // A second login on the same client with a blank password returns 1 and the service's
            // text.
            Assert.Equal(1, lCliente.ProgramLogin(new object[] { "user", "" }, out lDataOut, out lError));
            Assert.Equal("Usuario o clave en blanco", lError);
        }

        [Fact]
        public void GetRecordsNormalisesParamsAndResetsThem()
        {
            AppServerClient lCliente = Conectar();
            int lRecsOut;
            object lOwner = "o";
            object lParams = DBNull.Value;
            // DBNull Params and a null CommandText both print as empty in the echo. RecsOut 1 is
            // the length of the array the service received, so the client sent a one-item array,
            // and lParams comes back as "".
            Assert.Equal("AS_GetRecords(prov; 10; 0; ; ; o)", lCliente.AS_GetRecords("prov", 10, out lRecsOut, 0, null, ref lParams, ref lOwner));
            Assert.Equal(1, lRecsOut);
            Assert.Equal("", lParams);
            lParams = 5;
            lOwner = "o";
            // A scalar 5 is forwarded and echoed as "5".
            Assert.Equal("AS_GetRecords(prov; 10; 0; sel; 5; o)", lCliente.AS_GetRecords("prov", 10, out lRecsOut, 0, "sel", ref lParams, ref lOwner));
            lParams = new object[] { 1, "b" };
            lOwner = "o";
            // An array is forwarded as is: { 1, "b" } echoes as "1,b" and gives RecsOut 2, and
            // lParams is again reset to "".
            Assert.Equal("AS_GetRecords(prov; 10; 0; sel; 1,b; o)", lCliente.AS_GetRecords("prov", 10, out lRecsOut, 0, "sel", ref lParams, ref lOwner));
            Assert.Equal(2, lRecsOut);
            Assert.Equal("", lParams);
        }

        [Fact]
        public void ApplyUpdatesSendsTheDeltaAndTurnsANullResultIntoDBNull()
        {
            AppServerClient lCliente = Conectar();
            int lErrorCount;
            object lOwner = "o";
            // The service returns null, and the client hands back DBNull.Value itself. The byte
            // delta echoes as "1,2", and OwnerData is replaced by the echo.
            Assert.Same(DBNull.Value, lCliente.AS_ApplyUpdates("prov", new byte[] { 1, 2 }, -1, out lErrorCount, ref lOwner));
            Assert.Equal(0, lErrorCount);
            Assert.Equal("AS_ApplyUpdates(prov; 1,2; -1; o)", lOwner);
        }

        [Fact]
        public void GetParamsAndProviderNames()
        {
            AppServerClient lCliente = Conectar();
            object lOwner = "o";
            Assert.Equal("AS_GetParams(prov; o)", lCliente.AS_GetParams("prov", ref lOwner));
            Assert.Equal("AS_GetParams(prov; o)", lOwner);
            // The host keeps one service instance per session, so the provider list holds only
            // names this client used; here that is "prov" from AS_GetParams.
            Assert.Equal("prov", lCliente.AS_GetProviderNames());
        }

        [Fact]
        public void DataRequestAndRowRequest()
        {
            AppServerClient lCliente = Conectar();
            Assert.Equal("AS_DataRequest(prov; 1,x)", lCliente.AS_DataRequest("prov", new object[] { 1, "x" }));
            // DBNull as Data still reaches the service and prints as an empty argument.
            Assert.Equal("AS_DataRequest(prov; )", lCliente.AS_DataRequest("prov", DBNull.Value));
            object lOwner = "o";
            Assert.Equal("AS_RowRequest(prov; 7; 2; o)", lCliente.AS_RowRequest("prov", new byte[] { 7 }, 2, ref lOwner));
        }

        [Fact]
        public void ExecuteReturnsParamsAndOwnerData()
        {
            AppServerClient lCliente = Conectar();
            object lParams = 5;
            object lOwner = "o";
            lCliente.AS_Execute("prov", "upd", ref lParams, ref lOwner);
            // The service assigns the same echo to both ref arguments, and the client copies both
            // back.
            Assert.Equal("AS_Execute(prov; upd; 5; o)", lParams);
            Assert.Equal("AS_Execute(prov; upd; 5; o)", lOwner);
        }

        [Fact]
        public void GenericSendsDBNullAsOneEmptyValue()
        {
            AppServerClient lCliente = Conectar();
            object lDataOut;
            Assert.Equal(2, lCliente.Generic(new object[] { 1, "x" }, out lDataOut));
            Assert.Equal(new object[] { 1, "x" }, lDataOut);
            // DBNull becomes a one-item array holding "", so the count is 1 and DataOut is { "" }.
            Assert.Equal(1, lCliente.Generic(DBNull.Value, out lDataOut));
            Assert.Equal(new object[] { "" }, lDataOut);
        }

        [Fact]
        public void ServerDateAndExitsAndCompany()
        {
            AppServerClient lCliente = Conectar();
            // The host runs in this process, so its clock is the test's clock; one minute either
            // way allows for call time.
            Assert.InRange(lCliente.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            lCliente.ActualizarSalidas("PRG01");
            lCliente.AsignaEmpresa(new object[] { "E1" });
            // These calls return nothing, so the shared console buffer is the only evidence that
            // the service received them.
            Assert.Contains("ActualizarSalidas(PRG01)", g_consola.ToString());
            Assert.Contains("AsignaEmpresa(E1)", g_consola.ToString());
        }

        [Fact]
        public void ProgramPaths()
        {
            AppServerClient lCliente = Conectar();
            object lDataOut;
            lCliente.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "par", "A", "u1", out lDataOut);
            // The service appends the three strings after the program codes it was given.
            Assert.Equal(new object[] { "P1", "P2", "par", "A", "u1" }, lDataOut);
        }

        [Fact]
        public void GenerarRMTWrapsAWrongTypeInACOMException()
        {
            AppServerClient lCliente = Conectar();
            Assert.Equal(3, lCliente.GenerarRMT(new object[] { 1, 2, 3 }));
            // A non-array where an array is expected fails with InvalidCastException and surfaces
            // as a COMException whose message begins with the inner exception's type name.
            COMException lError = Assert.Throws<COMException>(() => lCliente.GenerarRMT("x"));
            Assert.StartsWith("System.InvalidCastException", lError.Message);
        }

        [Fact]
        public void EjecutarSQL()
        {
            AppServerClient lCliente = Conectar();
            object lDataOut;
            string lError;
            Assert.Equal(1, lCliente.EjecutarSQL(new object[] { "select 1" }, out lDataOut, out lError));
            Assert.Equal(new object[] { "select 1" }, lDataOut);
            Assert.Equal("", lError);
        }

        [Fact]
        public void DisposeClosesALiveChannel()
        {
            AppServerClient lCliente = Conectar();
            lCliente.Dispose();
            object lDataOut;
            // After Dispose, a call fails with a COMException whose message starts with
            // ObjectDisposedException.
            COMException lError = Assert.Throws<COMException>(() => lCliente.Generic(new object[] { 1 }, out lDataOut));
            Assert.StartsWith("System.ObjectDisposedException", lError.Message);
        }

        [Fact]
        public void AFaultBecomesACOMExceptionWithItsText()
        {
            AppServerClient lCliente = new AppServerClient();
            lCliente.Set_Appserver(g_server, "KGnLgmsi");
            object lDataOut;
            // Without a login the service throws a FaultException, and the client uses its text
            // unchanged as the COMException message.
            COMException lError = Assert.Throws<COMException>(() => lCliente.Generic(new object[] { 1 }, out lDataOut));
            Assert.Equal("La sesion no ha hecho login: Generic", lError.Message);
        }

        [Fact]
        public void LostSessionIsRecoveredByRetryingCallsOnly()
        {
            AppServerClient lCliente = Conectar();
            int lRecsOut;
            object lParams = 5;
            object lOwner = "o";
            // Reads the private field com by reflection to keep hold of the channel in use before
            // the restart.
            IClientChannel lCanalAnterior = (IClientChannel)typeof(AppServerClient).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(lCliente);
            ReiniciarServidor();
            // After the restart, AS_GetRecords still returns its echo. The old channel is then
            // Closed, so the client replaced it and logged in again.
            Assert.Equal("AS_GetRecords(prov; 1; 0; ; 5; o)", lCliente.AS_GetRecords("prov", 1, out lRecsOut, 0, "", ref lParams, ref lOwner));
            Assert.Equal(CommunicationState.Closed, lCanalAnterior.State);
            ReiniciarServidor();
            object lDataOut;
            string lStError;
            // EjecutarSQL recovers the same way after another restart.
            Assert.Equal(1, lCliente.EjecutarSQL(new object[] { "select 1" }, out lDataOut, out lStError));
            ReiniciarServidor();
            // Generic is not retried after a restart. It fails with a message ending in the
            // inactivity text, and AS_Execute below fails as well.
            COMException lError = Assert.Throws<COMException>(() => lCliente.Generic(new object[] { 1 }, out lDataOut));
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", lError.Message);
            Assert.Throws<COMException>(() => lCliente.AS_Execute("prov", "upd", ref lParams, ref lOwner));
        }

        [Fact]
        public void ReplayedLoginThatIsRejectedThrowsTheServerText()
        {
            AppServerClient lCliente = Conectar("");
            int lRecsOut;
            object lParams = 5;
            object lOwner = "o";
            ReiniciarServidor();
            // The recovery replays the stored login, here with a blank password. The service
            // refuses it, and its refusal text becomes the exception message.
            COMException lError = Assert.Throws<COMException>(() => lCliente.AS_GetRecords("prov", 1, out lRecsOut, 0, "", ref lParams, ref lOwner));
            Assert.Equal("Usuario o clave en blanco", lError.Message);
        }
    }
}
