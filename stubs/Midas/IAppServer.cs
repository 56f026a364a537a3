// Stand-in for the interop interface IAppServer of the MIDAS type library, which no registry
// serves. It holds only the seven members that KactusClient.AppServerProxy implements.
using System;

namespace Midas
{
    public interface IAppServer
    {
        System.Object AS_ApplyUpdates(System.String ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);

        System.Object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData);

        System.Object AS_DataRequest(System.String ProviderName, System.Object Data);

        System.Object AS_GetProviderNames();

        System.Object AS_GetParams(string ProviderName, ref object OwnerData);

        System.Object AS_RowRequest(System.String ProviderName, System.Object Row, System.Int32 RequestType, ref Object OwnerData);

        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
    }
}
