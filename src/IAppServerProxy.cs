/*
 * Declares the COM-visible interface that AppServerProxy implements alongside Midas.IAppServer. It
 * covers channel setup and login, the generic call, and the server methods, which take COM
 * variants and object arrays.
 */
using System;
using System.Runtime.InteropServices;

namespace  KactusClient
{

    /// <summary>
    /// The fixed GUID identifies this interface to COM clients. Changing it, or the order or
    /// signatures of its members, breaks clients built against it.
    /// </summary>
    [GuidAttribute("063E1E87-2F55-4E63-86EE-5D35801BB75B")]
    [ComVisible(true)]
    public interface IAppServerProxy
    {
        #region Interface_Tobjeto
        //Tobjeto (2 Unidades)
        //********************
        void Set_Appserver(string pStServidor, string pStPuerto);


        int ProgramLogin(object p_data_in, out object p_data_out, out System.String p_txtError);

        #endregion

        #region Interface_Datasnapp
        //Datasnapp (1 Unidades)
        //**********************
        int Generic(object pDataIN, out object pDataOUT);

        #endregion

        #region Interface_Metodos
        //Metodos (8 Unidades)
        //*********************
        


        System.DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);



        void AsignaEmpresa(object pDataIN);


        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);


        //Motor
        int Procesar(object pDataIn, out object pDataOut, out string pStError);

        int Progreso(object pDataIn, out object pDataOut, out string pStError);


        #endregion




    }
}
