using LMS.Application.Accounts;
using LMS.Application.Behaviour;
using LMS.Application.Communication;
using LMS.Application.Grading;
using LMS.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace LMS.Infrastructure.Persistence;

/// <summary>
/// Gives a saved school the lookup rows it needs from day one: settings, pass criteria, grading
/// scale, system ledger heads, behaviour traits, certificate and SMS templates. Each set is added
/// only when the school has none of it, so running it again changes nothing.
/// </summary>
public static class SchoolProvisioner
{
    public static async Task EnsureDefaultsAsync(AppDbContext db, int schoolId, CancellationToken ct)
    {
        async Task AddIfNone<T>(DbSet<T> set, IEnumerable<T> rows) where T : LMS.Domain.Common.TenantEntity
        {
            if (!await set.IgnoreQueryFilters().AnyAsync(x => x.SchoolId == schoolId, ct)) set.AddRange(rows);
        }
        await AddIfNone(db.SchoolSettings, [new SchoolSetting { SchoolId = schoolId }]);
        await AddIfNone(db.FailCriteria, [new FailCriteria { SchoolId = schoolId }]);
        await AddIfNone(db.GradeScales, GradeCalculator.DefaultScale(schoolId));
        await AddIfNone(db.AccountHeads, SystemHeads.Defaults(schoolId));
        await AddIfNone(db.Traits, Ratings.DefaultTraits(schoolId));
        await AddIfNone(db.CertificateTemplates, DefaultTemplates.Certificates(schoolId));
        await AddIfNone(db.SmsTemplates, DefaultTemplates.Sms(schoolId));
        await db.SaveChangesAsync(ct);
    }
}
