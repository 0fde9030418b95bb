using VisioForge.Types;
using System.Security.Principal;
using System.Runtime.ConstrainedExecution;
using Microsoft.Win32;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Versioning;
using System.Runtime.CompilerServices;
namespace VisioForge.VideoCapture
{
	/// <summary>
	/// Field order follows the Win32 DEV_BROADCAST_HDR header: size, device type, reserved. The
	/// default sequential layout of a struct keeps that order when it is marshalled.
	/// </summary>
	public struct VFDevBroadcastHdr
	{
		public int DbchSize;

		public int DbchDevicetype;

		public int DbchReserved;
	}
}
