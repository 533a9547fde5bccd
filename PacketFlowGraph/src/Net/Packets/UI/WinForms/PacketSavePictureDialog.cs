using System.Drawing;
using Solveto.Windows.Forms;

namespace Solveto.Net.Packets.UI.WinForms
{
	/// <summary>
	/// Asks the size in pixels of the picture that File > Save Picture writes.
	/// </summary>
	public partial class PacketSavePictureDialog : DialogBase
	{
		public PacketSavePictureDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// A height of 0 means the height is measured from the list.
		/// </summary>
		public Size ImageSize
		{
			get { return new Size((int)_WidthUpDown.Value, (int)_HeightUpDown.Value); }
		}
	}
}
