/*
 * Gives the grid a column whose cells hold Packet objects and paint them with their
 * PacketDocument's flow-graph renderer. Cell painting and preferred size both go through the
 * private Render, which uses the document PacketDocument.GetDocument returns and the packet's
 * index in doc.Packets. Drawing passes the cell bounds; measuring adds the Measure flag and a
 * zero-height rectangle as wide as the column. The header cell lets the base draw background and
 * border, then has the owning PacketDataGridView's document draw the header, and raises its
 * preferred height to the measured header height.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Solveto.Net.Packets.UI.WinForms
{
	/// <summary>
	/// Flow-graph column of <see cref="PacketDataGridView"/>: each cell gets the Packet itself and
	/// draws its arrow and label with the document's renderer; the header names the endpoints.
	/// </summary>
	public class DataGridViewPacketColumn : DataGridViewColumn
	{
		public DataGridViewPacketColumn()
			: base(new DataGridViewPacketCell()) {
			// The custom header cell is what lets Paint and GetPreferredSize below draw and size
			// the endpoint header.
			HeaderCell = new DataGridViewPacketColumnHeaderCell();
		}
	}

	public class DataGridViewPacketCell : DataGridViewCell
	{
		/// <summary>
		/// Paint and GetPreferredSize share these flags, so measured row sizes follow the same
		/// layout as the drawing.
		/// </summary>
		private const PacketRenderOptions FlowGraphOptions = PacketRenderOptions.FlowGraph | PacketRenderOptions.EndPointGrids;

		public override Type ValueType {
			get { return typeof(Packet); }
		}

		public override Type FormattedValueType {
			get { return typeof(Packet); }
		}

		/// <summary>
		/// Returns the Packet unformatted, matching FormattedValueType, so Paint receives the
		/// object Render needs.
		/// </summary>
		protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context) {
			return value;
		}

		/// <summary>
		/// Each part is drawn only when the grid asks for it in paintParts; selected cells use the
		/// selection back colour instead of the back colour.
		/// </summary>
		protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts) {
			if ((paintParts & DataGridViewPaintParts.Background) != 0) {
				bool selected = (cellState & DataGridViewElementStates.Selected) != 0;
				using (Brush brush = new SolidBrush(selected ? cellStyle.SelectionBackColor : cellStyle.BackColor)) {
					graphics.FillRectangle(brush, cellBounds);
				}
			}
			if ((paintParts & DataGridViewPaintParts.Border) != 0) {
				PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
			}
			if ((paintParts & DataGridViewPaintParts.ContentForeground) != 0) {
				Render(graphics, value as Packet, FlowGraphOptions, cellBounds);
			}
		}

		protected override Size GetPreferredSize(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex, Size constraintSize) {
			// Measures against the column's current width and ignores constraintSize.
			return Render(graphics, GetValue(rowIndex) as Packet, FlowGraphOptions | PacketRenderOptions.Measure, new Rectangle(0, 0, OwningColumn.Width, 0));
		}

		/// <summary>
		/// A hidden packet has no display text, so the renderer draws and measures nothing for it.
		/// </summary>
		private static Size Render(Graphics graphics, Packet packet, PacketRenderOptions options, Rectangle bounds) {
			PacketDocument doc = PacketDocument.GetDocument(packet);
			// Without a document there is nothing to draw, and the size is empty.
			if (doc == null) {
				return Size.Empty;
			}
			return doc.RenderFlowGraph(graphics, doc.Packets.IndexOf(packet), options, bounds);
		}
	}

	public class DataGridViewPacketColumnHeaderCell : DataGridViewColumnHeaderCell
	{
		private PacketDocument PacketDocument {
			get {
				PacketDataGridView grid = DataGridView as PacketDataGridView;
				return grid != null ? grid.PacketDocument : null;
			}
		}

		protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates dataGridViewElementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts) {
			// ContentForeground is masked out and value is passed as null, so the base draws
			// background and border but no text of its own.
			base.Paint(graphics, clipBounds, cellBounds, rowIndex, dataGridViewElementState, null, null, errorText, cellStyle, advancedBorderStyle, paintParts & ~DataGridViewPaintParts.ContentForeground);
			PacketDocument doc = PacketDocument;
			// When the grid is not a PacketDataGridView there is no document, and the header stays
			// blank.
			if (doc != null && (paintParts & DataGridViewPaintParts.ContentForeground) != 0) {
				doc.RenderColumnHeader(graphics, PacketRenderOptions.ColumnHeader, cellBounds);
			}
		}

		protected override Size GetPreferredSize(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex, Size constraintSize) {
			Size size = base.GetPreferredSize(graphics, cellStyle, rowIndex, constraintSize);
			PacketDocument doc = PacketDocument;
			if (doc == null) {
				return size;
			}
			Size header = doc.RenderColumnHeader(graphics, PacketRenderOptions.ColumnHeader | PacketRenderOptions.Measure, new Rectangle(0, 0, OwningColumn.Width, 0));
			// The width stays the base width, and the height is the larger of the two, e.g. base
			// 20 and header 34 give 34.
			return new Size(size.Width, Math.Max(size.Height, header.Height));
		}
	}
}
