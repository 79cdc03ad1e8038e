/*
 * Contract for reading the SQL Server product version as a Version.
 */
using System;

namespace ZenleZa.Quaralix.ExternalLauncher.Tools.SystemInfo
{
    public interface ISqlServerPropertiesReader
    {
        Version GetProductVersion();
    }
}
