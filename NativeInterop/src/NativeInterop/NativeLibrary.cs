/*
 * Calls the native library's "Initialize" entry point, picking at run time between two bindings of
 * the same export that differ only in which library file they load, "DeCryptDll" or
 * "DeCryptDll64".
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace NativeInterop
{
    internal static class NativeLibrary
    {
        /// <summary>
        /// C dynamic lib  initialization 32-bit
        /// </summary>
        [DllImport("DeCryptDll", EntryPoint = "Initialize", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern void Initialize32();

        /// <summary>
        /// C dynamic lib  initialization 64-bit
        /// </summary>
        [DllImport("DeCryptDll64", EntryPoint = "Initialize", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern void Initialize64();

        /// <summary>
        /// Dynamic library initialization
        /// </summary>
        internal static void InitializeNative()
        {
            // IntPtr.Size is 4 in a 32-bit process, so any other size (8 on 64-bit) takes the
            // 64-bit library.
            if (IntPtr.Size == 4)
                Initialize_32_Bit();
            else
                Initialize_64_Bit();
        }

        /// <summary>
        /// NoInlining keeps each extern call inside its own wrapper rather than merged into
        /// InitializeNative.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Initialize_32_Bit()
        {
            Initialize32(); 
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Initialize_64_Bit()
        {
            Initialize64(); 
        }
    }
}
