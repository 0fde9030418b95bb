/*
 * Resolves metadata tokens to runtime type and field handles against the first module of the
 * assembly that holds this class. The static constructor finds that module once through reflection
 * and stores its handle in a shared static field. Both token lookups then read that field, so the
 * constructor must finish before any lookup runs. Each member is marked NoInlining so it stays a
 * distinct call.
 */
using System;
using System.Runtime.CompilerServices;
namespace MetadataResolution
{
	internal class MetadataResolver
	{
		/// <summary>
		/// Set once by the static constructor and read by every token lookup, so any token passed
		/// in must belong to this module.
		/// </summary>
		internal static ModuleHandle CurrentModuleHandle;


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static RuntimeTypeHandle GetTypeHandleByToken(int token)
        {
            return CurrentModuleHandle.GetRuntimeTypeHandleFromMetadataToken(token);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static RuntimeFieldHandle GetFieldHandleByToken(int token)
        {
            return CurrentModuleHandle.GetRuntimeFieldHandleFromMetadataToken(token);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MetadataResolver()
        {
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		static MetadataResolver()
		{
			// Takes index 0 of the array that GetModules returns for this class's assembly; in a
			// single-module assembly that is its only module.
			CurrentModuleHandle = GetModuleHandle(((object[])GetAssemblyModules(GetTypeFromHandle(typeof(MetadataResolver).TypeHandle).Assembly))[0]);
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool IsEnabled()
        {
            return true;
        }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool IsDisabled()
		{
			return false;
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Type GetTypeFromHandle(RuntimeTypeHandle o)
        {
            return Type.GetTypeFromHandle(o);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetAssemblyModules(object o)
        {
            return ((System.Reflection.Assembly)o).GetModules();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static ModuleHandle GetModuleHandle(object o)
        {
            return ((System.Reflection.Module)o).ModuleHandle;
        }
	}
}
