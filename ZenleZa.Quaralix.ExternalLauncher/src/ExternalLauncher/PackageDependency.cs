/*
 * Value object that pairs a dependency kind with an artifact query specification. The constructor
 * validates both parts, and Equals and GetHashCode compare them by value.
 */
using System;

namespace ZenleZa.Quaralix.ExternalLauncher
{
    public sealed class PackageDependency : IEquatable<PackageDependency>
    {
        public PackageDependency(PackageDependencyKind kind, ArtifactQuerySpecification specification)
        {
            // Enum.IsDefined rejects numeric casts to undefined values. The Name check means every
            // instance holds a specification with a non-null Name.
            if (!Enum.IsDefined(typeof(PackageDependencyKind), kind)) throw new ArgumentOutOfRangeException("kind");
            if (specification == null) throw new ArgumentNullException("specification");
            if (specification.Name == null) throw new ArgumentOutOfRangeException("specification");

            Kind = kind;
            Specification = specification;
        }

        public PackageDependencyKind Kind { get; }
        public ArtifactQuerySpecification Specification { get; }

        public bool Equals(PackageDependency other)
        {
            return other != null && Kind == other.Kind && Specification.Equals(other.Specification);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as PackageDependency);
        }

        public override int GetHashCode()
        {
            // The hash is the constant string hash XORed with both parts, so equal Kind and
            // Specification always give equal hashes.
            return "PackageDependency".GetHashCode() ^ Kind.GetHashCode() ^ Specification.GetHashCode();
        }
    }
}
