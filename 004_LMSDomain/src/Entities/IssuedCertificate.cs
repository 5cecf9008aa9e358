/*
 * Describes school certificates. A CertificateTemplate holds a title and body with {placeholders},
 * and each IssuedCertificate keeps its own rendered copy of that text together with a number, date
 * and recipient.
 */
using LMS.Domain.Common;
using LMS.Domain.Enums;

namespace LMS.Domain.Entities;

/// <summary>A certificate actually printed for one student/employee (stored as the rendered text).</summary>
public class IssuedCertificate : TenantEntity
{
    public int TemplateId { get; set; }
    public CertificateTemplate Template { get; set; } = null!;

    public string CertificateNo { get; set; } = string.Empty;
    /// <summary>
    /// Both recipient keys are nullable, and this value tells whether the certificate is meant for
    /// the student or the employee.
    /// </summary>
    public RecipientType RecipientType { get; set; }
    public int? StudentId { get; set; }
    public Student? Student { get; set; }
    public int? EmployeeId { get; set; }
    public Employee? Employee { get; set; }

    public string? Achievement { get; set; }
    public DateOnly Date { get; set; }
    public string RenderedTitle { get; set; } = string.Empty;
    /// <summary>
    /// The filled-in text is stored here instead of being rebuilt from Template when read.
    /// </summary>
    public string RenderedBody { get; set; } = string.Empty;
}

/// <summary>A certificate layout with {placeholders} in its title and body.</summary>
public class CertificateTemplate : TenantEntity
{
    public string Name { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string Body { get; set; } = string.Empty;
    /// <summary>
    /// Uses the same enum as IssuedCertificate.RecipientType.
    /// </summary>
    public RecipientType RecipientType { get; set; }
    public bool IsSystem { get; set; }
}
