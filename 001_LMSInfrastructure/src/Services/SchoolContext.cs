/*
 * Builds the current user's school branding from its Schools row and settings, and keeps it in the
 * memory cache for 30 minutes per school. Invalidate drops a school's entry so the next read
 * rebuilds it.
 */
using LMS.Application.Abstractions;
using LMS.Infrastructure.Persistence;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;

namespace LMS.Infrastructure.Services;

internal sealed class SchoolContext : ISchoolContext
{
    private readonly AppDbContext _db;
    private readonly ICurrentUser _currentUser;
    private readonly IMemoryCache _cache;

    public SchoolContext(AppDbContext db, ICurrentUser currentUser, IMemoryCache cache)
    {
        _db = db;
        _currentUser = currentUser;
        _cache = cache;
    }

    private static string Key(int schoolId) => $"school-branding:{schoolId}";

    public async Task<SchoolBranding> GetBrandingAsync(CancellationToken ct = default)
    {
        // A user with no school id gets the default branding, which is not cached.
        if (_currentUser.SchoolId is not { } schoolId) return SchoolBranding.Default;

        return await _cache.GetOrCreateAsync(Key(schoolId), async entry =>
        {
            entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(30);

            var row = await _db.Schools.AsNoTracking()
                .Where(s => s.Id == schoolId)
                .Select(s => new { s.Name, s.LogoPath, Setting = s.Setting })
                .FirstOrDefaultAsync(ct);

            // An unknown school id yields the default, and that default is cached like any other
            // result.
            if (row is null) return SchoolBranding.Default;
            var cfg = row.Setting;
            // A school without settings keeps its own name and logo on top of the default values.
            if (cfg is null) return SchoolBranding.Default with { SchoolName = row.Name, LogoUrl = row.LogoPath };

            return new SchoolBranding(
                SchoolName: row.Name,
                LogoUrl: row.LogoPath,
                LanguageCode: cfg.LanguageCode,
                IsRtl: cfg.IsRtl,
                DarkNavbar: cfg.NavbarTheme == LMS.Domain.Enums.NavbarTheme.Dark,
                HeaderColor: cfg.HeaderColor,
                AccentColor: cfg.AccentColor,
                CurrencySymbol: cfg.CurrencySymbol);
        }) ?? SchoolBranding.Default;
    }

    /// <summary>
    /// Call this after changing a school's name, logo or settings; otherwise readers see the old
    /// branding until the 30-minute expiry.
    /// </summary>
    public void Invalidate(int schoolId) => _cache.Remove(Key(schoolId));
}
