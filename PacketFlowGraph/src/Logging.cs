/*
 * Writes the program's diagnostics through one TraceSource created in the static constructor and
 * named after the executing assembly. The public Verbose, Information, Warning, Error, Start and
 * Stop helpers, and the Assert, Fail and ValidateArgument checks, all end in the guarded
 * TraceEvent overloads. Those overloads drop the event when no source exists and swallow listener
 * exceptions. Format builds one string from an optional elapsed time, a message and an exception.
 * Callers attach output with AddTraceListener, for example a listener from
 * CreateFileTraceListener; the source starts with whatever listeners the runtime gives it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Solveto
{
	internal class Logging
	{
		/// <summary>
		/// Assigned once in the static constructor; Enabled and every TraceEvent overload read it.
		/// </summary>
		protected static TraceSource _TraceSource;

		/// <summary>
		/// The source is named after the executing assembly, falling back to "Solveto" when the
		/// assembly name cannot be read.
		/// </summary>
		static Logging()
		{
			//
			// Create a TraceSource named after the executing assembly.
			//
			string assemblyName = "Solveto";
			AssemblyName assemblyInfo = null;
			// Falls back to "Solveto" if either the assembly or its name is null.
			Assembly a = Assembly.GetExecutingAssembly();
			if (a != null) {
				assemblyInfo = a.GetName();
				if (assemblyInfo != null) {
					assemblyName = assemblyInfo.Name;
				}
			}
			SourceLevels filter = SourceLevels.All; // cause trace sources to be emitted, since we usually won't configure such a source in our .config file
			_TraceSource = new TraceSource(assemblyName, filter);
			// The startup message is logged only when the assembly name was read.
			if (assemblyInfo != null) {
				Verbose("Logging starts for {0} at {1}", assemblyInfo.FullName, assemblyInfo.CodeBase);
			}
		}

		public static bool Enabled {
			get {
				TraceSource traceSource = _TraceSource;
				// Reports whether the static constructor has assigned the source.
				return traceSource != null;
			}
		}

		/// <summary>
		/// Passes the message through as plain text with no format pass, so braces in it are
		/// written literally.
		/// </summary>
		protected static void TraceEvent(TraceEventType eventType, int id, string message) {
			if (!Enabled) {
				return;
			}
			try {
				_TraceSource.TraceEvent(eventType, id, message);
			}
			catch (Exception)
			{
				// TraceEvent implementation throws an exception if a listener filters events incorrectly, or it has a problem writing to the log

				// Logging failure is never fatal, so the exception is ignored.
			}
		}

		/// <summary>
		/// Unlike the message-only overload, this one lets the TraceSource apply format to args.
		/// </summary>
		public static void TraceEvent(TraceEventType eventType, int id, string format, params object[] args) {
			if (!Enabled) {
				return;
			}
			try {
				_TraceSource.TraceEvent(eventType, id, format, args);
			}
			catch (Exception) {
				// TraceEvent implementation throws an exception if a listener filters events incorrectly, or it has a problem writing to the log

				// Logging failure is never fatal, so the exception is ignored.
			}
		}

		/// <summary>
		/// Only an exception or a timer forces formatting here; otherwise format and args go
		/// straight to the TraceSource, and a format without args goes as the message itself, as
		/// Format appends it. Enabled is checked before Format so a disabled source costs no string
		/// building.
		/// </summary>
		protected static void TraceEvent(TraceEventType eventType, int id, Exception err, Stopwatch timer, string format, params object[] args) {
			if ((err == null) && (timer == null)) {
				if ((args == null) || (args.Length == 0)) {
					TraceEvent(eventType, id, format);
				}
				else {
					TraceEvent(eventType, id, format, args);
				}
				return;
			}
			if (!Enabled) {
				return;
			}
			string s = Format(err, timer, format, args);
			TraceEvent(eventType, id, s);
		}

		/// <summary>
		/// Forwards with no timer, so only a non-null exception forces the early Format path.
		/// </summary>
		protected static void TraceEvent(TraceEventType eventType, int id, Exception err, string format, params object[] args) {
			TraceEvent(eventType, id, err, (Stopwatch)null, format, args);
		}

		#region TraceSource.Listeners helper methods

		public static void AddTraceListener(TraceListener listener) {
			TraceSource traceSource = _TraceSource;
			// The static constructor always assigns the source before this runs.
			traceSource.Listeners.Add(listener);
		}

		public static void RemoveTraceListener(TraceListener listener) {
			TraceSource traceSource = _TraceSource;
			traceSource.Listeners.Remove(listener);
		}

		#endregion

		#region Listener factories

		public static TraceListener CreateFileTraceListener(string fileName) {
			TraceListener listener;
			// ".log" gives a delimited-text listener; ".logx", ".xml" and any other extension give
			// an XML listener.
			switch (Path.GetExtension(fileName)) {
				case ".logx":
				case ".xml":
					listener = new XmlWriterTraceListener(fileName);
					break;
				case ".log":
					listener = new DelimitedListTraceListener(fileName);
					break;
				default:
					listener = new XmlWriterTraceListener(fileName);
					break;
			}
			return listener;
		}

		#endregion

		#region Formatting helpers

		protected static string Format(Exception err, string format, params object[] args) {
			return Format(err, null, format, args);
		}

		protected static string Format(Exception err, Stopwatch timer, string format, params object[] args) {
			// Capacity is the format length plus 256, leaving room for the timer prefix and
			// exception text.
			StringBuilder sb = new StringBuilder((format != null ? format.Length : 0) + 256);
			if (timer != null) {
				// With a 1.5-second timer, format "Loaded {0}" and args {3}, the result is
				// "Elapsed 00:00:01.5000000: Loaded 3".
				sb.AppendFormat("Elapsed {0}: ", timer.Elapsed);
			}
			if (!String.IsNullOrEmpty(format)) {
				if ((args != null) && (0 < args.Length)) {
					sb.AppendFormat(null, format, args);
				}
				else {
					sb.Append(format);
				}
			}
			if (err != null) {
				if (sb.Length > 0) {
					// The exception text goes on its own line only when a prefix or message came
					// before it.
					sb.Append("\r\n");
				}
				sb.Append(err.ToString());
			}
			return sb.ToString();
		}

		/// <summary>
		/// A null sequence gives an empty string. Element nulls stay null, and String.Join writes
		/// them as empty.
		/// </summary>
		public static string Join(string separator, IEnumerable value) {
			if (value == null) {
				return String.Empty;
			}
			// A string array is used as is and a List<string> is copied. Any other sequence is
			// converted element by element with ToString.
			string[] a = value as string[];
			if (a == null) {
				List<string> ls = value as List<string>;
				if (ls != null) {
					a = ls.ToArray();
				}
				else {
					ls = new List<string>();
					foreach (object v in value) {
						ls.Add(v == null ? null : v.ToString());
					}
					a = ls.ToArray();
				}
			}
			return String.Join(separator, a);
		}

		#endregion

		#region TraceEvent convenience methods with Trace*.LogLevel predetermined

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
			// The format is null, so the log text is just the exception.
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

		#region Debug.Assert replacements

		[DllImport("user32.dll")]
		static extern short GetKeyState(int nVirtKey);

		public static bool IsAssertUIEnabled {
			get {
				return false;
			}
			set {
				if (value) {
					// Only false can be assigned; true throws ArgumentException.
					throw new ArgumentException();
				}
			}
		}

		[DebuggerNonUserCode]
		public static void Assert(bool condition, string format, params object[] args) {
			if (condition) {
				return;
			}
			Fail(format, args);
		}

		[DebuggerNonUserCode]
		public static void Fail(string format, params object[] args) {
			Fail(null, format, args);
		}

		[DebuggerNonUserCode]
		public static void Fail(Exception err) {
			Fail(err, null, null);
		}

		[DebuggerNonUserCode]
		public static void Fail(Exception err, string format, params object[] args) {
			// Fail only logs at Error level and returns. The formatted text goes to Error as a
			// format with no args, so it is written without a second format pass.
			string s = Format(err, format, args);
			Error(null, s);
			if (IsAssertUIEnabled) {
				if (GetKeyState(0x10) < 0) {
					// SHIFT+Assert turns off the assert UI
					IsAssertUIEnabled = false;
				}
			}
		}

		[DebuggerNonUserCode]
		public static void AssertAreEqual(int expected, int actual, string format, params object[] args) {
			// Writes the actual value first. Expected 3 and actual 5 give "5 != 3".
			if (expected != actual) {
				StringBuilder sb = new StringBuilder();
				sb.AppendFormat(null, "{1} != {0}", expected, actual);
				if (!String.IsNullOrEmpty(format)) {
					sb.Append(": ");
					sb.AppendFormat(null, format, args);
				}
				// Goes to Fail as a format without args, so braces in the built text are not read
				// as placeholders.
				Fail(sb.ToString());
			}
		}

		#endregion
		#region Additional Assert* and ValidateArgument* methods

		[DebuggerNonUserCode]
		public static void ValidateArgumentIsNotNull(object arg, string paramName) {
			if (arg == null) {
				Logging.Fail("{0} is null", paramName);
				throw new ArgumentNullException(paramName);
			}
		}

		[DebuggerNonUserCode]
		public static void ValidateArgumentIsNotNullNorEmpty(string arg, string paramName) {
			// An empty string is treated like null and also throws ArgumentNullException.
			if (String.IsNullOrEmpty(arg)) {
				Logging.Fail("{0} is null", paramName);
				throw new ArgumentNullException(paramName);
			}
		}

		#endregion

		#region GC.Collect helper

		public static string ForceGCCollect() {
			long workingSetBefore = System.Environment.WorkingSet;
			long totalMemoryBefore = GC.GetTotalMemory(false);
			var timer = Stopwatch.StartNew();
			// Finalizers run between the two collections, so the second collection can free
			// objects that were only reachable from finalizers.
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();
			timer.Stop();
			long workingSetAfter = System.Environment.WorkingSet;
			long totalMemoryAfter = GC.GetTotalMemory(false);
			// Gives working set before, total memory before, then working set after, total memory
			// after, with thousands separators.
			string s = string.Format("GC.Collect() done in {0}: WorkingSet={1:#,0}/TotalMemory={2:#,0}->{3:#,0}/{4:#,0}", timer.Elapsed, workingSetBefore, totalMemoryBefore, workingSetAfter, totalMemoryAfter);
			// The text has no args, so it is logged as-is even if it contains braces.
			Verbose(s);
			return s;
		}

		#endregion
	}
}
