/*
 * Contract for fetching synchronization settings from an optional last sync date and the client
 * version, returning a settings DTO.
 */
using Zenrilio.Core.SyncDomain.DTO;
using Zenrilio.Core.SyncDomain.DTO.DataTransferObject;
using Zenrilio.Core.Infrastructure.ClientVersion;
using System;

namespace Zenrilio.SyncCore.Common.Interfaces
{
    public interface ISynchroSettingsService
    {
        SyncSettingsDto ProcessSettings(
             DateTime? lastSyncDate,
             ClientVersion clientVersion);

    }
}
