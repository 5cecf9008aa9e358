/*
 * Exposes endpoints through which a campus install and the cloud server exchange a school's whole
 * data set as gzip snapshots. Every action first calls Auth, which maps the X-Sync-Key header to a
 * SchoolSetting row and its school. Query filters are bypassed because no user is signed in. Push
 * buffers and unpacks the body, imports it into that school, invalidates the school context, then
 * writes back the sync key and server URL with a note. Pull exports the school's snapshot tagged
 * "cloud" and returns it packed.
 */
using LMS.Application.Abstractions;
using LMS.Domain.Entities;
using LMS.Infrastructure.Persistence;
using LMS.Infrastructure.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace LMS.Web.Controllers;

/// <summary>
/// Campus↔Cloud data exchange. Each call is authenticated by a school's
/// sync key sent in the X-Sync-Key header.
/// </summary>
[ApiController]
[AllowAnonymous]
[IgnoreAntiforgeryToken]
[Route("api/cloud")]
[RequestSizeLimit(512L * 1024 * 1024)]
public sealed class CloudSyncApiController : ControllerBase
{
    private readonly AppDbContext _db;
    private readonly DataSnapshotService _snapshots;
    private readonly ISchoolContext _schoolContext;

    public CloudSyncApiController(AppDbContext db, DataSnapshotService snapshots, ISchoolContext schoolContext)
    {
        _db = db; _snapshots = snapshots; _schoolContext = schoolContext;
    }

    private async Task<(int SchoolId, SchoolSetting Setting)?> Auth(CancellationToken ct)
    {
        var key = Request.Headers["X-Sync-Key"].FirstOrDefault();
        // A missing header or a key under 20 characters returns null without querying; each action
        // turns null into 401.
        if (string.IsNullOrWhiteSpace(key) || key.Length < 20) return null;
        var setting = await _db.SchoolSettings.IgnoreQueryFilters()
            .FirstOrDefaultAsync(s => s.CloudSyncKey == key && !s.IsDeleted, ct);
        // The setting is returned with the id so Push can read the key and URL before the import.
        return setting is null ? null : (setting.SchoolId, setting);
    }

    [HttpGet("status")]
    public async Task<IActionResult> Status(CancellationToken ct)
    {
        var auth = await Auth(ct);
        if (auth is null) return Unauthorized(new { ok = false, message = "Invalid sync key." });

        // If no school row is found, the response carries school null instead of failing.
        var school = await _db.Schools.IgnoreQueryFilters().FirstOrDefaultAsync(s => s.Id == auth.Value.SchoolId, ct);
        return Ok(new
        {
            ok = true,
            school = school?.Name,
            lastSyncOn = auth.Value.Setting.CloudSyncLastOn,
            lastSyncNote = auth.Value.Setting.CloudSyncLastNote,
            serverTime = DateTime.UtcNow
        });
    }

    [HttpPost("push")]
    public async Task<IActionResult> Push(CancellationToken ct)
    {
        var auth = await Auth(ct);
        if (auth is null) return Unauthorized(new { ok = false, message = "Invalid sync key." });

        DataSnapshot snapshot;
        try
        {
            await using var buffer = new MemoryStream();
            await Request.Body.CopyToAsync(buffer, ct);
            // The whole body is held in memory, up to the 512 MiB request limit. It is rewound so
            // Unpack reads from the start.
            buffer.Position = 0;
            snapshot = DataSnapshotService.Unpack(buffer);
        }
        catch (Exception ex)
        {
            // Any unpack exception becomes a 400 with its message, before anything is imported.
            return BadRequest(new { ok = false, message = "Unreadable snapshot: " + ex.Message });
        }

        // Captured before ImportAsync so these values can be written back afterwards.
        var key = auth.Value.Setting.CloudSyncKey;
        var url = auth.Value.Setting.CloudServerUrl;

        var rows = await _snapshots.ImportAsync(snapshot, auth.Value.SchoolId, ct);
        _schoolContext.Invalidate(auth.Value.SchoolId);

        // ImportAsync replaces the whole SchoolSetting row — restore sync keys.
        var setting = await _db.SchoolSettings.IgnoreQueryFilters()
            .FirstOrDefaultAsync(s => s.SchoolId == auth.Value.SchoolId && !s.IsDeleted, ct);
        // With no setting row, nothing is written back, but the response is still ok with the row
        // count.
        if (setting is not null)
        {
            setting.CloudSyncKey = key;
            setting.CloudServerUrl = url;
            setting.CloudSyncLastOn = DateTime.UtcNow;
            // For example, 12345 rows is formatted as "12,345" by N0 under the current culture.
            setting.CloudSyncLastNote = $"Received {rows:N0} rows from {snapshot.Source} ({snapshot.SchoolName}).";
            await _db.SaveChangesAsync(ct);
        }

        return Ok(new { ok = true, rows, receivedOn = DateTime.UtcNow });
    }

    [HttpGet("pull")]
    public async Task<IActionResult> Pull(CancellationToken ct)
    {
        var auth = await Auth(ct);
        if (auth is null) return Unauthorized(new { ok = false, message = "Invalid sync key." });

        var snapshot = await _snapshots.ExportAsync(auth.Value.SchoolId, "cloud", ct);
        // Served as a gzip download named lms-snapshot.json.gz.
        return File(DataSnapshotService.Pack(snapshot), "application/gzip", "lms-snapshot.json.gz");
    }
}
