/*
 * Checks two failures with no channel at all; in both, the proxy raises a COMException whose
 * message names the full type of the inner exception.
 */
using System;
using System.Runtime.InteropServices;
using KactusClient;
using Xunit;

namespace KactusClient.Tests
{
    /// <summary>
    /// Rules of AppServerProxy that need no server.
    /// </summary>
    public class ReglasSinServidorTests
    {
        [Fact]
        public void CallBeforeSetAppserverIsRaisedWithTheExceptionType()
        {
            AppServerProxy proxy = new AppServerProxy();

            // Without Set_Appserver, the call meets a null channel.
            COMException ex = Assert.Throws<COMException>(() => proxy.BuscarFechaServidor());

            Assert.Contains(typeof(System.NullReferenceException).FullName, ex.Message);
        }

        [Fact]
        public void GenerarRMTRejectsAValueThatIsNotAnArrayBeforeSending()
        {
            AppServerProxy proxy = new AppServerProxy();

            // Getting InvalidCastException rather than NullReferenceException shows the check
            // comes before the channel is used.
            COMException ex = Assert.Throws<COMException>(() => proxy.GenerarRMT("no es arreglo"));

            Assert.Contains(typeof(System.InvalidCastException).FullName, ex.Message);
        }
    }
}
