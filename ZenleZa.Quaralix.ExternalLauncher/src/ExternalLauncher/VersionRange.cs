/*
 * Parses and represents an inclusive range of four-part versions, such as "1.0,2.*", and tests
 * whether a version lies in it. Parse splits the text at one comma. It reads the left side as a
 * lower bound, where wildcards and missing parts become 0, and the right side as an upper bound,
 * where they become int.MaxValue. It then builds the range through the private constructor, which
 * keeps the original text. Ranges whose bounds are all zeros and all int.MaxValue are flagged
 * boundless, and Contains accepts any version for them.
 */
using System;
using System.Diagnostics;

namespace ZenleZa.Quaralix.ExternalLauncher
{
    [DebuggerDisplay("{RangeText}")]
    public class VersionRange
    {
        /// <summary>
        /// Used only by Parse, which checks bound order itself where needed; keeps the caller's
        /// text as RangeText instead of rebuilding it.
        /// </summary>
        private VersionRange(Version minValue, Version maxValue, string rangeText)
        {
            MinValue = minValue ?? throw new ArgumentNullException(nameof(minValue));
            MaxValue = maxValue ?? throw new ArgumentNullException(nameof(maxValue));

            IsBoundless = IsMinVersion(minValue) && IsMaxVersion(maxValue);
            RangeText   = rangeText;
        }

        /// <summary>
        /// Rejects an upper bound below the lower one; equal bounds are accepted. RangeText is
        /// built from four components, so both versions need Build and Revision set, since
        /// Version.ToString(4) throws otherwise.
        /// </summary>
        internal VersionRange(Version minValue, Version maxValue)
        {
            MinValue = minValue ?? throw new ArgumentNullException(nameof(minValue));
            MaxValue = maxValue ?? throw new ArgumentNullException(nameof(maxValue));

            if (IsUpperBoundLessThanLowerBound(minValue, maxValue))
            {
                throw new VersionRangeException(ExternalWorkflowResources.VersionRange_UpperBoundLowerThanLowerBound);
            }

            IsBoundless = IsMinVersion(minValue) && IsMaxVersion(maxValue);
            RangeText   = MinValue.ToString(4) + BoundsSeparator + MaxValue.ToString(4);
        }

        private const string BoundsSeparator = ",";

        private const char VersionPartSeparator = '.';

        private const string WildcardSymbol = "*";

        internal string RangeText { get; }

        internal bool IsBoundless { get; }

        internal Version MaxValue { get; }

        internal Version MinValue { get; }

        /// <summary>
        /// Matches the upper sentinel that ParseUpperBound yields for an empty or all-wildcard
        /// bound; every component must be int.MaxValue.
        /// </summary>
        internal static bool IsMaxVersion(Version version)
        {
            return version.Major    == int.MaxValue &&
                   version.Minor    == int.MaxValue &&
                   version.Build    == int.MaxValue &&
                   version.Revision == int.MaxValue;
        }

        internal static bool IsMinVersion(Version version)
        {
            return version.Major    == 0 &&
                   version.Minor    == 0 &&
                   version.Build    == 0 &&
                   version.Revision == 0;
        }

        internal static VersionRange Parse(string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException(nameof(text));
            }

            // Only empty text reaches here after the null check. Whitespace-only text goes through
            // the single-bound path instead, where the trimmed empty bound also yields both
            // sentinels and so a boundless range.
            if (string.IsNullOrEmpty(text))
            {
                return CreateBoundlessRange(text);
            }

            // Counts comma-separated pieces: one means a single bound, two means exactly one
            // comma, and three or more are rejected below.
            var boundCount = text.Split(BoundsSeparator).Length;
            if (boundCount == 1)
            {
                var minValue = ParseLowerBound(text);
                var maxValue = ParseUpperBound(text);

                return new VersionRange(minValue, maxValue, text);
            }

            if (boundCount == 2)
            {
                var split = text.Split(BoundsSeparator, 2);
                var minValue = ParseLowerBound(split[0]);
                var maxValue = ParseUpperBound(split[1]);

                // Needed because the private constructor skips this check; e.g. "2.0,1.0" fails
                // here.
                if (IsUpperBoundLessThanLowerBound(minValue, maxValue))
                {
                    throw new VersionRangeException(ExternalWorkflowResources.VersionRange_UpperBoundLowerThanLowerBound);
                }

                return new VersionRange(minValue, maxValue, text);
            }

            throw new FormatException(ExternalWorkflowResources.VersionRange_TooManyCommas);
        }

        internal bool Contains(Version version)
        {
            if (version == null)
            {
                throw new ArgumentNullException(nameof(version));
            }

            if (IsBoundless)
            {
                return true;
            }

            // Both bounds are inclusive: the version is rejected only when one of the two
            // comparisons flags it, so a version equal to MinValue or MaxValue is accepted.
            var isLowerBoundInclusive = true;
            var isUpperBoundInclusive = true;

            if (MinValue.IsGreaterThan(version))
            {
                isLowerBoundInclusive = false;
            }

            if (MaxValue.IsLessThan(version))
            {
                isUpperBoundInclusive = false;
            }

            return isLowerBoundInclusive && isUpperBoundInclusive;
        }

        private static VersionRange CreateBoundlessRange(string rangeText)
        {
            var minValue = new Version(0,        0,        0,        0);
            var maxValue = new Version(int.MaxValue, int.MaxValue, int.MaxValue, int.MaxValue);

            return new VersionRange(minValue, maxValue, rangeText);
        }

        private static bool IsUpperBoundLessThanLowerBound(Version lowerBound, Version upperBound)
        {
            // Uses Version's ordering operator, so equal bounds pass and describe a single-version
            // range.
            return upperBound < lowerBound;
        }

        private static Version ParseLowerBound(string text)
        {
            return ParseSingleNumber(text.Trim(), 0);
        }

        /// <summary>
        /// Specific handling for the '*' wildcard character:
        /// http://nuget.codeplex.com/wikipage?title=SemanticVersioning#special-characters
        /// </summary>
        private static Version ParseSingleNumber(string versionNumberText, int wildcardReplacement)
        {
            if (versionNumberText == null)
            {
                throw new ArgumentNullException(nameof(versionNumberText));
            }

            // A blank bound fills every component with the replacement, giving the all-zero or
            // all-int.MaxValue sentinel.
            if (string.IsNullOrWhiteSpace(versionNumberText))
            {
                return new Version(wildcardReplacement, wildcardReplacement, wildcardReplacement, wildcardReplacement);
            }

            // At most four fragments are allowed; an empty fragment, as in "1..2", fails
            // TryParseIntOrWildcard and throws InvalidFragment.
            var parts = versionNumberText.Split(VersionPartSeparator);

            if (parts.Length > 4)
            {
                throw new FormatException(ExternalWorkflowResources.VersionRange_TooManyDots);
            }

            // Null marks a component that was '*' or absent; both are replaced by
            // wildcardReplacement at the end.
            int? major    = null;
            int? minor    = null;
            int? build    = null;
            int? revision = null;

            if (parts.Length > 0 && !TryParseIntOrWildcard(parts[0], out major))
            {
                throw new FormatException(string.Format(ExternalWorkflowResources.VersionRange_InvalidFragment, parts[0]));
            }

            if (parts.Length > 1 && !TryParseIntOrWildcard(parts[1], out minor))
            {
                throw new FormatException(string.Format(ExternalWorkflowResources.VersionRange_InvalidFragment, parts[1]));
            }

            // A number may not follow a wildcard: in "1.*.3" minor is null and build is 3, so the
            // build-step check throws. Consecutive wildcards such as "*.*" pass.
            if (major == null && minor != null)
            {
                throw new FormatException(ExternalWorkflowResources.VersionRange_StarsBeforeNumbers);
            }

            if (parts.Length > 2 && !TryParseIntOrWildcard(parts[2], out build))
            {
                throw new FormatException(string.Format(ExternalWorkflowResources.VersionRange_InvalidFragment, parts[2]));
            }

            if (minor == null && build != null)
            {
                throw new FormatException(ExternalWorkflowResources.VersionRange_StarsBeforeNumbers);
            }

            if (parts.Length > 3 && !TryParseIntOrWildcard(parts[3], out revision))
            {
                throw new FormatException(string.Format(ExternalWorkflowResources.VersionRange_InvalidFragment, parts[3]));
            }

            if (build == null && revision != null)
            {
                throw new FormatException(ExternalWorkflowResources.VersionRange_StarsBeforeNumbers);
            }

            // Example: for "1.4", ParseUpperBound gives 1.4.MaxValue.MaxValue and ParseLowerBound
            // gives 1.4.0.0.
            return new Version(
                major ?? wildcardReplacement,
                minor ?? wildcardReplacement,
                build ?? wildcardReplacement,
                revision ?? wildcardReplacement);
        }

        private static Version ParseUpperBound(string text)
        {
            return ParseSingleNumber(text.Trim(), int.MaxValue);
        }

        /// <summary>
        /// Each fragment is trimmed, so "1 . 2" parses. A '*' returns true with a null result,
        /// unlike non-numeric text, which returns false.
        /// </summary>
        private static bool TryParseIntOrWildcard(string text, out int? result)
        {
            var trimmedValue = text.Trim();

            if (trimmedValue == WildcardSymbol)
            {
                result = null;
                return true;
            }

            if (int.TryParse(trimmedValue, out var intVal))
            {
                result = intVal;
                return true;
            }

            result = null;
            return false;
        }
    }
}
