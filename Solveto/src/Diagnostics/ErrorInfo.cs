/*
 * Captures an exception together with host environment details as an XML report, which can be read
 * as text or posted to a remote service. ToString drives WriteTo into an indented string.
 * ToXmlNode reparses that string into a document, and Send passes the document to a RegSvc proxy
 * and returns its reply. The report is an errorinfo element holding an environment element,
 * followed by one nested exception element per level of the inner-exception chain.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using Solveto.Diagnostics.RegSvc;
using Solveto.Properties;
using Solveto.Win32;

namespace Solveto.Diagnostics
{
    public class ErrorInfo
    {
        private readonly Exception _Exception;

        public ErrorInfo(Exception err)
        {
            _Exception = err;
        }

        public Exception Exception
        {
            get { return _Exception; }
        }

        internal XmlNode Send()
        {
            XmlNode node = ToXmlNode();

            // The proxy is disposed once the call returns or throws. Any failure from the call
            // propagates to the caller.
            using (RegSvc.RegSvc proxy = new RegSvc.RegSvc())
            {
                return proxy.AppMessageXml2(node);
            }
        }

        private XmlNode ToXmlNode()
        {
            XmlDocument doc = new XmlDocument();
            // Round-trips through text, so the node holds exactly what ToString produces.
            doc.LoadXml(ToString());
            return doc;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            StringWriter sw = new StringWriter(sb);
            XmlTextWriter writer = new XmlTextWriter(sw);
            writer.Formatting = Formatting.Indented;
            WriteTo(writer);
            // Closing the writer flushes its buffered output into the StringBuilder before the
            // builder is read.
            writer.Close();
            sw.Close();
            return sb.ToString();
        }

        public void WriteTo(XmlWriter writer)
        {
            writer.WriteStartElement("errorinfo");
            this.WriteErrorInfoTo(writer);
            writer.WriteEndElement();
        }

        protected void WriteErrorInfoTo(XmlWriter writer)
        {
            this.WriteEnvironmentTo(writer);
            Exception exception = this._Exception;
            if (exception != null)
            {
                this.WriteExceptionTo(writer, exception);
            }
        }

        protected void WriteEnvironmentTo(XmlWriter writer)
        {
            writer.WriteStartElement("environment");
            ProductAssembly product = ProductAssembly.Default;
            // Product support details are written only when a default product assembly exists. The
            // OS, IE and CLR elements are always written, and the IE value comes from the registry
            // and may be null.
            if (product != null)
            {
                product.WriteSupportInfoTo(writer);
            }
            writer.WriteElementString("OS", Environment.OSVersion.ToString());
            writer.WriteElementString("IE", WebBrowserWindow.IeVersionText);
            writer.WriteElementString("CLR", Environment.Version.ToString());
            writer.WriteEndElement();
        }

        protected void WriteExceptionTo(XmlWriter writer, Exception err)
        {
            if (err == null)
            {
                return;
            }
            writer.WriteStartElement("exception");
            writer.WriteAttributeString("type", err.GetType().FullName);
            // The HRESULT is written in hex from the int's two's-complement bits. For example,
            // -2147024809 becomes 0x80070057.
            writer.WriteAttributeString("hresult", "0x" + Marshal.GetHRForException(err).ToString("X"));
            Win32Exception w32Err = err as Win32Exception;
            if (w32Err != null)
            {
                writer.WriteAttributeString("win32", w32Err.NativeErrorCode.ToString());
            }
            writer.WriteElementString("message", err.Message);
            string strStackTrace = err.StackTrace;
            if (!string.IsNullOrEmpty(strStackTrace))
            {
                // Trimming drops surrounding whitespace and newlines. An empty or missing trace
                // writes no element.
                strStackTrace = strStackTrace.Trim();
                writer.WriteElementString("stacktrace", strStackTrace);
            }
            Exception innerErr = err.InnerException;
            if (innerErr != null)
            {
                // Recursing before the end element is written nests each inner exception inside
                // its outer one.
                this.WriteExceptionTo(writer, innerErr);
            }
            writer.WriteEndElement();
        }
    }
}
