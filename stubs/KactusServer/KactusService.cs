// Stand-in for the application server: a plain implementation of IKactusService whose answers
// are computed from the request, the session's login and company, and the shared providers and
// processes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using KactusClient.ServiceReference;

namespace KactusServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KactusService : IKactusService
    {
        #region "Estado"

        /// <summary>
        /// Providers by name, each a list of text rows; shared by all sessions.
        /// </summary>
        private static readonly Dictionary<string, List<string>> proveedores = new Dictionary<string, List<string>>();

        /// <summary>
        /// Percent done of each process of the engine, by id; shared by all sessions.
        /// </summary>
        private static readonly Dictionary<int, int> procesos = new Dictionary<int, int>();

        private string usuario;
        private string empresa;

        #endregion

        /// <summary>
        /// Prints the call with the session's user; a call before ProgramLogin is a fault.
        /// </summary>
        private void Entrar(string operacion)
        {
            Console.WriteLine(operacion + " " + usuario);
            if (usuario == null)
                throw new FaultException("No se ha hecho login en esta sesion");
        }

        /// <summary>
        /// The rows of a provider; an unknown provider is a fault.
        /// </summary>
        private static List<string> Filas(string ProviderName)
        {
            List<string> filas;
            if (!proveedores.TryGetValue(ProviderName ?? "", out filas))
                throw new FaultException("Proveedor desconocido: " + ProviderName);
            return filas;
        }

        #region "Midas Appserver"

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Entrar("AS_ApplyUpdates");
            string[] nuevas = Encoding.UTF8.GetString((byte[])Delta).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            lock (proveedores)
            {
                if (!proveedores.ContainsKey(ProviderName))
                    proveedores[ProviderName] = new List<string>();
                proveedores[ProviderName].AddRange(nuevas);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Entrar("AS_GetRecords");
            lock (proveedores)
            {
                List<string> filas = Filas(ProviderName);
                string[] salida = (Count == -1 ? filas : filas.Take(Count)).ToArray();
                RecsOut = salida.Length;
                return Encoding.UTF8.GetBytes(string.Join("\n", salida));
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Entrar("AS_DataRequest");
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Entrar("AS_GetProviderNames");
            lock (proveedores)
                return string.Join(",", proveedores.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Entrar("AS_GetParams");
            lock (proveedores)
                return Filas(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Entrar("AS_RowRequest");
            lock (proveedores)
                return Filas(ProviderName)[Convert.ToInt32(Row)];
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Entrar("AS_Execute");
            lock (proveedores)
                Params = Filas(ProviderName).RemoveAll(fila => fila == CommandText);
        }

        #endregion

        #region "Metodos del Servidor"

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string user = pDataIN != null && pDataIN.Length > 0 ? pDataIN[0] as string : null;
            string password = pDataIN != null && pDataIN.Length > 1 ? pDataIN[1] as string : null;
            Console.WriteLine("ProgramLogin " + user);
            if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(password))
            {
                pDataOUT = new object[0];
                pStError = "Falta el usuario o la clave";
                return 1;
            }
            usuario = user;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Entrar("Generic");
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Entrar("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Entrar("ActualizarSalidas " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Entrar("BuscarPathProgramaArreglo");
            pDataOUT = pArrPrograma.Select(codigo => (object)("programas/" + codigo + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Entrar("GenerarRMT");
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Entrar("AsignaEmpresa");
            empresa = pDataIN[0] as string;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Entrar("EjecutarSQL");
            string sentencia = pDataIN[0] as string;
            if (string.IsNullOrEmpty(sentencia))
            {
                pDataOUT = new object[0];
                pStError = "La sentencia esta vacia";
                return 1;
            }
            pDataOUT = new object[] { sentencia, usuario, empresa };
            pStError = "";
            return 0;
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Entrar("Procesar");
            lock (procesos)
            {
                int id = procesos.Count + 1;
                procesos[id] = 0;
                pDataOut = new object[] { id };
            }
            pStError = "";
            return 0;
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Entrar("Progreso");
            int id = Convert.ToInt32(pDataIn[0]);
            lock (procesos)
            {
                if (!procesos.ContainsKey(id))
                {
                    pDataOut = new object[0];
                    pStError = "Proceso desconocido: " + id;
                    return 1;
                }
                procesos[id] = Math.Min(100, procesos[id] + 25);
                pDataOut = new object[] { procesos[id] };
            }
            pStError = "";
            return 0;
        }

        #endregion
    }
}
