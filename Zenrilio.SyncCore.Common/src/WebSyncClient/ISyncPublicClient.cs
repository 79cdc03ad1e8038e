/*
 * Contract for three calls: a ping returning a DateTime, an update check, and attaching with admin
 * credentials.
 */
using System;
using Zenrilio.Core.SyncDomain.DTO;

namespace Zenrilio.SyncCore.Common.WebSyncClient
{
    public interface ISyncPublicClient
    {
        DateTime Ping();

        UpdateVersionDto CheckUpdate();

        string AttachToExistingWebsite(AdminCredentialsWebsiteDto credentials);
    }
}
