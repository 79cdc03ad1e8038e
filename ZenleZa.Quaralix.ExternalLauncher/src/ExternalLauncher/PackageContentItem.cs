using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ZenleZa.Quaralix.ExternalLauncher
{
    /// <summary>
    /// Pozycja zawartości pakietu: plik (File) albo katalog (Directory) z własną zawartością.
    /// </summary>
    public abstract class PackageContentItem
    {
        /// <summary>
        /// Nazwy plików porównywane są bez względu na wielkość liter.
        /// </summary>
        internal static readonly IEqualityComparer<PackageContentItem> NameEqualityComparer = new NameComparer();

        /// <summary>
        /// Null and empty names are rejected here for every derived item.
        /// </summary>
        internal PackageContentItem(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Nazwa pozycji nie może być pusta.", nameof(name));

            Name = name;
        }

        public string Name { get; }

        internal abstract XElement ToXElement();

        /// <summary>
        /// Element o innej nazwie niż File i Directory daje null.
        /// </summary>
        internal static PackageContentItem FromXElement(XElement element)
        {
            // Element names compare exactly and case-sensitively.
            switch (element.Name.LocalName)
            {
                case "File":
                    // A missing Size or Time throws ArgumentNullException from the explicit long
                    // conversion. A missing Name fails in the constructor.
                    return new PackageFileItem((string)element.Attribute("Name"), (long)element.Attribute("Size"), (long)element.Attribute("Time"));
                case "Directory":
                    // Recurses into children. Unknown child elements are dropped instead of
                    // failing the whole directory.
                    return new PackageDirectoryItem((string)element.Attribute("Name"),
                        element.Elements().Select(FromXElement).Where(i => i != null).ToArray());
                default:
                    return null;
            }
        }

        private sealed class NameComparer : IEqualityComparer<PackageContentItem>
        {
            /// <summary>
            /// Tolerates nulls: two null items, or two null names, are equal.
            /// </summary>
            public bool Equals(PackageContentItem x, PackageContentItem y)
            {
                return StringComparer.OrdinalIgnoreCase.Equals(x?.Name, y?.Name);
            }

            /// <summary>
            /// Must use the same case-insensitive comparer as Equals, so "A.DLL" and "a.dll" hash
            /// alike.
            /// </summary>
            public int GetHashCode(PackageContentItem obj)
            {
                return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Name);
            }
        }
    }
}
