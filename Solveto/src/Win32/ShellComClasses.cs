using System.Runtime.InteropServices;

namespace Solveto.Win32
{
    // The Windows shell's COM classes behind ShellLink and WebBrowserWindow. They exist only
    // where the Windows shell is installed; nothing stands in for them elsewhere.

    public partial class ShellLink
    {
        [ComImport, Guid("FBF23B40-E3F0-101B-8488-00AA003E56F8")]
        private class InternetShortcut
        {
        }
    }

    public partial class WebBrowserWindow
    {
        [ComImport, Guid("9BA05972-F6A8-11CF-A442-00A0C90A8F39")]
        private class ShellWindowsClass
        {
        }
    }
}
