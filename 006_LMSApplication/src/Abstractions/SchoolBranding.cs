namespace LMS.Application.Abstractions;

/// <summary>
/// What every page needs from the tenant before it can render — the name, logo,
/// language, colours and currency of the school.
/// </summary>
public sealed record SchoolBranding(
    string SchoolName,
    string? LogoUrl,
    string LanguageCode,
    bool IsRtl,
    bool DarkNavbar,
    string HeaderColor,
    string AccentColor,
    string CurrencySymbol)
{
    /// <remarks>
    /// What a page renders before a tenant has been resolved, so a layout never
    /// has to deal with a missing branding.
    /// </remarks>
    public static SchoolBranding Default { get; } = new(
        SchoolName: "LMS",
        LogoUrl: null,
        LanguageCode: "en",
        IsRtl: false,
        DarkNavbar: true,
        HeaderColor: "#1d4ed8",
        AccentColor: "#4f46e5",
        CurrencySymbol: "Rs");
}
