/*
 * Internal exception raised when a manifest cannot be read. As with PackageException, the
 * constructors without a message use a default resource text and the inner forms wrap the cause.
 */
using System;

namespace ZenleZa.Quaralix.ExternalLauncher
{
    [Serializable]
    internal sealed class PackageManifestException
		: Exception
	{
		internal PackageManifestException()
			: base(ExternalWorkflowResources.PackageManifestExceptionMessage)
		{
		}

		internal PackageManifestException(string message)
			: base(message)
		{
		}

		internal PackageManifestException(Exception innerException)
			: base(ExternalWorkflowResources.PackageManifestExceptionMessage, innerException)
		{
		}

		internal PackageManifestException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
