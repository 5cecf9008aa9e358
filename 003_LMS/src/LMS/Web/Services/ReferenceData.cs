using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace LMS.Web.Services;

/// <summary>
/// Picker data for institute settings: countries come from the installed
/// culture→region mappings (natural names) and currencies from regions that
/// actually use them (name + ISO code, with the region's symbol). Built once
/// per process.
/// </summary>
public static class ReferenceData
{
    /// <summary>
    /// This matches exactly '#' followed by six hex digits in either case. Three-digit shorthand
    /// and eight-digit alpha forms are rejected. Every HeaderColors preset fits it.
    /// </summary>
    public const string HexColorPattern = @"^#[0-9a-fA-F]{6}$";

    /// <summary>
    /// Lists the zones installed on the host, so the choices and their Ids depend on the operating
    /// system the app runs on.
    /// </summary>
    public static IEnumerable<SelectListItem> TimeZones() =>
        TimeZoneInfo.GetSystemTimeZones().Select(t => new SelectListItem(t.DisplayName, t.Id));

    /// <summary>
    /// Returns false for any Id the host does not know, so a value saved on one OS may fail this
    /// check on another.
    /// </summary>
    public static bool IsValidTimeZone(string id) =>
        TimeZoneInfo.TryFindSystemTimeZoneById(id, out _);

    /// <summary>Validates an uploaded header/sign image (null = OK).</summary>
    public static string? ValidateImage(Microsoft.AspNetCore.Http.IFormFile? file)
    {
        // No file, or a zero-byte file, is not an error. A null result means there is no message
        // to show.
        if (file == null || file.Length == 0) return null;
        // The limit is inclusive: exactly 2,097,152 bytes is accepted.
        if (file.Length > MaxImageBytes) return "Image must be 2 MB or smaller.";
        // The check uses the client-supplied file name only. Lowercasing lets ".PNG" and ".JPG"
        // pass.
        var ext = Path.GetExtension(file.FileName).ToLowerInvariant();
        if (!ImageExtensions.Contains(ext))
            return "Only PNG, JPG or WEBP images are allowed.";
        return null;
    }

    /// <summary>
    /// 2 * 1024 * 1024 = 2,097,152 bytes.
    /// </summary>
    public const long MaxImageBytes = 2 * 1024 * 1024; // 2 MB

    /// <summary>
    /// Cultures whose name cannot build a RegionInfo are skipped instead of failing the whole list.
    /// DistinctBy keeps the first culture found for each two-letter region, so a region shared by
    /// several cultures appears once. It is built once, on first use, for the life of the process.
    /// </summary>
    private static readonly System.Lazy<List<RegionInfo>> Regions = new(() =>
        CultureInfo.GetCultures(CultureTypes.SpecificCultures)
            .Select(c => { try { return new RegionInfo(c.Name); } catch { return null; } })
            .Where(r => r != null && r.TwoLetterISORegionName.Length == 2)
            .DistinctBy(r => r!.TwoLetterISORegionName)
            .ToList()!);

    /// <summary>
    /// Distinct guards against two region codes that share an English name, so the picker never
    /// shows duplicate entries.
    /// </summary>
    public static IReadOnlyList<string> Countries { get; } =
        Regions.Value.Select(r => r.EnglishName).Distinct().Order().ToList();

    /// <summary>(ISO code, display label, symbol).</summary>
    public static IReadOnlyList<(string Code, string Label, string Symbol)> Currencies { get; } =
        Regions.Value.GroupBy(r => r.ISOCurrencySymbol)
            .Select(g => (g.Key,
                          $"{g.First().CurrencyEnglishName} ({g.Key})",
                          g.First().CurrencySymbol))
            .OrderBy(x => x.Item2)
            .ToList();

    /// <summary>(culture code, label, RTL).</summary>
    public static readonly IReadOnlyList<(string Code, string Label, bool Rtl)> Languages =
    [
        ("en", "English", false),
        ("ur", "Urdu (اردو)", true),
        ("ar", "Arabic (العربية)", true)
    ];

    /// <summary>Header background presets (name, hex).</summary>
    public static readonly IReadOnlyList<(string Name, string Hex)> HeaderColors =
    [
        ("Blue", "#1d4ed8"), ("Dark", "#1f2937"), ("Red", "#b91c1c"),
        ("Dark Green", "#14532d"), ("Green", "#16a34a"), ("White", "#ffffff")
    ];

    public static readonly string[] ImageExtensions = [".png", ".jpg", ".jpeg", ".webp"];
}
