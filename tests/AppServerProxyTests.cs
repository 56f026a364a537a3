/*
 * Runs the calls of AppServerProxy against KactusService, hosted on a loopback port with a fresh
 * host for each test: xUnit builds one instance of this class per test, the constructor opens the
 * host and Dispose closes it. A test gets a proxy that has only its channel or one that has also
 * logged in, and it may restart the host to drop every open session before its next call. The Jobs
 * tests check each call's normal result. The Rules tests check how refusals, server faults, null
 * inputs and lost sessions reach the caller. KactusService keeps providers and processes in static
 * fields, so that data outlives a restart, while a session's user and company do not.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using KactusClient;
using Xunit;

namespace KactusClient.Tests
{
    /// <summary>
    /// Every job of AppServerProxy against the stand-in server, opened in-process on a free port.
    /// </summary>
    public class AppServerProxyTests : IDisposable
    {
        private readonly int puerto;
        /// <summary>
        /// Not readonly, because PerderSesion replaces it with a new host on the same port.
        /// </summary>
        private System.ServiceModel.ServiceHost host;

        public AppServerProxyTests()
        {
            // Port 0 lets the system pick a free port; the listener is stopped right away so the
            // host can bind that number.
            System.Net.Sockets.TcpListener libre = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((System.Net.IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = KactusServer.Servidor.Abrir(puerto);
        }

        public void Dispose()
        {
            // Closes whichever host is current, including one reopened by PerderSesion.
            host.Close();
        }

        /// <summary>
        /// A proxy with its channel to the stand-in made, as the caller does it.
        /// </summary>
        private AppServerProxy Canal()
        {
            AppServerProxy proxy = new AppServerProxy();
            // No ProgramLogin is made here, so the server session has no user and any call other
            // than ProgramLogin faults.
            proxy.Set_Appserver("localhost", puerto.ToString());
            return proxy;
        }

        /// <summary>
        /// A proxy with its session opened.
        /// </summary>
        private AppServerProxy Conectar()
        {
            AppServerProxy proxy = Canal();
            object datos;
            string error;
            // A login that returns 1 fails the test here, before the test body runs.
            Assert.Equal(0, proxy.ProgramLogin(new object[] { "ana", "secreto" }, out datos, out error));
            return proxy;
        }

        /// <summary>
        /// Closes the host and opens it again on the same port, so open sessions are lost.
        /// </summary>
        private void PerderSesion()
        {
            // Closing the host ends the server's session instances, so the user and company they
            // held are gone. The proxy keeps its old channel, and the tests below show how each
            // call reacts on its next use.
            host.Close();
            host = KactusServer.Servidor.Abrir(puerto);
        }

        /// <summary>
        /// A provider of its own for each test, with the given rows.
        /// </summary>
        private static string Proveedor(AppServerProxy proxy, string filas)
        {
            // Providers in KactusService are static and shared by every session and host in the
            // process. A GUID name in the "N" format (32 hex digits) keeps each test from seeing
            // the rows of another.
            string nombre = "P" + Guid.NewGuid().ToString("N");
            int errores;
            object ownerData = "";
            // On KactusService this creates the provider on first use and appends one row per line
            // of text.
            proxy.AS_ApplyUpdates(nombre, Encoding.UTF8.GetBytes(filas), -1, out errores, ref ownerData);
            return nombre;
        }

        #region Jobs

        [Fact]
        public void ProgramLoginOpensTheSession()
        {
            AppServerProxy proxy = Canal();
            object datos;
            string error;

            Assert.Equal(0, proxy.ProgramLogin(new object[] { "ana", "secreto" }, out datos, out error));
            // KactusService answers a good login with the user name as the only item.
            Assert.Equal(new object[] { "ana" }, (object[])datos);
        }

        [Fact]
        public void AsignaEmpresaSetsTheCompanyThatEjecutarSQLRunsIn()
        {
            AppServerProxy proxy = Conectar();
            object datos;
            string error;

            proxy.AsignaEmpresa(new object[] { "EMP01" });

            Assert.Equal(0, proxy.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
            // KactusService echoes the statement, the session's user and its company, so EMP01 in
            // the third place shows that the company set by AsignaEmpresa stays with the session.
            Assert.Equal(new object[] { "SELECT 1", "ana", "EMP01" }, (object[])datos);
        }

        [Fact]
        public void BuscarFechaServidorReturnsTheServersTime()
        {
            // Client and server share one clock, so one minute each way is enough.
            Assert.InRange(Conectar().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasReachesTheServer()
        {
            // There is no assertion; the test passes if the call throws nothing.
            Conectar().ActualizarSalidas("NOM01");
        }

        [Fact]
        public void BuscarPathProgramaArregloReturnsAPathForEachProgram()
        {
            object rutas;

            Conectar().BuscarPathProgramaArreglo(new object[] { "NOM01", "CON02" }, "", "A", "ana", out rutas);

            // One path per code, in the order the codes were given.
            Assert.Equal(new object[] { "programas/NOM01.exe", "programas/CON02.exe" }, (object[])rutas);
        }

        [Fact]
        public void GenerarRMTSendsTheItems()
        {
            // KactusService returns the number of items it received.
            Assert.Equal(3, Conectar().GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void GenericReturnsTheServersItems()
        {
            object salida;

            // KactusService returns the count and echoes the items back in pDataOUT.
            Assert.Equal(2, Conectar().Generic(new object[] { "a", 7 }, out salida));
            Assert.Equal(new object[] { "a", 7 }, (object[])salida);
        }

        [Fact]
        public void ProgresoFollowsAProcessStartedByProcesar()
        {
            AppServerProxy proxy = Conectar();
            object datos;
            string error;
            Assert.Equal(0, proxy.Procesar(new object[] { "NOMINA" }, out datos, out error));
            // The first item is the process id, which Progreso takes back as its input.
            object[] proceso = (object[])datos;

            // Each Progreso call on KactusService adds 25, so four polls must read 25, 50, 75 and
            // 100.
            for (int porcentaje = 25; porcentaje <= 100; porcentaje += 25)
            {
                Assert.Equal(0, proxy.Progreso(proceso, out datos, out error));
                // The percent arrives boxed as an int, which Assert.Equal compares by value.
                Assert.Equal(porcentaje, ((object[])datos)[0]);
            }
        }

        [Fact]
        public void AS_GetRecordsReturnsTheRowsOfAS_ApplyUpdates()
        {
            AppServerProxy proxy = Conectar();
            string proveedor = Proveedor(proxy, "1;Ana\n2;Luis");
            int registros;
            object parametros = new object[] { "x" };
            object ownerData = "";

            // Count -1 takes every row, and KactusService joins them with newlines, so the bytes
            // give back the delta as written.
            object filas = proxy.AS_GetRecords(proveedor, -1, out registros, 0, "", ref parametros, ref ownerData);

            Assert.Equal(2, registros);
            Assert.Equal("1;Ana\n2;Luis", Encoding.UTF8.GetString((byte[])filas));
        }

        [Fact]
        public void AS_GetProviderNamesListsTheProviders()
        {
            AppServerProxy proxy = Conectar();
            string proveedor = Proveedor(proxy, "1;Ana");

            // Providers made by other tests are listed too, so only membership is checked.
            Assert.Contains(proveedor, ((string)proxy.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void AS_DataRequestSendsTheData()
        {
            // KactusService joins the items with commas.
            Assert.Equal("a,b", Conectar().AS_DataRequest("P", new object[] { "a", "b" }));
        }

        [Fact]
        public void AS_GetParamsCountsTheProvidersRows()
        {
            AppServerProxy proxy = Conectar();
            object ownerData = "";

            // On KactusService, AS_GetParams gives the provider's row count.
            Assert.Equal(2, proxy.AS_GetParams(Proveedor(proxy, "1;Ana\n2;Luis"), ref ownerData));
        }

        [Fact]
        public void AS_RowRequestReturnsTheRowAtTheIndex()
        {
            AppServerProxy proxy = Conectar();
            object ownerData = "";

            // Row is a zero-based index, so 1 picks the second line, 2;Luis.
            Assert.Equal("2;Luis", proxy.AS_RowRequest(Proveedor(proxy, "1;Ana\n2;Luis"), 1, 0, ref ownerData));
        }

        [Fact]
        public void AS_ExecuteRemovesTheMatchingRows()
        {
            AppServerProxy proxy = Conectar();
            string proveedor = Proveedor(proxy, "1;Ana\n2;Luis\n1;Ana");
            object parametros = "";
            object ownerData = "";

            // KactusService removes every row equal to CommandText and puts the number removed in
            // Params. Both copies of 1;Ana go, which leaves 2;Luis alone.
            proxy.AS_Execute(proveedor, "1;Ana", ref parametros, ref ownerData);

            Assert.Equal(2, parametros);
            Assert.Equal(1, proxy.AS_GetParams(proveedor, ref ownerData));
        }

        [Fact]
        public void ACallAfterDisposeFails()
        {
            AppServerProxy proxy = Conectar();

            proxy.Dispose();

            // Once the proxy is disposed, a call raises a COMException.
            Assert.Throws<COMException>(() => proxy.BuscarFechaServidor());
        }

        #endregion

        #region Rules

        [Fact]
        public void ARefusedLoginReturnsOneWithTheServersText()
        {
            AppServerProxy proxy = Canal();
            object datos;
            string error;

            // An empty password is a refusal, reported by the return value 1 and the server's text
            // rather than by an exception.
            Assert.Equal(1, proxy.ProgramLogin(new object[] { "ana", "" }, out datos, out error));
            Assert.Equal("Falta el usuario o la clave", error);
        }

        [Fact]
        public void ACallBeforeProgramLoginRaisesTheServersFault()
        {
            AppServerProxy proxy = Canal();

            // Without a login, KactusService throws a FaultException; the proxy turns it into a
            // COMException whose Message keeps the fault's text.
            COMException ex = Assert.Throws<COMException>(() => proxy.BuscarFechaServidor());

            Assert.Equal("No se ha hecho login en esta sesion", ex.Message);
        }

        [Fact]
        public void NullInputsAreSentAsEmptyTextAndResultsComeBackForCOM()
        {
            AppServerProxy proxy = Conectar();
            object salida;
            int errores;
            int registros;
            object parametros = DBNull.Value;
            object ownerData = "";

            // DBNull in place of the input array reaches the server as one empty string: it counts
            // 1 item and echoes back "".
            Assert.Equal(1, proxy.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, (object[])salida);
            // The same holds for AS_DataRequest: joining a single empty item gives empty text.
            Assert.Equal("", proxy.AS_DataRequest("P", DBNull.Value));
            // KactusService returns null here, which the proxy hands back as DBNull.Value.
            Assert.Same(DBNull.Value, proxy.AS_ApplyUpdates("NULOS", Encoding.UTF8.GetBytes("1;Ana"), -1, out errores, ref ownerData));
            proxy.AS_GetRecords("NULOS", 1, out registros, 0, null, ref parametros, ref ownerData);
            // KactusService leaves Params untouched, yet the caller's DBNull comes back as empty
            // text.
            Assert.Equal("", parametros);
        }

        /// <summary>
        /// Under Mono a call on a lost session ends in a TimeoutException, so the calls that retry
        /// on a timeout log in again, and the others report the inactivity message.
        /// </summary>
        [Fact]
        public void CallsThatRetryLogInAgainAfterALostSession()
        {
            object datos;
            string error;
            int registros;
            object parametros = "";
            object ownerData = "";

            AppServerProxy proxy = Conectar();
            proxy.AsignaEmpresa(new object[] { "EMP01" });
            PerderSesion();
            // The retried call runs in a new session after a fresh login. The user is back, but
            // the company set before the loss is not, so the third item is null.
            Assert.Equal(0, proxy.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
            Assert.Equal(new object[] { "SELECT 1", "ana", null }, (object[])datos);

            proxy = Conectar();
            proxy.Procesar(new object[] { "NOMINA" }, out datos, out error);
            PerderSesion();
            // The process table is static, so the id from before the restart still exists; after
            // the new login, its first poll moves it from 0 to 25.
            Assert.Equal(0, proxy.Progreso((object[])datos, out datos, out error));
            Assert.Equal(25, ((object[])datos)[0]);

            proxy = Conectar();
            string proveedor = Proveedor(proxy, "1;Ana");
            PerderSesion();
            // Provider rows are static too, so the retried AS_GetRecords still finds the row
            // written before the loss.
            Assert.Equal("1;Ana", Encoding.UTF8.GetString((byte[])proxy.AS_GetRecords(proveedor, -1, out registros, 0, "", ref parametros, ref ownerData)));
        }

        [Fact]
        public void CallsThatDoNotRetryRaiseAfterALostSession()
        {
            object salida;
            int errores;
            object ownerData = "";
            // Twelve calls that do not retry. Each one gets its own logged-in proxy and a lost
            // session, and must raise a COMException that carries the inactivity message.
            Action<AppServerProxy>[] llamadas =
            {
                proxy => proxy.AS_ApplyUpdates("P", Encoding.UTF8.GetBytes("1;Ana"), -1, out errores, ref ownerData),
                proxy => proxy.AS_Execute("P", "", ref ownerData, ref ownerData),
                proxy => proxy.AS_DataRequest("P", new object[] { "a" }),
                proxy => proxy.AS_GetProviderNames(),
                proxy => proxy.AS_GetParams("P", ref ownerData),
                proxy => proxy.AS_RowRequest("P", 0, 0, ref ownerData),
                proxy => proxy.Generic(new object[] { "a" }, out salida),
                proxy => proxy.BuscarFechaServidor(),
                proxy => proxy.ActualizarSalidas("NOM01"),
                proxy => proxy.BuscarPathProgramaArreglo(new object[] { "NOM01" }, "", "A", "ana", out salida),
                proxy => proxy.GenerarRMT(new object[] { "a" }),
                proxy => proxy.AsignaEmpresa(new object[] { "EMP01" }),
            };

            foreach (Action<AppServerProxy> llamada in llamadas)
            {
                // A new proxy for each call, since the loss belongs to one session.
                AppServerProxy proxy = Conectar();
                PerderSesion();
                COMException ex = Assert.Throws<COMException>(() => llamada(proxy));
                // The check uses Contains rather than Equal, so the message may carry more text.
                Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
            }
        }

        [Fact]
        public void ProgramLoginAndProcesarReportALostSessionInTheirErrorText()
        {
            object datos;
            string error;

            AppServerProxy proxy = Conectar();
            PerderSesion();
            // Unlike the other calls, a lost session here gives neither an exception nor the
            // result 1. The call returns 0, with datos set to 0 and the loss described in error.
            Assert.Equal(0, proxy.ProgramLogin(new object[] { "ana", "secreto" }, out datos, out error));
            Assert.Equal(0, datos);
            Assert.NotEmpty(error);

            proxy = Conectar();
            PerderSesion();
            // Procesar reports the loss in the same way.
            Assert.Equal(0, proxy.Procesar(new object[] { "NOMINA" }, out datos, out error));
            Assert.Equal(0, datos);
            Assert.NotEmpty(error);
        }

        #endregion
    }
}
