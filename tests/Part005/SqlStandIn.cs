using System;

namespace Zenrilio.Tests.Part005
{
    /// <summary>The SQL Server stand-in (stubs/SqlServer) on this machine; ZENRILIO_SQL overrides the connection string.</summary>
    internal static class SqlStandIn
    {
        internal static string ConnectionString =>
            Environment.GetEnvironmentVariable("ZENRILIO_SQL") ?? "Data Source=127.0.0.1,14330;Initial Catalog=erp;User ID=sa;Password=sa;Connect Timeout=5";
    }
}
