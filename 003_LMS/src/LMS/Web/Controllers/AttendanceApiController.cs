using System.Text.Json;
using LMS.Application.Abstractions;
using LMS.Domain.Entities;
using LMS.Domain.Enums;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using LMS.Web.Services;

namespace LMS.Web.Controllers;

/// <summary>
/// Punch ingestion for biometric / RFID / time-clock terminals. A terminal
/// pushes ZKTeco-ADMS-style GET/POST calls; the device API key authenticates
/// it and names its school. We look people up by enrolment number or card
/// number, so no hardware SDK needed.
///
/// Example: POST /api/attendance/punch?key=DEVICEKEY
///          body: { "id": "EMP-0012", "time": "2026-05-18T12:30:00", "direction": "in" }
/// </summary>
[ApiController]
[AllowAnonymous]            // key-authenticated, not cookie
[IgnoreAntiforgeryToken]    // machines post no form token
[Route("api/attendance")]
public sealed class AttendanceApiController : ControllerBase
{
    private readonly IAppDbContext _db;
    private readonly AttendancePunchService _punches;
    private readonly ICurrentUser _currentUser;

    public AttendanceApiController(IAppDbContext db, AttendancePunchService punches, ICurrentUser currentUser)
    {
        _db = db; _punches = punches; _currentUser = currentUser;
    }

    [HttpGet("ping")]
    public async Task<IActionResult> Ping(CancellationToken ct)
    {
        var device = await Device(ct);
        return device is null
            ? Unauthorized(new { ok = false, message = "Unknown or inactive device key." })
            : Ok(new { ok = true, device = device.Name, serverTime = DateTime.Now });
    }

    /// <summary>
    /// Accepts one punch object or a batch array:
    /// { "id": "...", "time": "...", "direction": "in"|"out" } or
    /// [ { ... }, { ... } ].
    /// </summary>
    [HttpPost("punch")]
    public async Task<IActionResult> Punch([FromBody] JsonElement body, CancellationToken ct)
    {
        var device = await Device(ct);
        if (device is null) return Unauthorized(new { ok = false, message = "Unknown or inactive device key." });

        // A non-object element in an array, or one without an id field, parses to null and is
        // skipped, so processed counts only usable punches.
        var batch = body.ValueKind == JsonValueKind.Array
            ? body.EnumerateArray().Select(Parse).ToList()
            : new List<PunchDto?> { Parse(body) };

        var results = new List<object>();
        foreach (var punch in batch.Where(p => p is not null).Select(p => p!))
        {
            // Direction matching ignores case. Any other value, such as a numeric status code,
            // becomes null and is left for ApplyAsync to handle.
            var direction = punch.Direction?.ToLowerInvariant() switch
            {
                "in" => (PunchDirection?)PunchDirection.In,
                "out" => PunchDirection.Out,
                _ => null
            };

            // A missing or unparseable time falls back to the server's local clock, not UTC, so
            // the punch is stamped at arrival.
            var r = await _punches.ApplyAsync(punch.Id, punch.Time ?? DateTime.Now, direction,
                PunchSource.Device, device.Id, ct);

            results.Add(new
            {
                id = punch.Id, found = r.Found, name = r.Name,
                status = r.Found ? r.Status.ToString() : null,
                direction = r.Direction.ToString(), message = r.Message
            });
        }

        return Ok(new { ok = true, processed = results.Count, results });
    }

    // ---------------------------------------------------------

    public sealed record PunchDto(string Id, DateTime? Time, string? Direction);

    /// <summary>
    /// Tolerant field mapper: accepts the obvious names ZKTeco/RFID
    /// middleware use (id / userid / cardno / pin, time / timestamp / datetime,
    /// direction / status / type / inout).
    /// </summary>
    private static PunchDto? Parse(JsonElement e)
    {
        if (e.ValueKind != JsonValueKind.Object) return null;

        string? id = null, direction = null;
        DateTime? time = null;

        foreach (var p in e.EnumerateObject())
        {
            // Field names are matched without regard to case. When several aliases appear in one
            // object, the last one read wins.
            switch (p.Name.ToLowerInvariant())
            {
                case "id":
                case "userid":
                case "cardno":
                case "user_id":
                case "card":
                case "pin":
                    // ToString on a JsonElement also turns a numeric id into text, so 12 and "12"
                    // match alike.
                    id = p.Value.ToString();
                    break;

                case "time":
                case "timestamp":
                case "datetime":
                    // The time is parsed with the server's current culture. A date in an
                    // unexpected format leaves time null rather than rejecting the punch.
                    if (DateTime.TryParse(p.Value.ToString(), out var t)) time = t;
                    break;

                case "status":
                case "type":
                case "direction":
                case "inout":
                    direction = p.Value.ToString();
                    break;
            }
        }

        return id is null ? null : new PunchDto(id, time, direction);
    }

    private async Task<AttendanceDevice?> Device(CancellationToken ct)
    {
        // The header takes precedence over the query string. The query form suits terminals that
        // cannot set custom headers.
        var key = Request.Headers["X-Device-Key"].FirstOrDefault() ?? Request.Query["key"].FirstOrDefault();
        if (string.IsNullOrWhiteSpace(key)) return null;

        // Query filters are bypassed because no school is known yet, so the active and not-deleted
        // checks are written out here.
        var d = await _db.AttendanceDevices.IgnoreQueryFilters()
            .FirstOrDefaultAsync(x => x.ApiKey == key && x.IsActive && !x.IsDeleted, ct);

        // No cookie on a device call, so scope the punch's lookups and writes
        // to the device's own school.
        if (d is not null && _currentUser is Services.CurrentUser cu)
            cu.SchoolOverride = d.SchoolId;

        return d;
    }
}
