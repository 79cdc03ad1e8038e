/*
 * Creates ZenrilioCredentials without taking any input.
 */
namespace Zenrilio.Sync.App
{
    using Core.SyncDomain.Authorization;

    public interface IZenrilioCredentialsCreator
    {
        ZenrilioCredentials CreateCredentials();
    }
}
