/*
 * Maps the school-management entities onto the Identity schema through EF Core and adds tenant and
 * audit behaviour on top. OnModelCreating gives every ITenantEntity type a query filter built by
 * TenantFilter and ParameterRebinder, and both SaveChanges overrides run Stamp before the base
 * save. The filters and Stamp read the same injected ICurrentUser: the filters at query time for
 * the school id, Stamp at save time for the school id and the name written into audit and delete
 * fields. Because Stamp turns deletes into updates, required foreign keys are switched to
 * client-side cascading so tracked children follow their parent.
 */
using System.Linq.Expressions;
using LMS.Application.Abstractions;
using LMS.Domain.Common;
using LMS.Domain.Entities;
using LMS.Domain.Identity;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;

namespace LMS.Infrastructure.Persistence;

/// <summary>
/// The EF Core context for SQL Server and SQLite. Each school sees only its own rows (no school on
/// the caller means no tenant rows), removed rows are soft-deleted, new tenant rows get the
/// caller's school unless one is already set, and audit fields are stamped on save.
/// </summary>
public class AppDbContext : IdentityDbContext<ApplicationUser, ApplicationRole, string>, IAppDbContext
{
    /// <summary>
    /// Optional, so the context can be built with no caller; then CurrentSchoolId is null and Stamp
    /// writes null for the acting user.
    /// </summary>
    private readonly ICurrentUser? _currentUser;

    public AppDbContext(DbContextOptions<AppDbContext> options, ICurrentUser? currentUser = null) : base(options)
        => _currentUser = currentUser;

    /// <summary>Read by the query filters on every query, so an override set mid-request applies.</summary>
    private int? CurrentSchoolId => _currentUser?.SchoolId;

    /// <summary>
    /// Each property calls Set&lt;T&gt;() on every access rather than holding a stored set.
    /// </summary>
    public DbSet<School> Schools => Set<School>();
    public DbSet<SchoolSetting> SchoolSettings => Set<SchoolSetting>();
    public DbSet<Bank> Banks => Set<Bank>();
    public DbSet<GradeScale> GradeScales => Set<GradeScale>();
    public DbSet<FailCriteria> FailCriteria => Set<FailCriteria>();
    public DbSet<SchoolClass> Classes => Set<SchoolClass>();
    public DbSet<Subject> Subjects => Set<Subject>();
    public DbSet<Family> Families => Set<Family>();
    public DbSet<Student> Students => Set<Student>();
    public DbSet<StudentClassHistory> StudentClassHistory => Set<StudentClassHistory>();
    public DbSet<Employee> Employees => Set<Employee>();
    public DbSet<AccountHead> AccountHeads => Set<AccountHead>();
    public DbSet<LedgerEntry> LedgerEntries => Set<LedgerEntry>();
    public DbSet<FeeParticular> FeeParticulars => Set<FeeParticular>();
    public DbSet<FeeInvoice> FeeInvoices => Set<FeeInvoice>();
    public DbSet<FeePayment> FeePayments => Set<FeePayment>();
    public DbSet<SalaryPayment> SalaryPayments => Set<SalaryPayment>();
    public DbSet<StudentAttendance> StudentAttendance => Set<StudentAttendance>();
    public DbSet<AttendanceDevice> AttendanceDevices => Set<AttendanceDevice>();
    public DbSet<AttendancePunch> AttendancePunches => Set<AttendancePunch>();
    public DbSet<EmployeeAttendance> EmployeeAttendance => Set<EmployeeAttendance>();
    public DbSet<Homework> Homework => Set<Homework>();
    public DbSet<Exam> Exams => Set<Exam>();
    public DbSet<ExamSubject> ExamSubjects => Set<ExamSubject>();
    public DbSet<ExamMark> ExamMarks => Set<ExamMark>();
    public DbSet<ClassTest> ClassTests => Set<ClassTest>();
    public DbSet<ClassTestMark> ClassTestMarks => Set<ClassTestMark>();
    public DbSet<CertificateTemplate> CertificateTemplates => Set<CertificateTemplate>();
    public DbSet<IssuedCertificate> IssuedCertificates => Set<IssuedCertificate>();
    public DbSet<SmsMessage> SmsMessages => Set<SmsMessage>();
    public DbSet<SmsTemplate> SmsTemplates => Set<SmsTemplate>();
    public DbSet<Conversation> Conversations => Set<Conversation>();
    public DbSet<ChatMessage> ChatMessages => Set<ChatMessage>();
    public DbSet<AiConversation> AiConversations => Set<AiConversation>();
    public DbSet<AiMessage> AiMessages => Set<AiMessage>();
    public DbSet<LiveClass> LiveClasses => Set<LiveClass>();
    public DbSet<Period> Periods => Set<Period>();
    public DbSet<TimetableEntry> Timetable => Set<TimetableEntry>();
    public DbSet<Trait> Traits => Set<Trait>();
    public DbSet<TraitRating> TraitRatings => Set<TraitRating>();
    public DbSet<Observation> Observations => Set<Observation>();
    public DbSet<Chapter> Chapters => Set<Chapter>();
    public DbSet<Question> Questions => Set<Question>();
    public DbSet<QuestionPaper> QuestionPapers => Set<QuestionPaper>();
    public DbSet<QuestionPaperItem> QuestionPaperItems => Set<QuestionPaperItem>();

    /// <summary>
    /// Every decimal property gets precision 18 and scale 2 unless configured otherwise, leaving 16
    /// digits before the point and 2 after.
    /// </summary>
    protected override void ConfigureConventions(ModelConfigurationBuilder b)
        => b.Properties<decimal>().HavePrecision(18, 2);

    protected override void OnModelCreating(ModelBuilder b)
    {
        // Identity's own tables and keys are configured first, before the entity setup below.
        base.OnModelCreating(b);

        // Table names follow the set names; these are the ones the sets don't give.
        b.Entity<School>(e =>
        {
            // The School entity lives in the Institutes table, the one the InstituteTypeAndContact
            // migration alters.
            e.ToTable("Institutes");
            // Stored as its name rather than a number; 16 characters is the column width the
            // migration creates.
            e.Property(s => s.Type).HasConversion<string>().HasMaxLength(16);
            // A caller sees only the school row whose Id equals their own school, so with no
            // school no rows come back and platform-wide reads must call IgnoreQueryFilters.
            e.HasQueryFilter(s => s.Id == CurrentSchoolId && !s.IsDeleted);
        });
        b.Entity<SchoolSetting>().HasOne(s => s.School).WithOne(s => s.Setting).HasForeignKey<SchoolSetting>(s => s.SchoolId);
        // FeeInvoiceLine has no set on this context, so its table name is given here.
        b.Entity<FeeInvoiceLine>().ToTable("FeeInvoiceLines");
        // Lines and paper items are reached only from their parent; the child has a foreign key
        // but no navigation back.
        b.Entity<FeeInvoice>().HasMany(i => i.Lines).WithOne().HasForeignKey(l => l.InvoiceId);
        b.Entity<QuestionPaper>().HasMany(p => p.Items).WithOne().HasForeignKey(i => i.PaperId);
        // These relationships have no navigation on either side; declaring them gives the database
        // the foreign keys, and the loop below turns them to client cascading.
        b.Entity<ExamSubject>().HasOne<Exam>().WithMany().HasForeignKey(x => x.ExamId);
        b.Entity<ExamMark>().HasOne<Exam>().WithMany().HasForeignKey(x => x.ExamId);
        b.Entity<ExamMark>().HasOne<Student>().WithMany().HasForeignKey(x => x.StudentId);
        b.Entity<TraitRating>().HasOne<Student>().WithMany().HasForeignKey(x => x.StudentId);
        b.Entity<Chapter>().HasOne<Subject>().WithMany().HasForeignKey(x => x.SubjectId);
        // Father and Mother are owned values, stored as columns of the Students table rather than
        // rows of their own.
        b.Entity<Student>(e => { e.OwnsOne(s => s.Father); e.OwnsOne(s => s.Mother); });

        // Each HasQueryFilter call replaces any filter set earlier on the same type, so a tenant
        // type cannot keep a filter configured above this loop.
        foreach (var et in b.Model.GetEntityTypes().Where(t => typeof(ITenantEntity).IsAssignableFrom(t.ClrType)))
            b.Entity(et.ClrType).HasQueryFilter(TenantFilter(et.ClrType));

        // Rows are never hard-deleted, so the database does no cascading; EF cascades to the
        // tracked children, which then get soft-deleted with their parent.
        foreach (var fk in b.Model.GetEntityTypes().Where(t => typeof(BaseEntity).IsAssignableFrom(t.ClrType))
                     .SelectMany(t => t.GetForeignKeys()).Where(f => !f.IsOwnership && f.IsRequired))
            fk.DeleteBehavior = DeleteBehavior.ClientCascade;
    }

    /// <summary>
    /// HasQueryFilter on a runtime type needs a lambda whose parameter is that type. The filter is
    /// written once against TenantEntity and rebuilt per type. For Student it becomes e =&gt;
    /// e.SchoolId == CurrentSchoolId &amp;&amp; !e.IsDeleted with e typed as Student.
    /// CurrentSchoolId stays a member of this context, so EF reads it anew for each query.
    /// </summary>
    private LambdaExpression TenantFilter(Type type)
    {
        Expression<Func<TenantEntity, bool>> filter = e => e.SchoolId == CurrentSchoolId && !e.IsDeleted;
        var p = Expression.Parameter(type, "e");
        var body = new ParameterRebinder(filter.Parameters[0], p).Visit(filter.Body);
        return Expression.Lambda(body, p);
    }

    private sealed class ParameterRebinder(ParameterExpression from, ParameterExpression to) : ExpressionVisitor
    {
        /// <summary>
        /// Every use of the TenantEntity parameter is swapped for the new typed parameter.
        /// </summary>
        protected override Expression VisitParameter(ParameterExpression node) => node == from ? to : node;
        protected override Expression VisitMember(MemberExpression node)
        {
            // Members of TenantEntity are re-read on the concrete type so EF maps them to its columns.
            if (node.Expression == from) return Expression.Property(to, node.Member.Name);
            return base.VisitMember(node);
        }
    }

    /// <summary>
    /// The overloads without a flag route through these two, so every save is stamped.
    /// </summary>
    public override int SaveChanges(bool acceptAllChangesOnSuccess)
    {
        Stamp();
        return base.SaveChanges(acceptAllChangesOnSuccess);
    }

    public override Task<int> SaveChangesAsync(bool acceptAllChangesOnSuccess, CancellationToken cancellationToken = default)
    {
        Stamp();
        return base.SaveChangesAsync(acceptAllChangesOnSuccess, cancellationToken);
    }

    private void Stamp()
    {
        // One timestamp is shared by every entry in the same save.
        var now = DateTime.UtcNow;
        // Prefers the user name, falls back to the id, and is null with no caller.
        var who = _currentUser?.UserName ?? _currentUser?.UserId;
        // Copied to a list first because the loop changes entry states while it walks them.
        foreach (var entry in ChangeTracker.Entries().ToList())
        {
            switch (entry.State)
            {
                case EntityState.Added:
                    // A school is assigned only while SchoolId is still 0 and the caller has one;
                    // otherwise the row is saved with 0, which no school's filter will match.
                    if (entry.Entity is ITenantEntity t && t.SchoolId == 0 && CurrentSchoolId is { } school) t.SchoolId = school;
                    // A CreatedOn or CreatedBy that the caller already set is kept.
                    if (entry.Entity is IAuditable a) { if (a.CreatedOn == default) a.CreatedOn = now; a.CreatedBy ??= who; }
                    break;
                // Overwritten on every update. A soft-deleted row is matched by the Deleted case
                // instead, so it gets delete fields, not modified fields.
                case EntityState.Modified when entry.Entity is IAuditable m:
                    m.ModifiedOn = now; m.ModifiedBy = who;
                    break;
                // Entities without ISoftDelete stay Deleted and are removed for real.
                case EntityState.Deleted when entry.Entity is ISoftDelete d:
                    // Setting the state to Modified marks every property as changed, so the update
                    // writes the whole row, not just the delete fields.
                    entry.State = EntityState.Modified;
                    d.IsDeleted = true; d.DeletedOn = now; d.DeletedBy = who;
                    // Owned parts (a student's parents) stay with the row instead of being cleared.
                    foreach (var owned in entry.References.Where(r => r.Metadata.TargetEntityType.IsOwned()).Select(r => r.TargetEntry))
                        if (owned is not null) owned.State = EntityState.Unchanged;
                    break;
            }
        }
    }
}
