// Stand-in for the IAppServer interface of the MIDAS type library, through which the desktop
// client calls KSlJurad. It holds only the members that KSlJurad implements in its
// "IAppServer Members" region.
using System;
using System.Runtime.InteropServices;

namespace Midas
{
    [ComVisible(true)]
    public interface IAppServer
    {
        object AS_ApplyUpdates(String ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        object AS_GetRecords(String ProviderName, Int32 Count, out int RecsOut, Int32 Options, String CommandText, ref object Params, ref object OwnerData);
        object AS_DataRequest(String ProviderName, object Data);
        object AS_GetProviderNames();
        object AS_GetParams(String ProviderName, ref object OwnerData);
        object AS_RowRequest(String ProviderName, object Row, int RequestType, ref object OwnerData);
    }
}
