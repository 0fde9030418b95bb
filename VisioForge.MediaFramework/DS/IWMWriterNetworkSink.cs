/*
 * Declares a network sink COM interface to cap clients, open on a port passed by reference, read
 * the host URL and close; results are raw HRESULTs.
 */
using System.Runtime.InteropServices;

namespace VisioForge.MediaFramework.DS
{
    [Guid("96406BE7-2B2B-11D3-B36B-00C04F6108FF")]
    public interface IWMWriterNetworkSink
    {
        [PreserveSig]
        int SetMaximumClients(int maxClients);

        [PreserveSig]
        int Open(ref int port);

        [PreserveSig]
        int GetHostURL(out string url);

        [PreserveSig]
        int Close();
    }
}
