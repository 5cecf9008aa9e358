/*
 * Builds the starter certificate and SMS templates for one school. Each call creates new entity
 * objects stamped with the given school id, ready to be stored. The bodies hold brace placeholders
 * such as {Name} and {School} for TemplateRenderer to fill in, and every placeholder uses letters
 * only, which is the only form its token pattern matches.
 */
using LMS.Domain.Entities;
using LMS.Domain.Enums;

namespace LMS.Application.Communication;

/// <summary>
/// The templates a school starts with.
/// </summary>
public static class DefaultTemplates
{
    /// <summary>
    /// Used as the Name of the two seeded SMS templates, so code that finds those templates by name
    /// can share the constant instead of repeating the text.
    /// </summary>
    public const string FeeReminder = "Fee Reminder";
    public const string AbsentAlert = "Absent Alert";

    /// <summary>
    /// Returns four certificates, all flagged IsSystem: three are addressed to students and one,
    /// the experience certificate, to staff.
    /// </summary>
    public static IEnumerable<CertificateTemplate> Certificates(int schoolId)
    {
        return
        [
            new CertificateTemplate
            {
                // In three of the four bodies {Achievement} sits in its own paragraph, so an empty
                // value leaves only blank lines; a missing key would leave the token text in place
                // instead.
                SchoolId = schoolId, Name = "Leave Certificate", Title = "School Leaving Certificate",
                RecipientType = RecipientType.Student, IsSystem = true,
                Body = "This is to certify that {Name}, son/daughter of {FatherName}, bearing registration no. {RegNo}, " +
                       "was a student of {School} in {Class}. He/She is leaving the school on {Date} and all dues have been cleared. " +
                       "We wish him/her success in the future.\n\n{Achievement}",
            },
            new CertificateTemplate
            {
                SchoolId = schoolId, Name = "Character Certificate", Title = "Character Certificate",
                RecipientType = RecipientType.Student, IsSystem = true,
                Body = "This is to certify that {Name}, son/daughter of {FatherName} ({RegNo}), studied at {School} in {Class}. " +
                       "During the stay, his/her conduct and character were found to be good.\n\n{Achievement}",
            },
            new CertificateTemplate
            {
                SchoolId = schoolId, Name = "Appreciation Certificate", Title = "Certificate of Appreciation",
                RecipientType = RecipientType.Student, IsSystem = true,
                Body = "This certificate is proudly presented to {Name} of {Class} in recognition of {Achievement}.\n\n" +
                       "Awarded on {Date} by {School}.",
            },
            new CertificateTemplate
            {
                SchoolId = schoolId, Name = "Experience Certificate", Title = "Experience Certificate",
                RecipientType = RecipientType.Staff, IsSystem = true,
                Body = "This is to certify that {Name} has served {School} as {Designation}. During the period of service, " +
                       "we found him/her hardworking, honest and dedicated.\n\n{Achievement}\n\nIssued on {Date}.",
            },
        ];
    }

    /// <summary>
    /// Returns three SMS templates, and only the fee reminder and the absent alert set IsSystem.
    /// Holiday Notice leaves IsSystem unset and uses {School} twice, so both places get the same
    /// value.
    /// </summary>
    public static IEnumerable<SmsTemplate> Sms(int schoolId)
    {
        return
        [
            new SmsTemplate
            {
                SchoolId = schoolId, Name = FeeReminder, IsSystem = true,
                Body = "Dear parent, fee of {Amount} for {Name} ({Class}) for {Month} is outstanding. Please pay by {DueDate}. - {School}",
            },
            new SmsTemplate
            {
                SchoolId = schoolId, Name = AbsentAlert, IsSystem = true,
                Body = "Dear parent, {Name} ({Class}) was absent from school today, {Date}. - {School}",
            },
            new SmsTemplate
            {
                SchoolId = schoolId, Name = "Holiday Notice",
                Body = "Dear parent, {School} will remain closed on {Date}. - {School}",
            },
        ];
    }
}
