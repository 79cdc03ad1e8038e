using System;
using System.IO;

namespace ZenleZa.Quaralix.ExternalLauncher
{
    /// <summary>
    /// Pakiet: manifest wraz z fabryką strumienia zawartości (pobieranej dopiero przy otwarciu).
    /// </summary>
    public sealed class Package
    {
        private readonly Func<Stream> _contentsStreamFactory;
        private readonly string _manifestText;
        private readonly PackageManifest _manifest;

        /// <summary>
        /// Only the factory is required. It is stored, not invoked, so no content stream opens
        /// here. Manifest text and manifest may be null.
        /// </summary>
        internal Package(Func<Stream> contentsStreamFactory, string manifestText, PackageManifest manifest)
        {
            _contentsStreamFactory = contentsStreamFactory ?? throw new ArgumentNullException(nameof(contentsStreamFactory));
            _manifestText = manifestText;
            _manifest = manifest;
        }
    }
}
