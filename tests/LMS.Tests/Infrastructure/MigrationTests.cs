/*
 * Checks that the SQLite and SQL Server migration chains both match the current EF Core model.
 * SqliteDb makes a uniquely named temp database file and applies the SQLite migrations in its
 * constructor. Open then hands out contexts on that one file, and Dispose deletes it. The SQLite
 * test inserts one row per domain entity type, each after the rows it has foreign keys to, and
 * reads every IAppDbContext set back. The SQL Server test never connects: it lists the migrations,
 * generates a script and checks pieces of its DDL.
 */
using System.Collections;
using LMS.Application.Abstractions;
using LMS.Domain.Entities;
using LMS.Infrastructure;
using LMS.Infrastructure.Persistence;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Xunit;

namespace LMS.Tests.Infrastructure;

/// <summary>A temp SQLite file migrated by the 005 chain, deleted on dispose.</summary>
internal sealed class SqliteDb : IDisposable
{
    /// <summary>
    /// The N format gives the Guid as 32 hex digits with no hyphens, so each instance, even in
    /// parallel tests, gets its own file.
    /// </summary>
    private readonly string _file = Path.Combine(Path.GetTempPath(), $"lms-{Guid.NewGuid():N}.db");

    public SqliteDb()
    {
        using var db = Open();
        // Migrating in the constructor means every context from Open sees the full schema. The
        // migrating context is disposed at once.
        db.Database.Migrate();
    }

    /// <summary>
    /// Each call builds a new context on the same file with the given user, which may be null. One
    /// context sees another's writes only after they are saved.
    /// </summary>
    public AppDbContext Open(ICurrentUser? user = null) => new(new DbContextOptionsBuilder<AppDbContext>()
        .UseSqlite($"Data Source={_file}", x => x.MigrationsAssembly(DependencyInjection.SqliteMigrationsAssembly)).Options, user);

    public void Dispose()
    {
        // Microsoft.Data.Sqlite keeps pooled connections open, and these can hold the file.
        // Clearing the pools first lets the delete go through.
        SqliteConnection.ClearAllPools();
        File.Delete(_file);
    }
}

public class MigrationTests
{
    [Fact]
    public void Sqlite_chain_builds_the_model_and_every_set_round_trips()
    {
        using var file = new SqliteDb();
        var user = new TestUser(null);
        using (var db = file.Open(user))
        {
            // False here means the migration snapshot matches the model, so no model change is
            // left without a migration.
            Assert.False(db.Database.HasPendingModelChanges());

            // One row per entity type, parents first, every foreign key pointing at its parent's row;
            // the school comes first and the rows after it belong to it.
            var school = new School { Name = "Alpha" };
            db.Add(school);
            db.SaveChanges();
            // The school is saved on its own first so its generated Id exists. The same user
            // object goes to the read-back context, so both carry this SchoolId.
            user.SchoolId = school.Id;
            var ids = new Dictionary<Type, int> { [typeof(School)] = school.Id };
            // Owned types are skipped because they live in their owner's table. Only types in the
            // domain entities namespace are counted, and each must end up with a row.
            var types = db.Model.GetEntityTypes().Where(e => !e.IsOwned() && e.ClrType.Namespace == "LMS.Domain.Entities").ToList();
            // Each pass inserts every type whose principals all have rows. If A points at School
            // and B at A, pass one inserts A and pass two inserts B. The NotEmpty check stops the
            // loop when no type can go ahead.
            while (ids.Count < types.Count)
            {
                var ready = types.Where(e => !ids.ContainsKey(e.ClrType)
                    && e.GetForeignKeys().All(f => ids.ContainsKey(f.PrincipalEntityType.ClrType))).ToList();
                Assert.NotEmpty(ready);
                foreach (var e in ready)
                {
                    // The type needs a parameterless constructor. Only the first property of each
                    // foreign key is set to the principal's id.
                    var row = Activator.CreateInstance(e.ClrType)!;
                    foreach (var fk in e.GetForeignKeys())
                        fk.Properties[0].PropertyInfo!.SetValue(row, ids[fk.PrincipalEntityType.ClrType]);
                    db.Add(row);
                    // Saving row by row makes the database-generated key readable on the next
                    // line.
                    db.SaveChanges();
                    // The first primary-key property, read as an int, becomes the id that
                    // dependents of this type point at.
                    ids[e.ClrType] = (int)e.FindPrimaryKey()!.Properties[0].PropertyInfo!.GetValue(row)!;
                }
            }
        }

        using var read = file.Open(user);
        // A fresh context reads from the database, not the change tracker. Every generic property
        // on IAppDbContext must hold exactly one row, and the set's name is the failure message.
        foreach (var set in typeof(IAppDbContext).GetProperties().Where(p => p.PropertyType.IsGenericType))
            Assert.True(((IEnumerable)set.GetValue(read)!).Cast<object>().Count() == 1, set.Name);
    }

    [Fact]
    public void SqlServer_chain_scripts_without_a_server_and_matches_its_snapshot()
    {
        // The connection string is never opened. The pending-changes check, the migration list and
        // script generation all work from the model and the migration classes.
        using var db = new AppDbContext(new DbContextOptionsBuilder<AppDbContext>().UseSqlServer("Server=none").Options);

        Assert.False(db.Database.HasPendingModelChanges());
        // EF Core migration ids begin with a fixed-length timestamp and underscore, which the
        // slice drops. The names must appear in exactly this order.
        Assert.Equal(
            ["InitialCreate", "Phase2Finance", "Phase3Attendance", "Phase4Exams", "Phase5Communication", "QuestionBank", "LiveClassRoom",
             "BehaviourSkills", "Phase7Timetable", "SmsGatewaySettings", "AttendanceHardwareAndCloudSync", "AssistantFeature", "InstituteTypeAndContact"],
            db.Database.GetMigrations().Select(id => id[15..]));

        // An idempotent script guards each migration with a check against the migrations history
        // table, so it can run on a database at any stage.
        var script = db.GetService<IMigrator>().GenerateScript(options: MigrationsSqlGenerationOptions.Idempotent);
        foreach (var table in new[] { "AspNetUsers", "Institutes", "FeeInvoiceLines", "StudentAttendance", "Timetable", "AttendancePunches", "AiMessages" })
            Assert.Contains($"CREATE TABLE [{table}]", script);
        Assert.Contains("ALTER TABLE [SchoolSettings] ADD [SmsProvider]", script);
        Assert.Contains("ALTER TABLE [Institutes] ADD [Type] nvarchar(16) NOT NULL DEFAULT N'School'", script);
    }
}
