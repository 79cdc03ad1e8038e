/*
 * Pairs sync settings with the changed data for one import.
 */
namespace Zenrilio.Core.SyncDomain.DTO
{
    public class SyncImportDataDto
    {
        public SyncSettingsDto SyncSettingsDto { get; set; }
        public SyncChangedDataDto ChangedDataDto { get; set; }
    }
}
