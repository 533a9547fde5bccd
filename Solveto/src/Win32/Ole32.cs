namespace Solveto.Win32
{
    /// <summary>
    /// OLE command types of the Windows SDK (docobj.h), as used by IWebBrowser2.
    /// </summary>
    internal class Ole32
    {
        [System.Flags]
        public enum OLECMDF
        {
        }

        public enum OLECMDID
        {
        }

        public enum OLECMDEXECOPT
        {
        }
    }
}
