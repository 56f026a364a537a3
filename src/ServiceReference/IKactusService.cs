using System;
using System.CodeDom.Compiler;
using System.ServiceModel;

namespace KactusClient.ServiceReference
{
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(ConfigurationName = "ServiceReference.IKNmPavfcWCF", Namespace = "http://kactus", SessionMode = SessionMode.Required)]
    public interface IKactusService
    {
        [OperationContract(Action = "http://kactus/IKNmPavfcWCF/AS_ApplyUpdates", ReplyAction = "http://kactus/IKNmPavfcWCF/AS_ApplyUpdatesResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmPavfcWCF/AS_GetRecords", ReplyAction = "http://kactus/IKNmPavfcWCF/AS_GetRecordsResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmPavfcWCF/AS_DataRequest", ReplyAction = "http://kactus/IKNmPavfcWCF/AS_DataRequestResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);

        [OperationContract(Action = "http://kactus/IKNmPavfcWCF/AS_GetProviderNames", ReplyAction = "http://kactus/IKNmPavfcWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();

        [OperationContract(Action = "http://kactus/IKNmPavfcWCF/AS_GetParams", ReplyAction = "http://kactus/IKNmPavfcWCF/AS_GetParamsResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmPavfcWCF/AS_RowRequest", ReplyAction = "http://kactus/IKNmPavfcWCF/AS_RowRequestResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmPavfcWCF/AS_Execute", ReplyAction = "http://kactus/IKNmPavfcWCF/AS_ExecuteResponse")]
        [ServiceKnownType(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmPavfcWCF/ProgramLogin", ReplyAction = "http://kactus/IKNmPavfcWCF/ProgramLoginResponse")]
        [ServiceKnownType(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);

        [OperationContract(Action = "http://kactus/IKNmPavfcWCF/Generic", ReplyAction = "http://kactus/IKNmPavfcWCF/GenericResponse")]
        [ServiceKnownType(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);

        [OperationContract(Action = "http://kactus/IKNmPavfcWCF/BuscarFechaServidor", ReplyAction = "http://kactus/IKNmPavfcWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();

        [OperationContract(Action = "http://kactus/IKNmPavfcWCF/ActualizarSalidas", ReplyAction = "http://kactus/IKNmPavfcWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);

        [OperationContract(Action = "http://kactus/IKNmPavfcWCF/BuscarPathProgramaArreglo", ReplyAction = "http://kactus/IKNmPavfcWCF/BuscarPathProgramaArregloResponse")]
        [ServiceKnownType(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);

        [OperationContract(Action = "http://kactus/IKNmPavfcWCF/GenerarRMT", ReplyAction = "http://kactus/IKNmPavfcWCF/GenerarRMTResponse")]
        [ServiceKnownType(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);

        [OperationContract(Action = "http://kactus/IKNmPavfcWCF/AsignaEmpresa", ReplyAction = "http://kactus/IKNmPavfcWCF/AsignaEmpresaResponse")]
        [ServiceKnownType(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);

        [OperationContract(Action = "http://kactus/IKNmPavfcWCF/EjecutarSQL", ReplyAction = "http://kactus/IKNmPavfcWCF/EjecutarSQLResponse")]
        [ServiceKnownType(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);

        [OperationContract(Action = "http://kactus/IKNmPavfcWCF/Procesar", ReplyAction = "http://kactus/IKNmPavfcWCF/ProcesarResponse")]
        [ServiceKnownType(typeof(object[]))]
        int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError);

        [OperationContract(Action = "http://kactus/IKNmPavfcWCF/Progreso", ReplyAction = "http://kactus/IKNmPavfcWCF/ProgresoResponse")]
        [ServiceKnownType(typeof(object[]))]
        int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError);
    }
}
