/*
 * Mirrors, in order, the three DWORD fields of the Windows DEV_BROADCAST_HDR header.
 */
namespace VisioForge.VideoCapture
{
	public struct VFDevBroadcastHdr
	{
		public int DbchSize;

		public int DbchDevicetype;

		public int DbchReserved;
	}
}
