/*
 * Records a card or number scan as attendance. ApplyAsync first looks for an active student whose
 * card or registration number matches. If none matches, it looks for an active employee by card or
 * employee number. On a match, it loads or creates that person's row for the scan's date and
 * updates it from the punch. It then logs the punch, updates the scanning device's counters, and
 * saves everything with one SaveChangesAsync call. LateAfterAsync supplies the late cut-off, and
 * NotFound builds the result for unmatched codes.
 */
using LMS.Application.Abstractions;
using LMS.Domain.Entities;
using LMS.Domain.Enums;
using Microsoft.EntityFrameworkCore;

namespace LMS.Web.Services;

/// <summary>Result of processing one card / number scan.</summary>
public sealed record PunchResult(
    bool Found, PunchPersonKind Kind, int PersonId, string Name, string Sub, string? PhotoPath,
    AttendanceStatus Status, PunchDirection Direction, TimeOnly? TimeIn, TimeOnly? TimeOut, string Message);

/// <summary>Applies an RFID / biometric punch: matches the card to a student or employee and
/// writes the daily attendance row.</summary>
public sealed class AttendancePunchService
{
    private readonly IAppDbContext           _db;
    private readonly Microsoft.Extensions.Configuration.IConfiguration _config;

    public AttendancePunchService(IAppDbContext db, Microsoft.Extensions.Configuration.IConfiguration config)
    { _db = db; _config = config; }

    public async Task<PunchResult> ApplyAsync(string code, DateTime time,
        PunchDirection? direction, PunchSource source, int? deviceId = null, CancellationToken ct = default)
    {
        // A null code is treated as empty, so a blank or whitespace-only scan returns a not-found
        // result without querying anything.
        code = (code ?? "").Trim();
        if (code.Length == 0) return NotFound(code, "Empty code.");

        var date = DateOnly.FromDateTime(time);
        var tod  = TimeOnly.FromDateTime(time);

        // Students are searched before employees, so a code held by both an active student and an
        // active employee always resolves to the student.
        var student = await _db.Students.AsNoTracking().Include(s => s.Class)
            .FirstOrDefaultAsync(s => s.Status == StudentStatus.Active &&
                                      (s.CardNo == code || s.RegistrationNo == code), ct);
        if (student is not null)
        {
            var att = await _db.StudentAttendance.FirstOrDefaultAsync(a => a.StudentId == student.Id && a.Date == date, ct);
            // With no explicit direction, the first scan of the day (no row, or no TimeIn yet)
            // counts as In and every later scan counts as Out.
            var dir = direction ?? (att?.TimeIn is null ? PunchDirection.In : PunchDirection.Out);
            if (att is null) { att = new StudentAttendance { StudentId = student.Id, ClassId = student.ClassId, Date = date }; _db.StudentAttendance.Add(att); }
            // The cut-off is only read when the row is updated, so a late check depends on the
            // current period timetable and configuration.
            Apply(att, dir, tod, await LateAfterAsync(ct));
            _db.AttendancePunches.Add(new AttendancePunch { PersonKind = PunchPersonKind.Student, PersonId = student.Id, Time = time,
                Direction = dir, Source = source, DeviceId = deviceId, Code = code });
            // The device counters are changed on a tracked entity, so this must run before
            // SaveChangesAsync for them to be stored with the punch.
            await TouchDeviceAsync(deviceId, ct);
            await _db.SaveChangesAsync(ct);
            return new PunchResult(true, PunchPersonKind.Student, student.Id, student.Name,
                student.RegistrationNo + " · " + student.Class?.Name, student.PhotoPath, att.Status, dir,
                att.TimeIn, att.TimeOut, dir == PunchDirection.In ? $"Checked in at {tod:HH:mm} · {att.Status}" : $"Checked out at {tod:HH:mm}");
        }

        var emp = await _db.Employees.AsNoTracking()
            .FirstOrDefaultAsync(e => e.Status == EmployeeStatus.Active &&
                                      (e.CardNo == code || e.EmployeeNo == code), ct);
        if (emp is not null)
        {
            var att = await _db.EmployeeAttendance.FirstOrDefaultAsync(a => a.EmployeeId == emp.Id && a.Date == date, ct);
            var dir = direction ?? (att?.TimeIn is null ? PunchDirection.In : PunchDirection.Out);
            if (att is null) { att = new EmployeeAttendance { EmployeeId = emp.Id, Date = date }; _db.EmployeeAttendance.Add(att); }
            var late = await LateAfterAsync(ct);
            if (dir == PunchDirection.In)
            {
                att.TimeIn  ??= tod;
                if (att.Status != AttendanceStatus.Leave)
                    att.Status = late is not null && tod > late.Value ? AttendanceStatus.Late : AttendanceStatus.Present;
            }
            else
            {
                att.TimeOut = tod;
                if (att.TimeIn is null) att.TimeIn = tod;
                // Unlike the student path, an Out punch here upgrades only Absent, so a NotMarked
                // row keeps its status.
                if (att.Status == AttendanceStatus.Absent) att.Status = AttendanceStatus.Present;
            }
            _db.AttendancePunches.Add(new AttendancePunch { PersonKind = PunchPersonKind.Employee, PersonId = emp.Id, Time = time,
                Direction = dir, Source = source, DeviceId = deviceId, Code = code });
            await TouchDeviceAsync(deviceId, ct);
            await _db.SaveChangesAsync(ct);
            return new PunchResult(true, PunchPersonKind.Employee, emp.Id, emp.Name,
                $"{emp.EmployeeNo} · {emp.Designation}", emp.PhotoPath, att.Status, dir,
                att.TimeIn, att.TimeOut, dir == PunchDirection.In ? $"Checked in at {tod:HH:mm} · {att.Status}" : $"Checked out at {tod:HH:mm}");
        }

        return NotFound(code, $"No active student or employee has card / number \"{code}\".");
    }

    /// <summary>Update one day's attendance row from a single punch.</summary>
    private static void Apply(StudentAttendance row, PunchDirection dir, TimeOnly tod, TimeOnly? late)
    {
        if (dir == PunchDirection.In)
        {
            // Repeated In punches keep the earliest TimeIn, and Leave rows keep their status even
            // when the person punches in.
            row.TimeIn ??= tod;
            if (row.Status != AttendanceStatus.Leave)
                row.Status = late is not null && tod > late.Value ? AttendanceStatus.Late : AttendanceStatus.Present;
        }
        else
        {
            // Each Out punch overwrites TimeOut, so the last check-out of the day is kept; a row
            // that never saw an In gets TimeIn backfilled from this time.
            row.TimeOut = tod;
            if (row.TimeIn is null) row.TimeIn = tod;
            if (row.Status == AttendanceStatus.Absent || row.Status == AttendanceStatus.NotMarked)
                row.Status = AttendanceStatus.Present;
        }
    }

    /// <summary>"Arrived late" cut-off: the first teaching period's start + the grace setting.</summary>
    private async Task<TimeOnly?> LateAfterAsync(CancellationToken ct)
    {
        // Break periods are skipped, and the earliest remaining start time is taken; with no
        // periods the method returns null and nobody is marked Late.
        var firstStart = await _db.Periods.AsNoTracking().Where(p => !p.IsBreak).OrderBy(p => p.StartTime)
                                 .Select(p => (TimeOnly?)p.StartTime).FirstOrDefaultAsync(ct);
        if (firstStart is null) return null;
        // Example: a first period at 08:00 with the default 10 grace minutes gives 08:10; callers
        // use a strict greater-than, so 08:10 is Present and 08:11 is Late.
        var grace = _config.GetValue<int>("Attendance:LateGraceMinutes", 10);
        return firstStart.Value.AddMinutes(grace);
    }

    private async Task TouchDeviceAsync(int? deviceId, CancellationToken ct)
    {
        // Punches without a device id, or with an id that matches no device, skip the device
        // update silently.
        if (deviceId is null) return;
        var d = await _db.AttendanceDevices.FirstOrDefaultAsync(x => x.Id == deviceId, ct);
        if (d is null) return;
        d.LastSeenOn = DateTime.UtcNow; d.PunchCount++;
    }

    /// <summary>
    /// Unmatched results carry placeholder values: Found false, PersonId 0, empty name and
    /// sub-text, NotMarked, In and no times.
    /// </summary>
    private static PunchResult NotFound(string code, string msg) =>
        new(false, default(PunchPersonKind), 0, "", "", null, AttendanceStatus.NotMarked, PunchDirection.In, null, null, msg);
}
