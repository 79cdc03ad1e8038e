/*
 * Reads package rows from the InsLauncher.Packages table. Query builds a filtered SELECT through
 * PrepareCommand and turns each row into a PackageQueryResult. The column list, and so the columns
 * read, grows with the scope. Manifest XML is parsed as soon as the row is read. The package
 * contents are only downloaded later, by GetPackageStream on a new connection, when the Package
 * built by the lazy loader calls its stream delegate. Each database call takes its own connection
 * from the factory, and SQL errors are rethrown as DatabaseException.
 */
using Microsoft.Data.SqlClient;
using ZenleZa.Quaralix.ExternalLauncher.Tools.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace ZenleZa.Quaralix.ExternalLauncher
{
    public class SqlDatabasePackageSource
    {
        /// <summary>
        /// Size thresholds used by FormatBytes: below 1024 bytes is shown in B, below 1048576 in
        /// KB, and anything above in MB.
        /// </summary>
        private const int _kilobyte = 1024; // 1 KiB
         private const int _megabyte = 1048576; // 1024 * 1 KiB = 1 MiB

        /// <summary>
        /// Called once per database operation, so Query and every package download open and dispose
        /// separate connections.
        /// </summary>
        private readonly Func<SqlConnection> _connectionFactory;
        private readonly ILog _log;

        public SqlDatabasePackageSource(Func<SqlConnection> connectionFactory, ILog log)
        {
            _connectionFactory = connectionFactory;
            _log = log;
        }

        /// <summary>
		/// Wykonuje zapytanie do bazy o pakiety pasujące do zadanej specyfikacji.
		/// </summary>
		/// <param name="specification">Specyfikacja zapytania.</param>
        /// <param name="scope">Zakres zapytania.</param>
        /// <returns>Kolekcja wyników zapytania.</returns>
        public IEnumerable<PackageQueryResult> Query(ArtifactQuerySpecification specification, PackageQueryScope scope)
		{
			// SqlException from opening, executing or reading is wrapped as DatabaseException;
			// per-row parse errors are handled inside the loop instead.
			try
			{
                using var connection = _connectionFactory();
                connection.Open();
                using var command = connection.CreateCommand();
                // Column ordinals read below depend on the order CreateColumnListForSelectQuery
                // emits: 0 name, 1 to 4 version parts, 5 content length, 6 manifest, 7 local id.
                PrepareCommand(command, specification, scope);
                var results = new List<PackageQueryResult>();

                using (SqlDataReader reader = command.ExecuteReader())
                {
                    // All rows are copied into a list before returning, because the reader and
                    // connection are disposed when the method exits.
                    while (reader.Read())
                    {
                        try
                        {
                            var identity = new ArtifactIdentity(reader.GetString(0),
                                new Version(reader.GetInt32(1), reader.GetInt32(2), reader.GetInt32(3), reader.GetInt32(4)));

                            long byteSize = reader.GetInt64(5);
                            // The scope checks rely on enum ordering: ManifestOnly adds column 6
                            // and PackageLocalId adds column 7, exactly as the column list does.
                            var manifestText = scope >= PackageQueryScope.ManifestOnly ? reader.GetString(6) : null;
                            var localId = scope >= PackageQueryScope.PackageLocalId ? reader.GetGuid(7) : Guid.Empty;

                            results.Add(CreateResult(identity, byteSize, manifestText, localId));
                        }
                        catch (ArgumentException ex)
                        {
                            // A row that raises ArgumentException or PackageManifestException is
                            // logged and skipped, so one bad row does not fail the whole query.
                            _log?.LogException(ex);
                        }
                        catch (PackageManifestException ex)
                        {
                            _log?.LogException(ex);
                        }
                    }
                }

                return results;
			}
			catch (SqlException ex)
			{
				throw new DatabaseException(ex);
			}
		}

        /// <summary>
        /// Builds the SELECT column list for a scope; the ordering here must stay in step with the
        /// ordinals read in Query.
        /// </summary>
        private static string CreateColumnListForSelectQuery(PackageQueryScope scope)
        {
			// DATALENGTH returns the size of the contents in bytes, so the size is known without
			// transferring the contents.
			string columnList = "Name, VersionMajor, VersionMinor, VersionBuild, VersionRevision, DATALENGTH(Contents)";
            
			if (scope >= PackageQueryScope.ManifestOnly)
			{
				columnList += ", Manifest";
				if (scope >= PackageQueryScope.PackageLocalId)
					columnList += ", LocalId";
			}

			return columnList;
        }

        /// <summary>
        /// Both loaders stay null when the manifest text is empty or fails to parse, and the
        /// package loader also stays null when no local id was selected.
        /// </summary>
        private PackageQueryResult CreateResult(ArtifactIdentity identity, long size, string manifestText, Guid localId)
		{
			Lazy<PackageManifest> manifestLoader = null;
			Lazy<Package> packageLoader = null;
			if (!string.IsNullOrEmpty(manifestText))
			{
				var manifest = LoadManifest(manifestText);
				if (manifest != null)
				{
					// The manifest is already parsed here; the Lazy only wraps the finished
					// object. LazyThreadSafetyMode.None means it must not be first read from two
					// threads at once.
					manifestLoader = new Lazy<PackageManifest>(() => manifest, LazyThreadSafetyMode.None);
					if (!localId.Equals(Guid.Empty))
						packageLoader = new Lazy<Package>(() => new Package(() => GetPackageStream(localId, size), manifestText, manifest), LazyThreadSafetyMode.None);
				}
			}

			return new PackageQueryResult(identity, size, manifestLoader, packageLoader);
        }

        /// <summary>
        /// Example: 1536 bytes gives 1536 / 1024 = 1.5, shown as "1.5 KB"; 1048576 gives "1 MB".
        /// Values are rounded to two decimals and formatted with the current culture.
        /// </summary>
        private string FormatBytes(long bytes)
        {
            if (bytes < _kilobyte)
                return $"{bytes} B";
            else if (bytes < _megabyte)
                return $"{Math.Round((double)bytes / _kilobyte, 2)} KB";
            else
                return $"{Math.Round((double)bytes / _megabyte, 2)} MB";
        }

        /// <summary>
        /// Copies the Contents column of one package into a temporary file and returns that file's
        /// stream. The caller owns the stream, and disposing it deletes the file. The size argument
        /// is only used in log messages.
        /// </summary>
        private Stream GetPackageStream(Guid packageLocalId, long size)
		{
			try
			{
                using var connection = _connectionFactory();
                connection.Open();
                using var command = connection.CreateCommand();
                // A ten-minute timeout, in seconds, because the whole contents column is
                // transferred during this one command.
                command.CommandTimeout = 600;
                command.CommandText = "SELECT Contents FROM InsLauncher.Packages WHERE LocalId = @LocalId";
                command.Parameters.AddWithValue("@LocalId", packageLocalId);

                // SequentialAccess streams the column in pieces through GetBytes instead of
                // loading the whole value into memory.
                using (var reader = command.ExecuteReader(CommandBehavior.SequentialAccess))
                {
                    reader.Read();
                    int bufferSize = 4096;
                    var buffer = new byte[bufferSize];
                    long offset = 0;
                    long bytesRead;
                    string file = Path.GetTempFileName();
                    string humanReadableSize = FormatBytes(size);

                    _log?.LogMessage($"Pobieranie pakietu {packageLocalId} do pliku {file} - start");
                    // DeleteOnClose ties the temporary file's lifetime to the returned stream, so
                    // it is not disposed here.
                    var stream = File.Create(file, bufferSize, FileOptions.DeleteOnClose);
                    var chunksSinceLog = 0;
                    var chunksBetweenLogs = 5120;
                    // GetBytes copies up to 4096 bytes starting at offset and returns 0 once the
                    // end of the value is reached, which ends the loop.
                    while ((bytesRead = reader.GetBytes(0, offset, buffer, 0, bufferSize)) > 0)
                    {
                        stream.Write(buffer, 0, (int)bytesRead);
                        offset += bytesRead;

                        // The post-increment fires when the counter reaches 5120, that is on the
                        // 5121st chunk. That gives a progress message about every 5121 × 4096 =
                        // 20,975,616 bytes, roughly 20 MB.
                        if (chunksSinceLog++ == chunksBetweenLogs)
                        {
                            _log?.LogMessage($"Pakiet {packageLocalId} - pobrano {FormatBytes(offset)} z {humanReadableSize}");
                            chunksSinceLog = 0;

                        }
                    }

                    // Rewinds so the caller reads the package from its first byte rather than from
                    // the end of the written data.
                    stream.Position = 0;
                    _log?.LogMessage($"Pobieranie pakietu {packageLocalId} do pliku {file} - koniec. Pobrano {FormatBytes(offset)}.");
                    return stream;
                }
			}
			catch (UnauthorizedAccessException ex)
			{
				throw new DatabaseException(ex);
			}
			catch (IOException ex)
			{
				throw new DatabaseException(ex);
			}
			catch (SqlException ex)
			{
				throw new DatabaseException(ex);
			}
		}

		/// <summary>
		/// Returns null for malformed XML after logging it. Other exceptions from FromXElement
		/// propagate, and Query catches PackageManifestException per row.
		/// </summary>
		private PackageManifest LoadManifest(string manifestText)
		{
			try
			{
                return PackageManifest.FromXElement(XElement.Parse(manifestText));
			}
			catch (XmlException ex)
			{
				_log?.LogException(ex);
				return null;
			}
		}

		/// <summary>
		/// Adds WHERE conditions only for the parts of the specification that are set; with neither
		/// name nor version, every package row is selected.
		/// </summary>
		private void PrepareCommand(SqlCommand command, ArtifactQuerySpecification specification, PackageQueryScope scope)
		{
			string name = specification.Name;
			var version = specification.Version;
			string columnList = CreateColumnListForSelectQuery(scope);

			command.CommandText = $"SELECT {columnList} FROM InsLauncher.Packages";
			var conditions = new List<string>();

			if (name != null)
			{
				// A prefix search uses LIKE with '!' as the escape character, so wildcard
				// characters in the name are matched literally.
				if (specification.IsPrefix)
				{
					conditions.Add(@"Name LIKE (@Name + N'%') ESCAPE N'!'");
					// '!' is doubled first so the escapes added afterwards are not escaped again.
					// Example: "a_b%" becomes "a!_b!%", and the query then appends '%'.
					command.Parameters.AddWithValue("@Name", name.Replace("!", "!!").Replace("%", "!%").Replace("_", "!_").Replace("[", "!["));
				}
				else
				{
					conditions.Add("Name = @Name");
					command.Parameters.AddWithValue("@Name", name);
				}
			}

			// Matches all four version parts exactly. A Version built with fewer than four parts
			// has Build or Revision set to -1, and that value is compared as is.
			if (version != null)
			{
				conditions.Add("VersionMajor = @VersionMajor");
				command.Parameters.AddWithValue("@VersionMajor", version.Major);
				conditions.Add("VersionMinor = @VersionMinor");
				command.Parameters.AddWithValue("@VersionMinor", version.Minor);
				conditions.Add("VersionBuild = @VersionBuild");
				command.Parameters.AddWithValue("@VersionBuild", version.Build);
				conditions.Add("VersionRevision = @VersionRevision");
				command.Parameters.AddWithValue("@VersionRevision", version.Revision);
			}

			if (conditions.Count > 0)
				command.CommandText += " WHERE " + string.Join(" AND ", conditions);
		}
    }
}
