// Stand-in for the ImageProcessor package (not served on NuGet here): only the members that
// Zenrilio.Core.SyncDomain ImageResizer calls, written over System.Drawing.
using System;
using System.Drawing;

namespace ImageProcessor.Imaging
{
    public enum ResizeMode
    {
        /// <summary>
        /// Fits the image inside the box, keeping its proportions, without cropping or enlarging.
        /// </summary>
        Min
    }

    public class ResizeLayer
    {
        public ResizeLayer(Size size, ResizeMode resizeMode)
        {
            Size = size;
            ResizeMode = resizeMode;
        }

        public Size Size { get; set; }

        public ResizeMode ResizeMode { get; set; }

        internal Size GetTargetSize(Size source)
        {
            var ratio = Math.Min(1d, Math.Min((double)Size.Width / source.Width, (double)Size.Height / source.Height));
            return new Size(Math.Max(1, (int)Math.Round(source.Width * ratio)), Math.Max(1, (int)Math.Round(source.Height * ratio)));
        }
    }
}
