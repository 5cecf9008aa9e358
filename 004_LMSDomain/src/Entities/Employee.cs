/*
 * Holds one staff member's record within a school tenant: job and pay details, contact and
 * personal fields, and an optional link to a portal login through UserId.
 */
using LMS.Domain.Common;
using LMS.Domain.Enums;

namespace LMS.Domain.Entities;

public class Employee : TenantEntity
{
    public string EmployeeNo { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string? PhotoPath { get; set; }
    /// <summary>
    /// New employees are Teachers unless another designation is set.
    /// </summary>
    public Designation Designation { get; set; } = Designation.Teacher;
    /// <summary>
    /// Non-nullable, so an unset joining date reads as DateOnly.MinValue, whereas DateOfBirth stays
    /// null.
    /// </summary>
    public DateOnly JoiningDate { get; set; }
    public decimal MonthlySalary { get; set; }
    public string? Mobile { get; set; }
    public string? Email { get; set; }
    public string? CardNo { get; set; }          // ID / card number
    public string? FatherOrHusbandName { get; set; }
    public string? NationalId { get; set; }
    public Gender? Gender { get; set; }
    public string? Religion { get; set; }
    public string? BloodGroup { get; set; }
    public string? Qualification { get; set; }
    public string? Experience { get; set; }
    public DateOnly? DateOfBirth { get; set; }
    public string? Address { get; set; }
    /// <summary>
    /// Starts Active and is kept apart from the linked login's own IsActive flag.
    /// </summary>
    public EmployeeStatus Status { get; set; } = EmployeeStatus.Active;

    /// <summary>
    /// Portal login linked to this employee; null until an account is created.
    /// </summary>
    public string? UserId { get; set; }
}
