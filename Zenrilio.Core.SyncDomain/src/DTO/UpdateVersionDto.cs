namespace Zenrilio.Core.SyncDomain.DTO
{
    public class UpdateVersionDto
    {
        /// <summary>
        /// Version as text, unlike UpdateInfoDto, which holds a Version object.
        /// </summary>
        public string Version { get; set; }

        public string DownloadUrl { get; set; }
    }
}
