/*
 * Tests of printing and picture export. A PacketPrintDocument paginates a long document through
 * print preview, page ranges and an image-file print controller. The main window's Print, Print
 * Preview and Save Picture commands are tested as well. Output is checked by counting preview
 * pages, by reading the private next-packet index, and by counting pixel colours in the written
 * images.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Solveto.Drawing.Imaging;
using Solveto.Net.Packets.UI;
using Solveto.Net.Packets.UI.WinForms;
using Solveto.Windows.Forms;
using Xunit;

namespace Solveto.Tests
{
	public class PrintTests
	{
		/// <summary>
		/// Counts pixels exactly equal to LightGray, which tells whether the watermark was drawn.
		/// </summary>
		static int LightGrayPixels(string path)
		{
			using (Bitmap bitmap = new Bitmap(path))
			{
				int count = 0;
				for (int y = 0; y < bitmap.Height; y++)
					for (int x = 0; x < bitmap.Width; x++)
						if (bitmap.GetPixel(x, y).ToArgb() == Color.LightGray.ToArgb())
							count++;
				return count;
			}
		}

		static void SavePicture(PacketForm form, string path)
		{
			// The picture options dialog is accepted, and the file dialog is given the path.
			UI.Answering(() => UI.Menu(form, "File", "Save Picture").PerformClick(), f =>
				f is PacketSavePictureDialog ? UI.Ok(f) : UI.Choose(f, UI.Field<SaveFileDialog>(form, "_PrintPictureFileDialog"), path));
		}

		[Fact]
		public void LongDocumentSpreadsOverPagesAndAPageRangeSkipsTheFirstAndStopsAtTheLast()
		{
			PacketPrintDocument pd = new PacketPrintDocument { PacketDocument = Pdml.Queries(200) };
			PreviewPrintController preview = new PreviewPrintController();
			pd.PrintController = preview;
			pd.Print();
			// 200 queries are expected to fill at least four preview pages.
			Assert.True(preview.GetPreviewPageInfo().Length >= 4);

			pd.PrinterSettings.PrintRange = PrintRange.SomePages;
			pd.PrinterSettings.FromPage = 1;
			pd.PrinterSettings.ToPage = 3;
			pd.Print();
			// After printing pages 1 to 3, _NextPacketIndex points just past the last packet on
			// page 3.
			int afterThirdPage = UI.Field<int>(pd, "_NextPacketIndex");

			// Skipped pages are measured, so pages 2 to 3 end at the same packet as pages 1 to 3.
			pd.PrinterSettings.FromPage = 2;
			pd.Print();
			// Only pages 2 and 3 reach the preview.
			Assert.Equal(2, preview.GetPreviewPageInfo().Length);
			Assert.Equal(afterThirdPage, UI.Field<int>(pd, "_NextPacketIndex"));
		}

		[Fact]
		public void PrintedPagesBecomeNumberedPicturesWithTheWaterMarkOnlyWhenItIsSet()
		{
			PacketPrintDocument pd = new PacketPrintDocument { PacketDocument = Pdml.Queries(200) };
			string plain = Pdml.TempPath(".png"), marked = Pdml.TempPath(".png");
			using (ImageFilePrintController controller = new ImageFilePrintController(plain))
			{
				pd.PrintController = controller;
				// Each page becomes an image file: the first page uses the given name and the
				// second gets "-2" before the extension.
				pd.Print();
				// A second job through the same controller starts again at the name as given.
				File.Delete(plain);
				pd.Print();
			}
			// The given name exists again only because the second job restarted its numbering.
			Assert.True(File.Exists(plain));
			Assert.True(File.Exists(Path.ChangeExtension(plain, null) + "-2.png"));

			pd.WaterMarkText = "Unregistered";
			using (ImageFilePrintController controller = new ImageFilePrintController(marked))
			{
				pd.PrintController = controller;
				pd.Print();
			}
			// The watermarked page has over 1000 LightGray pixels, while the plain one stays under
			// 100.
			Assert.True(LightGrayPixels(marked) > 1000);
			Assert.True(LightGrayPixels(plain) < 100);
		}

		[Fact]
		public void UnregisteredPrintPreviewShowsTheAboutDialogFirst()
		{
			using (PacketForm form = UI.ShowMainWindow())
			{
				form.PacketDocument = Pdml.Queries(3);
				// With this unregistered product, the About dialog comes before the preview
				// dialog.
				Assert.Equal(new[] { "AboutForm", "PrintPreviewDialog" }, UI.Answering(() => UI.Menu(form, "File", "Print Preview").PerformClick()));
				PacketPrintDocument pd = UI.Field<PacketPrintDocument>(form, "_PrintDocument");
				// After the preview, the form's print document keeps the watermark but no longer
				// holds the packet document.
				Assert.Equal("Unregistered", pd.WaterMarkText);
				Assert.Null(pd.PacketDocument);
			}
		}

		[Fact]
		public void PrintSendsThePagesToThePrinter()
		{
			string picture = Pdml.TempPath(".png");
			using (PacketForm form = UI.ShowMainWindow())
			{
				form.PacketDocument = Pdml.Queries(3);
				// Saving a picture first uses the form's print document with an image controller.
				// The file is deleted so that a new file after Print would show that controller
				// was still in use.
				SavePicture(form, picture);
				File.Delete(picture);

				PacketPrintDocument pd = UI.Field<PacketPrintDocument>(form, "_PrintDocument");
				int pages = 0;
				pd.PrintPage += (s, e) => pages++;
				// Only dialogs other than AboutForm are accepted, which confirms the print dialog.
				// PrintPage calls are counted to give the number of pages sent.
				Assert.Equal(new[] { "AboutForm", "DialogForm" }, UI.Answering(() => UI.Menu(form, "File", "Print").PerformClick(), f => !(f is AboutForm) && UI.Ok(f)));
				Assert.Equal(1, pages);
				Assert.False(File.Exists(picture));
			}
		}

		[Fact]
		public void SavedPictureHasTheAskedWidthTheMeasuredHeightOfAllPacketsAndAWhiteGround()
		{
			string path = Pdml.TempPath(".jpg");
			using (PacketForm form = UI.ShowMainWindow())
			{
				PacketDocument doc = Pdml.Queries(30);
				form.PacketDocument = doc;
				SavePicture(form, path);

				Size measured;
				using (Bitmap bitmap = new Bitmap(800, 1))
				using (Graphics g = Graphics.FromImage(bitmap))
					measured = doc.Render(g, PacketRenderOptions.All, new Rectangle(0, 0, 800, 0));
				using (Bitmap image = new Bitmap(path))
				{
					Assert.Equal(measured, image.Size);
					// The top-right pixel is near white, as the background must be.
					Assert.True(image.GetPixel(image.Width - 1, 0).GetBrightness() > 0.9f);
				}
			}
		}
	}
}
