/*
 * Declares a COM interface that sets and reads filter parameters by name, returning raw HRESULTs.
 */
using System.Runtime.InteropServices;

namespace VisioForge.MediaFramework.DS
{
    [Guid("5E0B7C7A-3C1B-4F0E-9E51-2F6A0D3B7A11")]
    public interface IVFFilterSettings
    {
        [PreserveSig]
        int SetParam(string name, object value);

        [PreserveSig]
        int GetParam(string name, out object value);
    }
}
