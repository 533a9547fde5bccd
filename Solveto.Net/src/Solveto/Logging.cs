/*
 * A static trace facility around one TraceSource, named after the executing assembly and open to
 * all levels. The level helpers funnel into a TraceEvent overload that passes plain formats
 * straight through, or else first builds a single text from an elapsed timer, the formatted
 * message and an exception. Assert and Fail log an error rather than throwing. The argument checks
 * log first and then throw ArgumentNullException. Listeners added here decide where the output
 * goes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace Solveto
{
    class Logging
    {
        /// <summary>
        /// Set by the static constructor; Enabled reports whether it exists.
        /// </summary>
        protected static TraceSource _TraceSource;

        [DllImport("user32")]
        private static extern short GetKeyState(int nVirtKey);

        static Logging()
        {
            // Fallback source name, used if the assembly name cannot be read.
            var name = "Solveto";
            {
                AssemblyName assemblyName = null;
                var assembly = Assembly.GetExecutingAssembly();
                if (assembly != null)
                {
                    assemblyName = assembly.GetName();
                    if (assemblyName != null)
                        name = assemblyName.Name;
                }

                // SourceLevels.All lets every event type through the source, which leaves any
                // filtering to the listeners.
                _TraceSource = new TraceSource(name, SourceLevels.All);

                if (assemblyName != null)
                    Verbose("Logging starts for {0} at {1}", assemblyName.FullName, assemblyName.CodeBase);
            }
        }

        public static bool Enabled
        {
            get { return _TraceSource != null; }
        }

        /// <summary>
        /// Exceptions from listeners are swallowed, so a logging failure never reaches the caller.
        /// </summary>
        protected static void TraceEvent(TraceEventType eventType, int id, string message)
        {
            if (!Enabled)
                return;

            try
            {
                _TraceSource.TraceEvent(eventType, id, message);
            }
            catch (Exception)
            {
            }
        }

        public static void TraceEvent(TraceEventType eventType, int id, string format, params object[] args)
        {
            if (!Enabled)
                return;

            try
            {
                _TraceSource.TraceEvent(eventType, id, format, args);
            }
            catch (Exception)
            {
            }
        }

        protected static void TraceEvent(TraceEventType eventType, int id, Exception err, Stopwatch timer, string format, params object[] args)
        {
            // Without an error or a timer, the format and arguments go straight to the
            // TraceSource, and a format without arguments goes as the message itself, as Format
            // appends it. Otherwise the full text is built first.
            if (err == null && timer == null)
            {
                if (args == null || args.Length == 0)
                    TraceEvent(eventType, id, format);
                else
                    TraceEvent(eventType, id, format, args);
                return;
            }

            // Checked before the text is built, so a missing source costs no formatting.
            if (!Enabled)
                return;

            string text = Format(err, timer, format, args);
            TraceEvent(eventType, id, text);
        }

        protected static void TraceEvent(TraceEventType eventType, int id, Exception err, string format, params object[] args)
        {
            TraceEvent(eventType, id, err, null, format, args);
        }

        public static void AddTraceListener(TraceListener listener)
        {
            _TraceSource.Listeners.Add(listener);
        }

        public static void RemoveTraceListener(TraceListener listener)
        {
            _TraceSource.Listeners.Remove(listener);
        }

        /// <summary>
        /// Picks the writer by extension. Exactly ".log" gives a delimited text listener; anything
        /// else gives an XML listener, including ".LOG", since the match is case-sensitive. The
        /// listener still has to be passed to AddTraceListener.
        /// </summary>
        public static TraceListener CreateFileTraceListener(string fileName)
        {
            switch (Path.GetExtension(fileName))
            {
                case ".log":
                    return new DelimitedListTraceListener(fileName);
                case ".logx":
                case ".xml":
                default:
                    return new XmlWriterTraceListener(fileName);
            }
        }

        protected static string Format(Exception err, string format, params object[] args)
        {
            return Format(err, null, format, args);
        }

        /// <summary>
        /// Builds text such as "Elapsed 00:00:01.5000000: Saved 3 packets", followed by CR LF and
        /// the exception's ToString text. A format without arguments is appended raw, so braces in
        /// it are harmless. With arguments it is formatted under the current culture, because the
        /// provider is null.
        /// </summary>
        protected static string Format(Exception err, Stopwatch timer, string format, params object[] args)
        {
            var buf = new StringBuilder(format != null ? (format.Length + 256) : 256);

            if (timer != null)
                buf.AppendFormat("Elapsed {0}: ", timer.Elapsed);

            if (!String.IsNullOrEmpty(format))
            {
                if (args != null && args.Length > 0)
                    buf.AppendFormat(null, format, args);
                else
                    buf.Append(format);
            }

            if (err != null)
            {
                if (buf.Length > 0)
                    buf.Append("\r\n");
                buf.Append(err);
            }

            return buf.ToString();
        }

        // same as String.Join, but supports List<string>
        public static string Join(string separator, IEnumerable value)
        {
            // A null sequence gives an empty string. String arrays are used as they are, and any
            // other items are turned into text with Convert.ToString.
            if (value == null)
                return String.Empty;

            var s = value as string[];
            if (s == null)
            {
                var list = value as List<string>;
                if (list != null)
                {
                    s = list.ToArray();
                }
                else
                {
                    list = new List<string>();
                    foreach (var it in value)
                    {
                        list.Add(Convert.ToString(it));
                    }
                    s = list.ToArray();
                }
            }

            return String.Join(separator, s);
        }

        #region TraceEvent overloads: Verbose, Info, ..., Fail

        #region Verbose
        public static void Verbose(string format, params object[] args)
        {
            TraceEvent(TraceEventType.Verbose, 0, null as Exception, format, args);
        }

        public static void Verbose(Stopwatch timer, string format, params object[] args)
        {
            TraceEvent(TraceEventType.Verbose, 0, null, timer, format, args);
        }
        #endregion

        #region Information
        public static void Information(string format, params object[] args)
        {
            TraceEvent(TraceEventType.Information, 0, null as Exception, format, args);
        }

        public static void Information(Stopwatch timer, string format, params object[] args)
        {
            TraceEvent(TraceEventType.Information, 0, null, timer, format, args);
        }
        #endregion

        #region Warning
        public static void Warning(string format, params object[] args)
        {
            TraceEvent(TraceEventType.Warning, 0, null as Exception, format, args);
        }
        #endregion

        #region Error
        public static void Error(Exception err)
        {
            // Binds to the overload taking an exception and a format, with the format null, so
            // only the exception text is traced.
            TraceEvent(TraceEventType.Error, 0, err, null);
        }

        public static void Error(Exception err, string format, params object[] args)
        {
            TraceEvent(TraceEventType.Error, 0, err, format, args);
        }
        #endregion

        #region Start/Stop
        public static void Start(string format, params object[] args)
        {
            TraceEvent(TraceEventType.Start, 0, null as Exception, format, args);
        }

        public static void Stop(string format, params object[] args)
        {
            TraceEvent(TraceEventType.Stop, 0, null as Exception, format, args);
        }
        #endregion
        #endregion

        #region Assert/Fail
        /// <summary>
        /// Always reads false and accepts only false; setting true throws ArgumentException.
        /// </summary>
        public static bool IsAssertUIEnabled
        {
            get { return false; }
            set { if (value) throw new ArgumentException(); }
        }

        // Assert is Fail if condition is false
        [DebuggerNonUserCode]
        public static void Assert(bool condition, string format, params object[] args)
        {
            if (!condition)
                Fail(format, args);
        }

        [DebuggerNonUserCode]
        public static void Fail(string format, params object[] args)
        {
            Fail(null, format, args);
        }

        [DebuggerNonUserCode]
        public static void Fail(Exception err)
        {
            Fail(err, null);
        }

        [DebuggerNonUserCode]
        public static void Fail(Exception err, string format, params object[] args)
        {
            // Every Fail overload ends here. The finished text goes to Error as a format with no
            // arguments, so it is traced without being formatted a second time.
            var text = Format(err, format, args);
            Error(null, text);

            // Shift key will turn off assert
            if (IsAssertUIEnabled && GetKeyState(0x10) < 0)
                IsAssertUIEnabled = false;
        }

        [DebuggerNonUserCode]
        public static void AssertAreEqual(int expected, int actual, string format, params object[] args)
        {
            if (expected != actual)
            {
                var buf = new StringBuilder();
                // The actual value comes first: expected 3 and actual 5 give "5 != 3", followed by
                // ": " and the caller's message if one is given.
                buf.AppendFormat(null, "{1} != {0}", expected, actual);
                if (!String.IsNullOrEmpty(format))
                {
                    buf.Append(": ");
                    buf.AppendFormat(null, format, args);
                }

                // Passed without arguments, so any braces in the values or message are not
                // formatted again.
                Fail(buf.ToString());
            }
        }
        #endregion

        [DebuggerNonUserCode]
        public static void ValidateArgumentIsNotNull(object arg, string paramName)
        {
            if (arg == null)
            {
                Fail("{0} is null", paramName);
                // Logged first, so the failure is in the trace even if the caller catches the
                // exception.
                throw new ArgumentNullException(paramName);
            }
        }

        [DebuggerNonUserCode]
        public static void ValidateArgumentIsNotNullNorEmpty(string arg, string paramName)
        {
            // An empty string fails the same way as null and also throws ArgumentNullException.
            if (String.IsNullOrEmpty(arg))
            {
                Fail("{0} is null", paramName);
                throw new ArgumentNullException(paramName);
            }
        }

        // after calling ForceGCCollect, subtract memory size by calling it again
        public static string ForceGCCollect()
        {
            // measure before physical memory
            var w1 = Environment.WorkingSet;
            var m1 = GC.GetTotalMemory(false);

            var sw = Stopwatch.StartNew();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // The second collection reclaims objects whose finalizers ran during
            // WaitForPendingFinalizers.
            GC.Collect();
            sw.Stop();

            // measure after physical memory
            var w2 = Environment.WorkingSet;
            var m2 = GC.GetTotalMemory(false);

            // Before the arrow come the working set and managed heap size measured before
            // collecting; after it come the same two measured afterwards.
            var text = String.Format("GC.Collect() done in {0}: WorkingSet={1:#,0}/TotalMemory={2:#,0}->{3:#,0}/{4:#,0}", sw.Elapsed, w1, m1, w2, m2);
            // The text is passed with no arguments, so it is logged as it is.
            Verbose(text);
            return text;
        }
    }
}
