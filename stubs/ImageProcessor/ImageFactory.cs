// Stand-in for the ImageProcessor package (not served on NuGet here): only the members that
// Zenrilio.Core.SyncDomain ImageResizer calls, written over System.Drawing.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using ImageProcessor.Imaging;
using ImageProcessor.Imaging.Formats;

namespace ImageProcessor
{
    /// <summary>
    /// Loads an image, applies the chosen settings and writes it out in one pass.
    /// </summary>
    public class ImageFactory : IDisposable
    {
        private Image _image;
        private ISupportedImageFormat _format;
        private ResizeLayer _resizeLayer;
        private Color _backgroundColor = Color.Transparent;
        private int _quality = 90;

        public ImageFactory Load(Stream stream)
        {
            _image = Image.FromStream(stream);
            return this;
        }

        /// <summary>
        /// This stub only stores the layer, and Save applies it once, so only the last Resize call
        /// counts. ImageProcessor's ImageFactory resizes the loaded image at once, so there each
        /// call resizes again.
        /// </summary>
        public ImageFactory Resize(ResizeLayer resizeLayer)
        {
            _resizeLayer = resizeLayer;
            return this;
        }

        public ImageFactory Format(ISupportedImageFormat format)
        {
            _format = format;
            return this;
        }

        public ImageFactory BackgroundColor(Color color)
        {
            _backgroundColor = color;
            return this;
        }

        public ImageFactory Quality(int percentage)
        {
            _quality = percentage;
            return this;
        }

        /// <summary>
        /// Writes the image and leaves the stream at the position where writing began.
        /// </summary>
        public ImageFactory Save(Stream stream)
        {
            var size = _resizeLayer == null ? _image.Size : _resizeLayer.GetTargetSize(_image.Size);
            var imageFormat = _format != null ? _format.ImageFormat : _image.RawFormat;
            var start = stream.Position;
            using (var bitmap = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb))
            {
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(_backgroundColor);
                    graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    graphics.DrawImage(_image, new Rectangle(Point.Empty, size));
                }
                var codec = ImageCodecInfo.GetImageEncoders().FirstOrDefault(c => c.FormatID == imageFormat.Guid);
                if (codec != null && imageFormat.Guid == ImageFormat.Jpeg.Guid)
                {
                    using (var parameters = new EncoderParameters(1))
                    {
                        parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)_quality);
                        bitmap.Save(stream, codec, parameters);
                    }
                }
                else
                {
                    bitmap.Save(stream, imageFormat);
                }
            }
            stream.Position = start;
            return this;
        }

        public void Dispose()
        {
            if (_image != null)
            {
                _image.Dispose();
                _image = null;
            }
        }
    }
}
