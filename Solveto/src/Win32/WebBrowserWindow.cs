/*
 * Wraps Internet Explorer browser windows reached through COM, and offers helpers for opening URLs
 * and reading the installed browser version. GetWindows walks the shell's window collection, keeps
 * the entries that expose IWebBrowser2, and wraps each one in an instance. Each instance's
 * properties read the live COM object on every access. HtmlDocument turns the raw DOM object into
 * a Windows Forms HtmlDocument by reflection. IeVersionText reads a registry value and reports
 * failures as null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Solveto.Win32
{
    public partial class WebBrowserWindow
    {
        /// <summary>
        /// Late-bound interface over the shell windows collection. The DispIds, not the member
        /// names, decide which COM member each call reaches, and only enumeration is used below.
        /// </summary>
        [ComImport, TypeLibType(4160), Guid("85CB6900-4D95-11CF-960C-0080C7F4EE85")]
        private interface IShellWindows : IEnumerable
        {
            [DispId(0x60020000)]
            int Count { get; }
            [DispId(0)]
            object Item(object index);
            /// <summary>
            /// DispId -4 is the standard new-enum id, which is what lets foreach walk the
            /// collection.
            /// </summary>
            [DispId(-4)]
            IEnumerator GetEnumerator();
            [TypeLibFunc(0x40), DispId(0x60020003)]
            void Register(object pid, int HWND, int swClass, out int plCookie);
            [TypeLibFunc(0x40), DispId(0x60020004)]
            void RegisterPending(int lThreadId, ref object pvarloc, ref object pvarlocRoot, int swClass, out int plCookie);
            [TypeLibFunc(0x40), DispId(0x60020005)]
            void Revoke(int lCookie);
            [DispId(0x60020006), TypeLibFunc(0x40)]
            void OnNavigate(int lCookie, ref object pvarloc);
            [TypeLibFunc(0x40), DispId(0x60020007)]
            void OnActivated(int lCookie, bool fActive);
            [TypeLibFunc(0x40), DispId(0x60020008)]
            object FindWindowSW(ref object pvarloc, ref object pvarlocRoot, int swClass, out int pHWND, int swfwOptions);
            [TypeLibFunc(0x40), DispId(0x60020009)]
            void OnCreated(int lCookie, object punk);
            [DispId(0x6002000A), TypeLibFunc(0x40)]
            void ProcessAttachDetach(bool fAttach);
        }

        /// <summary>
        /// Values follow the COM READYSTATE numbering 0 to 4, so the order must not change.
        /// </summary>
        internal enum WebBrowserReadyState
        {
            Uninitialized,
            Loading,
            Loaded,
            Interactive,
            Complete
        }

        /// <summary>
        /// Dual browser interface. Calls can bind through the vtable, so members must keep the COM
        /// declaration order and must not be removed or reordered.
        /// </summary>
        [ComImport, TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FOleAutomation), Guid("D30C1661-CDAF-11d0-8A3E-00C04FC9E26E"), SuppressUnmanagedCodeSecurity]
        internal interface IWebBrowser2
        {
            [DispId(100)]
            void GoBack();
            [DispId(0x65)]
            void GoForward();
            [DispId(0x66)]
            void GoHome();
            [DispId(0x67)]
            void GoSearch();
            [DispId(0x68)]
            void Navigate([In] string Url, [In] ref object flags, [In] ref object targetFrameName, [In] ref object postData, [In] ref object headers);
            [DispId(-550)]
            void Refresh();
            [DispId(0x69)]
            void Refresh2([In] ref object level);
            [DispId(0x6a)]
            void Stop();
            [DispId(200)]
            object Application { [return: MarshalAs(UnmanagedType.IDispatch)]
                                 get; }
            [DispId(0xc9)]
            object Parent { [return: MarshalAs(UnmanagedType.IDispatch)]
                            get; }
            [DispId(0xca)]
            object Container { [return: MarshalAs(UnmanagedType.IDispatch)]
                               get; }
            [DispId(0xcb)]
            object Document { [return: MarshalAs(UnmanagedType.IDispatch)]
                              get; }
            [DispId(0xcc)]
            bool TopLevelContainer { get; }
            [DispId(0xcd)]
            string Type { get; }
            [DispId(0xce)]
            int Left { get; set; }
            [DispId(0xcf)]
            int Top { get; set; }
            [DispId(0xd0)]
            int Width { get; set; }
            [DispId(0xd1)]
            int Height { get; set; }
            [DispId(0xd2)]
            string LocationName { get; }
            [DispId(0xd3)]
            string LocationURL { get; }
            [DispId(0xd4)]
            bool Busy { get; }
            [DispId(300)]
            void Quit();
            [DispId(0x12d)]
            void ClientToWindow(out int pcx, out int pcy);
            [DispId(0x12e)]
            void PutProperty([In] string property, [In] object vtValue);
            [DispId(0x12f)]
            object GetProperty([In] string property);
            [DispId(0)]
            string Name { get; }
            [DispId(-515)]
            int HWND { get; }
            [DispId(400)]
            string FullName { get; }
            [DispId(0x191)]
            string Path { get; }
            [DispId(0x192)]
            bool Visible { get; set; }
            [DispId(0x193)]
            bool StatusBar { get; set; }
            [DispId(0x194)]
            string StatusText { get; set; }
            [DispId(0x195)]
            int ToolBar { get; set; }
            [DispId(0x196)]
            bool MenuBar { get; set; }
            [DispId(0x197)]
            bool FullScreen { get; set; }
            [DispId(500)]
            void Navigate2([In] ref object URL, [In] ref object flags, [In] ref object targetFrameName, [In] ref object postData, [In] ref object headers);
            [DispId(0x1f5)]
            Ole32.OLECMDF QueryStatusWB([In] Ole32.OLECMDID cmdID);
            [DispId(0x1f6)]
            void ExecWB([In] Ole32.OLECMDID cmdID, [In] Ole32.OLECMDEXECOPT cmdexecopt, ref object pvaIn, IntPtr pvaOut);
            [DispId(0x1f7)]
            void ShowBrowserBar([In] ref object pvaClsid, [In] ref object pvarShow, [In] ref object pvarSize);
            /// <summary>
            /// Maps the raw ready-state integer onto the enum above.
            /// </summary>
            [DispId(-525)]
            WebBrowserReadyState ReadyState { get; }
            [DispId(550)]
            bool Offline { get; set; }
            [DispId(0x227)]
            bool Silent { get; set; }
            [DispId(0x228)]
            bool RegisterAsBrowser { get; set; }
            [DispId(0x229)]
            bool RegisterAsDropTarget { get; set; }
            [DispId(0x22a)]
            bool TheaterMode { get; set; }
            [DispId(0x22b)]
            bool AddressBar { get; set; }
            [DispId(0x22c)]
            bool Resizable { get; set; }
        }

        public static void GoToWeb(Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException("uri");
            }
            // Delegates to the string overload, which validates again and launches the URL.
            GoToWeb(uri.ToString());
        }

        public static void GoToWeb(string url)
        {
            // An empty string also raises ArgumentNullException, not ArgumentException.
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentNullException("url");
            }
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(url);
                startInfo.Verb = "open";
                // UseShellExecute lets the shell choose the handler registered for the URL, and
                // the open verb is requested explicitly.
                startInfo.UseShellExecute = true;
                Process.Start(startInfo);
            } catch (Exception x)
            {
                // Launch failures are logged and swallowed, so callers get no signal that nothing
                // opened.
                Logging.Fail(x, "Failed to show {0}", url);
            }
        }

        /// <summary>
        /// This is a lazy iterator, so no COM object is created until enumeration starts, and
        /// windows are read as enumeration proceeds.
        /// </summary>
        public static IEnumerable<WebBrowserWindow> GetWindows()
        {
            ShellWindowsClass shellWindowsClass = new ShellWindowsClass();
            // The cast yields null if the created object lacks IShellWindows. In that case the
            // failure is logged and the sequence is empty.
            IShellWindows allWindows = shellWindowsClass as IShellWindows;
            if (allWindows == null)
            {
                Logging.Fail("IShellWindows");
                yield break;
            }

            foreach (object oWindow in allWindows)
            {
                if (oWindow == null)
                {
                    Logging.Fail("Window");
                    continue;
                }
                // Entries that are null or lack IWebBrowser2 are logged and skipped, so one bad
                // entry does not end enumeration.
                IWebBrowser2 wbw2 = oWindow as IWebBrowser2;
                if (wbw2 == null)
                {
                    Logging.Fail("Not IWebBrowser2");
                    continue;
                }
                yield return new WebBrowserWindow(wbw2);
            }
        }

        public static string IeVersionText
        {
            get
            {
                try
                {
                    // Reads the Version value under HKLM. A missing key or value, or any
                    // exception, yields null, and only the exception case is logged.
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Internet Explorer"))
                    {
                        if (key == null)
                        {
                            return null;
                        }
                        object oVal = key.GetValue("Version");
                        if (oVal == null)
                        {
                            return null;
                        }
                        return oVal.ToString();
                    }
                } catch (Exception x)
                {
                    Logging.Fail(x);
                    return null;
                }
            }
        }

        /// <summary>
        /// Live COM reference that every property below queries on each access, so the values
        /// follow the window's current state.
        /// </summary>
        private readonly IWebBrowser2 _WebBrowser;

        private WebBrowserWindow(IWebBrowser2 wb)
        {
            Logging.ValidateArgumentIsNotNull(wb, "IWebBrowser2");
            _WebBrowser = wb;
        }

        public string LocationUrl
        {
            get { return _WebBrowser.LocationURL; }
        }

        public Uri LocationUri
        {
            // Throws if the current location is null or is not an absolute URI.
            get { return new Uri(this.LocationUrl, UriKind.Absolute); }
        }

        public string LocationName
        {
            get { return _WebBrowser.LocationName; }
        }

        public object DomDocument
        {
            // May be null, which HtmlDocument below checks for.
            get { return _WebBrowser.Document; }
        }

        public HtmlDocument HtmlDocument
        {
            get
            {
                object oDocument = this.DomDocument;
                if (oDocument == null)
                {
                    return null;
                }
                // Builds HtmlDocument through reflection. The internal HtmlShimManager type is
                // loaded from the Windows Forms assembly and instantiated, then passed with the
                // DOM object to a non-public HtmlDocument constructor.
                Type typeHtmlDocument = typeof(HtmlDocument);
                Assembly winFormsAssembly = typeHtmlDocument.Assembly;
                Logging.Assert(winFormsAssembly != null, "typeof(HtmlDocument).Assembly");
                // Passing true makes GetType throw if the type is absent, so a Windows Forms
                // assembly without it fails here rather than returning null.
                Type typeHtmlShimManager = winFormsAssembly.GetType("System.Windows.Forms.HtmlShimManager", true);
                // The true argument allows a non-public parameterless constructor to be used.
                object oShimManager = Activator.CreateInstance(typeHtmlShimManager, true);
                Logging.Assert(oShimManager != null, "HtmlShimManager");
                // The constructor is matched by argument types at run time. If no non-public
                // constructor accepts these two arguments, CreateInstance throws
                // MissingMethodException.
                object oInstance = Activator.CreateInstance(typeHtmlDocument, BindingFlags.CreateInstance | BindingFlags.NonPublic | BindingFlags.Instance, null,
                                                new object[] {oShimManager, oDocument}, null, null);
                Logging.Assert(oInstance != null, "CreateInstance");
                HtmlDocument htmlDoc = oInstance as HtmlDocument;
                Logging.Assert(htmlDoc != null, "CreateInstance->{0}", oInstance);
                return htmlDoc;
            }
        }

    }
}
