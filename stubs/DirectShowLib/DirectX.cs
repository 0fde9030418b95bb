// Stands in for Direct3D 9 (d3d9.dll): a managed device whose off-screen plain surfaces hold a real System.Drawing bitmap.
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace DirectShowLib.DirectX
{
    public enum D3DFORMAT { Unknown = 0, A8R8G8B8 = 21, X8R8G8B8 = 22 }

    public enum D3DPOOL { Default = 0, SystemMem = 2 }

    public enum D3DSWAPEFFECT { Discard = 1 }

    public enum D3DDEVTYPE { Hal = 1 }

    [Flags]
    public enum CreateFlags
    {
        None = 0, SoftwareVertexProcessing = 0x20
    }

    public struct D3DDISPLAYMODE
    {
        public D3DFORMAT Format;
    }

    public struct D3DPRESENT_PARAMETERS
    {
        public D3DFORMAT BackBufferFormat;
        public D3DSWAPEFFECT SwapEffect;
        public IntPtr hDeviceWindow;
        public bool Windowed;
    }

    public interface IDirect3DSurface9
    {
        Bitmap Bitmap { get; set; }
    }

    public interface IDirect3DDevice9
    {
        int CreateOffscreenPlainSurface(uint Width, uint Height, D3DFORMAT Format, D3DPOOL Pool, out object ppSurface, object pSharedHandle);
    }

    public interface IDirect3D9 : IDisposable
    {
        int GetAdapterDisplayMode(int Adapter, out D3DDISPLAYMODE pMode);
        int CreateDevice(int Adapter, D3DDEVTYPE DeviceType, IntPtr hFocusWindow, CreateFlags BehaviorFlags, ref D3DPRESENT_PARAMETERS pPresentationParameters, out object ppReturnedDeviceInterface);
    }

    public static class Direct3D
    {
        /// <summary>
        /// SDKVersion is ignored; Direct3D 9 returns null here when the version does not match the
        /// runtime.
        /// </summary>
        public static IDirect3D9 Direct3DCreate9(int SDKVersion) => new Direct3D9();

        public static void FillD3DSurfaceFromBitmap(object surface, ref Bitmap bitmap)
        {
            var s = surface as IDirect3DSurface9;
            if (s == null || bitmap == null)
            {
                return;
            }

            lock (s)
            {
                var target = s.Bitmap ?? new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format32bppArgb);
                using (var g = Graphics.FromImage(target))
                {
                    g.Clear(Color.Transparent);
                    g.DrawImage(bitmap, 0, 0, target.Width, target.Height);
                }

                s.Bitmap = target;
            }
        }

        private class Direct3D9 : IDirect3D9
        {
            public int GetAdapterDisplayMode(int Adapter, out D3DDISPLAYMODE pMode)
            {
                // Any adapter index gives X8R8G8B8 and success, whereas Direct3D 9 reports the
                // actual display format and fails for an invalid adapter.
                pMode = new D3DDISPLAYMODE { Format = D3DFORMAT.X8R8G8B8 };
                return 0;
            }

            public int CreateDevice(int Adapter, D3DDEVTYPE DeviceType, IntPtr hFocusWindow, CreateFlags BehaviorFlags, ref D3DPRESENT_PARAMETERS pPresentationParameters, out object ppReturnedDeviceInterface)
            {
                ppReturnedDeviceInterface = new Device();
                return 0;
            }

            public void Dispose()
            {
            }
        }

        private class Device : IDirect3DDevice9
        {
            public int CreateOffscreenPlainSurface(uint Width, uint Height, D3DFORMAT Format, D3DPOOL Pool, out object ppSurface, object pSharedHandle)
            {
                // Format and Pool are ignored, so every surface is 32-bit ARGB, whatever format
                // Direct3D 9 would create.
                ppSurface = new Surface { Bitmap = new Bitmap((int)Math.Max(1, Width), (int)Math.Max(1, Height), PixelFormat.Format32bppArgb) };
                return 0;
            }
        }

        private class Surface : IDirect3DSurface9
        {
            public Bitmap Bitmap { get; set; }
        }
    }
}
