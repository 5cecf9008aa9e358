/*
 * Loads school branding asynchronously, and Invalidate takes the id of one school.
 */
namespace LMS.Application.Abstractions;

public interface ISchoolContext
{
    Task<SchoolBranding> GetBrandingAsync(CancellationToken ct = default);
    void Invalidate(int schoolId);
}
