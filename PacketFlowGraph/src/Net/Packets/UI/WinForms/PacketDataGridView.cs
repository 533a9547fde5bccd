/*
 * Shows a PacketDocument as a virtual-mode grid with one row per packet, a time column and a
 * flow-graph column. Assigning PacketDocument moves the change-event subscriptions from the old
 * document to the new one, then replays every handler so the grid catches up. Columns are created
 * lazily the first time end points change. Cell values are pulled on demand in OnCellValueNeeded
 * by row index, so row i must always stand for doc.Packets[i]. The selection and delete helpers
 * rely on that same mapping.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;

using Solveto;

namespace Solveto.Net.Packets.UI.WinForms
{
	public class PacketDataGridView : DataGridView
	{
		public PacketDataGridView()
			: base() {
		}

		#region Event handling

		protected override void Dispose(bool disposing) {
			// Clearing the document unsubscribes all four handlers, so the document's events no
			// longer refer to this grid.
			PacketDocument = null;
			base.Dispose(disposing);
		}

		private PacketDocument _PacketDocument;
		[DefaultValue(null)]
		public PacketDocument PacketDocument {
			get {
				return _PacketDocument;
			}
			set {
				PacketDocument oldDoc = _PacketDocument;
				// Reassigning the same document returns early, which keeps handlers from being
				// subscribed twice.
				if (value == oldDoc) {
					return;
				}

				AddHandlers(oldDoc, true);
				_PacketDocument = value;
				if (value != null) {
					AddHandlers(value, false);
					// On first assignment the time handler returns at once because no columns
					// exist yet. EnsureColumns, called from OnEndPointsChanged, then applies the
					// time format.
					OnDocumentTimeChanged(value, EventArgs.Empty);
					OnEndPointsChanged(value, EventArgs.Empty);
					OnPacketsChanged(value, Solveto.Collection.CollectionChangeEventArgs<Packet>.RefreshAll);
					OnDocumentSegmentVisibleChanged(value, EventArgs.Empty);
				}

			}
		}

		/// <summary>
		/// The remove flag picks unsubscribe or subscribe, so one method covers both halves of a
		/// document swap.
		/// </summary>
		private void AddHandlers(PacketDocument doc, bool remove) {
			if (doc == null) {
				return;
			}
			if (remove) {
				doc.EndPoints.Changed -= OnEndPointsChanged;
				doc.Packets.Changed -= OnPacketsChanged;
				doc.SegmentVisibleChanged -= OnDocumentSegmentVisibleChanged;
				doc.IsTimeRelativeChanged -= OnDocumentTimeChanged;
			}
			else {
				doc.EndPoints.Changed += OnEndPointsChanged;
				doc.Packets.Changed += OnPacketsChanged;
				doc.SegmentVisibleChanged += OnDocumentSegmentVisibleChanged;
				doc.IsTimeRelativeChanged += OnDocumentTimeChanged;
			}
		}

		#endregion Event handling actions

		private DataGridViewPacketColumn _FlowGraphColumn;
		private DataGridViewTextBoxColumn _TimeColumn;

		private void EnsureColumns() {
			// The flow-graph column serves as the marker that both columns already exist.
			if (_FlowGraphColumn != null) {
				return;
			}

			Logging.Verbose("Initializing columns");
			_TimeColumn = new DataGridViewTextBoxColumn();
			_TimeColumn.CellTemplate.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
			OnDocumentTimeChanged(this, EventArgs.Empty);
				
			_FlowGraphColumn = new DataGridViewPacketColumn();
			_FlowGraphColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

			this.Columns.AddRange(
				_TimeColumn,
				_FlowGraphColumn
			);
		}

		private void OnDocumentTimeChanged(object sender, System.EventArgs e) {
			Logging.Verbose("PacketDataGridView.OnDocumentTimeChanged");
			var column = _TimeColumn;
			if (column == null) {
				return;
			}
			var doc = this.PacketDocument;
			if (doc == null) {
				return;
			}
			var format = doc.IsTimeRelative ? Packet.DefaultTimeStampRelativeFormat : Packet.DefaultTimeStampFormat;
			column.CellTemplate.Style.Format = format;
			// Values are requested again because relative mode supplies seconds and absolute mode
			// supplies DateTime values, so a format change alone would not refresh them.
			int idx = column.Index;
			for (int i = 0; i < RowCount; ++i) {
				DataGridViewRow row = Rows.SharedRow(i);
				row.Cells[idx].Style.Format = format;
				UpdateCellValue(idx, i);
			}
		}

		private void OnEndPointsChanged(object sender, System.EventArgs e) {
			Logging.Verbose("PacketDataGridView.OnEndPointsChanged");
			var doc = this.PacketDocument;
			Logging.Assert(doc != null, "PacketDocument");
			// Virtual mode makes the grid pull cell values through OnCellValueNeeded and not store
			// them.
			if (!VirtualMode) {
				VirtualMode = true;
			}
			EnsureColumns();

			var mode = _FlowGraphColumn.AutoSizeMode;
			if (mode == DataGridViewAutoSizeColumnMode.NotSet) {
				// NotSet takes the grid-wide mode, with the cast matching the two enums by numeric
				// value.
				mode = (DataGridViewAutoSizeColumnMode)this.AutoSizeColumnsMode;
			}
			switch (mode)
			{
				// Any unknown mode is logged through Fail and then handled like Fill; every listed
				// mode just repaints the flow-graph column.
				default:
					Logging.Fail("AutoSizeMode={0}", _FlowGraphColumn.AutoSizeMode);
					goto case DataGridViewAutoSizeColumnMode.Fill;
				case DataGridViewAutoSizeColumnMode.None:
				case DataGridViewAutoSizeColumnMode.ColumnHeader:
				case DataGridViewAutoSizeColumnMode.DisplayedCellsExceptHeader:
				case DataGridViewAutoSizeColumnMode.DisplayedCells:
				case DataGridViewAutoSizeColumnMode.AllCellsExceptHeader:
				case DataGridViewAutoSizeColumnMode.AllCells:
				case DataGridViewAutoSizeColumnMode.Fill:
					this.InvalidateColumn(_FlowGraphColumn.Index);
					break;
			}
			this.AutoResizeColumnHeadersHeight();
		}

		private void OnPacketsChanged(object sender, Solveto.Collection.CollectionChangeEventArgs<Packet> e) {
			var doc = this.PacketDocument; Logging.Assert(doc != null, "PacketDocument");
			int rowCount = doc.Packets.Count;
			Logging.Verbose("PacketDataGridView.OnPacketsChanged({0}) rowCount={1}", e, rowCount);
			switch (e.Action)
			{
				case System.ComponentModel.CollectionChangeAction.Add:
					// The row is inserted at the same index as the packet. RowCount is then set to
					// the document's count to keep the two in step.
					Rows.Insert(e.Index, 1);
					Logging.Assert(RowCount == rowCount, "this.RowCount={0} != rowCount={1}", RowCount, rowCount);
					this.RowCount = rowCount;
					AutoResizeRow(e.Index, DataGridViewAutoSizeRowMode.AllCells, true);
					break;
				case System.ComponentModel.CollectionChangeAction.Remove:
					Rows.RemoveAt(e.Index);
					Logging.Assert(RowCount == rowCount, "this.RowCount={0} != rowCount={1}", RowCount, rowCount);
					this.RowCount = rowCount;
					break;
				default:
					Logging.Fail("{0}", e);
					// Any other action is logged and then handled as a refresh.
					goto case CollectionChangeAction.Refresh;
				case CollectionChangeAction.Refresh:
					// A non-negative index repaints just that row's two cells; a negative index
					// clears and rebuilds every row.
					if (e.Index >= 0) {
						UpdateCellValue(_TimeColumn.Index, e.Index);
						UpdateCellValue(_FlowGraphColumn.Index, e.Index);
					}
					else {
						Rows.Clear();
						this.RowCount = rowCount;
						this.AutoResizeRows(DataGridViewAutoSizeRowsMode.AllCells, true);
					}
					break;
			}
		}

		private void OnDocumentSegmentVisibleChanged(object sender, System.EventArgs e) {
			Logging.Verbose("PacketDataGridView.OnDocumentSegmentVisibleChanged");
			var doc = this.PacketDocument;
			Logging.Assert(doc != null, "PacketDocument");
			int idx = _FlowGraphColumn.Index;
			// Indexes doc.Packets by row number, which assumes RowCount equals the packet count.
			for (int i = 0; i < this.RowCount; ++i)
			{
				var pkt = doc.Packets[i];
				doc.GetDisplayText(pkt);
				var row = this.Rows[i];
				var isVisible = doc.IsVisible(pkt);
				// Visibility is assigned only when it differs, which avoids extra layout work.
				if (isVisible != row.Visible) {
					row.Visible = isVisible;
				}
				UpdateCellValue(idx, i);
				AutoResizeRow(i, DataGridViewAutoSizeRowMode.AllCells, true);
			}
		}

		protected override void OnCellValueNeeded(DataGridViewCellValueEventArgs e) {
			Logging.Verbose("OnCellValueNeeded({0}, {1})", e.ColumnIndex, e.RowIndex);
			base.OnCellValueNeeded(e);

			var doc = _PacketDocument;
			if (doc == null) {
				return;
			}

			int rowIndex = e.RowIndex;
			// Rows outside the packet list get no value.
			if ((rowIndex < 0) || (rowIndex >= doc.Packets.Count)) {
				return;
			}
			var pkt = doc.Packets[rowIndex];
			if (e.ColumnIndex == _TimeColumn.Index) {
				if (doc.IsTimeRelative) {
					var seconds = pkt.GetTimeStampRelativeSeconds(doc.Packets.First);
					// A negative relative time leaves the cell without a value.
					if (seconds >= 0) {
						e.Value = seconds;
						return;
					}
				} else {
					var ts = pkt.Timestamp;
					// The timestamp is supplied only when it lies strictly between the DateTime
					// limits; anything else leaves the cell empty.
					if ((ts > DateTime.MinValue) && (ts < DateTime.MaxValue)) {
						e.Value = ts;
						return;
					}
				}
			}
			else {
				// Every column but the time column receives the Packet object itself.
				e.Value = pkt;
			}
		}

		public IEnumerable<Packet> SelectedPackets => GetSelectedPackets();

		/// <summary>
		/// An iterator: the asserts and the lookups run only when the sequence is enumerated, not
		/// when the property is read.
		/// </summary>
		private IEnumerable<Packet> GetSelectedPackets() {
			var doc = this.PacketDocument; Logging.Assert(doc != null, "PacketDocument");
			var pkts = doc.Packets; Logging.Assert(pkts != null, "doc.Packets");
			foreach (DataGridViewRow row in this.SelectedRows) {
				int rowIndex = row.Index;
				var pkt = pkts[rowIndex];
				yield return pkt;
			}
		}

		public IEnumerable<int> SelectedRowIndexes => GetSelectedRowIndexes();

		private IEnumerable<int> GetSelectedRowIndexes() {
			foreach (DataGridViewRow row in this.SelectedRows) {
				int rowIndex = row.Index;
				yield return rowIndex;
			}
		}

		public void SelectAll(Predicate<Packet> match) {
			var doc = this.PacketDocument; Logging.Assert(doc != null, "PacketDocument");
			var pkts = doc.Packets; Logging.Assert(pkts != null, "doc.Packets");
			for (int i = 0; i < this.RowCount; ++i) {
				var pkt = pkts[i];
				// A null packet is logged and skipped, so that row keeps its previous selection
				// state.
				if (pkt == null) {
					Logging.Fail("No Packet at {0}?", i);
					continue;
				}
				if (match(pkt)) {
					// Every row is either selected or deselected, so the predicate fully replaces
					// the current selection.
					this.SetSelectedRowCore(i, true);
				}
				else {
					this.SetSelectedRowCore(i, false);
				}
			}
		}

		protected override void OnRowPostPaint(DataGridViewRowPostPaintEventArgs e) {
			base.OnRowPostPaint(e);
			if (this.DesignMode) {
				return;
			}
			var doc = _PacketDocument;
			if (doc == null) {
				return;
			}
		}

		public void OnDelete(object sender, EventArgs e) {
			var doc = this.PacketDocument; Logging.Assert(doc != null, "PacketDocument");
			// Hands over the lazy index sequence; each selected row index is taken as the index of
			// a packet to remove.
			doc.Packets.RemoveRange(SelectedRowIndexes);
		}
	}
}
