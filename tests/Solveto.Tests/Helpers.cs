using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Solveto.Net.Packets;
using Solveto.Net.Packets.UI;
using Solveto.Net.Packets.UI.WinForms;

namespace Solveto.Tests
{
	/// <summary>
	/// Builds PDML as the capture tool writes it: each packet has a timestamp, ip, udp and one
	/// last protocol, whose text becomes the packet's label.
	/// </summary>
	static class Pdml
	{
		public const string A = "10.0.0.1", B = "10.0.0.2", C = "10.0.0.3";

		public static string Udp(double seconds, string src, int srcPort, string dst, int dstPort, string proto, string text)
		{
			return "<packet><proto name=\"geninfo\"><field name=\"timestamp\" value=\"" + (1700000000 + seconds).ToString(System.Globalization.CultureInfo.InvariantCulture) + "\"/></proto>"
				+ "<proto name=\"ip\" showname=\"IP\"><field name=\"ip.src\" show=\"" + src + "\"/><field name=\"ip.dst\" show=\"" + dst + "\"/></proto>"
				+ "<proto name=\"udp\" showname=\"UDP\"><field name=\"udp.srcport\" show=\"" + srcPort + "\"/><field name=\"udp.dstport\" show=\"" + dstPort + "\"/></proto>"
				+ "<proto name=\"" + proto + "\" showname=\"" + text + "\"/></packet>";
		}

		/// <summary>
		/// A asks B, B answers, A pings C from another port.
		/// </summary>
		public static readonly string[] ThreeHosts = {
			Udp(0, A, 5000, B, 53, "dns", "Query"),
			Udp(1.25, B, 53, A, 5000, "dns", "Answer"),
			Udp(2.5, A, 5001, C, 7, "data", "Ping"),
		};

		/// <summary>
		/// count packets from A to B labelled "Query 0", "Query 1" and so on.
		/// </summary>
		public static PacketDocument Queries(int count)
		{
			return Load(Enumerable.Range(0, count).Select(i => Udp(i, A, 5000, B, 53, "dns", "Query " + i)).ToArray());
		}

		public static string TempPath(string extension)
		{
			return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
		}

		public static string Text(params string[] packets)
		{
			return "<?xml version=\"1.0\"?><pdml>" + string.Concat(packets) + "</pdml>";
		}

		public static PacketDocument Load(params string[] packets)
		{
			PacketDocument doc = new PacketDocument();
			new PdmlPacketReader().Load(doc.Packets, new StringReader(Text(packets)));
			return doc;
		}

		public static FileInfo Write(params string[] packets)
		{
			FileInfo file = new FileInfo(TempPath(".pdml"));
			File.WriteAllText(file.FullName, Text(packets), Encoding.UTF8);
			return file;
		}
	}

	/// <summary>
	/// Drives the main window under the test host: private members by name, and modal windows
	/// answered by a timer while the call that opened them waits.
	/// </summary>
	static class UI
	{
		const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

		public static T Field<T>(object o, string name)
		{
			return (T)o.GetType().GetField(name, Private).GetValue(o);
		}

		public static void SetField(object o, string name, object value)
		{
			o.GetType().GetField(name, Private).SetValue(o, value);
		}

		public static void Call(object o, string name, params object[] args)
		{
			try
			{
				o.GetType().GetMethod(name, Private).Invoke(o, args);
			}
			catch (TargetInvocationException ex)
			{
				throw ex.InnerException;
			}
		}

		/// <summary>
		/// Creates the main window as ApplicationHelper.Run does and shows it. The test host's own
		/// arguments are no file, so the file OnLoad took from them is dropped.
		/// </summary>
		public static PacketForm ShowMainWindow()
		{
			PacketForm form = (PacketForm)Activator.CreateInstance(typeof(PacketForm));
			form.Show();
			SetField(form, "_DelayedOpenFile", null);
			Idle();
			return form;
		}

		public static void Idle()
		{
			Application.DoEvents();
			Application.RaiseIdle(EventArgs.Empty);
		}

		public static ToolStripMenuItem Menu(Form form, string menu, string item = null)
		{
			ToolStripMenuItem m = form.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(i => i.Text.Replace("&", "") == menu);
			return item == null ? m : m.DropDownItems.OfType<ToolStripMenuItem>().First(i => i.Text.Replace("&", "").StartsWith(item));
		}

		public static PacketDataGridView Grid(PacketForm form)
		{
			return Field<PacketDataGridView>(form, "_PacketDataGridView");
		}

		public static TreeView Tree(PacketForm form)
		{
			return Field<PacketPropertyControl>(form, "_PropertyControl").Controls.OfType<TreeView>().Single();
		}

		/// <summary>
		/// Runs action; each modal window it opens is recorded by type name and given to answer,
		/// and closed when answer doesn't deal with it.
		/// </summary>
		public static List<string> Answering(Action action, Func<Form, bool> answer = null)
		{
			List<string> seen = new List<string>();
			HashSet<Form> handled = new HashSet<Form>();
			using (Timer timer = new Timer { Interval = 50 })
			{
				timer.Tick += delegate
				{
					foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && handled.Add(f)).ToArray())
					{
						seen.Add(f.GetType().Name);
						if (answer == null || !answer(f))
							f.Close();
					}
				};
				timer.Start();
				action();
			}
			return seen;
		}

		public static bool Ok(Form form)
		{
			form.DialogResult = DialogResult.OK;
			return true;
		}

		/// <summary>
		/// Answers Mono's file dialog as a user does: types the path and presses Open or Save.
		/// Any other window is left unanswered.
		/// </summary>
		public static bool Choose(Form form, FileDialog dialog, string path)
		{
			if (form != typeof(CommonDialog).GetField("form", Private).GetValue(dialog))
				return false;
			((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Private).GetValue(dialog)).Text = path;
			typeof(FileDialog).GetMethod("OnClickOpenSaveButton", Private).Invoke(dialog, new object[] { null, EventArgs.Empty });
			return true;
		}
	}
}
