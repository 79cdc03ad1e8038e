/*
 * Public exception for package failures. The constructors without a message use the default text
 * from ExternalWorkflowResources, and the inner-exception forms keep the cause.
 */
using System;

namespace ZenleZa.Quaralix.ExternalLauncher
{
    [Serializable]
    public sealed class PackageException
		: Exception
	{
		internal PackageException()
			: base(ExternalWorkflowResources.PackageExceptionMessage)
		{
		}

		internal PackageException(string message)
			: base(message)
		{
		}

		internal PackageException(Exception innerException)
			: base(ExternalWorkflowResources.PackageExceptionMessage, innerException)
		{
		}

		internal PackageException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
