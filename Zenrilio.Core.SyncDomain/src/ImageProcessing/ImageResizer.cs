/*
 * Resizes an encoded image against an 800 by 600 target in ResizeMode.Min using ImageProcessor,
 * keeping the source format and saving at quality 70. The public Resize detects the format and
 * picks a background color. The private overload then runs the pipeline and returns the result as
 * a new byte array.
 */
using System;
using System.Drawing;
using System.IO;
using ImageProcessor;
using ImageProcessor.Imaging;
using ImageProcessor.Imaging.Formats;

namespace Zenrilio.Core.SyncDomain.ImageProcessing
{
    public class ImageResizer
    {
        public static byte[] Resize(byte[] image)
        {
            if (image == null) throw new ArgumentNullException("image");

            // Format is automatically detected though can be changed.
            Byte[] bytes;
            using (var inStream = new MemoryStream(image))
            {
                ISupportedImageFormat format = FormatUtilities.GetFormat(inStream);

                // PNG sources get a transparent background, and every other format, such as JPEG,
                // gets white.
                if (format is PngFormat)
                {
                    bytes = Resize(inStream, format, Color.Transparent);
                }
                else
                {
                    bytes = Resize(inStream, format, Color.White);
                }
            }

            return bytes;
        }

        private static byte[] Resize(MemoryStream inStream, ISupportedImageFormat format, Color backgroundColor)
        {
            const int qualityMaxValue = 100;
            // Integer arithmetic: 100 * 7 = 700, then 700 / 10 = 70.
            const int quality = qualityMaxValue*7/10;
            var resizeLayer = new ResizeLayer(new Size(800, 600), ResizeMode.Min);
            byte[] outputBytes;
            using (var outStream = new MemoryStream())
            {
                using (var imageFactory = new ImageFactory())
                {
                    // The steps run in chain order on the loaded image before Save writes the
                    // encoded result into outStream.
                    imageFactory.Load(inStream)
                        // Resize the image using a predefined layer.
                        .Resize(resizeLayer)
                        // Keep the format of the source image.
                        .Format(format)
                        .BackgroundColor(backgroundColor)
                        // Set a quality for the new image.
                        .Quality(quality)
                        .Save(outStream);
                }
                // CopyTo starts from outStream's current position after Save, and the copy becomes
                // the returned array.
                using (var copyStream = new MemoryStream())
                {
                    outStream.CopyTo(copyStream);
                    outputBytes = copyStream.ToArray();
                }
            }
            return outputBytes;
        }
    }
}
