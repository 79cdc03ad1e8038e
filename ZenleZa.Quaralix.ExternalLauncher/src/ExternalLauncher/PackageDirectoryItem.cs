/*
 * Represents a named directory in package contents. It serializes itself and all its children,
 * recursively, into a Directory element.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;

namespace ZenleZa.Quaralix.ExternalLauncher
{
    [DebuggerDisplay("{Name}")]
    public sealed class PackageDirectoryItem
        : PackageContentItem
    {
        internal PackageDirectoryItem(string name, IEnumerable<PackageContentItem> contents)
            : base(name)
        {
            ArgumentNullException.ThrowIfNull(contents, nameof(contents));

            // Distinct keeps the first item of each name, in order, so the two sequences differ
            // only when a name repeats. For example, names a, b, a give a, b, and the constructor
            // throws.
            if (!contents.SequenceEqual(contents.Distinct(NameEqualityComparer)))
                throw new ArgumentOutOfRangeException(nameof(contents), "Lista zawiera powielone pozycje.");

            Contents = contents;
        }

        internal IEnumerable<PackageContentItem> Contents { get; }

        internal override XElement ToXElement()
        {
            var element = new XElement("Directory",
                new XAttribute("Name", Name));

            // Each child writes its own element, so nested directories recurse.
            foreach (var item in this.Contents)
            {
                element.Add(item.ToXElement());
            }

            return element;
        }
    }
}
