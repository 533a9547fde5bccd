/*
 * Loads resources embedded in the assembly of a given type as streams, byte arrays, XML documents
 * or compiled XSL transforms. OpenStream does the lookup, and the others build on it. GetBuffer
 * reads a whole resource once and keeps the bytes in a process-wide cache, GetXslTransform
 * compiles each transform from those cached bytes, and GetXmlDocument opens a fresh stream on
 * every call. Both XML loaders set XmlResolver to null, so their parsers are given no resolver for
 * external references.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Xsl;

namespace Solveto
{
    public class ResourceLoader
    {
        /// <summary>
        /// Keyed by file name alone, not by type, so the first lookup of a name decides the bytes
        /// every later call for that name gets. A concurrent dictionary lets the lookup outside the
        /// lock run while another thread adds under it.
        /// </summary>
        private static IDictionary<string, byte[]> _Buffers = new System.Collections.Concurrent.ConcurrentDictionary<string, byte[]>();

        public static XmlDocument GetXmlDocument(Type type, string fileName, bool throwOnNotFound)
        {
            using (var stm = OpenStream(type, fileName, throwOnNotFound))
            {
                if (stm == null)
                {
                    return null;
                }
                var xml = new XmlDocument();
                xml.XmlResolver = null;
                xml.Load(stm);
                return xml;
            }
        }

        public static XslCompiledTransform GetXslTransform(Type type, string fileName, bool throwOnNotFound)
        {
            byte[] buffer = GetBuffer(type, fileName, throwOnNotFound);
            if (buffer == null)
            {
                return null;
            }
            try
            {
                var xslt = new XslCompiledTransform();
                using (var stm = new MemoryStream(buffer))
                using (var reader = new XmlTextReader(stm))
                {
                    reader.XmlResolver = null;
                    xslt.Load(reader);
                }
                return xslt;
            }
            catch (Exception x)
            {
                Logging.Fail(x, "XSL load failure: {0}", fileName);
                // The failure is logged with the resource name and then rethrown to the caller
                // unchanged.
                throw;
            }
        }

        public static byte[] GetBuffer(Type type, string fileName, bool throwOnNotFound)
        {
            byte[] buffer;
            IDictionary<string, byte[]> idict = _Buffers;

            if (idict.TryGetValue(fileName, out buffer))
            {
                Logging.Assert(buffer != null && buffer.Length > 0, "{0}", fileName);
                return buffer;
            }

            lock (idict)
            {
                // Checked again under the lock because another thread may have added the name
                // after the first miss; without this check both threads would read the resource
                // and the second Add would throw on the duplicate key.
                if (idict.TryGetValue(fileName, out buffer))
                {
                    Logging.Assert(buffer != null && buffer.Length > 0, "{0}", fileName);
                    return buffer;
                }
                else
                {
                    try
                    {
                        using (var stm = OpenStream(type, fileName, throwOnNotFound))
                        {
                            if (stm == null)
                            {
                                // A missing resource is not cached, so later calls look it up
                                // again.
                                return null;
                            }
                            else
                            {
                                int l = (int)stm.Length;
                                buffer = new byte[l];
                                stm.Read(buffer, 0, l);
                                idict.Add(fileName, buffer);
                                return buffer;
                            }
                        }
                    }
                    catch (Exception x)
                    {
                        // do not rethrow here - we are executing with side effects.
                        Logging.Fail(x);
                        // Any failure in the try block is passed to Logging.Fail and then null is
                        // returned, including the FileNotFoundException that OpenStream throws
                        // when throwOnNotFound is true.
                        return null;
                    }
                }
            }
        }

        public static Stream OpenStream(Type type, string fileName, bool throwOnNotFound)
        {
            Logging.ValidateArgumentIsNotNull(type, "type");
            Logging.ValidateArgumentIsNotNullNorEmpty(fileName, "fileName");
            Assembly assembly = type.Assembly;
            if (assembly == null)
            {
                Logging.Fail("{0}.Assembly is null", type);
            }
            else
            {
                // Both separators become Type.Delimiter, and the name is then resolved inside the
                // type's namespace, so on Windows "Xsl\report.xslt" for a type in Solveto becomes
                // the resource Solveto.Xsl.report.xslt.
                string path = fileName.Replace(Path.DirectorySeparatorChar, Type.Delimiter).Replace(Path.AltDirectorySeparatorChar, Type.Delimiter);
                var stm = assembly.GetManifestResourceStream(type, path);
                if (stm != null)
                {
                    Logging.Verbose("Rersource {0} found: {1} bytes", fileName, stm.Length);
                    return stm;
                }
            }
            Logging.Verbose("Rersource {0} not found", fileName);
            if (throwOnNotFound)
            {
                throw new FileNotFoundException(fileName);
            }
            return null;
        }
    }
}
