using LMS.Domain.Common;
using LMS.Domain.Enums;

namespace LMS.Domain.Entities;

/// <summary>Daily attendance record for one student.</summary>
public class StudentAttendance : TenantEntity
{
    public int StudentId { get; set; }
    public Student Student { get; set; } = null!;

    public int ClassId { get; set; }
    public SchoolClass Class { get; set; } = null!;

    /// <summary>
    /// A date only, so each record covers one calendar day regardless of time zone.
    /// </summary>
    public DateOnly Date { get; set; }
    public AttendanceStatus Status { get; set; }
    public string? Note { get; set; }
    /// <summary>
    /// Optional times; null when only a status was recorded for the day.
    /// </summary>
    public TimeOnly? TimeIn { get; set; }
    public TimeOnly? TimeOut { get; set; }
}

/// <summary>Daily attendance record for an employee.</summary>
public class EmployeeAttendance : TenantEntity
{
    /// <summary>
    /// Same shape as the student record, minus the class link.
    /// </summary>
    public int EmployeeId { get; set; }
    public Employee Employee { get; set; } = null!;

    public DateOnly Date { get; set; }
    public AttendanceStatus Status { get; set; }
    public TimeOnly? TimeIn { get; set; }
    public TimeOnly? TimeOut { get; set; }
    public string? Note { get; set; }
}

/// <summary>One raw attendance punch (e.g. from a device export).</summary>
public class AttendancePunch : TenantEntity
{
    /// <summary>Device code/number of the imported person (matches a student or employee).</summary>
    public string Code { get; set; } = string.Empty;
    /// <summary>
    /// Says whether PersonId points at a student or an employee; the two id spaces overlap, so both
    /// fields are needed to find the person.
    /// </summary>
    public PunchPersonKind PersonKind { get; set; }
    public int PersonId { get; set; }

    public DateTime Time { get; set; }
    public PunchDirection Direction { get; set; }
    public PunchSource Source { get; set; }
    /// <summary>
    /// Null when the punch did not come from a known device, such as a manual import.
    /// </summary>
    public int? DeviceId { get; set; }
    public AttendanceDevice? Device { get; set; }
}

/// <summary>A biometric/card machine that pushes punches with its ApiKey.</summary>
public class AttendanceDevice : TenantEntity
{
    public string Name { get; set; } = string.Empty;
    public string? Location { get; set; }
    public string ApiKey { get; set; } = string.Empty;
    public bool IsActive { get; set; } = true;
    public DateTime? LastSeenOn { get; set; }   // UTC
    public int PunchCount { get; set; }
}
