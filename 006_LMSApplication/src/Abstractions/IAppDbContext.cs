/*
 * Lists the database entity sets the application works with, plus a save call, behind an
 * interface. Application code can then query and change data through Entity Framework Core without
 * depending on a concrete context class. Callers read from and add to these sets, then call
 * SaveChangesAsync once to write the pending changes.
 */
using LMS.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace LMS.Application.Abstractions;

/// <summary>
/// The sets cover schools, students, staff, fees, attendance, exams, messaging, timetables and
/// question papers.
/// </summary>
public interface IAppDbContext
{
    /// <summary>
    /// Each set is get-only, so callers use the set they are given and cannot swap in another.
    /// </summary>
    DbSet<School> Schools { get; }
    DbSet<SchoolSetting> SchoolSettings { get; }
    DbSet<Bank> Banks { get; }
    DbSet<GradeScale> GradeScales { get; }
    DbSet<FailCriteria> FailCriteria { get; }
    DbSet<SchoolClass> Classes { get; }
    DbSet<Subject> Subjects { get; }
    DbSet<Family> Families { get; }
    DbSet<Student> Students { get; }
    DbSet<StudentClassHistory> StudentClassHistory { get; }
    DbSet<Employee> Employees { get; }
    DbSet<AccountHead> AccountHeads { get; }
    DbSet<LedgerEntry> LedgerEntries { get; }
    DbSet<FeeParticular> FeeParticulars { get; }
    DbSet<FeeInvoice> FeeInvoices { get; }
    DbSet<FeePayment> FeePayments { get; }
    DbSet<SalaryPayment> SalaryPayments { get; }
    DbSet<StudentAttendance> StudentAttendance { get; }
    DbSet<AttendanceDevice> AttendanceDevices { get; }
    DbSet<AttendancePunch> AttendancePunches { get; }
    DbSet<EmployeeAttendance> EmployeeAttendance { get; }
    DbSet<Homework> Homework { get; }
    DbSet<Exam> Exams { get; }
    DbSet<ExamSubject> ExamSubjects { get; }
    DbSet<ExamMark> ExamMarks { get; }
    DbSet<ClassTest> ClassTests { get; }
    DbSet<ClassTestMark> ClassTestMarks { get; }
    DbSet<CertificateTemplate> CertificateTemplates { get; }
    DbSet<IssuedCertificate> IssuedCertificates { get; }
    DbSet<SmsMessage> SmsMessages { get; }
    DbSet<SmsTemplate> SmsTemplates { get; }
    DbSet<Conversation> Conversations { get; }
    DbSet<ChatMessage> ChatMessages { get; }
    DbSet<AiConversation> AiConversations { get; }
    DbSet<AiMessage> AiMessages { get; }
    DbSet<LiveClass> LiveClasses { get; }
    DbSet<Period> Periods { get; }
    DbSet<TimetableEntry> Timetable { get; }
    DbSet<Trait> Traits { get; }
    DbSet<TraitRating> TraitRatings { get; }
    DbSet<Observation> Observations { get; }
    DbSet<Chapter> Chapters { get; }
    DbSet<Question> Questions { get; }
    DbSet<QuestionPaper> QuestionPapers { get; }
    DbSet<QuestionPaperItem> QuestionPaperItems { get; }

    /// <summary>
    /// Changes made through any set above stay pending until this completes. It has the same
    /// signature as EF Core's DbContext.SaveChangesAsync, whose result is the number of entries
    /// written.
    /// </summary>
    Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);
}
