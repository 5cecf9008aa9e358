/*
 * Records, for Entity Framework Core migrations, the SQL Server schema that AppDbContext maps:
 * tables, column types, keys, indexes, foreign keys and delete rules. BuildModel works through one
 * ModelBuilder in three passes. First come model-wide SQL Server settings and each entity's
 * columns, key, indexes and table name; then the relationships and the two owned parent records
 * stored inside Students; last, the collection navigations that principal entities expose.
 * Entities are named by strings rather than CLR types, so this description does not depend on how
 * the classes look now. Migrations tooling compares this model with the one AppDbContext builds to
 * decide what the next migration creates, alters or drops, so the two must stay in step.
 */
using LMS.Infrastructure.Persistence;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace LMS.Infrastructure.Persistence.Migrations
{
    [DbContext(typeof(AppDbContext))]
    partial class AppDbContextModelSnapshot : ModelSnapshot
    {
        /// <summary>
        /// Holds no state. The model is produced only when the base ModelSnapshot asks BuildModel
        /// for it, so creating an instance touches neither the database nor AppDbContext.
        /// </summary>
        public AppDbContextModelSnapshot()
        {
        }

        /// <summary>
        /// Fills modelBuilder with the whole schema in a fixed order: entity columns and keys
        /// first, then relationships once every entity they join has been declared, and principal
        /// collection navigations last. The same entity name appears in several Entity calls. Each
        /// call adds to one entity type rather than replacing it, which is how AiMessage or Student
        /// receive their foreign keys long after their columns.
        /// </summary>
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // ProductVersion only labels the model with the EF Core version string.
            // MaxIdentifierLength of 128 is SQL Server's limit for object names, and EF shortens
            // the names it builds for keys, indexes and constraints so they fit within it.
            modelBuilder
                .HasAnnotation("ProductVersion", "10.0.15")
                .HasAnnotation("Relational:MaxIdentifierLength", 128);

            // Makes SQL Server IDENTITY the default value-generation strategy for integer keys
            // across the model, seeded at 1 and stepping by 1 unless a property says otherwise.
            // The per-property UseIdentityColumn calls below restate it for each Id.
            SqlServerModelBuilderExtensions.UseIdentityColumns(modelBuilder);

            // AccountHeads rows are the targets of LedgerEntry.AccountHeadId, which is required
            // and cascades only on the client. An account head therefore cannot be removed in the
            // database while ledger entries still point at it, unless those entries are loaded and
            // deleted with it. IsSystem and Type are plain columns with no constraint tying them
            // to other tables.
            modelBuilder.Entity("LMS.Domain.Entities.AccountHead", b =>
                {
                    // Int primary key with ValueGeneratedOnAdd. An entity whose Id is still 0 is
                    // inserted without an Id, and the IDENTITY value is read back into it after
                    // SaveChanges. The int range ends at 2,147,483,647, so once the identity
                    // passes that value further inserts fail.
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    // Sets the IDENTITY column explicitly on Id. An insert that supplies a
                    // non-zero Id is sent with that value, which SQL Server rejects for an
                    // IDENTITY column unless IDENTITY_INSERT is switched on.
                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    // CreatedBy, ModifiedBy and DeletedBy are unbounded, nullable nvarchar(max)
                    // columns. nvarchar(max) cannot be a key column of a SQL Server index, so
                    // filtering on who created or changed a row cannot be backed by an ordinary
                    // index until the column is given a length.
                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    // CreatedOn is NOT NULL with no database default. A row saved without it set
                    // stores DateTime's default value, which datetime2 can hold but the older
                    // datetime type cannot.
                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    // DeletedOn, like ModifiedOn, is nullable, so null separates a row never
                    // deleted or never modified from one stamped with a time.
                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    // IsDeleted is a NOT NULL bit that each table declared from
                    // LMS.Domain.Entities carries alongside DeletedOn and DeletedBy. No index in
                    // this model covers it, so any query selecting on it reads the rows to test
                    // the flag.
                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    // IsSystem is NOT NULL with no database default, so a row inserted without
                    // setting it gets false from the CLR default.
                    b.Property<bool>("IsSystem")
                        .HasColumnType("bit");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    // IsRequired makes Name a NOT NULL column, so saving an AccountHead whose Name
                    // is null fails at the database.
                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    // SchoolId has no foreign key or index here. Each LMS.Domain.Entities table
                    // other than Institutes has such a column, but only SchoolSettings ties it to
                    // Institutes. Elsewhere the database accepts any int, including one that names
                    // no school.
                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    // Type is stored as an int. If the CLR property is an enum, the saved number
                    // is its underlying value, so renumbering enum members would change the
                    // meaning of rows already stored.
                    b.Property<int>("Type")
                        .HasColumnType("int");

                    // Id is the primary key, which SQL Server creates as a clustered index unless
                    // told otherwise, so rows are physically kept in Id order.
                    b.HasKey("Id");

                    // Names the table. Migrations compare this name with the current model, so a
                    // different name there becomes a change in the next migration.
                    b.ToTable("AccountHeads");
                });

            // AiConversations groups AiMessage rows, which refer to it through a required
            // ConversationId. The conversation itself points at no other table, since UserId and
            // SchoolId are unconstrained columns.
            modelBuilder.Entity("LMS.Domain.Entities.AiConversation", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    // LastMessageOn is NOT NULL, so a conversation must carry a time even before
                    // its first message row exists. The column has no index, so sorting
                    // conversations by it cannot seek on an index.
                    b.Property<DateTime>("LastMessageOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    b.Property<string>("Title")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    // UserId is required but typed nvarchar(max) with no foreign key, unlike the
                    // nvarchar(450) UserId columns of the Identity tables. The database therefore
                    // does not check it against AspNetUsers.Id and cannot index it as it stands.
                    b.Property<string>("UserId")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("Id");

                    b.ToTable("AiConversations");
                });

            // Each message belongs to one AiConversation through ConversationId. The index on that
            // column serves both loading a conversation's messages and the foreign-key check SQL
            // Server makes when a conversation row is deleted.
            modelBuilder.Entity("LMS.Domain.Entities.AiMessage", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    // ActionJson, ActionResult and ChartsJson are plain nvarchar(max) text. The
                    // database applies no JSON check to them, so whatever text is assigned is
                    // stored as given.
                    b.Property<string>("ActionJson")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ActionResult")
                        .HasColumnType("nvarchar(max)");

                    // ActionStatus is a NOT NULL int, so a message with no action still stores a
                    // number: 0 when the property is left at its default.
                    b.Property<int>("ActionStatus")
                        .HasColumnType("int");

                    b.Property<string>("ChartsJson")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Content")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("ConversationId")
                        .HasColumnType("int");

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    // InputTokens and OutputTokens are bigint, holding counts up to
                    // 9,223,372,036,854,775,807. A SQL SUM over them returns bigint, so totals
                    // stay in range far beyond the 2,147,483,647 at which an int sum would
                    // overflow.
                    b.Property<long>("InputTokens")
                        .HasColumnType("bigint");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<string>("Model")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<long>("OutputTokens")
                        .HasColumnType("bigint");

                    b.Property<int>("Role")
                        .HasColumnType("int");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    // SentOn is NOT NULL and separate from CreatedOn, so the time a message counts
                    // as sent is not tied to when its row was written.
                    b.Property<DateTime>("SentOn")
                        .HasColumnType("datetime2");

                    b.HasKey("Id");

                    b.HasIndex("ConversationId");

                    b.ToTable("AiMessages");
                });

            // AttendanceDevices rows are optional parents of AttendancePunch rows; a punch can
            // exist with no device at all.
            modelBuilder.Entity("LMS.Domain.Entities.AttendanceDevice", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    // ApiKey is required but typed nvarchar(max), so the database neither enforces
                    // its uniqueness nor indexes it. Finding a device by its ApiKey means reading
                    // through AttendanceDevices.
                    b.Property<string>("ApiKey")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    b.Property<bool>("IsActive")
                        .HasColumnType("bit");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    // LastSeenOn is nullable, so a device never seen keeps null rather than a
                    // placeholder time.
                    b.Property<DateTime?>("LastSeenOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("Location")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    // PunchCount is a stored int, not derived from AttendancePunches. The database
                    // does not keep it equal to the number of punch rows for the device.
                    b.Property<int>("PunchCount")
                        .HasColumnType("int");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.ToTable("AttendanceDevices");
                });

            // Each punch records a person, a time, a Direction and a Source, with an optional
            // device. PersonId is paired with PersonKind and has no foreign key, so the database
            // cannot tell which table PersonId refers to or check that the person exists.
            modelBuilder.Entity("LMS.Domain.Entities.AttendancePunch", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("Code")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    // DeviceId is int?, which makes the relationship to AttendanceDevice optional;
                    // a punch with a null DeviceId is valid to the database.
                    b.Property<int?>("DeviceId")
                        .HasColumnType("int");

                    b.Property<int>("Direction")
                        .HasColumnType("int");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<int>("PersonId")
                        .HasColumnType("int");

                    b.Property<int>("PersonKind")
                        .HasColumnType("int");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    b.Property<int>("Source")
                        .HasColumnType("int");

                    // Time is datetime2, which carries no time zone or offset. Whatever clock the
                    // saving code used is stored as-is, so the same wall-clock reading from two
                    // different zones looks identical here.
                    b.Property<DateTime>("Time")
                        .HasColumnType("datetime2");

                    b.HasKey("Id");

                    // The index on DeviceId, created for the foreign key, lets a device's punches
                    // be found without a scan. No index covers PersonId or Time.
                    b.HasIndex("DeviceId");

                    b.ToTable("AttendancePunches");
                });

            // Banks rows are optional parents of FeeInvoice rows through BankId. Removing a bank
            // that invoices still reference fails in the database, unless those invoices are
            // tracked, in which case EF first sets their BankId to null.
            modelBuilder.Entity("LMS.Domain.Entities.Bank", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    // AccountNumber is required text with no length limit and no uniqueness, so
                    // two bank rows may carry the same number.
                    b.Property<string>("AccountNumber")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Address")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("Instructions")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<string>("LogoPath")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.ToTable("Banks");
                });

            // Templates hold Title and Body text, with RecipientType as an int. IssuedCertificate
            // requires a TemplateId but also stores its own RenderedTitle and RenderedBody, so
            // certificates already issued keep their text in the database when a template row is
            // edited.
            modelBuilder.Entity("LMS.Domain.Entities.CertificateTemplate", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("Body")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<bool>("IsSystem")
                        .HasColumnType("bit");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("RecipientType")
                        .HasColumnType("int");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    b.Property<string>("Title")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("Id");

                    b.ToTable("CertificateTemplates");
                });

            // Chapters belong to a Subject through a required SubjectId and are optionally
            // referenced by Question.ChapterId.
            modelBuilder.Entity("LMS.Domain.Entities.Chapter", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    // SortOrder is a plain int with no uniqueness. Two chapters of one subject can
                    // share the same value, and their relative order is then not fixed by this
                    // column alone.
                    b.Property<int>("SortOrder")
                        .HasColumnType("int");

                    b.Property<int>("SubjectId")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    // The index on SubjectId backs the Subject foreign key and lookups of one
                    // subject's chapters.
                    b.HasIndex("SubjectId");

                    b.ToTable("Chapters");
                });

            // ChatMessages are the rows of a Conversation, linked by a required ConversationId
            // that is indexed below. Body and SenderId are required, while ReadOn is optional.
            modelBuilder.Entity("LMS.Domain.Entities.ChatMessage", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("Body")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("ConversationId")
                        .HasColumnType("int");

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    // ReadOn is nullable, so a message row can exist without any read time stored.
                    b.Property<DateTime?>("ReadOn")
                        .HasColumnType("datetime2");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    // SenderId is required nvarchar(max) with no foreign key. The database ties it
                    // neither to AspNetUsers nor to the conversation's UserAId and UserBId, so a
                    // sender outside that pair is not rejected.
                    b.Property<string>("SenderId")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("SentOn")
                        .HasColumnType("datetime2");

                    b.HasKey("Id");

                    b.HasIndex("ConversationId");

                    b.ToTable("ChatMessages");
                });

            // A class test ties one SchoolClass and one Subject to a date and a TotalMarks. Its
            // ClassTestMark rows are reachable through the Marks collection declared near the end
            // of BuildModel.
            modelBuilder.Entity("LMS.Domain.Entities.ClassTest", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<int>("ClassId")
                        .HasColumnType("int");

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    // Date maps DateOnly to SQL date, which stores no time part, so two tests on
                    // the same day cannot be ordered by this column alone.
                    b.Property<DateOnly>("Date")
                        .HasColumnType("date");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    b.Property<int>("SubjectId")
                        .HasColumnType("int");

                    b.Property<string>("Title")
                        .HasColumnType("nvarchar(max)");

                    // decimal(18,2) allows 16 digits before the point and 2 after. The largest
                    // value is 9,999,999,999,999,999.99, and a value such as 7.5 is held as 7.50.
                    b.Property<decimal>("TotalMarks")
                        .HasPrecision(18, 2)
                        .HasColumnType("decimal(18,2)");

                    b.HasKey("Id");

                    b.HasIndex("ClassId");

                    b.HasIndex("SubjectId");

                    b.ToTable("ClassTests");
                });

            // One row holds one student's result in one ClassTest. No index makes (ClassTestId,
            // StudentId) unique, so the database would accept two mark rows for one student in one
            // test; preventing that is left to the code that saves marks.
            modelBuilder.Entity("LMS.Domain.Entities.ClassTestMark", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<int>("ClassTestId")
                        .HasColumnType("int");

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    // IsAbsent and a nullable Marks are separate columns. A null Marks means no
                    // mark was saved, which differs from a stored 0.00, and the database does not
                    // require Marks to be null when IsAbsent is true.
                    b.Property<bool>("IsAbsent")
                        .HasColumnType("bit");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<decimal?>("Marks")
                        .HasPrecision(18, 2)
                        .HasColumnType("decimal(18,2)");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    b.Property<int>("StudentId")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.HasIndex("ClassTestId");

                    b.HasIndex("StudentId");

                    b.ToTable("ClassTestMarks");
                });

            // A Conversation joins two user ids, UserAId and UserBId, both required. Nothing makes
            // the pair unique or ordered, so (x, y) and (y, x) can exist as two separate rows.
            modelBuilder.Entity("LMS.Domain.Entities.Conversation", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<DateTime>("LastMessageOn")
                        .HasColumnType("datetime2");

                    // LastMessagePreview and LastMessageOn are copies kept on the conversation
                    // row. The database does not recompute them from ChatMessages, so they change
                    // only when code writes them.
                    b.Property<string>("LastMessagePreview")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    b.Property<string>("UserAId")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("UserBId")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("Id");

                    b.ToTable("Conversations");
                });

            // Several tables point to Employees. Attendance and salary rows require an employee.
            // Homework, timetable entries, observations, issued certificates, live classes and a
            // class's teacher slot point to one optionally.
            modelBuilder.Entity("LMS.Domain.Entities.Employee", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("Address")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("BloodGroup")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("CardNo")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    // DateOfBirth is DateOnly? mapped to date, so an unknown birth date is null.
                    // JoiningDate below is a non-nullable date and so always holds a value.
                    b.Property<DateOnly?>("DateOfBirth")
                        .HasColumnType("date");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    // Designation and Status are NOT NULL ints, while Gender is int?, so Gender
                    // alone of the three can be left empty.
                    b.Property<int>("Designation")
                        .HasColumnType("int");

                    b.Property<string>("Email")
                        .HasColumnType("nvarchar(max)");

                    // EmployeeNo is required but neither unique nor indexed, so the database
                    // accepts two employees with the same number.
                    b.Property<string>("EmployeeNo")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Experience")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("FatherOrHusbandName")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int?>("Gender")
                        .HasColumnType("int");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<DateOnly>("JoiningDate")
                        .HasColumnType("date");

                    b.Property<string>("Mobile")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    // MonthlySalary is a NOT NULL decimal(18,2). SalaryPayment stores its own
                    // Basic column, so changing this value does not alter payments already
                    // recorded.
                    b.Property<decimal>("MonthlySalary")
                        .HasPrecision(18, 2)
                        .HasColumnType("decimal(18,2)");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("NationalId")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("PhotoPath")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Qualification")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Religion")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    b.Property<int>("Status")
                        .HasColumnType("int");

                    // UserId is a nullable nvarchar(max) with no foreign key. An employee may
                    // exist without a login, and the database does not check any stored value
                    // against AspNetUsers.
                    b.Property<string>("UserId")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("Id");

                    b.ToTable("Employees");
                });

            // Each row records an employee's Status on a Date, with an optional Note, TimeIn and
            // TimeOut. No unique index covers (EmployeeId, Date), so a second row for the same
            // employee and day is accepted.
            modelBuilder.Entity("LMS.Domain.Entities.EmployeeAttendance", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<DateOnly>("Date")
                        .HasColumnType("date");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    b.Property<int>("EmployeeId")
                        .HasColumnType("int");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("Note")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    b.Property<int>("Status")
                        .HasColumnType("int");

                    // TimeOnly maps to SQL time, a time of day without a date. A shift crossing
                    // midnight gives a TimeOut earlier than its TimeIn, and nothing here rejects
                    // that.
                    b.Property<TimeOnly?>("TimeIn")
                        .HasColumnType("time");

                    b.Property<TimeOnly?>("TimeOut")
                        .HasColumnType("time");

                    b.HasKey("Id");

                    b.HasIndex("EmployeeId");

                    b.ToTable("EmployeeAttendance");
                });

            // Exams carry a date range and an IsActive flag. ExamMark, ExamSubject and TraitRating
            // require an exam, while QuestionPaper may name one.
            modelBuilder.Entity("LMS.Domain.Entities.Exam", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    // EndDate and StartDate are independent date columns with no check constraint,
                    // so the database accepts an EndDate before StartDate.
                    b.Property<DateOnly>("EndDate")
                        .HasColumnType("date");

                    b.Property<bool>("IsActive")
                        .HasColumnType("bit");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    b.Property<DateOnly>("StartDate")
                        .HasColumnType("date");

                    b.HasKey("Id");

                    b.ToTable("Exams");
                });

            // A mark row links one student, one subject and one exam through three required
            // foreign keys, each indexed. ClassId has no relationship, so it is a stored value
            // that need not match the student's current ClassId.
            modelBuilder.Entity("LMS.Domain.Entities.ExamMark", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<int>("ClassId")
                        .HasColumnType("int");

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    b.Property<int>("ExamId")
                        .HasColumnType("int");

                    b.Property<bool>("IsAbsent")
                        .HasColumnType("bit");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<decimal?>("Marks")
                        .HasPrecision(18, 2)
                        .HasColumnType("decimal(18,2)");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    b.Property<int>("StudentId")
                        .HasColumnType("int");

                    b.Property<int>("SubjectId")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.HasIndex("ExamId");

                    // ExamId, StudentId and SubjectId each get a single-column index for their
                    // foreign keys. No composite index spans them, and nothing makes the
                    // combination unique.
                    b.HasIndex("StudentId");

                    b.HasIndex("SubjectId");

                    b.ToTable("ExamMarks");
                });

            // ExamSubject lists which subject of which class is sat in an exam, with its own
            // SortOrder and TotalMarks. That TotalMarks is stored per exam and subject, apart from
            // Subject.TotalMarks, so the two can differ.
            modelBuilder.Entity("LMS.Domain.Entities.ExamSubject", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<int>("ClassId")
                        .HasColumnType("int");

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    b.Property<int>("ExamId")
                        .HasColumnType("int");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    b.Property<int>("SortOrder")
                        .HasColumnType("int");

                    b.Property<int>("SubjectId")
                        .HasColumnType("int");

                    b.Property<decimal>("TotalMarks")
                        .HasPrecision(18, 2)
                        .HasColumnType("decimal(18,2)");

                    b.HasKey("Id");

                    b.HasIndex("ClassId");

                    b.HasIndex("ExamId");

                    b.HasIndex("SubjectId");

                    b.ToTable("ExamSubjects");
                });

            // FailCriteria holds decimal(18,2) percentages and an int MaxFailedSubjects. The model
            // places no range check on them, so values above 100 or below 0 are stored as given,
            // and nothing limits a school to a single row.
            modelBuilder.Entity("LMS.Domain.Entities.FailCriteria", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<int>("MaxFailedSubjects")
                        .HasColumnType("int");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<decimal>("OverallPassPercent")
                        .HasPrecision(18, 2)
                        .HasColumnType("decimal(18,2)");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    b.Property<decimal>("SubjectPassPercent")
                        .HasPrecision(18, 2)
                        .HasColumnType("decimal(18,2)");

                    b.HasKey("Id");

                    b.ToTable("FailCriteria");
                });

            // A Family groups Students through Student.FamilyId, an optional foreign key exposed
            // as the Students collection declared at the end of BuildModel. Deleting a tracked
            // family leaves its tracked students in place with FamilyId null.
            modelBuilder.Entity("LMS.Domain.Entities.Family", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("Address")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Phone")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    // UserId is optional text with no foreign key, so a family can exist without
                    // any login.
                    b.Property<string>("UserId")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("Id");

                    b.ToTable("Families");
                });

            // An invoice row belongs to one Student and may name a Bank, with amounts, dates, a
            // Status int and an unconstrained FamilyId. Its Lines and Payments collections are
            // filled from FeeInvoiceLine and FeePayment rows that require its Id.
            modelBuilder.Entity("LMS.Domain.Entities.FeeInvoice", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    // Arrears, Discount, LateFine, Paid, Particulars, Total and Tuition are
                    // independent decimal(18,2) columns. The model defines no computed column, so
                    // Total holds whatever was saved, and the database does not keep it equal to
                    // any combination of the others.
                    b.Property<decimal>("Arrears")
                        .HasPrecision(18, 2)
                        .HasColumnType("decimal(18,2)");

                    b.Property<int?>("BankId")
                        .HasColumnType("int");

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    b.Property<decimal>("Discount")
                        .HasPrecision(18, 2)
                        .HasColumnType("decimal(18,2)");

                    b.Property<DateOnly>("DueDate")
                        .HasColumnType("date");

                    // FamilyId is int? with no relationship or index, unlike StudentId. The
                    // database neither checks it against Families nor has an index for finding a
                    // family's invoices.
                    b.Property<int?>("FamilyId")
                        .HasColumnType("int");

                    // InvoiceNo is required but not unique in the database, so two invoices can
                    // carry the same number.
                    b.Property<string>("InvoiceNo")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<DateOnly>("IssueDate")
                        .HasColumnType("date");

                    b.Property<decimal>("LateFine")
                        .HasPrecision(18, 2)
                        .HasColumnType("decimal(18,2)");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    // Month is a full DateOnly stored as date, and any day of the month is
                    // accepted. Code comparing invoices by month must agree on which day it
                    // stores.
                    b.Property<DateOnly>("Month")
                        .HasColumnType("date");

                    b.Property<decimal>("Paid")
                        .HasPrecision(18, 2)
                        .HasColumnType("decimal(18,2)");

                    b.Property<decimal>("Particulars")
                        .HasPrecision(18, 2)
                        .HasColumnType("decimal(18,2)");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    b.Property<int>("Status")
                        .HasColumnType("int");

                    b.Property<int>("StudentId")
                        .HasColumnType("int");

                    b.Property<decimal>("Total")
                        .HasPrecision(18, 2)
                        .HasColumnType("decimal(18,2)");

                    b.Property<decimal>("Tuition")
                        .HasPrecision(18, 2)
                        .HasColumnType("decimal(18,2)");

                    b.HasKey("Id");

                    // BankId and StudentId are indexed for their foreign keys; FamilyId, Month and
                    // DueDate have no index.
                    b.HasIndex("BankId");

                    b.HasIndex("StudentId");

                    b.ToTable("FeeInvoices");
                });

            // Each line carries a required Description, an Amount and a SortOrder inside one
            // FeeInvoice. The line has no navigation back to the invoice, only the InvoiceId
            // column and the invoice's Lines collection.
            modelBuilder.Entity("LMS.Domain.Entities.FeeInvoiceLine", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<decimal>("Amount")
                        .HasPrecision(18, 2)
                        .HasColumnType("decimal(18,2)");

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("Description")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("InvoiceId")
                        .HasColumnType("int");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    b.Property<int>("SortOrder")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.HasIndex("InvoiceId");

                    // The null second argument is the schema, so FeeInvoiceLines is created in the
                    // connection's default schema, like the tables named without it.
                    b.ToTable("FeeInvoiceLines", (string)null);
                });

            // A fee particular is a named Amount with optional ClassId, StudentId and Month. None
            // of the three has a foreign key or index, so a row may name a class or student that
            // does not exist, or leave all three null together.
            modelBuilder.Entity("LMS.Domain.Entities.FeeParticular", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<decimal>("Amount")
                        .HasPrecision(18, 2)
                        .HasColumnType("decimal(18,2)");

                    b.Property<int?>("ClassId")
                        .HasColumnType("int");

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<DateOnly?>("Month")
                        .HasColumnType("date");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    b.Property<int?>("StudentId")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.ToTable("FeeParticulars");
                });

            // A payment belongs to one FeeInvoice through a required, indexed InvoiceId and
            // appears in the invoice's Payments collection. LedgerEntryId is an unconstrained
            // int?, so the database does not check its link to a ledger row.
            modelBuilder.Entity("LMS.Domain.Entities.FeePayment", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<decimal>("Amount")
                        .HasPrecision(18, 2)
                        .HasColumnType("decimal(18,2)");

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<DateOnly>("Date")
                        .HasColumnType("date");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    // FineIncluded is a separate decimal(18,2) beside Amount. The database does
                    // not require it to be at most Amount, so any relation between the two is kept
                    // only by code.
                    b.Property<decimal>("FineIncluded")
                        .HasPrecision(18, 2)
                        .HasColumnType("decimal(18,2)");

                    b.Property<int>("InvoiceId")
                        .HasColumnType("int");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<int?>("LedgerEntryId")
                        .HasColumnType("int");

                    b.Property<int>("Method")
                        .HasColumnType("int");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    // ReceiptNo is required but not unique, and Reference is optional free text.
                    b.Property<string>("ReceiptNo")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Reference")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.HasIndex("InvoiceId");

                    b.ToTable("FeePayments");
                });

            // Each row maps a PercentFrom to PercentTo band to a Grade and an IsPass flag. Bands
            // hold two decimals, so bounds such as 79.99 and 80.00 are representable. The database
            // does not stop bands from overlapping or leaving gaps.
            modelBuilder.Entity("LMS.Domain.Entities.GradeScale", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("Grade")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<bool>("IsPass")
                        .HasColumnType("bit");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<decimal>("PercentFrom")
                        .HasPrecision(18, 2)
                        .HasColumnType("decimal(18,2)");

                    b.Property<decimal>("PercentTo")
                        .HasPrecision(18, 2)
                        .HasColumnType("decimal(18,2)");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    b.Property<int>("SortOrder")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.ToTable("GradeScales");
                });

            // Homework belongs to one class and subject, with an optional teacher (an Employee)
            // and an optional attachment given as name and path strings. DueDate is nullable while
            // Date is not.
            modelBuilder.Entity("LMS.Domain.Entities.Homework", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("AttachmentName")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("AttachmentPath")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("ClassId")
                        .HasColumnType("int");

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<DateOnly>("Date")
                        .HasColumnType("date");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("Details")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateOnly?>("DueDate")
                        .HasColumnType("date");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    b.Property<int>("SubjectId")
                        .HasColumnType("int");

                    b.Property<int?>("TeacherId")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.HasIndex("ClassId");

                    b.HasIndex("SubjectId");

                    b.HasIndex("TeacherId");

                    // The table name is the singular Homework, as given here, and raw SQL against
                    // it must use that name.
                    b.ToTable("Homework");
                });

            // An issued certificate requires a template and may name an Employee, a Student, both
            // or neither. Both keys are nullable, and no check ties which one is set to
            // RecipientType.
            modelBuilder.Entity("LMS.Domain.Entities.IssuedCertificate", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("Achievement")
                        .HasColumnType("nvarchar(max)");

                    // CertificateNo is required but has no uniqueness or index.
                    b.Property<string>("CertificateNo")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<DateOnly>("Date")
                        .HasColumnType("date");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    b.Property<int?>("EmployeeId")
                        .HasColumnType("int");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<int>("RecipientType")
                        .HasColumnType("int");

                    b.Property<string>("RenderedBody")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("RenderedTitle")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    b.Property<int?>("StudentId")
                        .HasColumnType("int");

                    b.Property<int>("TemplateId")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.HasIndex("EmployeeId");

                    b.HasIndex("StudentId");

                    b.HasIndex("TemplateId");

                    b.ToTable("IssuedCertificates");
                });

            // Each ledger row books an Income and an Expense against one AccountHead on a Date.
            // Both amounts are NOT NULL decimals, so an entry saved with Income 500 and Expense
            // left at its default holds 500.00 and 0.00.
            modelBuilder.Entity("LMS.Domain.Entities.LedgerEntry", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<int>("AccountHeadId")
                        .HasColumnType("int");

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<DateOnly>("Date")
                        .HasColumnType("date");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("Description")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<decimal>("Expense")
                        .HasPrecision(18, 2)
                        .HasColumnType("decimal(18,2)");

                    b.Property<decimal>("Income")
                        .HasPrecision(18, 2)
                        .HasColumnType("decimal(18,2)");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("Reference")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    // Source is an int with no link to any row. FeePayment and SalaryPayment point
                    // the other way, through their LedgerEntryId columns.
                    b.Property<int>("Source")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.HasIndex("AccountHeadId");

                    b.ToTable("LedgerEntries");
                });

            // A live class has a required Title, JoinUrl and StartsOn, plus optional ClassId,
            // EmployeeId and StudentId foreign keys. One row can therefore target a class, a
            // person or none of them. Audience is a separate int that the database does not check
            // against which keys are set.
            modelBuilder.Entity("LMS.Domain.Entities.LiveClass", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<int>("Audience")
                        .HasColumnType("int");

                    b.Property<int?>("ClassId")
                        .HasColumnType("int");

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    // DurationMinutes is an int, and no end time is stored. The end must be
                    // derived: StartsOn plus 45 minutes when DurationMinutes is 45.
                    b.Property<int>("DurationMinutes")
                        .HasColumnType("int");

                    b.Property<int?>("EmployeeId")
                        .HasColumnType("int");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<string>("JoinUrl")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Message")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("RoomName")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    b.Property<DateTime>("StartsOn")
                        .HasColumnType("datetime2");

                    b.Property<int?>("StudentId")
                        .HasColumnType("int");

                    b.Property<string>("Title")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    // UseBuiltInRoom is a NOT NULL bit beside an optional RoomName, and the
                    // database does not require RoomName when the flag is true.
                    b.Property<bool>("UseBuiltInRoom")
                        .HasColumnType("bit");

                    b.HasKey("Id");

                    b.HasIndex("ClassId");

                    b.HasIndex("EmployeeId");

                    b.HasIndex("StudentId");

                    b.ToTable("LiveClasses");
                });

            // An observation is a required Note about a required Student on a Date, with an
            // optional teacher and a Kind int. VisibleToParents is a NOT NULL bit, so each row
            // states that flag explicitly.
            modelBuilder.Entity("LMS.Domain.Entities.Observation", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<DateOnly>("Date")
                        .HasColumnType("date");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<int>("Kind")
                        .HasColumnType("int");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("Note")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    b.Property<int>("StudentId")
                        .HasColumnType("int");

                    b.Property<int?>("TeacherId")
                        .HasColumnType("int");

                    b.Property<bool>("VisibleToParents")
                        .HasColumnType("bit");

                    b.HasKey("Id");

                    b.HasIndex("StudentId");

                    b.HasIndex("TeacherId");

                    b.ToTable("Observations");
                });

            // Periods have a required Name, non-null StartTime and EndTime, an IsBreak bit and a
            // SortOrder. TimetableEntry requires a PeriodId, so a period still used by entries
            // cannot be deleted in the database until those entries are gone.
            modelBuilder.Entity("LMS.Domain.Entities.Period", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    b.Property<TimeOnly>("EndTime")
                        .HasColumnType("time");

                    b.Property<bool>("IsBreak")
                        .HasColumnType("bit");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    b.Property<int>("SortOrder")
                        .HasColumnType("int");

                    // No constraint requires StartTime to be before EndTime or prevents two
                    // periods from overlapping.
                    b.Property<TimeOnly>("StartTime")
                        .HasColumnType("time");

                    b.HasKey("Id");

                    b.ToTable("Periods");
                });

            // A question belongs to a Subject and optionally a Chapter, with Type and Difficulty
            // as ints. OptionA to OptionD are nullable, so a row may leave any of them empty.
            modelBuilder.Entity("LMS.Domain.Entities.Question", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("Answer")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int?>("ChapterId")
                        .HasColumnType("int");

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    b.Property<int>("Difficulty")
                        .HasColumnType("int");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    // Question.Marks and QuestionPaperItem.Marks are separate columns, so a paper
                    // item can carry a different mark from the question it points to.
                    b.Property<decimal>("Marks")
                        .HasPrecision(18, 2)
                        .HasColumnType("decimal(18,2)");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("OptionA")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("OptionB")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("OptionC")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("OptionD")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    b.Property<int>("SubjectId")
                        .HasColumnType("int");

                    b.Property<string>("Text")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("Type")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.HasIndex("ChapterId");

                    b.HasIndex("SubjectId");

                    b.ToTable("Questions");
                });

            // A paper requires a class and a subject, may belong to an Exam, and owns its
            // QuestionPaperItem rows through the Items collection. TotalMarks is stored, not
            // summed from the items.
            modelBuilder.Entity("LMS.Domain.Entities.QuestionPaper", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<int>("ClassId")
                        .HasColumnType("int");

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<DateOnly>("Date")
                        .HasColumnType("date");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    b.Property<int>("DurationMinutes")
                        .HasColumnType("int");

                    b.Property<int?>("ExamId")
                        .HasColumnType("int");

                    b.Property<string>("Instructions")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    b.Property<int>("SubjectId")
                        .HasColumnType("int");

                    b.Property<string>("Title")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<decimal>("TotalMarks")
                        .HasPrecision(18, 2)
                        .HasColumnType("decimal(18,2)");

                    b.HasKey("Id");

                    b.HasIndex("ClassId");

                    b.HasIndex("ExamId");

                    b.HasIndex("SubjectId");

                    b.ToTable("QuestionPapers");
                });

            // Each item places one Question on one paper at a SortOrder, with its own Marks.
            // Nothing makes (PaperId, QuestionId) unique, so the same question can appear twice on
            // a paper.
            modelBuilder.Entity("LMS.Domain.Entities.QuestionPaperItem", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<decimal>("Marks")
                        .HasPrecision(18, 2)
                        .HasColumnType("decimal(18,2)");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<int>("PaperId")
                        .HasColumnType("int");

                    b.Property<int>("QuestionId")
                        .HasColumnType("int");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    b.Property<int>("SortOrder")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.HasIndex("PaperId");

                    b.HasIndex("QuestionId");

                    b.ToTable("QuestionPaperItems");
                });

            // A salary payment stores Basic, Bonus, Deduction and Net as separate decimals for one
            // employee and Month. Net is not computed by the database, so it keeps whatever value
            // is saved, whatever the other three hold.
            modelBuilder.Entity("LMS.Domain.Entities.SalaryPayment", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<decimal>("Basic")
                        .HasPrecision(18, 2)
                        .HasColumnType("decimal(18,2)");

                    b.Property<decimal>("Bonus")
                        .HasPrecision(18, 2)
                        .HasColumnType("decimal(18,2)");

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<DateOnly>("Date")
                        .HasColumnType("date");

                    b.Property<decimal>("Deduction")
                        .HasPrecision(18, 2)
                        .HasColumnType("decimal(18,2)");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    b.Property<int>("EmployeeId")
                        .HasColumnType("int");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<int?>("LedgerEntryId")
                        .HasColumnType("int");

                    b.Property<int>("Method")
                        .HasColumnType("int");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<DateOnly>("Month")
                        .HasColumnType("date");

                    b.Property<decimal>("Net")
                        .HasPrecision(18, 2)
                        .HasColumnType("decimal(18,2)");

                    b.Property<string>("Note")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    // SlipNo is required but not unique. LedgerEntryId, like FeePayment's, has no
                    // foreign key.
                    b.Property<string>("SlipNo")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("Id");

                    b.HasIndex("EmployeeId");

                    b.ToTable("SalaryPayments");
                });

            // The School entity maps to the Institutes table. Every other LMS.Domain.Entities
            // table refers to it only through a SchoolId column, and only SchoolSettings has a
            // foreign key to it.
            modelBuilder.Entity("LMS.Domain.Entities.School", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("Address")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ContactEmail")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Country")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    // IsActive is NOT NULL, so a school row inserted without setting it stores
                    // false.
                    b.Property<bool>("IsActive")
                        .HasColumnType("bit");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<string>("LogoPath")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Phone")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("RegistrationPrefix")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Tagline")
                        .HasColumnType("nvarchar(max)");

                    // Type is the only column in the LMS.Domain.Entities tables with a maximum
                    // length: nvarchar(16), NOT NULL. A value of 17 or more characters fails when
                    // saved.
                    b.Property<string>("Type")
                        .IsRequired()
                        .HasMaxLength(16)
                        .HasColumnType("nvarchar(16)");

                    b.Property<string>("Website")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("Id");

                    // Institutes is named with an explicit null schema, which places it in the
                    // default schema.
                    b.ToTable("Institutes", (string)null);
                });

            // SchoolClass maps to Classes. Subjects, students, attendance, class tests, homework,
            // exam subjects, timetable entries, question papers, class history and live classes
            // all point to it.
            modelBuilder.Entity("LMS.Domain.Entities.SchoolClass", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    // ClassTeacherId is an optional Employee key. Deleting that employee through a
                    // context that tracks the class sets the key to null, while a direct delete in
                    // the database is refused while the class still points at the employee.
                    b.Property<int?>("ClassTeacherId")
                        .HasColumnType("int");

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    // MonthlyFee is decimal(18,2). FeeInvoice stores its own Tuition, so changing
                    // this fee does not rewrite invoices already issued.
                    b.Property<decimal>("MonthlyFee")
                        .HasPrecision(18, 2)
                        .HasColumnType("decimal(18,2)");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    b.Property<int>("SortOrder")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.HasIndex("ClassTeacherId");

                    b.ToTable("Classes");
                });

            // One row holds a school's display, currency, language, time zone, AI, SMS and
            // cloud-sync values. AccentColor, CurrencyCode, CurrencySymbol, HeaderColor,
            // LanguageCode and TimeZoneId are required, so a settings row cannot be saved with any
            // of them null.
            modelBuilder.Entity("LMS.Domain.Entities.SchoolSetting", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("AccentColor")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("AiApiKey")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("AiModel")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("AiProvider")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("CloudServerUrl")
                        .HasColumnType("nvarchar(max)");

                    // CloudSyncHours is a NOT NULL int, so a row saved without it holds 0.
                    // CloudSyncLastOn and CloudSyncLastNote are nullable and stay null until code
                    // writes them.
                    b.Property<int>("CloudSyncHours")
                        .HasColumnType("int");

                    b.Property<string>("CloudSyncKey")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("CloudSyncLastNote")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("CloudSyncLastOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("CurrencyCode")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("CurrencySymbol")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("EmployeeRules")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("HeaderColor")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    // IsRtl is a bit and NavbarTheme an int, both NOT NULL, so each settings row
                    // states them explicitly.
                    b.Property<bool>("IsRtl")
                        .HasColumnType("bit");

                    b.Property<string>("LanguageCode")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<int>("NavbarTheme")
                        .HasColumnType("int");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    b.Property<string>("SmsApiKey")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("SmsDeviceId")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("SmsFrom")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("SmsPassword")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("SmsProvider")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("SmsUrl")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("SmsUsername")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("StudentRules")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("TimeZoneId")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("Id");

                    // The unique index on SchoolId allows at most one settings row per school. It
                    // has no filter on IsDeleted, so a soft-deleted row still occupies that
                    // school's slot, and a new row for the same school is rejected until the old
                    // one is physically removed.
                    b.HasIndex("SchoolId")
                        .IsUnique();

                    b.ToTable("SchoolSettings");
                });

            // Each SMS row stores the required Body, ToNumber and Purpose plus a Status int.
            // SentOn, Provider, ProviderMessageId and Error are nullable, so a row can be saved
            // before any send attempt has filled them.
            modelBuilder.Entity("LMS.Domain.Entities.SmsMessage", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("Body")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("Error")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("Provider")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ProviderMessageId")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Purpose")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    b.Property<DateTime?>("SentOn")
                        .HasColumnType("datetime2");

                    b.Property<int>("Status")
                        .HasColumnType("int");

                    b.Property<string>("ToName")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ToNumber")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("Id");

                    b.ToTable("SmsMessages");
                });

            // Templates are a required Name and Body with an IsSystem bit; nothing makes Name
            // unique within a school.
            modelBuilder.Entity("LMS.Domain.Entities.SmsTemplate", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("Body")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<bool>("IsSystem")
                        .HasColumnType("bit");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.ToTable("SmsTemplates");
                });

            // Besides its own columns, the Students table also holds the Father and Mother
            // ParentInfo values declared with OwnsOne further down, so one row carries both
            // parents' details.
            modelBuilder.Entity("LMS.Domain.Entities.Student", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("AdditionalInfo")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Address")
                        .HasColumnType("nvarchar(max)");

                    // AdmissionDate is a NOT NULL date while DateOfBirth is nullable, so a student
                    // may be saved without a birth date but not without an admission date.
                    b.Property<DateOnly>("AdmissionDate")
                        .HasColumnType("date");

                    b.Property<string>("BirthFormNo")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("BloodGroup")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("CardNo")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Caste")
                        .HasColumnType("nvarchar(max)");

                    // ClassId is required, so each student row names a class. Earlier classes live
                    // in StudentClassHistory, reachable through the ClassHistory collection.
                    b.Property<int>("ClassId")
                        .HasColumnType("int");

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<DateOnly?>("DateOfBirth")
                        .HasColumnType("date");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    b.Property<int?>("FamilyId")
                        .HasColumnType("int");

                    // FeeDiscount is a NOT NULL decimal(18,2), so a student without a discount
                    // stores 0.00 rather than null.
                    b.Property<decimal>("FeeDiscount")
                        .HasPrecision(18, 2)
                        .HasColumnType("decimal(18,2)");

                    b.Property<int?>("Gender")
                        .HasColumnType("int");

                    b.Property<string>("GuardianPhone")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("IdentificationMark")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<bool>("IsOrphan")
                        .HasColumnType("bit");

                    b.Property<string>("MedicalCondition")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("PhotoPath")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("PreviousId")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("PreviousSchool")
                        .HasColumnType("nvarchar(max)");

                    // RegistrationNo is required but not unique in the database, and it has no
                    // index.
                    b.Property<string>("RegistrationNo")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Religion")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    b.Property<int>("Status")
                        .HasColumnType("int");

                    b.Property<string>("UserId")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("Id");

                    // Indexes on ClassId and FamilyId back the two foreign keys and listing a
                    // class's or a family's students.
                    b.HasIndex("ClassId");

                    b.HasIndex("FamilyId");

                    b.ToTable("Students");
                });

            // An attendance row stores ClassId beside StudentId, so the stored class can differ
            // from the student's current ClassId. Nothing makes (StudentId, Date) unique.
            modelBuilder.Entity("LMS.Domain.Entities.StudentAttendance", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<int>("ClassId")
                        .HasColumnType("int");

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<DateOnly>("Date")
                        .HasColumnType("date");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("Note")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    b.Property<int>("Status")
                        .HasColumnType("int");

                    b.Property<int>("StudentId")
                        .HasColumnType("int");

                    b.Property<TimeOnly?>("TimeIn")
                        .HasColumnType("time");

                    b.Property<TimeOnly?>("TimeOut")
                        .HasColumnType("time");

                    b.HasKey("Id");

                    b.HasIndex("ClassId");

                    b.HasIndex("StudentId");

                    b.ToTable("StudentAttendance");
                });

            // Each row records one student reaching a required ToClassId from an optional
            // FromClassId, with a Reason int and a Date. Because FromClassId is nullable, a row
            // can have no earlier class.
            modelBuilder.Entity("LMS.Domain.Entities.StudentClassHistory", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<DateOnly>("Date")
                        .HasColumnType("date");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    b.Property<int?>("FromClassId")
                        .HasColumnType("int");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<int>("Reason")
                        .HasColumnType("int");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    b.Property<int>("StudentId")
                        .HasColumnType("int");

                    b.Property<int>("ToClassId")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.HasIndex("FromClassId");

                    b.HasIndex("StudentId");

                    b.HasIndex("ToClassId");

                    b.ToTable("StudentClassHistory");
                });

            // Subjects belong to one SchoolClass, exposed as that class's Subjects collection, and
            // carry their own TotalMarks and SortOrder.
            modelBuilder.Entity("LMS.Domain.Entities.Subject", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<int>("ClassId")
                        .HasColumnType("int");

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    b.Property<int>("SortOrder")
                        .HasColumnType("int");

                    b.Property<decimal>("TotalMarks")
                        .HasPrecision(18, 2)
                        .HasColumnType("decimal(18,2)");

                    b.HasKey("Id");

                    b.HasIndex("ClassId");

                    b.ToTable("Subjects");
                });

            // Each entry places a subject for a class in one Period on a Day, with an optional
            // teacher and room. Nothing makes (ClassId, Day, PeriodId) unique, and no constraint
            // stops one teacher being placed twice in the same period and day.
            modelBuilder.Entity("LMS.Domain.Entities.TimetableEntry", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<int>("ClassId")
                        .HasColumnType("int");

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<int>("Day")
                        .HasColumnType("int");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<int>("PeriodId")
                        .HasColumnType("int");

                    b.Property<string>("Room")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    b.Property<int>("SubjectId")
                        .HasColumnType("int");

                    b.Property<int?>("TeacherId")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.HasIndex("ClassId");

                    b.HasIndex("PeriodId");

                    b.HasIndex("SubjectId");

                    b.HasIndex("TeacherId");

                    // The table is named Timetable rather than after the entity.
                    b.ToTable("Timetable");
                });

            // Traits are named rows with a Domain int, IsActive and SortOrder. TraitRating
            // requires a TraitId, so a trait that still has ratings cannot be removed in the
            // database.
            modelBuilder.Entity("LMS.Domain.Entities.Trait", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    b.Property<int>("Domain")
                        .HasColumnType("int");

                    b.Property<bool>("IsActive")
                        .HasColumnType("bit");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    b.Property<int>("SortOrder")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.ToTable("Traits");
                });

            // A rating gives one student an int Score for one trait in one exam. ClassId is stored
            // without a relationship, and the student relationship has no navigation, so StudentId
            // is the only way to reach the student.
            modelBuilder.Entity("LMS.Domain.Entities.TraitRating", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<int>("ClassId")
                        .HasColumnType("int");

                    b.Property<string>("CreatedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("DeletedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime2");

                    b.Property<int>("ExamId")
                        .HasColumnType("int");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("bit");

                    b.Property<string>("ModifiedBy")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("ModifiedOn")
                        .HasColumnType("datetime2");

                    b.Property<int>("SchoolId")
                        .HasColumnType("int");

                    // Score has no range check, so any int from -2,147,483,648 to 2,147,483,647 is
                    // stored.
                    b.Property<int>("Score")
                        .HasColumnType("int");

                    b.Property<int>("StudentId")
                        .HasColumnType("int");

                    b.Property<int>("TraitId")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.HasIndex("ExamId");

                    b.HasIndex("StudentId");

                    b.HasIndex("TraitId");

                    b.ToTable("TraitRatings");
                });

            // Roles use a string Id of nvarchar(450) with no value generation, so each role needs
            // its Id set before it is saved. 450 characters take 900 bytes, which fits SQL
            // Server's 900-byte limit for a clustered index key.
            modelBuilder.Entity("LMS.Domain.Identity.ApplicationRole", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("nvarchar(450)");

                    // ConcurrencyStamp is a concurrency token, so updates and deletes include its
                    // original value in their WHERE clause. If another writer changed the stamp
                    // meanwhile, no row matches and EF raises DbUpdateConcurrencyException.
                    b.Property<string>("ConcurrencyStamp")
                        .IsConcurrencyToken()
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Description")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("IsSystem")
                        .HasColumnType("bit");

                    b.Property<string>("Name")
                        .HasMaxLength(256)
                        .HasColumnType("nvarchar(256)");

                    b.Property<string>("NormalizedName")
                        .HasMaxLength(256)
                        .HasColumnType("nvarchar(256)");

                    b.HasKey("Id");

                    // NormalizedName is unique only among non-null values. Without the IS NOT NULL
                    // filter, SQL Server's unique index would treat nulls as equal and allow just
                    // one role with no normalized name.
                    b.HasIndex("NormalizedName")
                        .IsUnique()
                        .HasDatabaseName("RoleNameIndex")
                        .HasFilter("[NormalizedName] IS NOT NULL");

                    b.ToTable("AspNetRoles", (string)null);
                });

            // Users carry the Identity columns plus FullName, IsActive, UserType, CreatedOn and a
            // nullable SchoolId. That SchoolId has no foreign key, so a user may belong to no
            // school, and a stored number is not checked against Institutes.
            modelBuilder.Entity("LMS.Domain.Identity.ApplicationUser", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<int>("AccessFailedCount")
                        .HasColumnType("int");

                    b.Property<string>("ConcurrencyStamp")
                        .IsConcurrencyToken()
                        .HasColumnType("nvarchar(max)");

                    // CreatedOn is the only audit column on users, and there is no IsDeleted here.
                    // Removing a user means deleting the row, which the database cascades to the
                    // Identity tables below.
                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime2");

                    b.Property<string>("Email")
                        .HasMaxLength(256)
                        .HasColumnType("nvarchar(256)");

                    b.Property<bool>("EmailConfirmed")
                        .HasColumnType("bit");

                    b.Property<string>("FullName")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("IsActive")
                        .HasColumnType("bit");

                    b.Property<bool>("LockoutEnabled")
                        .HasColumnType("bit");

                    // LockoutEnd is DateTimeOffset? mapped to datetimeoffset, so it keeps the
                    // offset it was saved with; null means no lockout end is set.
                    b.Property<DateTimeOffset?>("LockoutEnd")
                        .HasColumnType("datetimeoffset");

                    b.Property<string>("NormalizedEmail")
                        .HasMaxLength(256)
                        .HasColumnType("nvarchar(256)");

                    b.Property<string>("NormalizedUserName")
                        .HasMaxLength(256)
                        .HasColumnType("nvarchar(256)");

                    b.Property<string>("PasswordHash")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("PhoneNumber")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("PhoneNumberConfirmed")
                        .HasColumnType("bit");

                    b.Property<int?>("SchoolId")
                        .HasColumnType("int");

                    b.Property<string>("SecurityStamp")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("TwoFactorEnabled")
                        .HasColumnType("bit");

                    b.Property<string>("UserName")
                        .HasMaxLength(256)
                        .HasColumnType("nvarchar(256)");

                    b.Property<int>("UserType")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    // EmailIndex is not unique, so the database allows two users with the same
                    // normalized email. UserNameIndex below is unique among non-null normalized
                    // user names.
                    b.HasIndex("NormalizedEmail")
                        .HasDatabaseName("EmailIndex");

                    b.HasIndex("NormalizedUserName")
                        .IsUnique()
                        .HasDatabaseName("UserNameIndex")
                        .HasFilter("[NormalizedUserName] IS NOT NULL");

                    b.ToTable("AspNetUsers", (string)null);
                });

            // Role claims are keyed by their own identity Id and belong to a role through a
            // required RoleId of nvarchar(450), matching AspNetRoles.Id.
            modelBuilder.Entity("Microsoft.AspNetCore.Identity.IdentityRoleClaim<string>", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("ClaimType")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ClaimValue")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("RoleId")
                        .IsRequired()
                        .HasColumnType("nvarchar(450)");

                    b.HasKey("Id");

                    b.HasIndex("RoleId");

                    b.ToTable("AspNetRoleClaims", (string)null);
                });

            // User claims follow the same shape but hang off AspNetUsers through UserId. Nothing
            // limits how many claims of the same type one user holds.
            modelBuilder.Entity("Microsoft.AspNetCore.Identity.IdentityUserClaim<string>", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("ClaimType")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ClaimValue")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("UserId")
                        .IsRequired()
                        .HasColumnType("nvarchar(450)");

                    b.HasKey("Id");

                    b.HasIndex("UserId");

                    b.ToTable("AspNetUserClaims", (string)null);
                });

            // The key (LoginProvider, ProviderKey) lets one external login map to at most one row,
            // and so to one user. The separate UserId index serves listing a user's logins, which
            // the key cannot, because UserId is not its leading column.
            modelBuilder.Entity("Microsoft.AspNetCore.Identity.IdentityUserLogin<string>", b =>
                {
                    b.Property<string>("LoginProvider")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("ProviderKey")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("ProviderDisplayName")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("UserId")
                        .IsRequired()
                        .HasColumnType("nvarchar(450)");

                    b.HasKey("LoginProvider", "ProviderKey");

                    b.HasIndex("UserId");

                    b.ToTable("AspNetUserLogins", (string)null);
                });

            // The key (UserId, RoleId) lets a user hold each role once. Its leading column is
            // UserId, so the extra RoleId index is what serves finding the users in a role.
            modelBuilder.Entity("Microsoft.AspNetCore.Identity.IdentityUserRole<string>", b =>
                {
                    b.Property<string>("UserId")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("RoleId")
                        .HasColumnType("nvarchar(450)");

                    b.HasKey("UserId", "RoleId");

                    b.HasIndex("RoleId");

                    b.ToTable("AspNetUserRoles", (string)null);
                });

            // Tokens are keyed by (UserId, LoginProvider, Name), so a user holds at most one Value
            // per provider and name, and inserting a second such row fails as a duplicate key.
            // UserId leads the key, so no separate index on it is declared.
            modelBuilder.Entity("Microsoft.AspNetCore.Identity.IdentityUserToken<string>", b =>
                {
                    b.Property<string>("UserId")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("LoginProvider")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("Value")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("UserId", "LoginProvider", "Name");

                    b.ToTable("AspNetUserTokens", (string)null);
                });

            // ClientCascade creates the database foreign key without a cascade action. Deleting a
            // conversation through EF also deletes the messages the context is tracking, but a
            // message that was not loaded makes SQL Server refuse the conversation delete.
            // AiConversation exposes no message collection, since WithMany is given no name.
            modelBuilder.Entity("LMS.Domain.Entities.AiMessage", b =>
                {
                    b.HasOne("LMS.Domain.Entities.AiConversation", "Conversation")
                        .WithMany()
                        .HasForeignKey("ConversationId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();

                    b.Navigation("Conversation");
                });

            // No OnDelete is recorded for this optional relationship, so EF's default applies.
            // When a tracked device is deleted, the context sets tracked punches' DeviceId to
            // null, and the database constraint itself takes no action.
            modelBuilder.Entity("LMS.Domain.Entities.AttendancePunch", b =>
                {
                    b.HasOne("LMS.Domain.Entities.AttendanceDevice", "Device")
                        .WithMany()
                        .HasForeignKey("DeviceId");

                    b.Navigation("Device");
                });

            // HasOne with a null navigation means Chapter has no Subject reference property. Only
            // the SubjectId value links them, and Subject exposes no chapter collection either.
            modelBuilder.Entity("LMS.Domain.Entities.Chapter", b =>
                {
                    b.HasOne("LMS.Domain.Entities.Subject", null)
                        .WithMany()
                        .HasForeignKey("SubjectId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();
                });

            // Required and client-cascading, like AiMessage's link. Loading a conversation's
            // messages before deleting it lets EF remove them first; otherwise the database blocks
            // the delete.
            modelBuilder.Entity("LMS.Domain.Entities.ChatMessage", b =>
                {
                    b.HasOne("LMS.Domain.Entities.Conversation", "Conversation")
                        .WithMany()
                        .HasForeignKey("ConversationId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();

                    b.Navigation("Conversation");
                });

            // ClassTest depends on both SchoolClass and Subject, and Subject itself depends on
            // SchoolClass, so a class reaches its tests by two paths. With database-level Cascade
            // on both, SQL Server would refuse to create the constraints; with ClientCascade both
            // are created with no action.
            modelBuilder.Entity("LMS.Domain.Entities.ClassTest", b =>
                {
                    b.HasOne("LMS.Domain.Entities.SchoolClass", "Class")
                        .WithMany()
                        .HasForeignKey("ClassId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();

                    b.HasOne("LMS.Domain.Entities.Subject", "Subject")
                        .WithMany()
                        .HasForeignKey("SubjectId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();

                    b.Navigation("Class");

                    b.Navigation("Subject");
                });

            modelBuilder.Entity("LMS.Domain.Entities.ClassTestMark", b =>
                {
                    // WithMany("Marks") ties this reference to the Marks collection that ClassTest
                    // declares at the end of BuildModel. A mark added to test.Marks gets that
                    // test's ClassTestId when saved.
                    b.HasOne("LMS.Domain.Entities.ClassTest", "Test")
                        .WithMany("Marks")
                        .HasForeignKey("ClassTestId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();

                    // Student is a second required parent of a mark. Deleting a student through EF
                    // removes only the marks the context has loaded for that student.
                    b.HasOne("LMS.Domain.Entities.Student", "Student")
                        .WithMany()
                        .HasForeignKey("StudentId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();

                    b.Navigation("Student");

                    b.Navigation("Test");
                });

            modelBuilder.Entity("LMS.Domain.Entities.EmployeeAttendance", b =>
                {
                    // An attendance row cannot outlive its employee in the database. Deleting an
                    // employee row directly fails while attendance rows still reference it.
                    b.HasOne("LMS.Domain.Entities.Employee", "Employee")
                        .WithMany()
                        .HasForeignKey("EmployeeId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();

                    b.Navigation("Employee");
                });

            modelBuilder.Entity("LMS.Domain.Entities.ExamMark", b =>
                {
                    // ExamMark has no navigation to Exam or Student, since both names are null,
                    // only to Subject. Code reaches the exam and the student through the ExamId
                    // and StudentId values.
                    b.HasOne("LMS.Domain.Entities.Exam", null)
                        .WithMany()
                        .HasForeignKey("ExamId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();

                    b.HasOne("LMS.Domain.Entities.Student", null)
                        .WithMany()
                        .HasForeignKey("StudentId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();

                    b.HasOne("LMS.Domain.Entities.Subject", "Subject")
                        .WithMany()
                        .HasForeignKey("SubjectId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();

                    b.Navigation("Subject");
                });

            modelBuilder.Entity("LMS.Domain.Entities.ExamSubject", b =>
                {
                    // ExamSubject reaches SchoolClass both directly and through Subject, the same
                    // double path as ClassTest. Cascading both in the database would hit SQL
                    // Server's multiple-cascade-path rule, which the client-side behavior avoids.
                    b.HasOne("LMS.Domain.Entities.SchoolClass", "Class")
                        .WithMany()
                        .HasForeignKey("ClassId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();

                    b.HasOne("LMS.Domain.Entities.Exam", null)
                        .WithMany()
                        .HasForeignKey("ExamId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();

                    b.HasOne("LMS.Domain.Entities.Subject", "Subject")
                        .WithMany()
                        .HasForeignKey("SubjectId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();

                    b.Navigation("Class");

                    b.Navigation("Subject");
                });

            modelBuilder.Entity("LMS.Domain.Entities.FeeInvoice", b =>
                {
                    // Bank is optional with no recorded delete rule. Deleting a tracked bank
                    // clears BankId on tracked invoices, and the database refuses the delete while
                    // untracked invoices still name it.
                    b.HasOne("LMS.Domain.Entities.Bank", "Bank")
                        .WithMany()
                        .HasForeignKey("BankId");

                    // Each invoice requires a Student. Deleting a student through EF also deletes
                    // the invoices the context has loaded for them, and EF then carries on to
                    // those invoices' tracked Lines and Payments.
                    b.HasOne("LMS.Domain.Entities.Student", "Student")
                        .WithMany()
                        .HasForeignKey("StudentId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();

                    b.Navigation("Bank");

                    b.Navigation("Student");
                });

            modelBuilder.Entity("LMS.Domain.Entities.FeeInvoiceLine", b =>
                {
                    // WithMany("Lines") makes these rows the invoice's Lines. A line removed from
                    // a tracked invoice's Lines collection is left without its required parent,
                    // and EF deletes it on save.
                    b.HasOne("LMS.Domain.Entities.FeeInvoice", null)
                        .WithMany("Lines")
                        .HasForeignKey("InvoiceId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();
                });

            modelBuilder.Entity("LMS.Domain.Entities.FeePayment", b =>
                {
                    // A payment is both in the invoice's Payments collection and holds an Invoice
                    // reference, so either side can attach a payment to an invoice before saving.
                    b.HasOne("LMS.Domain.Entities.FeeInvoice", "Invoice")
                        .WithMany("Payments")
                        .HasForeignKey("InvoiceId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();

                    b.Navigation("Invoice");
                });

            modelBuilder.Entity("LMS.Domain.Entities.Homework", b =>
                {
                    // Homework requires a class and a subject, both cascading on the client, but
                    // its Teacher is optional with the default rule. Deleting a tracked teacher
                    // leaves tracked homework in place with TeacherId null.
                    b.HasOne("LMS.Domain.Entities.SchoolClass", "Class")
                        .WithMany()
                        .HasForeignKey("ClassId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();

                    b.HasOne("LMS.Domain.Entities.Subject", "Subject")
                        .WithMany()
                        .HasForeignKey("SubjectId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();

                    b.HasOne("LMS.Domain.Entities.Employee", "Teacher")
                        .WithMany()
                        .HasForeignKey("TeacherId");

                    b.Navigation("Class");

                    b.Navigation("Subject");

                    b.Navigation("Teacher");
                });

            modelBuilder.Entity("LMS.Domain.Entities.IssuedCertificate", b =>
                {
                    // Employee and Student are optional references with no delete rule, while
                    // Template is required. Deleting a tracked template through EF deletes the
                    // tracked certificates issued from it, together with their stored rendered
                    // text.
                    b.HasOne("LMS.Domain.Entities.Employee", "Employee")
                        .WithMany()
                        .HasForeignKey("EmployeeId");

                    b.HasOne("LMS.Domain.Entities.Student", "Student")
                        .WithMany()
                        .HasForeignKey("StudentId");

                    b.HasOne("LMS.Domain.Entities.CertificateTemplate", "Template")
                        .WithMany()
                        .HasForeignKey("TemplateId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();

                    b.Navigation("Employee");

                    b.Navigation("Student");

                    b.Navigation("Template");
                });

            modelBuilder.Entity("LMS.Domain.Entities.LedgerEntry", b =>
                {
                    // Each entry requires an AccountHead, and deleting a head through EF deletes
                    // the entries the context holds for it. FeePayment and SalaryPayment rows that
                    // stored those entries' ids keep that LedgerEntryId, because the column has no
                    // relationship.
                    b.HasOne("LMS.Domain.Entities.AccountHead", "AccountHead")
                        .WithMany()
                        .HasForeignKey("AccountHeadId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();

                    b.Navigation("AccountHead");
                });

            modelBuilder.Entity("LMS.Domain.Entities.LiveClass", b =>
                {
                    // All three parents are optional with no recorded delete rule. Deleting a
                    // tracked class, employee or student through EF sets the matching key to null
                    // on tracked live classes.
                    b.HasOne("LMS.Domain.Entities.SchoolClass", "Class")
                        .WithMany()
                        .HasForeignKey("ClassId");

                    b.HasOne("LMS.Domain.Entities.Employee", "Employee")
                        .WithMany()
                        .HasForeignKey("EmployeeId");

                    b.HasOne("LMS.Domain.Entities.Student", "Student")
                        .WithMany()
                        .HasForeignKey("StudentId");

                    b.Navigation("Class");

                    b.Navigation("Employee");

                    b.Navigation("Student");
                });

            modelBuilder.Entity("LMS.Domain.Entities.Observation", b =>
                {
                    // Student is required and cascades on the client. Teacher is optional, so when
                    // both are tracked, an observation survives its teacher's deletion with
                    // TeacherId null.
                    b.HasOne("LMS.Domain.Entities.Student", "Student")
                        .WithMany()
                        .HasForeignKey("StudentId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();

                    b.HasOne("LMS.Domain.Entities.Employee", "Teacher")
                        .WithMany()
                        .HasForeignKey("TeacherId");

                    b.Navigation("Student");

                    b.Navigation("Teacher");
                });

            modelBuilder.Entity("LMS.Domain.Entities.Question", b =>
                {
                    // Chapter is optional on a question while Subject is required. The database
                    // does not check that the chapter belongs to the same subject as the question.
                    b.HasOne("LMS.Domain.Entities.Chapter", "Chapter")
                        .WithMany()
                        .HasForeignKey("ChapterId");

                    b.HasOne("LMS.Domain.Entities.Subject", "Subject")
                        .WithMany()
                        .HasForeignKey("SubjectId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();

                    b.Navigation("Chapter");

                    b.Navigation("Subject");
                });

            modelBuilder.Entity("LMS.Domain.Entities.QuestionPaper", b =>
                {
                    // Exam is optional here, unlike in ExamMark and ExamSubject, so a paper can
                    // exist without one. Deleting a tracked exam sets ExamId to null on tracked
                    // papers rather than deleting them.
                    b.HasOne("LMS.Domain.Entities.SchoolClass", "Class")
                        .WithMany()
                        .HasForeignKey("ClassId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();

                    b.HasOne("LMS.Domain.Entities.Exam", "Exam")
                        .WithMany()
                        .HasForeignKey("ExamId");

                    b.HasOne("LMS.Domain.Entities.Subject", "Subject")
                        .WithMany()
                        .HasForeignKey("SubjectId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();

                    b.Navigation("Class");

                    b.Navigation("Exam");

                    b.Navigation("Subject");
                });

            modelBuilder.Entity("LMS.Domain.Entities.QuestionPaperItem", b =>
                {
                    // Items belong to the paper's Items collection and have no reference back to
                    // the paper. Through the required Question link, deleting a question through
                    // EF also deletes tracked items that use it, while an untracked item blocks
                    // the question's delete in the database.
                    b.HasOne("LMS.Domain.Entities.QuestionPaper", null)
                        .WithMany("Items")
                        .HasForeignKey("PaperId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();

                    b.HasOne("LMS.Domain.Entities.Question", "Question")
                        .WithMany()
                        .HasForeignKey("QuestionId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();

                    b.Navigation("Question");
                });

            modelBuilder.Entity("LMS.Domain.Entities.SalaryPayment", b =>
                {
                    // Salary payments require an employee. Deleting an employee through EF deletes
                    // the tracked payments too, while an employee with untracked payments cannot
                    // be deleted in the database.
                    b.HasOne("LMS.Domain.Entities.Employee", "Employee")
                        .WithMany()
                        .HasForeignKey("EmployeeId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();

                    b.Navigation("Employee");
                });

            modelBuilder.Entity("LMS.Domain.Entities.SchoolClass", b =>
                {
                    b.HasOne("LMS.Domain.Entities.Employee", "ClassTeacher")
                        .WithMany()
                        .HasForeignKey("ClassTeacherId");

                    b.Navigation("ClassTeacher");
                });

            modelBuilder.Entity("LMS.Domain.Entities.SchoolSetting", b =>
                {
                    // WithOne("Setting") makes this a one-to-one with School. Naming SchoolSetting
                    // in HasForeignKey puts the key on the settings side, since a one-to-one does
                    // not by itself say which end holds it. The unique SchoolId index is what
                    // enforces one settings row per school in the database.
                    b.HasOne("LMS.Domain.Entities.School", "School")
                        .WithOne("Setting")
                        .HasForeignKey("LMS.Domain.Entities.SchoolSetting", "SchoolId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();

                    b.Navigation("School");
                });

            modelBuilder.Entity("LMS.Domain.Entities.Student", b =>
                {
                    // WithMany("Students") links this to SchoolClass.Students. Students require a
                    // class and cascade on the client, so deleting a tracked class deletes its
                    // tracked students, and that goes on to their tracked invoices, marks,
                    // attendance and other required dependents.
                    b.HasOne("LMS.Domain.Entities.SchoolClass", "Class")
                        .WithMany("Students")
                        .HasForeignKey("ClassId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();

                    // Family is optional, so deleting a tracked family sets FamilyId to null on
                    // its tracked students instead of deleting them.
                    b.HasOne("LMS.Domain.Entities.Family", "Family")
                        .WithMany("Students")
                        .HasForeignKey("FamilyId");

                    // OwnsOne keeps Father's seven data properties as extra columns of the
                    // Students row rather than in a table of their own. With no column names
                    // recorded, EF's convention prefixes them with the navigation name, giving
                    // columns such as Father_Name and Father_Mobile.
                    b.OwnsOne("LMS.Domain.Entities.ParentInfo", "Father", b1 =>
                        {
                            // StudentId is the owned type's key and also its link to the owner. In
                            // the shared table it maps onto the Students primary key, so there is
                            // exactly one Father per Student row.
                            b1.Property<int>("StudentId")
                                .HasColumnType("int");

                            b1.Property<string>("Education")
                                .HasColumnType("nvarchar(max)");

                            b1.Property<string>("Mobile")
                                .HasColumnType("nvarchar(max)");

                            // MonthlyIncome is decimal? with precision (18,2), so an unknown
                            // income is null rather than 0.00.
                            b1.Property<decimal?>("MonthlyIncome")
                                .HasPrecision(18, 2)
                                .HasColumnType("decimal(18,2)");

                            b1.Property<string>("Name")
                                .HasColumnType("nvarchar(max)");

                            b1.Property<string>("NationalId")
                                .HasColumnType("nvarchar(max)");

                            b1.Property<string>("Occupation")
                                .HasColumnType("nvarchar(max)");

                            b1.Property<string>("Profession")
                                .HasColumnType("nvarchar(max)");

                            b1.HasKey("StudentId");

                            // ToTable names the owner's table, which is what makes Father share
                            // the Students row instead of being stored separately.
                            b1.ToTable("Students");

                            // WithOwner().HasForeignKey("StudentId") declares that the owned
                            // values point back at their Student. Removing a Student row removes
                            // its Father values with it.
                            b1.WithOwner()
                                .HasForeignKey("StudentId");
                        });

                    // Mother repeats Father's mapping under its own navigation name. The two sets
                    // of columns differ only by prefix, and both live in the same Students row.
                    b.OwnsOne("LMS.Domain.Entities.ParentInfo", "Mother", b1 =>
                        {
                            b1.Property<int>("StudentId")
                                .HasColumnType("int");

                            b1.Property<string>("Education")
                                .HasColumnType("nvarchar(max)");

                            b1.Property<string>("Mobile")
                                .HasColumnType("nvarchar(max)");

                            b1.Property<decimal?>("MonthlyIncome")
                                .HasPrecision(18, 2)
                                .HasColumnType("decimal(18,2)");

                            b1.Property<string>("Name")
                                .HasColumnType("nvarchar(max)");

                            b1.Property<string>("NationalId")
                                .HasColumnType("nvarchar(max)");

                            b1.Property<string>("Occupation")
                                .HasColumnType("nvarchar(max)");

                            b1.Property<string>("Profession")
                                .HasColumnType("nvarchar(max)");

                            b1.HasKey("StudentId");

                            b1.ToTable("Students");

                            b1.WithOwner()
                                .HasForeignKey("StudentId");
                        });

                    b.Navigation("Class");

                    b.Navigation("Family");

                    // IsRequired on the owned navigation makes EF create a ParentInfo for each
                    // loaded Student even when all its columns are null, which the nullable
                    // columns above allow. After a load, student.Father is therefore populated.
                    b.Navigation("Father")
                        .IsRequired();

                    b.Navigation("Mother")
                        .IsRequired();
                });

            modelBuilder.Entity("LMS.Domain.Entities.StudentAttendance", b =>
                {
                    // Attendance requires both a class and a student, each cascading on the
                    // client. A tracked attendance row is deleted with whichever of the two
                    // parents is deleted through EF.
                    b.HasOne("LMS.Domain.Entities.SchoolClass", "Class")
                        .WithMany()
                        .HasForeignKey("ClassId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();

                    b.HasOne("LMS.Domain.Entities.Student", "Student")
                        .WithMany()
                        .HasForeignKey("StudentId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();

                    b.Navigation("Class");

                    b.Navigation("Student");
                });

            modelBuilder.Entity("LMS.Domain.Entities.StudentClassHistory", b =>
                {
                    // FromClass and ToClass are two relationships to the same SchoolClass table.
                    // FromClass is optional without a delete rule, while ToClass is required and
                    // cascades on the client. Deleting a tracked class therefore deletes tracked
                    // history rows that moved into it, but only clears FromClassId on those that
                    // moved out.
                    b.HasOne("LMS.Domain.Entities.SchoolClass", "FromClass")
                        .WithMany()
                        .HasForeignKey("FromClassId");

                    // WithMany("ClassHistory") exposes these rows on Student; the collection
                    // itself is declared in the last block of BuildModel.
                    b.HasOne("LMS.Domain.Entities.Student", "Student")
                        .WithMany("ClassHistory")
                        .HasForeignKey("StudentId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();

                    b.HasOne("LMS.Domain.Entities.SchoolClass", "ToClass")
                        .WithMany()
                        .HasForeignKey("ToClassId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();

                    b.Navigation("FromClass");

                    b.Navigation("Student");

                    b.Navigation("ToClass");
                });

            modelBuilder.Entity("LMS.Domain.Entities.Subject", b =>
                {
                    // Subjects require a class, and many tables in turn require a Subject.
                    // Deleting a tracked class can cascade through its tracked subjects into
                    // tracked chapters, tests, homework, questions, question papers, exam rows and
                    // timetable entries.
                    b.HasOne("LMS.Domain.Entities.SchoolClass", "Class")
                        .WithMany("Subjects")
                        .HasForeignKey("ClassId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();

                    b.Navigation("Class");
                });

            modelBuilder.Entity("LMS.Domain.Entities.TimetableEntry", b =>
                {
                    // Class, Period and Subject are required and cascade on the client. Teacher is
                    // optional, so removing a tracked teacher leaves the entry with TeacherId null
                    // rather than deleting it.
                    b.HasOne("LMS.Domain.Entities.SchoolClass", "Class")
                        .WithMany()
                        .HasForeignKey("ClassId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();

                    b.HasOne("LMS.Domain.Entities.Period", "Period")
                        .WithMany()
                        .HasForeignKey("PeriodId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();

                    b.HasOne("LMS.Domain.Entities.Subject", "Subject")
                        .WithMany()
                        .HasForeignKey("SubjectId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();

                    b.HasOne("LMS.Domain.Entities.Employee", "Teacher")
                        .WithMany()
                        .HasForeignKey("TeacherId");

                    b.Navigation("Class");

                    b.Navigation("Period");

                    b.Navigation("Subject");

                    b.Navigation("Teacher");
                });

            modelBuilder.Entity("LMS.Domain.Entities.TraitRating", b =>
                {
                    // Exam and Trait have navigations and Student does not. All three are
                    // required, so a tracked rating is deleted with any of its parents deleted
                    // through EF.
                    b.HasOne("LMS.Domain.Entities.Exam", "Exam")
                        .WithMany()
                        .HasForeignKey("ExamId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();

                    b.HasOne("LMS.Domain.Entities.Student", null)
                        .WithMany()
                        .HasForeignKey("StudentId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();

                    b.HasOne("LMS.Domain.Entities.Trait", "Trait")
                        .WithMany()
                        .HasForeignKey("TraitId")
                        .OnDelete(DeleteBehavior.ClientCascade)
                        .IsRequired();

                    b.Navigation("Exam");

                    b.Navigation("Trait");
                });

            modelBuilder.Entity("Microsoft.AspNetCore.Identity.IdentityRoleClaim<string>", b =>
                {
                    // Unlike the domain tables, the Identity relationships use
                    // DeleteBehavior.Cascade, so the foreign key is created with ON DELETE
                    // CASCADE. Deleting an AspNetRoles row removes its claims in the database even
                    // when none are loaded.
                    b.HasOne("LMS.Domain.Identity.ApplicationRole", null)
                        .WithMany()
                        .HasForeignKey("RoleId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Microsoft.AspNetCore.Identity.IdentityUserClaim<string>", b =>
                {
                    // Deleting an AspNetUsers row likewise removes that user's claims at database
                    // level.
                    b.HasOne("LMS.Domain.Identity.ApplicationUser", null)
                        .WithMany()
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Microsoft.AspNetCore.Identity.IdentityUserLogin<string>", b =>
                {
                    b.HasOne("LMS.Domain.Identity.ApplicationUser", null)
                        .WithMany()
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Microsoft.AspNetCore.Identity.IdentityUserRole<string>", b =>
                {
                    // A user-role row has two cascading parents, so deleting either the role or
                    // the user removes the link in the database. The two paths come from different
                    // tables, so SQL Server accepts both cascades.
                    b.HasOne("LMS.Domain.Identity.ApplicationRole", null)
                        .WithMany()
                        .HasForeignKey("RoleId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LMS.Domain.Identity.ApplicationUser", null)
                        .WithMany()
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Microsoft.AspNetCore.Identity.IdentityUserToken<string>", b =>
                {
                    // Tokens are removed by the database together with their user.
                    b.HasOne("LMS.Domain.Identity.ApplicationUser", null)
                        .WithMany()
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // This last group only declares collection navigations on principals, the other ends
            // of the WithMany and WithOne calls above; Marks here pairs with ClassTestMark.Test.
            modelBuilder.Entity("LMS.Domain.Entities.ClassTest", b =>
                {
                    b.Navigation("Marks");
                });

            modelBuilder.Entity("LMS.Domain.Entities.Family", b =>
                {
                    b.Navigation("Students");
                });

            // Lines pairs with FeeInvoiceLine, which has no reference back, and Payments pairs
            // with FeePayment.Invoice.
            modelBuilder.Entity("LMS.Domain.Entities.FeeInvoice", b =>
                {
                    b.Navigation("Lines");

                    b.Navigation("Payments");
                });

            modelBuilder.Entity("LMS.Domain.Entities.QuestionPaper", b =>
                {
                    b.Navigation("Items");
                });

            // Setting is the School side of the one-to-one with SchoolSetting. The key lives on
            // SchoolSetting, so a School row can exist with no settings row.
            modelBuilder.Entity("LMS.Domain.Entities.School", b =>
                {
                    b.Navigation("Setting");
                });

            modelBuilder.Entity("LMS.Domain.Entities.SchoolClass", b =>
                {
                    b.Navigation("Students");

                    b.Navigation("Subjects");
                });

            // ClassHistory completes the Student entity, whose earlier Entity calls set its
            // columns, relationships and owned parents; all those calls configure the same entity
            // type.
            modelBuilder.Entity("LMS.Domain.Entities.Student", b =>
                {
                    b.Navigation("ClassHistory");
                });
#pragma warning restore 612, 618
        }
    }
}
