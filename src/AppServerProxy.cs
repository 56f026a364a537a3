/*
 * Exposes a COM-visible proxy that forwards every call to a WCF session channel of IKactusService.
 * It converts COM variants into the object arrays the contract expects, and turns failures into
 * COMException. Set_Appserver opens the channel from a server and port, and ProgramLogin saves the
 * login data it sends. Several methods react to a CommunicationException by calling
 * InicializaServer, which reopens the channel and replays that saved login, and then retry once.
 * Per method, a failure leads to one of four outcomes: a retry, an inactivity message, a zero
 * return with error text, or the exception's own message. Dispose closes or aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;

namespace KactusClient
{
    /// <summary>
    /// The GUID and ProgId identify the class in the COM registry, and clients that create it
    /// through the ProgId depend on both. AutoDual exposes the public members for both early and
    /// late binding.
    /// </summary>
    [ComVisible(true)]
    [ClassInterfaceAttribute(ClassInterfaceType.AutoDual)]
    [Guid("71B20DBD-F6EA-45D1-93C5-EEDE8877E010")]
    [ProgId("KNmPavfcBD.KNmPavfc")]

    public class AppServerProxy : IAppServerProxy, Midas.IAppServer, IDisposable
    {

        #region "Instancia el Objeto"
        //InicializaCom
        KactusClient.ServiceReference.IKactusService com;  //Para utilizarlo en el Object Pascal
        /// <summary>
        /// Appended straight after an exception's type name when a timeout or communication failure
        /// is reported instead of retried. In the Midas methods and Generic there is no separator;
        /// in the server methods two spaces come first.
        /// </summary>
        string MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        #endregion


        #region "Variables Globales"

        /// <summary>
        /// Holds the login data that ProgramLogin saves on each call, so InicializaServer can
        /// replay the same login after rebuilding the channel; it stays null until ProgramLogin has
        /// run.
        /// </summary>
        private System.Object g_data_in;
        /// <summary>
        /// Receive the output and error text of the login that InicializaServer replays; only the
        /// error text is read back, to build the exception thrown when that login returns 1.
        /// </summary>
        private System.Object g_data_out;
        private System.String g_Txterror;
        /// <summary>
        /// Server and port saved by Set_Appserver and reused by InicializaServer to open a new
        /// channel to the same endpoint.
        /// </summary>
        private System.String g_Servidor;
        private System.String g_Puerto;

        #endregion

        /// <summary>
        /// COM activation through the ProgId uses this parameterless constructor, which opens no
        /// channel.
        /// </summary>
        public AppServerProxy()
        {

        }

        /// <summary>
        /// Rebuilds the channel and logs in again with the saved data; the retrying methods call it
        /// before their single retry. Only a login result of 1 throws. A ProgramLogin that ends in
        /// a communication or timeout error returns 0, so the retry still goes ahead on the new
        /// channel. Because this runs inside a catch block, a COMException thrown here reaches the
        /// caller instead of reaching the sibling catches.
        /// </summary>
        private void InicializaServer()
        {

            this.Set_Appserver(this.g_Servidor, this.g_Puerto);
            if (this.ProgramLogin(this.g_data_in, out this.g_data_out, out this.g_Txterror) == 1)
                throw new System.Runtime.InteropServices.COMException(this.g_Txterror);

        }

        #region "Conexion con la DLL"
        //DATASNAPP SERVER 
        //***********************************************Class
        //Set Server

        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            g_Servidor = pStServidor;
            g_Puerto = pStPuerto;
            // Aborts the previous channel before replacing it. This is the only place com is
            // assigned, so every other member needs this to have run first.
            if (com != null) ((System.ServiceModel.IClientChannel)com).Abort();
            com = new ServiceWrapper<KactusClient.ServiceReference.IKactusService>(pStServidor, pStPuerto).Channel;
        }
        #endregion

        #region "Midas Appserver"
        //MidasAppserver
        //*********************  MidasAppserver ****************************     

        public System.Object AS_ApplyUpdates(System.String ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // A FaultException is the server's own error, so it is passed on without a retry.
            // Communication failures get exactly one retry after logging in again; an exception
            // from the retry is not caught here and reaches the caller as it is. A timeout is
            // reported with the inactivity message, as the server may already have applied the
            // delta.
            try
            {
                object res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, which COM interop passes as a Null variant
                // rather than an Empty one.
                if (res == null) return DBNull.Value;
                return res;

            }
            catch (System.ServiceModel.FaultException ex)
            {
                // FaultException derives from CommunicationException, so this catch has to stay
                // ahead of the CommunicationException one; otherwise server faults would trigger a
                // reconnect and retry.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (res == null) return DBNull.Value;
                return res;

            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }


        }



        /// <summary>
        /// Normalizes the COM arguments before calling. A null CommandText becomes an empty string,
        /// and Params is sent as object[], wrapped in a one-element array when it holds a single
        /// value. For example, a DBNull Params becomes "" and then {""}, and a Params of 5 becomes
        /// {5}.
        /// </summary>
        public System.Object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) CommandText = "";
            if (Params is System.DBNull) Params = "";

            object[] pDataIN;
            if (Params is object[])
                 pDataIN= (object[])Params;
            else { pDataIN = new object[1]; pDataIN[0] = Params;}

            try
            {
                
                // The array updated through ref pDataIN is not copied back. On every successful
                // path Params is reset to an empty string, so the caller does not receive the
                // service's parameter values.
                object pRetorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pDataIN, ref OwnerData);
                Params = "";
                return pRetorno;

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                
                object pRetorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pDataIN, ref OwnerData);

                Params = "";
                return pRetorno;

            }
            catch (System.TimeoutException)
            {
                // Unlike the other Midas methods, a timeout here is also retried after a fresh
                // login instead of being reported with the inactivity message.
                InicializaServer();

                object pRetorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pDataIN, ref OwnerData);

                Params = "";
                return pRetorno;

            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Data other than DBNull is cast to object[] before the try. A non-array value therefore
        /// raises an InvalidCastException that reaches the caller without being wrapped in a
        /// COMException.
        /// </summary>
        public System.Object AS_DataRequest(System.String ProviderName, System.Object Data)
        {
            object[] pDataIN; 
            if (!(Data is System.DBNull))
                pDataIN = (object[])Data;
            else
            { pDataIN = new object[1]; pDataIN[0] = ""; } //Si viene NULL, paso "" para poder serializar el llamado. 

                
            try
            {
                return com.AS_DataRequest(ProviderName, pDataIN);

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {

                InicializaServer();
                // The retry reuses the array built above. Only a CommunicationException leads
                // here, while a timeout is reported with the inactivity message.
                return com.AS_DataRequest(ProviderName, pDataIN);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// Uses the same error mapping as AS_DataRequest. Faults pass on their message,
        /// communication failures get one retry after logging in again, and timeouts report the
        /// inactivity message.
        /// </summary>
        public System.Object AS_GetProviderNames()
        {

            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// OwnerData goes to the service by ref, so the caller sees the value set by the successful
        /// call, whether that was the first attempt or the retry.
        /// </summary>
        public System.Object AS_GetParams(string ProviderName, ref object OwnerData)
        {

            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return  com.AS_GetParams(ProviderName, ref OwnerData);
                
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Row is passed on as it arrives, without the object[] conversion applied by AS_GetRecords
        /// and AS_DataRequest.
        /// </summary>
        public System.Object AS_RowRequest(System.String ProviderName, System.Object Row, System.Int32 RequestType, ref Object OwnerData)
        {

            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return  com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
                
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// The only Midas method with no retry: a communication failure becomes a COMException
        /// carrying that failure's own message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {

            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }
        #endregion

        #region "Metodos del Servidor"
        //***********************************************Proceso Administrativo INICIO
        public System.Int32 ProgramLogin(System.Object p_data_in, out System.Object p_data_out, out System.String p_txtError)
        {
            try
            {
                
                // g_data_in is saved before the cast, so it holds the latest value passed even
                // when the cast then fails, and InicializaServer replays that value.
                g_data_in = p_data_in;
                // A value that is not an object[] throws InvalidCastException inside the try, and
                // the final catch wraps it in a COMException.
                object[] pDataIn = (object[])p_data_in;
                object[] pDataOut;

                Int32 i = com.ProgramLogin(pDataIn, out pDataOut, out p_txtError); 
                // The service's object[] output is handed back as a plain object, which COM
                // receives as an array variant.
                p_data_out = pDataOut;
                return i;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);               
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Communication failures and timeouts are not thrown here. The method returns 0,
                // puts 0 in the output and the exception message in the error text. Callers must
                // read the error text to notice the failure, and InicializaServer, which throws
                // only on 1, carries on.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (System.TimeoutException e)
            {                
                p_data_out=0;
                p_txtError = e.Message;
                return 0;
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }

        }
        //***********************************************Proceso Administrativo FIN




        //***********************************************Datsnapp INICIO
        public int Generic(System.Object pDataIN, out System.Object pDataOUT)
        {
            
            object[] pIN;

            // A DBNull input is sent as {""}; any other value is cast to object[] before the try,
            // so a wrong type escapes as InvalidCastException rather than COMException.
            if (pDataIN is System.DBNull)  
                pIN = new object[1]{""}; 
            else
                pIN = (object[])pDataIN;
            try
            {
                object[] pOUT;
                int i = com.Generic(pIN, out pOUT);
                pDataOUT = pOUT;
                return i;

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {

                // Generic never retries: communication failures and timeouts both end in a
                // COMException with the inactivity message.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }


        }

        //***********************************************Datasnapp FIN



        //***********************************************Metodos INICIO
        public System.DateTime BuscarFechaServidor()
        {            
            // This method and the four that follow share one mapping with no retry. Faults keep
            // their message, while communication failures and timeouts report the type name, two
            // spaces and the inactivity message.
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }


        }

        public void ActualizarSalidas(string pStCodProg)
        {            
            try
            {

                com.ActualizarSalidas(pStCodProg);


            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }


        }


        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out System.Object pDataOUT)
        {
            
            try
            {

                // The cast is inside the try, so a non-array argument becomes a COMException
                // through the final catch, unlike in AS_DataRequest and Generic.
                object[] pIN = (object[])pArrPrograma;
                object[] pOUT;

                com.BuscarPathProgramaArreglo(pIN, pStParams, pStTipUsua, pStCodUsua, out pOUT);
                pDataOUT = pOUT;

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public Int32 GenerarRMT(object pDataIN)
        {            
            try
            {
                object[] pIN = (object[])pDataIN;

                return com.GenerarRMT(pIN);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] pIN = (object[])pDataIN;
                com.AsignaEmpresa(pIN);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }



        }

       
        /// <summary>
        /// Like Progreso, retries once after a fresh login on both communication failures and
        /// timeouts. An exception from InicializaServer or from the retried call reaches the caller
        /// unwrapped, because it is raised inside a catch block.
        /// </summary>
        public Int32 EjecutarSQL(object pDataIN, out object pDataOUT, out System.String pStError)
        {
            object[] pIN;

            try
            {
                 pIN = (object[])pDataIN;               
                object[] pOUT;
                int i = com.EjecutarSQL(pIN, out pOUT, out pStError);
                pDataOUT = pOUT;
                return i;

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // C# does not treat pIN as definitely assigned inside a catch, so it is cast again
                // from pDataIN before the retry.
                pIN = (object[])pDataIN;
                object[] pOUT;
                int i = com.EjecutarSQL(pIN, out pOUT, out pStError);
                pDataOUT = pOUT;
                return i;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                pIN = (object[])pDataIN;
                object[] pOUT;
                int i = com.EjecutarSQL(pIN, out pOUT, out pStError);
                pDataOUT = pOUT;
                return i;
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }


        }

        /// <summary>
        /// Reports failures the way ProgramLogin does rather than retrying. Communication failures
        /// and timeouts return 0, with 0 in pDataOut and the exception message in pStError, while
        /// faults and other errors are thrown as COMException.
        /// </summary>
        public int Procesar(object pDataIn, out object pDataOut, out string pStError)
        {


            try
            {
                
                object[] pIN = (object[])pDataIn;
                object[] pOUT;

                int i = com.Procesar(pIN, out pOUT, out pStError);
                pDataOut = pOUT;
                return i;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                pDataOut = 0;
                pStError = e.Message;
                return 0;
            }
            catch (System.TimeoutException e)
            {                
                pDataOut = 0;
                pStError = e.Message;
                return 0;
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Same retry scheme as EjecutarSQL: after InicializaServer the same input array is sent
        /// again on the new channel.
        /// </summary>
        public int Progreso(object pDataIn, out object pDataOut, out string pStError)
        {

            object[] pIN;

            try
            {
                 pIN = (object[])pDataIn;

                object[] pOUT;
                int i = com.Progreso(pIN, out pOUT, out pStError);
                pDataOut = pOUT;

                return i;
            }
            catch (System.ServiceModel.FaultException ex)
            {                
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                pIN = (object[])pDataIn;
                object[] pOUT;
                int i = com.Progreso(pIN, out pOUT, out pStError);
                pDataOut = pOUT;
                return i;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                pIN = (object[])pDataIn;
                object[] pOUT;
                int i = com.Progreso(pIN, out pOUT, out pStError);
                pDataOut = pOUT;
                return i;
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }
        #endregion

        #region IDisposable Members
        public void Dispose()
        {
            if (com != null)
            {
                // A faulted channel is aborted because Close on a faulted WCF channel throws; in
                // any other state Close ends the session normally.
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                    ((System.ServiceModel.IClientChannel)com).Abort();
                else
                    ((System.ServiceModel.IClientChannel)com).Close();
            }
        }


        void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #endregion
    }
}
