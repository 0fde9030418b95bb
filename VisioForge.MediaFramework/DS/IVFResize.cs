/*
 * Declares a COM interface that sets a filter's output resolution, resize mode with a letterbox
 * flag, crop margins and source size.
 */
using System.Runtime.InteropServices;

namespace VisioForge.MediaFramework.DS
{
    [Guid("3F5D8E2A-6B1C-4E7A-9D43-1A2B8C7E5F60")]
    public interface IVFResize
    {
        int put_Resolution(int width, int height);

        int put_ResizeMode(int mode, bool letterbox);

        int put_Crop(int left, int top, int right, int bottom);

        int put_SourceSize(int width, int height);
    }
}
