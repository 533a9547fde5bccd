/*
 * Tests for the shared library helpers. They cover a file stream whose writes reach the target
 * only on Commit, and the logging type that each assembly carries and that is reached by
 * reflection. They also cover splitting URI queries, loading resources that sit beside a type,
 * posting async events through a SynchronizationContext, and building file-dialog filters. Each
 * test stands alone. The only shared pieces are the Pdml temp-path helper and QueuedContext, which
 * holds posted callbacks until the test runs them itself.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Solveto.Drawing.Imaging;
using Solveto.IO;
using Solveto.Threading;
using Solveto.Win32;
using Xunit;

namespace Solveto.Tests
{
	public class LibraryTests
	{
		/// <summary>
		/// Turns each Post into a queued action instead of running it, so a test can check that
		/// nothing ran before it drains Posted by hand.
		/// </summary>
		class QueuedContext : SynchronizationContext
		{
			public readonly Queue<Action> Posted = new Queue<Action>();

			public override void Post(SendOrPostCallback d, object state)
			{
				// Binding state into the closure lets the queue hold parameterless actions that
				// can be invoked as they are.
				Posted.Enqueue(() => d(state));
			}
		}

		[Fact]
		public void TransactionalFileStreamReplacesTheFileOnlyOnCommit()
		{
			FileInfo file = new FileInfo(Pdml.TempPath(".xml"));
			File.WriteAllText(file.FullName, "old");
			// Disposing without Commit discards the write: the target keeps "old" and no .tmp side
			// file is left beside it.
			using (TransactionalFileStream stream = new TransactionalFileStream(file))
				stream.Write(Encoding.ASCII.GetBytes("new"), 0, 3);
			Assert.Equal("old", File.ReadAllText(file.FullName));
			Assert.False(File.Exists(Path.ChangeExtension(file.FullName, ".tmp")));

			using (TransactionalFileStream stream = new TransactionalFileStream(file))
			{
				stream.Write(Encoding.ASCII.GetBytes("new"), 0, 3);
				// After Commit the stream is closed, so reading Length throws
				// ObjectDisposedException even inside the using block.
				stream.Commit();
				Assert.Throws<ObjectDisposedException>(() => stream.Length);
			}
			Assert.Equal("new", File.ReadAllText(file.FullName));

			// A target that already ends in .tmp keeps its content until the commit.
			FileInfo tmp = new FileInfo(Path.ChangeExtension(file.FullName, ".tmp"));
			File.WriteAllText(tmp.FullName, "old");
			// Here the side file and the target could share a path, which is why the target is
			// checked for "old" after a dispose without Commit.
			using (TransactionalFileStream stream = new TransactionalFileStream(tmp))
				stream.Write(Encoding.ASCII.GetBytes("new"), 0, 3);
			Assert.Equal("old", File.ReadAllText(tmp.FullName));
		}

		[Fact]
		public void EachPartLogsAFailureWhoseTextHoldsBraces()
		{
			// Each of the three assemblies has its own Logging type, so the lookup is done inside
			// each assembly and the check runs once per assembly.
			foreach (Assembly part in new[] { typeof(Net.Packets.UI.WinForms.PacketForm).Assembly, typeof(TransactionalFileStream).Assembly, typeof(Net.Packets.Packet).Assembly })
			{
				Type logging = part.GetType("Solveto.Logging");
				StringWriter log = new StringWriter();
				TraceListener listener = new TextWriterTraceListener(log);
				logging.GetMethod("AddTraceListener").Invoke(null, new object[] { listener });
				// The argument itself holds braces. The expected "{x} failed" shows the argument
				// is substituted once and its text is not formatted again.
				logging.GetMethod("Fail", new[] { typeof(string), typeof(object[]) }).Invoke(null, new object[] { "{0} failed", new object[] { "{x}" } });
				// The listener is removed so it doesn't keep collecting trace output from later
				// tests.
				logging.GetMethod("RemoveTraceListener").Invoke(null, new object[] { listener });
				Assert.Contains("{x} failed", log.ToString());
			}
		}

		[Fact]
		public void UriQueryCollectionSplitsSegmentsAndNamesFromValues()
		{
			// The empty segment between "&&" is dropped, and a segment without "=" is kept whole.
			Assert.Equal(new[] { "a=1", "b" }, UriQueryCollection.Split(new Uri("http://127.0.0.1/x?a=1&&b")));
			string value;
			// Only the first "=" splits: the name is "a" and the rest, "1=2", becomes the value.
			Assert.Equal("a", UriQueryCollection.SplitNameAndValue("a=1=2", out value));
			Assert.Equal("1=2", value);
			// A segment with no "=" gives an empty value, not null.
			Assert.Equal("b", UriQueryCollection.SplitNameAndValue("b", out value));
			Assert.Equal("", value);
			// A segment that still holds "&" is rejected, so callers must split the query into
			// segments first.
			Assert.Throws<ArgumentException>(() => UriQueryCollection.SplitNameAndValue("a=1&b=2", out value));
		}

		[Fact]
		public void ResourceLoaderReadsResourcesBesideAType()
		{
			// The resource path is resolved relative to the given type. The last argument chooses
			// whether a missing resource throws.
			Assert.Equal("embedded resource", Encoding.UTF8.GetString(ResourceLoader.GetBuffer(typeof(LibraryTests), "Data/Embedded.txt", true)).Trim());
			// With false a missing resource gives null; with true the same lookup throws
			// FileNotFoundException.
			Assert.Null(ResourceLoader.OpenStream(typeof(LibraryTests), "Data/Missing.txt", false));
			Assert.Throws<FileNotFoundException>(() => ResourceLoader.OpenStream(typeof(LibraryTests), "Data/Missing.txt", true));
		}

		[Fact]
		public void AsyncEventsAndActionsRunOnlyWhenTheContextRunsThem()
		{
			QueuedContext context = new QueuedContext();
			int fired = 0;
			// Both calls only post to the context, so fired stays 0 until the queue is drained.
			AsyncEvent.FireAsync((s, e) => fired++, context, this, EventArgs.Empty);
			AsyncAction<int>.FireAsync(context, n => fired += n, 10);
			Assert.Equal(0, fired);
			// Draining runs the event (+1) and the action (+10), giving 11.
			while (context.Posted.Count > 0)
				context.Posted.Dequeue()();
			Assert.Equal(11, fired);
			// A null sender is rejected at the call itself, before anything is posted.
			Assert.Throws<ArgumentNullException>(() => AsyncEvent.FireAsync((s, e) => fired++, context, null, EventArgs.Empty));
		}

		[Fact]
		public void FileDialogFiltersPairNamesWithPatterns()
		{
			string[] images = ImageUtilities.GetSaveFileDialogFilter(true).Split('|');
			// The filter alternates display names and patterns, so splitting on "|" always gives
			// an even count.
			Assert.Equal(0, images.Length % 2);
			Assert.Contains("*.PNG", images);
			// The last pair is the WMF/EMF entry, with its patterns repeated inside the display
			// name.
			Assert.Equal(new[] { "WMF (*.WMF;*.EMF)", "*.WMF;*.EMF" }, images.Skip(images.Length - 2));

			StringBuilder extensions = new StringBuilder("*.pdml");
			// Extensions registered for the shell file type are appended after the seed pattern,
			// joined with ";". The test expects that type to list *.pcap.
			ShellFileType.GetFileExtensions(extensions, "ethereal-file");
			Assert.Contains("*.pcap", extensions.ToString().Split(';'));
			StringBuilder filter = new StringBuilder();
			ShellFileType.AppendFileDialogFilter(filter, "Capture files", "*.pdml;*.pcap");
			// Each append adds a "name (patterns)|patterns" pair and puts "|" between pairs, which
			// gives the exact string below.
			ShellFileType.AppendFileDialogFilterAllFiles(filter);
			Assert.Equal("Capture files (*.pdml;*.pcap)|*.pdml;*.pcap|All files (*.*)|*.*", filter.ToString());
		}
	}
}
