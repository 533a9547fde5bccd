/*
 * UI tests that drive the main packet window through its menus, private fields and protected
 * handlers. The UI helper shows the window, runs idle work, finds menu items and answers modal
 * dialogs; the Pdml helper supplies sample capture data. The three-host sample holds three
 * packets, a query, an answer and a ping, which most tests check by their labels. The status text
 * and the segment tree update only after the form's idle work runs, so tests call UI.Idle before
 * asserting on them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Solveto.Net.Packets;
using Solveto.Net.Packets.UI;
using Solveto.Net.Packets.UI.WinForms;
using Xunit;

namespace Solveto.Tests
{
	public class MainWindowTests
	{
		static string[] Labels(PacketDocument doc)
		{
			// Gives each packet's display text in document order. The text changes with which
			// segments are visible, so tests compare it before and after switching segments.
			return doc.Packets.Select(p => doc.GetDisplayText(p)).ToArray();
		}

		[Fact]
		public void MainWindowHoldsItsMenusAndCountsAllAndVisiblePackets()
		{
			using (PacketForm form = UI.ShowMainWindow())
			{
				// Ampersands are stripped so the comparison ignores access-key markers in the
				// captions.
				Assert.Equal(new[] { "File", "Edit", "View", "Help" }, form.MainMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text.Replace("&", "")));

				// Reading the written capture adds three packets, and hiding the "data" segment
				// leaves two of them shown, as the status label reports once idle work has run.
				form.PacketDocument.Packets.Read(Pdml.Write(Pdml.ThreeHosts));
				form.PacketDocument.SetSegmentVisible("data", false);
				UI.Idle();
				Assert.Equal("3 packets, 2 shown", UI.Field<ToolStripStatusLabel>(form, "_StatusLabel").Text);
			}
		}

		[Fact]
		public void SavedDocumentOpensWithItsPacketsSegmentsAndViewSettings()
		{
			string path = Pdml.TempPath(PacketDocument.DefaultFileExtension);
			using (PacketForm form = UI.ShowMainWindow())
			{
				// Non-default view settings and a visible "udp" segment are set so the round trip
				// can show they are stored with the packets.
				form.PacketDocument = Pdml.Load(Pdml.ThreeHosts);
				form.PacketDocument.IsTimeRelative = true;
				form.PacketDocument.IsEndPointGroupByPort = true;
				form.PacketDocument.SetSegmentVisible("udp", true);

				// A document without a file name is saved through Save As.
				UI.Answering(() => UI.Menu(form, "File", "Save").PerformClick(), f => UI.Choose(f, UI.Field<SaveFileDialog>(form, "_SaveFileDialog"), path));
				UI.Menu(form, "File", "New").PerformClick();
				Assert.Empty(form.PacketDocument.Packets);

				UI.Answering(() => UI.Menu(form, "File", "Open").PerformClick(), f => UI.Choose(f, UI.Field<OpenFileDialog>(form, "_OpenFileDialog"), path));
				PacketDocument doc = form.PacketDocument;
				// Each label starts with "UDP" because the udp segment's visibility was saved and
				// restored too.
				Assert.Equal(new[] { "UDP\r\nQuery", "UDP\r\nAnswer", "UDP\r\nPing" }, Labels(doc));
				Assert.True(doc.IsTimeRelative);
				Assert.True(doc.IsEndPointGroupByPort);

				// Save writes back to the file that was opened, with no dialog.
				doc.Packets.RemoveAt(0);
				// UI.Answering returns the dialogs that appeared; an empty result shows Save used
				// the open file's path without asking.
				Assert.Empty(UI.Answering(() => UI.Menu(form, "File", "Save").PerformClick()));
				// Reading the file back directly confirms the removal reached disk, leaving 2
				// packets.
				Assert.Equal(2, PacketDocument.ReadFrom(new FileInfo(path)).Packets.Count);
			}

			// A file that holds anything else is refused before it is built.
			using (FileStream stream = File.Create(path))
				new BinaryFormatter().Serialize(stream, new List<string> { "x" });
			Assert.Throws<SerializationException>(() => PacketDocument.ReadFrom(new FileInfo(path)));
		}

		/// <summary>
		/// What OnLoad does with a file named on the command line.
		/// </summary>
		static void OpenAfterLoading(PacketForm form, FileInfo file)
		{
			// The form opens the file on its next idle pass, so the caller must run UI.Idle before
			// checking the packets.
			UI.SetField(form, "_DelayedOpenFile", file);
			UI.Call(form, "EnableIdleProcessing", true);
		}

		[Fact]
		public void FileNamedOnTheCommandLineOpensAfterLoadingAndAnUnreadableOneShowsTheError()
		{
			string path = Pdml.TempPath(PacketDocument.DefaultFileExtension);
			Pdml.Load(Pdml.ThreeHosts).WriteTo(new FileInfo(path));
			using (PacketForm form = UI.ShowMainWindow())
			{
				OpenAfterLoading(form, new FileInfo(path));
				UI.Idle();
				Assert.Equal(3, form.PacketDocument.Packets.Count);
			}

			// This form is not in a using block because the test expects it to dispose of itself
			// after showing the error.
			PacketForm failing = UI.ShowMainWindow();
			// A written PDML capture is not a saved document, so the delayed open fails. The only
			// dialog is the error message, and the form then closes.
			OpenAfterLoading(failing, Pdml.Write(Pdml.ThreeHosts));
			Assert.Equal(new[] { "MessageBoxForm" }, UI.Answering(UI.Idle));
			Assert.True(failing.IsDisposed);
		}

		[Fact]
		public void EditImportsDeletesAndSelects()
		{
			using (PacketForm form = UI.ShowMainWindow())
			{
				FileInfo file = Pdml.Write(Pdml.ThreeHosts);
				// Import adds the packets of a capture file. No segment is visible yet, so the
				// labels carry no segment prefix.
				UI.Answering(() => UI.Menu(form, "Edit", "Import").PerformClick(), f => UI.Choose(f, UI.Field<OpenFileDialog>(form, "_ImportFileDialog"), file.FullName));
				PacketDocument doc = form.PacketDocument;
				Assert.Equal(new[] { "Query", "Answer", "Ping" }, Labels(doc));

				PacketDataGridView grid = UI.Grid(form);
				UI.Menu(form, "Edit", "Select All").PerformClick();
				Assert.Equal(3, grid.SelectedRows.Count);

				grid.ClearSelection();
				// Only row 1 (Answer) is selected, so Delete removes just that packet.
				grid.Rows[1].Selected = true;
				UI.Menu(form, "Edit", "Delete").PerformClick();
				Assert.Equal(new[] { "Query", "Ping" }, Labels(doc));

				doc.SetSegmentVisible("data", false);
				// With "data" hidden, Ping is the hidden packet here, and Delete All Hidden
				// removes it, leaving only Query.
				UI.Menu(form, "Edit", "Delete All Hidden").PerformClick();
				Assert.Equal(new[] { "Query" }, Labels(doc));
			}
		}

		[Fact]
		public void ViewSwitchesRelativeTimeAndEndPointsByPort()
		{
			using (PacketForm form = UI.ShowMainWindow())
			{
				PacketDocument doc = Pdml.Load(Pdml.ThreeHosts);
				form.PacketDocument = doc;
				PacketDataGridView grid = UI.Grid(form);
				// Cell 0 first holds the packet's timestamp as a date value.
				Assert.Equal(doc.Packets[1].Timestamp, grid.Rows[1].Cells[0].Value);
				// Without port grouping, each of the three hosts gets one endpoint column.
				Assert.Equal(3, grid.PacketDocument.EndPoints.Count);

				UI.Menu(form, "View", "Relative Time").PerformClick();
				// Relative Time turns the cell into a double offset in seconds, 1.25 for the
				// second packet, compared to six decimal places.
				Assert.Equal(1.25, (double)grid.Rows[1].Cells[0].Value, 6);

				// Host A talks from two ports, so grouping by port gives it two columns.
				UI.Menu(form, "View", "Group Endpoints by Port").PerformClick();
				Assert.Equal(new[] { "10.0.0.1:5000", "10.0.0.1:5001", "10.0.0.2:53", "10.0.0.3:7" }, doc.EndPoints.Select(e => e.EndPoint.ToString()));
			}
		}

		[Fact]
		public void SegmentTreeShowsTheSelectedPacketsAndSwitchesTheirFields()
		{
			using (PacketForm form = UI.ShowMainWindow())
			{
				PacketDocument doc = Pdml.Load(Pdml.ThreeHosts);
				form.PacketDocument = doc;
				// All rows are selected and idle work is run so the tree is rebuilt for the
				// selected packets.
				UI.Grid(form).SelectAll();
				UI.Idle();

				TreeView tree = UI.Tree(form);
				Func<TreeNodeCollection, string[]> names = nodes => nodes.Cast<TreeNode>().Select(n => ((PacketUISegment)n.Tag).Name).ToArray();
				// Only the set of top-level segment names is checked, not their order.
				Assert.Equal(new[] { "data", "dns", "geninfo", "ip", "udp" }, names(tree.Nodes).OrderBy(n => n));
				TreeNode ip = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "IP");
				// A segment's child nodes are its fields, named with the segment prefix and kept
				// in packet order.
				Assert.Equal(new[] { "ip/ip.src", "ip/ip.dst" }, names(ip.Nodes));

				TreeNode udp = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "UDP");
				// Checking a segment node makes that segment visible, which adds its text as a
				// first line of every label; unchecking removes it again.
				Assert.False(udp.Checked);
				udp.Checked = true;
				Assert.Equal("UDP\r\nQuery", doc.GetDisplayText(doc.Packets[0]));
				udp.Checked = false;
				Assert.Equal("Query", doc.GetDisplayText(doc.Packets[0]));
			}
		}

		[Fact]
		public void SelectAllWithTheSegmentNameOrAlsoItsValue()
		{
			using (PacketForm form = UI.ShowMainWindow())
			{
				form.PacketDocument = Pdml.Load(Pdml.ThreeHosts);
				PacketDataGridView grid = UI.Grid(form);
				grid.Rows[0].Selected = true;
				UI.Idle();
				TreeView tree = UI.Tree(form);
				// The Query node supplies the segment name and value that appear in the Edit menu
				// captions used below.
				tree.SelectedNode = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "Query");

				// The Edit drop-down is shown before the lookups because the captions searched for
				// name the selected node's segment and value.
				UI.Menu(form, "Edit").ShowDropDown();
				UI.Menu(form, "Edit", "Select All with Name dns").PerformClick();
				// Matching on the name alone selects rows 0 and 1, which both carry dns; adding
				// the value keeps only row 0.
				Assert.Equal(new[] { 0, 1 }, grid.SelectedRowIndexes.OrderBy(i => i));
				UI.Menu(form, "Edit", "Select All with Name dns and Value Query").PerformClick();
				Assert.Equal(new[] { 0 }, grid.SelectedRowIndexes);
			}
		}

		static DragEventArgs Drag(string path)
		{
			// Builds a file-drop payload for the one path, allowing Copy and Move, with zero key
			// state and coordinates.
			return new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { path }), 0, 0, 0, DragDropEffects.Copy | DragDropEffects.Move, DragDropEffects.None);
		}

		[Fact]
		public void DroppedCaptureAddsItsPacketsAndDroppedDocumentReplacesTheDocument()
		{
			string saved = Pdml.TempPath(PacketDocument.DefaultFileExtension);
			// Saves a document that holds only the third sample packet, Ping.
			Pdml.Load(Pdml.ThreeHosts[2]).WriteTo(new FileInfo(saved));
			string capture = Pdml.Write(Pdml.ThreeHosts).FullName;
			using (PacketForm form = UI.ShowMainWindow())
			{
				DragEventArgs preview = Drag(capture);
				UI.Call(form, "OnDragEnter", preview);
				// Dragging a capture file over the form is offered as Copy.
				Assert.Equal(DragDropEffects.Copy, preview.Effect);

				// Dropping a capture file adds its packets to the current document.
				UI.Call(form, "OnDragDrop", Drag(capture));
				Assert.Equal(3, form.PacketDocument.Packets.Count);

				// Dropping a saved document replaces the current document instead of adding to it,
				// leaving only Ping.
				UI.Call(form, "OnDragDrop", Drag(saved));
				Assert.Equal(new[] { "Ping" }, Labels(form.PacketDocument));
			}
		}

		[Fact]
		public void FlowColumnSizesRowsAndHeaderWithTheRendererAndDrawsTheArrow()
		{
			using (PacketForm form = UI.ShowMainWindow())
			{
				PacketDocument doc = Pdml.Load(Pdml.ThreeHosts);
				form.PacketDocument = doc;
				PacketDataGridView grid = UI.Grid(form);
				DataGridViewPacketColumn column = grid.Columns.OfType<DataGridViewPacketColumn>().Single();
				using (Graphics g = grid.CreateGraphics())
				{
					// A zero height together with the Measure flag makes each render return the
					// size it needs at the column's width.
					Rectangle bounds = new Rectangle(0, 0, column.Width, 0);
					// Each row is exactly as tall as its measured flow graph; the header only has
					// to be at least as tall as its measurement.
					Assert.Equal(doc.RenderFlowGraph(g, 0, PacketRenderOptions.FlowGraph | PacketRenderOptions.EndPointGrids | PacketRenderOptions.Measure, bounds).Height, grid.Rows[0].Height);
					Assert.True(grid.ColumnHeadersHeight >= doc.RenderColumnHeader(g, PacketRenderOptions.ColumnHeader | PacketRenderOptions.Measure, bounds).Height);
				}

				// Row 2 goes from A (first column) to C (third column): its arrow line is dark all
				// the way between the two column centres.
				Rectangle cell = grid.GetCellDisplayRectangle(column.Index, 2, false);
				using (Bitmap bitmap = new Bitmap(grid.Width, grid.Height))
				{
					grid.DrawToBitmap(bitmap, new Rectangle(Point.Empty, grid.Size));
					// With three endpoint columns, A's centre sits at 1/6 and C's at 5/6 of the
					// cell width. For a 600-pixel cell that gives 100 and 500.
					int xA = cell.X + cell.Width / 6, xC = cell.X + cell.Width * 5 / 6;
					Assert.Contains(Enumerable.Range(cell.Top, cell.Height), y =>
						Enumerable.Range(xA + 2, xC - xA - 8).All(x => bitmap.GetPixel(x, y).GetBrightness() < 0.5f));
				}
			}
		}
	}
}
