// Stand-in for the ImageProcessor package (not served on NuGet here): only the members that
// Zenrilio.Core.SyncDomain ImageResizer calls, written over System.Drawing.
using System.Drawing.Imaging;
using System.IO;

namespace ImageProcessor.Imaging.Formats
{
    public interface ISupportedImageFormat
    {
        ImageFormat ImageFormat { get; }
    }

    public class PngFormat : ISupportedImageFormat
    {
        public ImageFormat ImageFormat { get { return ImageFormat.Png; } }
    }

    public class JpegFormat : ISupportedImageFormat
    {
        public ImageFormat ImageFormat { get { return ImageFormat.Jpeg; } }
    }

    public class GifFormat : ISupportedImageFormat
    {
        public ImageFormat ImageFormat { get { return ImageFormat.Gif; } }
    }

    public class BitmapFormat : ISupportedImageFormat
    {
        public ImageFormat ImageFormat { get { return ImageFormat.Bmp; } }
    }

    public static class FormatUtilities
    {
        /// <summary>
        /// Tells the format from the first bytes of the stream and puts the stream back where it
        /// was; null when the bytes fit no known format.
        /// </summary>
        public static ISupportedImageFormat GetFormat(Stream stream)
        {
            var start = stream.Position;
            var header = new byte[4];
            var read = stream.Read(header, 0, header.Length);
            stream.Position = start;
            if (read >= 4 && header[0] == 0x89 && header[1] == 'P' && header[2] == 'N' && header[3] == 'G') return new PngFormat();
            if (read >= 3 && header[0] == 0xFF && header[1] == 0xD8 && header[2] == 0xFF) return new JpegFormat();
            if (read >= 3 && header[0] == 'G' && header[1] == 'I' && header[2] == 'F') return new GifFormat();
            if (read >= 2 && header[0] == 'B' && header[1] == 'M') return new BitmapFormat();
            return null;
        }
    }
}
