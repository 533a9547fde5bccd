using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;

namespace Solveto {

    /// <summary>
    /// Provides a safe wrapper around TraceSource together with legacy assertion helpers.
    /// </summary>
    /// <remarks>
    /// The underlying <see cref="TraceSource"/> is always accessible through
    /// <see cref="_TraceSource"/>.
    /// </remarks>
    internal class Logging {

        #region --- TraceSource (new world) --------------------------------------------------

        /// <summary>
        /// Provides an accessor to the new world.
        /// </summary>
        protected static TraceSource _TraceSource;

        /// <summary>
        /// Assert UI key (SHIFT) hit
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32")]
        private static extern short GetKeyState(
            int nVirtKey
            );

        /// <summary>
        /// Provides static constructor to initialise the TraceSource.
        /// </summary>
        static Logging() {

            // Falls back to this literal only when the executing assembly or its name cannot be
            // read, so the trace source name is never null.
            string name = "Solveto";
            AssemblyName assemblyName = null;
            Assembly assembly = Assembly.GetExecutingAssembly();
            if (assembly != null) {
                assemblyName = assembly.GetName();
                if (assemblyName != null) {
                    name = assemblyName.Name;
                }
            }

            // SourceLevels.All lets every event type through the source itself; any filtering is
            // left to the listeners configured for this name.
            _TraceSource = new TraceSource(name, System.Diagnostics.SourceLevels.All);

            if (assemblyName != null) {
                // Skipped when the assembly name was unavailable, since there is no full name or
                // code base to report.
                Verbose("Logging starts for {0} at {1}", assemblyName.FullName, assemblyName.CodeBase);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="TraceSource"/> that provides
        /// <see cref="Trace"/> output for events is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if the trace source exists; otherwise <c>false</c>.
        /// </value>
        public static bool Enabled {

            get {
                // Set once in the static constructor, so this is false only if construction of the
                // trace source failed.
                return (_TraceSource != null);
            }
        }

        #endregion

        #region --- Helpers ------------------------------------------------------------------

        protected static void TraceEvent(TraceEventType eventType, int id, string message) {

            if (!Enabled)
                return;

            // Exceptions thrown by listeners are swallowed so that tracing can never break the
            // caller.
            try {
                _TraceSource.TraceEvent(eventType, id, message);
            } catch (Exception) {
            }
        }

        public static void TraceEvent(TraceEventType eventType, int id, string format, params object[] args) {

            if (!Enabled)
                return;

            try {
                _TraceSource.TraceEvent(eventType, id, format, args);
            } catch (Exception) {
            }
        }

        protected static void TraceEvent(TraceEventType eventType, int id, Exception err, Stopwatch timer, string format, params object[] args) {

            // With neither an exception nor a timer there is nothing to compose, so the format and
            // arguments go straight to the trace source; a format without arguments goes as the
            // message itself, as Format appends it.
            if (err == null && timer == null) {
                if (args == null || args.Length == 0)
                    TraceEvent(eventType, id, format);
                else
                    TraceEvent(eventType, id, format, args);
                return;
            }

            // Checked before Format so that no message string is built when nothing would be
            // written.
            if (!Enabled)
                return;

            string message = Format(err, timer, format, args);
            TraceEvent(eventType, id, message);
        }

        protected static void TraceEvent(TraceEventType eventType, int id, Exception err, string format, params object[] args) {
            TraceEvent(eventType, id, err, (Stopwatch)null, format, args);
        }

        #endregion

        #region --- Listener management ------------------------------------------------------

        /// <summary>
        /// Adds a trace listener to the <see cref="Listeners" /> collection.
        /// </summary>
        /// <param name="listener">The listener to add </param>
        /// <exception cref="System.ArgumentNullException">traceListener is null. <seealso cref="_TraceSource"/>.Listeners.Add</exception>
        public static void AddTraceListener(TraceListener listener) {
            // Unlike TraceEvent, this does not check Enabled, so it throws if the trace source was
            // never created.
            TraceSource ts = _TraceSource;
            ts.Listeners.Add(listener);
        }

        /// <summary>
        /// Removes the specified listener from the <see cref="Listeners"/> collection, if it
        /// is in the collection.
        /// </summary>
        /// <param name="listener">The listener to remove </param>
        public static void RemoveTraceListener(TraceListener listener) {
            TraceSource ts = _TraceSource;
            ts.Listeners.Remove(listener);
        }

        /// <summary>
        /// Creates a text listener that will write output to the specified location.
        /// </summary>
        /// <param name="fileName">The output file name to write output to</param>
        /// <returns>A delimited list listener for ".log" files; otherwise an XML writer listener.</returns>
        public static TraceListener CreateFileTraceListener(string fileName) {
            TraceListener rc;
            // The comparison is case sensitive, so ".LOG" gets the XML listener; any extension
            // other than exactly ".log", including none, selects XmlWriterTraceListener.
            switch (Path.GetExtension(fileName)) {
                case ".log":
                    rc = new DelimitedListTraceListener(fileName);
                    break;
                case ".xml":
                case ".logx":
                default:
                    rc = new XmlWriterTraceListener(fileName);
                    break;
            }
            return rc;
        }

        #endregion

        #region --- Formatting helpers -------------------------------------------------------

        protected static string Format(Exception err, string format, params object[] args) {
            return Format(err, null, format, args);
        }

        protected static string Format(Exception err, Stopwatch timer, string format, params object[] args) {
            // Capacity is the format length plus 256 as headroom for arguments and a timer prefix;
            // a null format starts at 256.
            StringBuilder message = new StringBuilder((format != null ? format.Length : 0) + 256);

            if (timer != null) {
                message.AppendFormat("Elapsed {0}: ", timer.Elapsed);
            }

            // A null or empty format adds no text, so Error(err) yields just err.ToString()
            // without a leading line break.
            if (!string.IsNullOrEmpty(format)) {
                // Without arguments the format is appended verbatim, so braces in a plain message
                // do not raise a FormatException.
                if (args != null && args.Length > 0) {
                    message.AppendFormat(null, format, args);
                } else {
                    message.Append(format);
                }
            }

            if (err != null) {
                // The exception text starts on a new line only when there is text before it.
                if (message.Length > 0) {
                    message.Append("\r\n");
                }
                message.Append(err.ToString());
            }

            return message.ToString();
        }

        public static string Join(string separator, IEnumerable value) {

            if (value == null)
                return String.Empty;

            // String arrays and List<string> are joined as they are; any other sequence has each
            // item passed through Convert.ToString.
            string[] items = value as string[];

            if (items == null) {
                List<string> collection = value as List<string>;
                if (collection != null) {
                    items = collection.ToArray();
                } else {
                    collection = new List<string>();

                    foreach (object o in value) {
                        collection.Add(Convert.ToString(o));
                    }

                    items = collection.ToArray();
                }
            }

            return String.Join(separator, items);
        }

        #endregion

        #region --- Specialized forms for TraceEvent -----------------------------------------

        public static void Verbose(string format, params object[] args) {
            TraceEvent(TraceEventType.Verbose, 0, null, format, args);
        }

        public static void Verbose(Stopwatch timer, string format, params object[] args) {
            TraceEvent(TraceEventType.Verbose, 0, null, timer, format, args);
        }

        public static void Information(string format, params object[] args) {
            TraceEvent(TraceEventType.Information, 0, null, format, args);
        }

        public static void Information(Stopwatch timer, string format, params object[] args) {
            TraceEvent(TraceEventType.Information, 0, null, timer, format, args);
        }

        public static void Warning(string format, params object[] args) {
            TraceEvent(TraceEventType.Warning, 0, null, format, args);
        }

        public static void Error(Exception err) {
            TraceEvent(TraceEventType.Error, 0, err, null);
        }

        public static void Error(Exception err, string format, params object[] args) {
            TraceEvent(TraceEventType.Error, 0, err, format, args);
        }

        public static void Start(string format, params object[] args) {
            TraceEvent(TraceEventType.Start, 0, null, format, args);
        }

        public static void Stop(string format, params object[] args) {
            TraceEvent(TraceEventType.Stop, 0, null, format, args);
        }

        #endregion

        #region --- CodeContract -------------------------------------------------------------

        #region --- Dialog UI - legacy support -----------------------------------------------

        // Default is false - and true will throw
        public static bool IsAssertUIEnabled {
            get {
                // The getter is fixed at false, so the key-state check and the reset in Fail never
                // run.
                return false;
            }
            set {
                if (value)
                    throw new ArgumentException();
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public static void Assert(bool condition, string format, params object[] args) {
            if (!condition)
                Fail(format, args);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public static void Fail(string format, params object[] args) {
            Fail(null, format, args);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public static void Fail(Exception err) {
            Fail(err, null);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public static void Fail(Exception err, string format, params object[] args) {

            string message = Format(err, format, args);
            // Failures are only traced at Error level; nothing is thrown and no dialog is shown.
            Error(null, message);

            // Show User Interface?
            if (IsAssertUIEnabled && 0 > GetKeyState(0x10)) {
                IsAssertUIEnabled = false;
            }
        }

        #endregion

        #region --- Assertions

        [System.Diagnostics.DebuggerNonUserCode]
        public static void AssertAreEqual(int expected, int actual, string format, params object[] args) {

            if (expected != actual) {
                StringBuilder msg = new StringBuilder();

                // The output puts actual first, so expected 3 and actual 5 gives "5 != 3".
                msg.AppendFormat("{1} != {0}", expected, actual);
                if (!string.IsNullOrEmpty(format)) {
                    msg.Append(": ");
                    // The caller's format is applied only when it is non-empty, and its arguments
                    // are used for it alone.
                    msg.AppendFormat(format, args);
                }
                Fail(msg.ToString());
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public static void ValidateArgumentIsNotNull(object arg, string paramName) {
            if (arg == null) {
                Fail("{0} is null", paramName);
                throw new ArgumentNullException(paramName);
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public static void ValidateArgumentIsNotNullNorEmpty(string arg, string paramName) {
            if (string.IsNullOrEmpty(arg)) {
                // An empty string is reported, and thrown, as an ArgumentNullException just like
                // null.
                Fail("{0} is null", paramName);
                throw new ArgumentNullException(paramName);
            }
        }

        #endregion

        #endregion 

        #region --- Termination --------------------------------------------------------------

        /// <summary>
        /// Forces a collection of all memory generations that may have died in order to trigger the
        /// pending finalization step. It does not keep objects that would have died if we ran any
        /// GC again.
        /// </summary>
        /// <returns>A string describing the gc memory/timing</returns>
        public static string ForceGCCollect() {

            long working1 = Environment.WorkingSet;
            long total1 = GC.GetTotalMemory(false);
            Stopwatch timer = Stopwatch.StartNew();

            // The magic incantation
            GC.Collect();
            // Finalizers run only after the first collection; the second collection then reclaims
            // the objects those finalizers released.
            GC.WaitForPendingFinalizers();
            GC.Collect();

            timer.Stop();
            long workingset2 = Environment.WorkingSet;
            long totalmemory2 = GC.GetTotalMemory(false);

            // The figures before the arrow are before the collection and those after are after,
            // each pair given as working set followed by managed heap size.
            string message = string.Format("GC.Collect() done in {0}: WorkingSet={1:#,0}/TotalMemory={2:#,0}->{3:#,0}/{4:#,0}",
                                            timer.Elapsed,
                                            working1,
                                            total1,
                                            workingset2,
                                            totalmemory2
                );
            Verbose(message);
            return message;
        }

        #endregion
    }
}
