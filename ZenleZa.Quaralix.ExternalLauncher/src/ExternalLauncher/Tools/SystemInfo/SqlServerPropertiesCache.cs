/*
 * Shares SqlServerProperties across all reader instances in the process, keyed by server. Every
 * access goes through one lock.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;

namespace ZenleZa.Quaralix.ExternalLauncher.Tools.SystemInfo
{
    static class SqlServerPropertiesCache
    {
        /// <summary>
        /// Keys compare case-insensitively, so server names differing only in letter case share one
        /// entry.
        /// </summary>
        static readonly Dictionary<string, SqlServerProperties> _cache = new(StringComparer.OrdinalIgnoreCase);
        static readonly object _cacheLock = new();

        internal static void Add(string connectionString, SqlServerProperties properties)
        {
            var key = GetKey(connectionString);
            lock (_cacheLock)
                _cache[key] = properties;
        }

        internal static bool TryGet(string connectionString, out SqlServerProperties properties)
        {
            var key = GetKey(connectionString);
            lock (_cacheLock)
                return _cache.TryGetValue(key, out properties);
        }

        /// <summary>
        /// Only DataSource forms the key, so connection strings to the same server with different
        /// databases or credentials share one cached entry.
        /// </summary>
        private static string GetKey(string connectionString)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
            return builder.DataSource;
        }
    }
 }
