/*
 * Contract that takes the running version and returns an update-info DTO.
 */
using System;
using RestSharp;
using Zenrilio.Core.SyncDomain.DTO;

namespace Zenrilio.SyncCore.Common.WebSyncClient
{
    public interface IUpdateChecker
    {
        UpdateInfoDto CheckForUpdate(Version currentVersion);
    }
}
