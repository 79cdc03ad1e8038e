/*
 * Feeds generated images through ImageResizer.Resize and decodes the returned bytes to check size,
 * format and pixels. MakeImage fills a 32-bit ARGB bitmap with one colour and encodes it in the
 * requested format, so each test controls the dimensions, format and transparency exactly.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;
using Zenrilio.Core.SyncDomain.ImageProcessing;

namespace Zenrilio.Tests.Part001
{
    public class ImageResizerTests
    {
        private static byte[] MakeImage(int width, int height, ImageFormat format, Color fill)
        {
            using (var bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb))
            using (var stream = new MemoryStream())
            {
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(fill);
                }
                bitmap.Save(stream, format);
                return stream.ToArray();
            }
        }

        [Fact]
        public void LargePngShrinksIntoTheBoxKeepingProportionsFormatAndTransparency()
        {
            // A 1600 by 900 image must come back as 800 by 450, a factor of one half on both
            // sides, so the aspect ratio holds; alpha 0 at the centre pixel shows the PNG kept its
            // transparency.
            var result = ImageResizer.Resize(MakeImage(1600, 900, ImageFormat.Png, Color.Transparent));

            using (var image = new Bitmap(new MemoryStream(result)))
            {
                Assert.Equal(ImageFormat.Png.Guid, image.RawFormat.Guid);
                Assert.Equal(new Size(800, 450), image.Size);
                Assert.Equal(0, image.GetPixel(400, 225).A);
            }
        }

        [Fact]
        public void SmallJpegKeepsItsSizeAndFormat()
        {
            // A 400 by 300 image is expected back at the same size. The red channel is checked
            // against a threshold because JPEG is lossy and won't return exactly 255.
            var result = ImageResizer.Resize(MakeImage(400, 300, ImageFormat.Jpeg, Color.Red));

            using (var image = new Bitmap(new MemoryStream(result)))
            {
                Assert.Equal(ImageFormat.Jpeg.Guid, image.RawFormat.Guid);
                Assert.Equal(new Size(400, 300), image.Size);
                Assert.True(image.GetPixel(200, 150).R > 200);
            }
        }

        [Fact]
        public void NullOrUnreadableInputThrows()
        {
            Assert.Throws<ArgumentNullException>(() => ImageResizer.Resize(null));
            // Five bytes that are not an image must throw, and any exception type is accepted.
            Assert.ThrowsAny<Exception>(() => ImageResizer.Resize(new byte[] { 1, 2, 3, 4, 5 }));
        }
    }
}
