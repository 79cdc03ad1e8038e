namespace Zenrilio.ConnectorAPI.Interfaces
{
    /// <summary>
    /// Connection tester of a connector's host program; the synchronizer only binds it.
    /// </summary>
    public interface ISferaConnectionTester
    {
    }
}
