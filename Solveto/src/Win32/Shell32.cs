/*
 * Frees memory that shell calls hand back by asking the shell for its IMalloc allocator and
 * calling Free on it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;


namespace Solveto.Win32
{
    internal class Shell32
    {
        /// <summary>
        /// PreserveSig = false makes interop turn a failing HRESULT into an exception and return
        /// the out pointer as the result.
        /// </summary>
        [DllImport("shell32", ExactSpelling = true, PreserveSig = false)]
        private static extern IMalloc SHGetMalloc();

        public static void FreeSHMemory(IntPtr ptr)
        {
            IMalloc malloc = Shell32.SHGetMalloc();
            Logging.Assert(malloc != null, "SHGetMalloc");
            malloc.Free(ptr);
        }
        /// <summary>
        /// Members must stay in this declaration order, since COM calls interface methods by vtable
        /// position after the IUnknown members, not by name.
        /// </summary>
        [ComImport]
        [Guid("00000002-0000-0000-c000-000000000046")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IMalloc
        {
            [MethodImpl(MethodImplOptions.PreserveSig)]
            IntPtr Alloc(int cb);
            [MethodImpl(MethodImplOptions.PreserveSig)]
            IntPtr Realloc(IntPtr pv, int cb);
            [MethodImpl(MethodImplOptions.PreserveSig)]
            void Free(IntPtr pv);
            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetSize(IntPtr pv);
            [MethodImpl(MethodImplOptions.PreserveSig)]
            int DidAlloc(IntPtr pv);
            [MethodImpl(MethodImplOptions.PreserveSig)]
            void HeapMinimize();
        }
    }
}
