using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;

namespace Solveto.Drawing.Imaging {

    /// <summary>
    /// Implements a System.Drawing.Printing.PrintController that renders an image file and that can
    /// be used to print a document to any <see cref="PrintDocument"/> that supports it.
    /// </summary>
    /// <remarks>
    /// Some documentation can be found at http://msdn.microsoft.com/en-us/library/ms171632.aspx
    /// how to use a PrintController.
    /// </remarks>
    public class ImageFilePrintController : PrintController, IDisposable {

        #region --- Fields and constructors ---------------------------------------------

        /// <summary>
        /// One-based while printing: OnStartPage increments it before the file name is built, so
        /// the first page is 1.
        /// </summary>
        int _PageIndex = 0;

        /// <summary>
        /// Name of the file to render
        /// </summary>
        string _FileName;

        /// <summary>
        /// Name of the file as given, which each print job starts from.
        /// </summary>
        readonly string _GivenFileName;

        /// <summary>
        /// Name of the file to render
        /// </summary>
        FileInfo _File;

        /// <summary>
        /// The System.Drawing.Image that we create and that is uswed to create a System.Drawing.Graphics.
        /// </summary>
        Image _Image;

        /// <summary>
        /// The System.Drawing.Graphics that we create and the system will use to draw on, typically the Graphics
        /// of a measurement <see cref="PrintController"/> or a metafile. 
        /// </summary>
        Graphics _Graphics;

        ImageCodecInfo _ImageEncoder;

        /// <summary>
        /// Image codec parameters. This class must not modify this instance.
        /// </summary>
        EncoderParameters _ImageEncoderParameters;

        /// <summary>
        /// Instantiates a new instance of the class.
        /// </summary>
        /// <param name="fileName">File name to create for printing</param>
        public ImageFilePrintController(string fileName) : this(fileName, null, null) { }

        public ImageFilePrintController(string fileName, ImageCodecInfo encoder, EncoderParameters   encoderParameters) {

            Logging.ValidateArgumentIsNotNullNorEmpty(fileName, "fileName");
            _FileName = _GivenFileName = fileName;
            if (encoder == null) {
                // Without an explicit encoder the codec is chosen from the file extension; if none
                // is found it stays null and IsMetafile treats the output as a metafile.
                encoder = ImageUtilities.FindImageEncoderFromExtension(Path.GetExtension(fileName));
            }
            _ImageEncoder = encoder;
            _ImageEncoderParameters = encoderParameters;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Disposes the graphics stuff <see cref="DisposeGraphics"/> without saving a pending document.
        /// </summary>
        public void Dispose() {
            DisposeGraphics(false);
        }

        #endregion

        #region --- PrintController overrides -------------------------------------------

        /// <summary>
        /// This overide occurs when the document is beging printed at the user's request. 
        /// </summary>
        /// <param name="document"></param>
        /// <param name="e"></param>
        public override void OnStartPrint(PrintDocument document, PrintEventArgs e) {
            Logging.Verbose("ImageFilePrintController.OnStartPrint");
            base.OnStartPrint(document, e);
            // All are reset so a reused controller numbers its pages from 1 again, the first
            // under the name as given.
            this._PageIndex = 0;
            this._File = null;
            this._FileName = _GivenFileName;
        }

        /// <summary>
        /// This overide occurs when the page is beging printed before the page preview. 
        /// </summary>
        /// <param name="document"></param>
        /// <param name="e"></param>
        public override System.Drawing.Graphics OnStartPage(PrintDocument document, PrintPageEventArgs e) {
            this._PageIndex++;
            Logging.Verbose("ImageFilePrintController.OnStartPage({0})", _PageIndex);
            GenerateFileName();
            return CreateGraphics(document, e);
        }

        /// <summary>
        /// This overide occurs when the page is beging printed after the page preview. 
        /// </summary>
        /// <param name="document"></param>
        /// <param name="e"></param>
        public override void OnEndPage(PrintDocument document, PrintPageEventArgs e) {
            Logging.Verbose("ImageFilePrintController.OnEndPage({0})", _PageIndex);
            base.OnEndPage(document, e);
            // Passing true writes raster pages to disk here; metafiles were already being written
            // to their file while drawing.
            DisposeGraphics(true);
        }

        /// <summary>
        /// This overide occurs when print process is done.
        /// </summary>
        /// <param name="document"></param>
        /// <param name="e"></param>
        public override void OnEndPrint(PrintDocument document, PrintEventArgs e) {
            Logging.Verbose("ImageFilePrintController.OnEndPrint({0})", _PageIndex);
            base.OnEndPrint(document, e);
            Logging.Assert(_Image == null, "Image exists");
            Logging.Assert(_Graphics == null, "Graphics exists");
            // Cleans up anything left behind even when the asserts above have only been logged.
            DisposeGraphics(false);
        }

        private void GenerateFileName() {
            string fileName = _FileName;
            int pageIndex = _PageIndex;
            // Page 1 uses the name as given; from page 2 on, "-{0}" is added before the extension
            // unless the name already has a placeholder. For example "out.png" gives "out.png",
            // then "out-2.png" and "out-3.png".
            if (pageIndex > 1) {
                string name = Path.GetFileNameWithoutExtension(fileName);
                if (!name.Contains("{0")) {
                    name = name + "-{0}" + Path.GetExtension(fileName);
                    fileName = Path.Combine(Path.GetDirectoryName(fileName), name);
                }
                // The pattern is stored back so later pages reuse it and the suffix is not added
                // twice.
                _FileName = fileName;
            }
            // Braces in the name are treated as format items even on page 1, so a name holding
            // "{0}" gets 1 on the first page.
            fileName = string.Format(fileName, pageIndex);
            Logging.Verbose("GenerateFileName: Page {0} - fileName={1}", pageIndex, fileName);
            _File = new FileInfo(fileName);
        }

        /// <summary>
        /// Indicates whether the file will be an image, or a metafile 
        /// that reproduces the printed page.
        /// </summary>
        public bool IsMetafile {
            get {
                ImageCodecInfo info = _ImageEncoder;
                // A null encoder counts as a metafile, which keeps DisposeGraphics from calling
                // Save with a null codec.
                return info == null || info.FormatID == ImageFormat.Emf.Guid || info.FormatID == ImageFormat.Wmf.Guid;
            }
        }

        /// <summary>
        /// Creates a System.Drawing.Graphics depending on the preprocessing parameters in the System.Drawing.Printing.PrintController.
        /// </summary>
        /// <param name="document"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        Graphics CreateGraphics(PrintDocument document, PrintPageEventArgs e) {

            Logging.Assert(_Image == null, "Image exists");
            Logging.Assert(_Graphics == null, "Graphics exists");

            // Any leftover image or graphics is released without saving before new ones are made.
            DisposeGraphics(false);

            try {

                if (IsMetafile) {
                    // The measurement graphics supplies the printer's reference device context for
                    // the metafile; it is needed only during construction and is disposed right
                    // after.
                    using (Graphics graphics = CreateMeasurementGraphics(document, e.PageSettings)) {
                        IntPtr hdc = graphics.GetHdc();
                        try {
                            string fileName = this._File.FullName;
                            Logging.Verbose("Creating Metafile {0}", fileName);
                            _Image = new Metafile(fileName, hdc, EmfType.EmfPlusDual);
                        } finally {
                            graphics.ReleaseHdc(hdc);
                        }
                    }
                } else {
                    Size sz = e.PageSettings.Bounds.Size;
                    // Bounds are in hundredths of an inch, so the bitmap has one pixel per
                    // hundredth of an inch; a 850 by 1100 page gives an 850 by 1100 pixel bitmap.
                    _Image = new Bitmap(sz.Width, sz.Height);
                }

                _Graphics = Graphics.FromImage(_Image);
                Logging.Assert(_Graphics != null, "Graphics does not exists");
                // A new bitmap is black where nothing is drawn once saved without transparency
                // (JPEG), so its page starts white as paper does.
                if (!IsMetafile) {
                    _Graphics.Clear(Color.White);
                }

                return _Graphics;

            } catch {
                // Releases any half-built image so a later page does not start with stale state.
                DisposeGraphics(false);
                throw;
            }
        }

        /// <summary>
        /// Create a Graphics that matches the current page and handle metafile creation
        /// </summary>
        /// <param name="document"></param>
        /// <param name="pgs"></param>
        /// <returns></returns>
        Graphics CreateMeasurementGraphics(PrintDocument document, PageSettings pgs) {
            PrinterSettings printersettings = document.PrinterSettings;

            return printersettings.CreateMeasurementGraphics(pgs);
        }

        /// <summary>
        /// Disposes the <see cref="_Graphics"/> and the <see cref="Image"/> instances
        /// and optionally makes some clean-up to save a currently written document.
        /// </summary>
        /// <param name="save"><c>true</c> indicates that the image file should be
        /// written to disk if the instance is an <see cref="Image"/> instance.
        /// </param>
        void DisposeGraphics(bool save) {

            Graphics graphics = this._Graphics;
            if (graphics != null) {
                // The graphics is disposed before the image it draws on, so all drawing is
                // complete before the image is saved.
                graphics.Dispose();
                _Graphics = null;
            }

            Image image = this._Image;
            if (image != null) {
                // Metafiles are never saved here; disposing the Metafile completes its file.
                if (save && !(image is Metafile)) {
                    // The file name must have been generated in GenerateFileName(). Those caller
                    // would have requested us to save the file
                    Logging.Assert(_File != null, "File");
                    string fileName = _File.FullName;
                    Logging.Verbose("Saving image to {0} ({1})", fileName, _ImageEncoder.CodecName);
                    image.Save(fileName, _ImageEncoder, _ImageEncoderParameters);
                }
                image.Dispose();
                _Image = null;
            }
        }
        #endregion
    }
}
