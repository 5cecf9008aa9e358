using System.Text.RegularExpressions;

namespace LMS.Application.Common;

/// <summary>
/// Receipt, admission and sibling numbering: finds the highest numeric suffix in
/// use for a prefix and returns the next one above it.
///
/// Non-numeric suffixes (PFX-OLD) are ignored rather than breaking the parse, and
/// a suffix too long to be a number doesn't throw.
/// </summary>
public static partial class NumberSequence
{
    [GeneratedRegex(@"(\d+)$")]
    private static partial Regex TrailingDigits();

    public static string Next(string prefix, IEnumerable<string> existing, int width = 4)
    {
        prefix = prefix?.Trim() ?? string.Empty;
        var highest = 0;

        foreach (var raw in existing)
        {
            var value = raw.Trim();
            // Prefix matching ignores case, and an empty prefix matches every value, so any
            // all-digit value counts.
            if (!value.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                continue;

            var suffix = value[prefix.Length..];
            // The whole suffix must be ASCII digits, so PFX-OLD and PFX12A are skipped; the regex
            // then just takes that digit run.
            if (suffix.Length == 0 || !suffix.All(char.IsAsciiDigit))
                continue;

            var run = TrailingDigits().Match(suffix);
            // int.TryParse fails rather than throws on a suffix too large for int, and that entry
            // is ignored.
            if (run.Success && int.TryParse(run.Value, out var n) && n > highest)
                highest = n;
        }

        // With nothing matching, numbering starts at 1: prefix R and width 4 give R0001. Numbers
        // wider than width are not cut.
        return prefix + (highest + 1).ToString().PadLeft(width, '0');
    }

    public static string Normalize(string value)
        => new(value.Where(c => !char.IsWhiteSpace(c)).ToArray());
}
