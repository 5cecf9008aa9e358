/*
 * Fills {Letters} tokens in letter and SMS text from a dictionary matched case-insensitively, and
 * lists the distinct token names that a template uses.
 */
using System.Text.RegularExpressions;

namespace LMS.Application.Communication;

/// <summary>
/// Letters and SMS share this.
/// </summary>
public static partial class TemplateRenderer
{
    [GeneratedRegex(@"\{([A-Za-z]+)\}")]
    private static partial Regex Token();

    public static string Render(string template, IReadOnlyDictionary<string, string> values)
    {
        var map = new Dictionary<string, string>(values, StringComparer.OrdinalIgnoreCase);
        // A token with no key stays as written, so {Month} with no Month entry is left unchanged;
        // a null value renders as empty.
        return Token().Replace(template ?? string.Empty, m =>
            map.TryGetValue(m.Groups[1].Value, out var v) ? v ?? string.Empty : m.Value);
    }

    public static IReadOnlyList<string> Placeholders(string template)
        => Token().Matches(template ?? string.Empty).Select(m => m.Groups[1].Value)
            .Distinct(StringComparer.OrdinalIgnoreCase).ToList();
}
