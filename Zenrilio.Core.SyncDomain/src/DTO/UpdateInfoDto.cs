/*
 * Describes an update as a flag, a System.Version and a download URL, all fixed at construction
 * because the setters are private.
 */
using System;

namespace Zenrilio.Core.SyncDomain.DTO
{
    public class UpdateInfoDto
    {
        public UpdateInfoDto(bool isUpdateAvailable, Version version, string downloadUrl)
        {
            if (version == null)
                throw new ArgumentNullException("version");

            this.IsUpdateAvailable = isUpdateAvailable;
            this.Version = version;
            // A null URL becomes an empty string, so DownloadUrl is never null.
            this.DownloadUrl = downloadUrl ?? string.Empty;
        }

        public bool IsUpdateAvailable { get; private set; }

        public Version Version { get; private set; }

        public string DownloadUrl { get; private set; }
    }
}
