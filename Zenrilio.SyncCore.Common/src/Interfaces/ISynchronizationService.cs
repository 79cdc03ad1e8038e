/*
 * Top-level synchronization entry points: wizard data, first-run preparation, standard runs, local
 * clearing, recovery, website deletion and attachment. Most results are bool flags or strings.
 * RunStandardSynchronization takes a CancellationToken and a ClientVersion, the same type that
 * IProductDBApi.GetDesktopApplicationVersion returns.
 */
using Zenrilio.Core.Infrastructure.ClientVersion;
using System;
using System.Threading;

namespace Zenrilio.SyncCore.Common.Interfaces
{
    public interface ISynchronizationService
    {
        void SendDataToWizard();

        string SendDataToUpgradeWizard();

        void RunStandardSynchronization(CancellationToken cancellationToken, ClientVersion clientVersion);

        /// <summary>
        /// Wykonuje wszystkie czynności mające na celu inicjalizację połączenia z wirtualnym
        /// sklepem
        /// </summary>
        bool PrepareFirstRun();

        /// <summary>
        /// Wyczyszczenie całej bazy
        /// </summary>
        bool ClearLocalDB();

        bool SimpleRecovery(string email, string pass);

        bool DeleteWebsiteOnDemand(string email, string password);

        /// <summary>
        /// The API key comes back through the out parameter, alongside the success flag.
        /// </summary>
        bool AttachToExistingWebsite(string email, string password, string website, string connection, out string apiKey);

        void RegisterProgressChangedHandler(EventHandler<ProgressChangedEventArgs> handler);

        string GetAgreementUrl();
    }
}
