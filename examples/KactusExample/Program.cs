// The caller's part, in the order the Object Pascal program makes the calls.
// Arguments: host port user password company.
using System;
using System.Text;
using KactusClient;

namespace KactusExample
{
    public static class Program
    {
        /// <summary>
        /// Needs five arguments, read as args[0] to args[4].
        /// </summary>
        public static int Main(string[] args)
        {
            AppServerProxy proxy = new AppServerProxy();
            // A call made before this raises a COMException, because the channel is built here
            // from the host and port text.
            proxy.Set_Appserver(args[0], args[1]);

            object datos;
            string error;
            // A result of 1 means the login was refused, and the server's reason is in error;
            // otherwise datos is an object array.
            if (proxy.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error) == 1)
            {
                Console.WriteLine("ProgramLogin: " + error);
                return 1;
            }
            Console.WriteLine("ProgramLogin: " + ((object[])datos)[0]);

            proxy.AsignaEmpresa(new object[] { args[4] });
            Console.WriteLine("AsignaEmpresa: " + args[4]);
            Console.WriteLine("BuscarFechaServidor: " + proxy.BuscarFechaServidor());

            int errores;
            object ownerData = "";
            // ownerData is passed by ref and is reused by AS_GetRecords below.
            proxy.AS_ApplyUpdates("EMPLEADOS", Encoding.UTF8.GetBytes("1;Ana\n2;Luis"), -1, out errores, ref ownerData);
            Console.WriteLine("AS_ApplyUpdates: " + errores + " errores");

            int registros;
            // A DBNull Params comes back from the call as empty text.
            object parametros = DBNull.Value;
            // A count of -1 asks for all of the provider's rows.
            byte[] filas = (byte[])proxy.AS_GetRecords("EMPLEADOS", -1, out registros, 0, null, ref parametros, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + registros + " filas: " + Encoding.UTF8.GetString(filas).Replace("\n", " | "));
            Console.WriteLine("AS_GetProviderNames: " + proxy.AS_GetProviderNames());

            proxy.EjecutarSQL(new object[] { "SELECT * FROM EMPLEADOS" }, out datos, out error);
            Console.WriteLine("EjecutarSQL: " + string.Join(", ", (object[])datos));

            proxy.Procesar(new object[] { "NOMINA" }, out datos, out error);
            object[] proceso = (object[])datos;
            int porcentaje = 0;
            // Against KactusService each poll adds 25, so this prints 25, 50, 75 and 100.
            while (porcentaje < 100)
            {
                proxy.Progreso(proceso, out datos, out error);
                // The percent comes back boxed as an int, so only an int cast can unbox it.
                porcentaje = (int)((object[])datos)[0];
                Console.WriteLine("Progreso: " + porcentaje + "%");
            }

            proxy.ActualizarSalidas("NOMINA");
            Console.WriteLine("ActualizarSalidas: NOMINA");
            // After Dispose, a further call raises a COMException.
            proxy.Dispose();
            return 0;
        }
    }
}
