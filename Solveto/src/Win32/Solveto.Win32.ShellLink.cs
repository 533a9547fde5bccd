/*
 * Writes and reads Internet shortcut files through the shell's COM InternetShortcut object, driven
 * via IPersistFile and the URL locator interfaces declared here. Create sets the absolute URI on a
 * new object and saves it to the file. GetTargetUri loads the file and reads the URL through the
 * wide interface, falling back to the narrow one, and frees the returned string with
 * Shell32.FreeSHMemory. Each object creation first checks that the calling thread is in a
 * single-threaded apartment, so both entry points throw NotSupportedException on other threads.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;

namespace Solveto.Win32
{
    /// <summary>
    /// Creates and queries Internet shortcuts ("Favorites").
    /// </summary>
    public partial class ShellLink
    {
        public ShellLink() { }

        public static void Create(FileInfo file, Uri uri)
        {
            var o = CreateInternetShortcut();
            var l = (IUniformResourceLocatorW)o;
            // Stores the fully escaped absolute form of the URI; a null uri throws
            // NullReferenceException before anything is saved.
            l.SetUrl(uri.AbsoluteUri, 0);
            var f = (IPersistFile)o;
            // false leaves the object not bound to the saved file as its current working file.
            f.Save(file.FullName, false);
        }

        public static Uri GetTargetUri(FileInfo file)
        {
            var o = CreateInternetShortcut();
            var f = (IPersistFile)o;
            // Mode 0 opens the shortcut for reading only.
            f.Load(file.FullName, 0);
            var lw = o as IUniformResourceLocatorW;
            if (lw != null)
            {
                IntPtr urlPointer; // Must not lay memory pin because of Shell32.FreeSHMemory(urlPointer).
                lw.GetUrl(out urlPointer);
                try
                {
                    // The string is copied into managed memory before the finally block frees the
                    // shell allocation, and that block also runs when the Uri constructor rejects
                    // a relative or malformed URL.
                    var url = Marshal.PtrToStringUni(urlPointer);
                    return new Uri(url, UriKind.Absolute);
                }
                finally
                {
                    Shell32.FreeSHMemory(urlPointer);
                }
            }
            // Reached only when the object lacks the wide interface; the narrow string is decoded
            // with the system ANSI code page.
            var la = o as IUniformResourceLocatorA;
            if (la != null)
            {
                IntPtr urlPointer; // Must not lay memory pin because of Shell32.FreeSHMemory(urlPointer).
                la.GetUrl(out urlPointer);
                try
                {
                    var url = Marshal.PtrToStringAnsi(urlPointer);
                    return new Uri(url, UriKind.Absolute);
                }
                finally
                {
                    Shell32.FreeSHMemory(urlPointer);
                }
            }
            Logging.Fail("Neither IUniformResourceLocatorW nor IUniformResourceLocatorA");
            throw new NotSupportedException("Neither IUniformResourceLocatorW nor IUniformResourceLocatorA");
        }

        private static object CreateInternetShortcut()
        {
            var o = new InternetShortcut();
            // Runs before any interface is used, so a call from a non-STA thread throws here.
            ValidateThreadApartmentState(o);
            Logging.Assert(o != null, "CoCreateInstance");
            Logging.Assert(o is IPersistFile, "IPersistFile");
            Logging.Assert(o is IUniformResourceLocatorW, "IUniformResourceLocatorW");
            Logging.Assert(o is IUniformResourceLocatorA, "IUniformResourceLocatorA");
            return o;
        }

        private static void ValidateThreadApartmentState(object testObject)
        {
            Thread t = Thread.CurrentThread;
            var s = t.GetApartmentState();
            switch (s)
            {
                case ApartmentState.STA:
                    // OK
                    break;

                default:
                    // Records through an assertion if the object exposes the wide interface off an
                    // STA thread; the thread is rejected either way.
                    Logging.Assert(testObject == null || !(testObject is IUniformResourceLocatorW), "IUniformResourceLocatorW is supported in ApartmentState.{0}?", s);
                    var m = string.Format("AparatmentState.{0} not supported", s);
                    Logging.Fail(m);
                    throw new NotSupportedException(m);
            }
        }

        #region COM reinterpretations

        /// <summary>
        /// The methods are bound by vtable slot, since the interface derives from IUnknown only, so
        /// their order must match the COM definition.
        /// </summary>
        [ComImport, Guid("CABB0DA0-DA57-11CF-9974-0020AFD79762"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IUniformResourceLocatorW
        {
            void SetUrl([MarshalAs(UnmanagedType.LPWStr)] string pcszURL, int dwInFlags);

            /// <param name="ppszURL">The value is a pointer to a zero-terminated caller- and 
            /// callee-allocated wide string containing the full path name. It is 
            /// the caller's responsibility to release this string through 
            /// CoTaskMemFree.</param>
            void GetUrl(out IntPtr ppszURL);

            void InvokeCommand(IntPtr purlici);
        }

        [ComImport, Guid("FBF23B80-E3F0-101B-8488-00AA003E56F8"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IUniformResourceLocatorA
        {
            void SetUrl([MarshalAs(UnmanagedType.LPStr)] string pcszURL, int dwInFlags);

            /// <param name="ppszURL">The value is a pointer to a zero-terminated caller- and 
            /// callee-allocated narrow string containing the full path name. It is 
            /// the caller's responsibility to release this string through 
            /// CoTaskMemFree.</param>
            void GetUrl(out IntPtr ppszURL);

            void InvokeCommand(IntPtr purlici);
        }

        #endregion COM reinterpretations
    }
}
