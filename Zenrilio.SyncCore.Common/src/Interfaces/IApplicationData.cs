using Zenrilio.Core.SyncDomain.Authorization;
using Zenrilio.SyncCore.Common.ServiceArguments;

namespace Zenrilio.SyncCore.Common.Interfaces
{
    /// <summary>
    /// Startup data shared by the service: parsed command line arguments and the login used against
    /// the shop.
    /// </summary>
    public interface IApplicationData
    {
        /// <summary>
        /// Argumenty z wiersza poleceń
        /// </summary>
        SyncLaunchArgs LaunchArguments { get; }
        /// <summary>
        /// Klasa przechowująca dane uwierzytelnienia aplikacji - login i hasło
        /// </summary>
        ZenrilioCredentials ZenrilioCredentials { get; }
    }
}
