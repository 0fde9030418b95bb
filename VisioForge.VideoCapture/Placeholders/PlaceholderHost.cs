/*
 * Provides an empty static method and an empty constructor, each marked NoInlining so the runtime
 * keeps them as real calls.
 */
namespace Placeholders
{
	internal class PlaceholderHost
	{
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void DoNothing()
        {

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public PlaceholderHost()
        {
        }
	}
}
