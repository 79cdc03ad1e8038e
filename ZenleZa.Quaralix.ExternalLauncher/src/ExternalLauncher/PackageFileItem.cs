/*
 * Represents a file entry in package contents with a non-negative Size and Time, serialized as a
 * File element that carries both values as attributes.
 */
using System;
using System.Diagnostics;
using System.Xml.Linq;

namespace ZenleZa.Quaralix.ExternalLauncher
{
	[DebuggerDisplay("{Name}")]
	public sealed class PackageFileItem
		: PackageContentItem
	{
		internal PackageFileItem(string name, long size, long time)
			: base(name)
		{
			// Zero is accepted for both values; only negative values are rejected.
			if (size < 0L)
				throw new ArgumentOutOfRangeException(nameof(size));

			if (time < 0L)
				throw new ArgumentOutOfRangeException(nameof(time));

			this.Size = size;
			this.Time = time;
		}

		internal long Size { get; }
		internal long Time { get; }

		internal override XElement ToXElement()
		{
			return new XElement("File",
				new XAttribute("Name", this.Name),
				new XAttribute("Size", this.Size),
				new XAttribute("Time", this.Time));
		}
	}
}
