/*
 * Prints a PacketDocument across pages. OnBeginPrint resets a page counter and a packet cursor.
 * Each OnPrintPage call draws an optional watermark and then has the document render packets,
 * starting at the cursor, into the margin bounds. For a page range, the earlier pages are only
 * measured so that the cursor reaches the first requested page. HasMorePages turns false at the
 * end of the range or once the cursor reaches the packet count.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;

namespace Solveto.Net.Packets.UI
{
    public class PacketPrintDocument : PrintDocument
    {
        private PacketDocument _PacketDocument;
        /// <summary>
        /// One-based number of the page being printed; zero before the first page.
        /// </summary>
        private int _PageIndex;
        /// <summary>
        /// Index of the next packet to place, passed by ref to Render and kept across page calls.
        /// </summary>
        private int _NextPacketIndex;

        public PacketDocument PacketDocument
        {
            get { return _PacketDocument; }
            set { _PacketDocument = value; }
        }

        protected override void OnBeginPrint(PrintEventArgs e)
        {
            base.OnBeginPrint(e);

            // Reset here so the same document can be printed or previewed again from the start.
            _PageIndex = 0;
            _NextPacketIndex = 0;
        }

        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            base.OnPrintPage(e);

            // On a printer page Display means 1/100 inch; points scaled by 0.72 are the same unit,
            // and Mono places text on them as it places lines. Bitmap and preview pages stay.
            var g = e.Graphics;
            if (g.PageUnit == GraphicsUnit.Display && g.DpiX > 96)
            {
                g.PageUnit = GraphicsUnit.Point;
                g.ScaleTransform(0.72f, 0.72f);
            }

            // Drawn before the packets, so packet output paints over it.
            PrintWaterMark(e);

            var doc = PacketDocument;
            Logging.Assert(doc != null, "PacketDocument");

            var settings = e.PageSettings.PrinterSettings;
            _PageIndex++;

            int lastPage;
            switch (settings.PrintRange)
            {
                // With FromPage 3, the first call starts at page 1, measures pages 1 and 2 without
                // drawing, and renders page 3. Later calls skip the loop because the counter has
                // caught up.
                case PrintRange.SomePages:
                    // skip to first page
                    while (_PageIndex < settings.FromPage)
                    {
                        // measure but not render
                        doc.Render(e.Graphics, ref _NextPacketIndex, PacketRenderOptions.All | PacketRenderOptions.Measure, e.MarginBounds);

                        _PageIndex++;
                    }

                    lastPage = settings.ToPage;
                    break;

                case PrintRange.AllPages:
                    lastPage = Int32.MaxValue;
                    break;

                // Other ranges, such as Selection or CurrentPage, are logged and then printed as
                // all pages.
                default:
                    Logging.Fail("PrintRange={0}", settings.PrintRange);
                    goto case PrintRange.AllPages;
            }

            // render current page
            doc.Render(e.Graphics, ref _NextPacketIndex, PacketRenderOptions.All, e.MarginBounds);

            // Printing stops at whichever comes first: the last requested page or running out of
            // packets.
            e.HasMorePages = _PageIndex < lastPage && _NextPacketIndex < doc.Packets.Count;
        }

        private string _WaterMarkText;

        public string WaterMarkText
        {
            get { return _WaterMarkText; }
            set { _WaterMarkText = value; }
        }

        /// <summary>
        /// Scales the text so one line spans the margin width, then repeats lines down the page.
        /// Example: a 650 by 900 margin and text measuring 130 by 13 give a factor of 5, 65-unit
        /// lines, and ceiling(900/65) = 14 lines, the last of which may run past the bottom margin.
        /// At least one line is drawn.
        /// </summary>
        private void PrintWaterMark(PrintPageEventArgs e)
        {
            var text = _WaterMarkText;
            if (String.IsNullOrEmpty(text))
                return;

            var g = e.Graphics;
            var font = SystemFonts.DefaultFont;
            var marginBounds = e.MarginBounds;

            float y = marginBounds.Top;

            var s1 = g.MeasureString(text, font);
            var resize = marginBounds.Width/s1.Width;
            int count = (int) Math.Ceiling((marginBounds.Height/(s1.Height*resize)));
            count = Math.Max(1, count);
            for (var i = 0; i < count; i++)
            {
                // Saving and restoring around each line keeps the translate and scale from piling
                // up, and leaves the page transform as it was for the packets.
                var state = g.Save();
                try
                {
                    // Because both transforms are prepended, the scale applies to the text first
                    // and the shift then moves its origin to the margin's left edge at height y.
                    g.TranslateTransform(marginBounds.Left, y, MatrixOrder.Prepend);
                    g.ScaleTransform(resize, resize, MatrixOrder.Prepend);
                    g.DrawString(text, font, Brushes.LightGray, new PointF());

                    y += s1.Height*resize;
                }
                finally
                {
                    g.Restore(state);
                }
            }
        }
    }
}
