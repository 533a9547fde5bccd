/*
 * Maps file extensions to the GDI+ image encoders installed on the machine, and builds a
 * save-dialog filter string listing every encoder.
 */
using System.Drawing.Imaging;
using System.Text;
using Solveto.Win32;

namespace Solveto.Drawing.Imaging
{
    public class ImageUtilities
    {
        internal static ImageCodecInfo FindImageEncoderFromExtension(string extension)
        {
            foreach (ImageCodecInfo ice in ImageCodecInfo.GetImageEncoders())
            {
                // FilenameExtension is a semicolon list such as *.JPG;*.JPEG. Stripping the
                // leading stars leaves .JPG, so the extension argument must include its dot to
                // match. The comparison ignores case.
                string[] patterns = ice.FilenameExtension.Split(';');

                foreach (string pattern in patterns)
                {
                    string candext = pattern.TrimStart('*');
                    if (string.Equals(candext, extension, System.StringComparison.OrdinalIgnoreCase))
                    {
                        Logging.Verbose("ImageCodecInfo for {0} -> {1}",
                                        extension, ice.CodecName);
                        return ice;
                    }
                }
            }
            Logging.Verbose("ImageCodecInfo for {0} -> NOT FOUND", extension);
            // Null means no installed encoder claims the extension, so callers must check for it.
            return null;
        }

        public static string GetSaveFileDialogFilter(bool allowMetafile)
        {
            ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();
            StringBuilder sbFilter = new StringBuilder(encoders.Length*64);
            foreach (ImageCodecInfo ice in encoders)
            {
                ShellFileType.AppendFileDialogFilter(sbFilter, ice.FormatDescription, ice.FilenameExtension);
            }
            if (allowMetafile)
            {
                // When allowed, one extra entry covering both .WMF and .EMF is appended after the
                // encoder entries.
                ShellFileType.AppendFileDialogFilter(sbFilter, "WMF", "*.WMF;*.EMF");
            }
            return sbFilter.ToString();
        }
    }
}
