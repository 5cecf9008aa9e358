/*
 * Copies one school's rows out of the relational store into a snapshot of named tables with
 * positional rows, and writes such a snapshot back over a target school. Tables() derives table
 * names, columns, identity keys and a parents-first order from the EF model. Filter decides, per
 * table, which rows belong to a school, and both export and import rely on it. Export reads each
 * table through ADO.NET and converts values with Normalize; import deletes the target school's
 * rows children-first, reinserts them parents-first through Denormalize, and re-keys school, user
 * and role references. Pack and Unpack move a snapshot to and from gzip-compressed JSON.
 */
using System.Data;
using System.Data.Common;
using System.IO.Compression;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using LMS.Domain.Entities;
using LMS.Domain.Identity;
using LMS.Infrastructure.Persistence;

namespace LMS.Infrastructure.Services;

/// <summary>
/// Exports a school's complete data into a provider-agnostic snapshot and imports it back.
/// The EF model is the schema source of truth, so new entities are included automatically.
/// Tables owned by the school are selected through their direct <c>SchoolId</c> column; the few
/// school-spanning tables (users and their identity children) are selected through the users
/// belonging to the school. Anything else is exported whole, like the global role tables.
/// Identity keys are preserved.
/// </summary>
public sealed class DataSnapshotService
{
    /// <summary>
    /// The context is used for its model metadata and for its underlying DbConnection; all SQL goes
    /// through raw commands on that connection, not through change tracking.
    /// </summary>
    private readonly AppDbContext _db;
    public DataSnapshotService(AppDbContext db) => _db = db;

    // ---------- schema discovery ----------

    private string TableOf(Type t)
    {
        // A type missing from the model, or one with no table, falls back to the CLR type name.
        var et = _db.Model.FindEntityType(t);
        return et?.GetTableName() ?? t.Name;
    }

    /// <summary>Resolved from the model so renamed users/identity tables follow automatically.</summary>
    private string UsersTable => TableOf(typeof(ApplicationUser));
    private string SchoolsTable => TableOf(typeof(School));
    /// <summary>
    /// These four identity tables have no SchoolId of their own, so Filter reaches them through
    /// their UserId.
    /// </summary>
    private string[] UserChildTables => new[]
    {
        TableOf(typeof(IdentityUserRole<string>)), TableOf(typeof(IdentityUserClaim<string>)),
        TableOf(typeof(IdentityUserLogin<string>)), TableOf(typeof(IdentityUserToken<string>)),
    };
    /// <summary>
    /// Index 0 must stay the roles table because RoleMapAsync reads GlobalTables[0].
    /// </summary>
    private string[] GlobalTables => new[] { TableOf(typeof(ApplicationRole)), TableOf(typeof(Microsoft.AspNetCore.Identity.IdentityRoleClaim<string>)) };

    private bool IsSqlite => _db.Database.ProviderName?.Contains("Sqlite", StringComparison.OrdinalIgnoreCase) ?? false;

    /// <summary>
    /// Maps the model into tables in FK-dependency order (parents first) so import can insert
    /// without constraint violations. Unresolvable cycles fall back to ordering by name.
    /// </summary>
    private List<Table> Tables()
    {
        // Several entity types can map to one table, so tables are keyed by name and their columns
        // are merged.
        var byTable = new Dictionary<string, Table>(StringComparer.OrdinalIgnoreCase);
        foreach (var et in _db.Model.GetEntityTypes())
        {
            var name = et.GetTableName();
            if (name is null) continue;
            // Column names are resolved against this table so that a property is given the column
            // name it has in this table.
            var store = StoreObjectIdentifier.Table(name, et.GetSchema());
            if (!byTable.TryGetValue(name, out var table))
                byTable[name] = table = new Table(name, new List<Column>(), new HashSet<string>(StringComparer.OrdinalIgnoreCase));

            var pk = et.FindPrimaryKey();
            foreach (var p in et.GetProperties())
            {
                var col = p.GetColumnName(store);
                // Skips properties with no column here and columns already added by another entity
                // type sharing the table.
                if (col is null || table.Columns.Any(c => c.Name.Equals(col, StringComparison.OrdinalIgnoreCase))) continue;
                // The store-side type decides serialization; for example, an enum with an int
                // converter is treated as int, and a nullable type is unwrapped to its underlying
                // type.
                var conv = p.GetValueConverter() ?? p.GetTypeMapping().Converter;
                var clr = conv?.ProviderClrType is { } provider ? Nullable.GetUnderlyingType(provider) ?? provider
                        : Nullable.GetUnderlyingType(p.ClrType) ?? p.ClrType;
                // Only generated int or long key columns count as identity, which later triggers
                // IDENTITY_INSERT on SQL Server.
                var identity = pk is not null && pk.Properties.Contains(p)
                    && p.ValueGenerated == ValueGenerated.OnAdd && (clr == typeof(int) || clr == typeof(long));
                table.Columns.Add(new Column(col, clr, identity));
            }
            foreach (var fk in et.GetForeignKeys())
            {
                var parent = fk.PrincipalEntityType.GetTableName();
                // Self-references are ignored so a table never waits on itself.
                if (parent is not null && !parent.Equals(name, StringComparison.OrdinalIgnoreCase))
                    table.DependsOn.Add(parent);
            }
        }

        // Depth-first topological sort: a table is appended only after every parent it depends on.
        var ordered = new List<Table>(); var done = new HashSet<string>(StringComparer.OrdinalIgnoreCase); var visiting = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        void Visit(Table t)
        {
            // If A depends on B and B depends on A, visiting A enters B, B sees A still in
            // visiting and returns, so B is placed before A.
            if (done.Contains(t.Name) || !visiting.Add(t.Name)) return; // cycle guard
            foreach (var d in t.DependsOn) if (byTable.TryGetValue(d, out var pt)) Visit(pt);
            visiting.Remove(t.Name); done.Add(t.Name); ordered.Add(t);
        }
        // Roots are visited in name order, which keeps the output order stable between runs.
        foreach (var t in byTable.Values.OrderBy(t => t.Name)) Visit(t);
        return ordered;
    }

    /// <summary>
    /// Bracket-quotes an identifier and doubles any closing bracket, so a]b becomes [a]]b].
    /// </summary>
    private static string Q(string identifier) => "[" + identifier.Replace("]", "]]") + "]";

    /// <summary>WHERE + whether a parameter is needed.</summary>
    private (string Where, bool HasParam) Filter(Table t)
    {
        // The school row itself is matched by its key, not by a SchoolId column.
        if (t.Name.Equals(SchoolsTable, StringComparison.OrdinalIgnoreCase))
            return (" WHERE [Id] = @school", true);
        if (t.Name.Equals(UsersTable, StringComparison.OrdinalIgnoreCase))
            return (" WHERE [SchoolId] = @school", true);
        // Identity children of a school's users are selected with a subquery on the users table.
        if (UserChildTables.Contains(t.Name, StringComparer.OrdinalIgnoreCase))
            return (" WHERE [UserId] IN (SELECT [Id] FROM " + Q(UsersTable) + " WHERE [SchoolId] = @school)", true);
        // Returning no parameter also marks the table as shared, which import reads as the signal
        // to leave the table untouched.
        if (GlobalTables.Contains(t.Name, StringComparer.OrdinalIgnoreCase))
            return ("", false);
        // School-owned tables are selected through their direct SchoolId column; this keeps
        // newly added school-owned entities included automatically.
        if (t.Columns.Any(c => c.Name.Equals("SchoolId", StringComparison.OrdinalIgnoreCase)))
            return (" WHERE [SchoolId] = @school", true);
        // No link to a school — export whole.
        return ("", false);
    }

    // ---------- export ----------

    public async Task<DataSnapshot> ExportAsync(int schoolId, string? source, CancellationToken ct = default)
    {
        // The connection belongs to the context; it is opened here only if it is closed and is not
        // disposed.
        var conn = _db.Database.GetDbConnection();
        if (conn.State != System.Data.ConnectionState.Open) await conn.OpenAsync(ct);
        var snapshot = new DataSnapshot { ExportedOn = DateTime.UtcNow, SchoolId = schoolId, Source = source };

        foreach (var t in Tables())
        {
            var (where, hasParam) = Filter(t);
            await using var cmd = conn.CreateCommand();
            // Columns are listed explicitly so reader ordinal i matches t.Columns[i].
            cmd.CommandText = $"SELECT {string.Join(", ", t.Columns.Select(c => Q(c.Name)))} FROM {Q(t.Name)}{where}";
            // The same @school parameter serves all filter shapes, including the users subquery.
            if (hasParam) { var p = cmd.CreateParameter(); p.ParameterName = "@school"; p.Value = schoolId; cmd.Parameters.Add(p); }
            var st = new SnapshotTable { Name = t.Name, Columns = t.Columns.Select(c => c.Name).ToList() };
            await using var reader = await cmd.ExecuteReaderAsync(ct);
            while (await reader.ReadAsync(ct))
            {
                var row = new List<object?>(t.Columns.Count);
                for (int i = 0; i < t.Columns.Count; i++)
                    row.Add(reader.IsDBNull(i) ? null : Normalize(reader.GetValue(i), t.Columns[i].ClrType));
                st.Rows.Add(row);
            }
            // The school's display name is taken from the first exported schools row, when a Name
            // column exists.
            if (t.Name.Equals(SchoolsTable, StringComparison.OrdinalIgnoreCase) && st.Rows.Count > 0)
            {
                var ni = st.Columns.FindIndex(c => c.Equals("Name", StringComparison.OrdinalIgnoreCase));
                if (ni >= 0) snapshot.SchoolName = st.Rows[0][ni]?.ToString();
            }
            snapshot.Tables.Add(st);
        }
        return snapshot;
    }

    /// <summary>ADO.NET readers return typed CLR values; serialize every one to a stable
    /// ISO/neutral form so import can round-trip it.</summary>
    private static object? Normalize(object? v, Type clr)
    {
        if (clr.IsEnum) clr = Enum.GetUnderlyingType(clr);
        // Providers that store dates as text hand back strings; these are parsed round-trip and
        // re-emitted in the "o" format.
        if (clr == typeof(DateTime)) return v is DateTime d ? d.ToString("o", System.Globalization.CultureInfo.InvariantCulture) : DateTime.Parse(v!.ToString()!, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind).ToString("o");
        if (clr == typeof(DateTimeOffset)) return v is DateTimeOffset dto ? dto.ToString("o") : v!.ToString();
        // A string value keeps only its first ten characters, the date part.
        if (clr == typeof(DateOnly)) return v is DateOnly d2 ? d2.ToString("yyyy-MM-dd") : (v is DateTime d3 ? d3.ToString("yyyy-MM-dd") : v!.ToString()![..10]);
        // A TimeSpan, as some providers return for time columns, is turned into a time of day
        // first.
        if (clr == typeof(TimeOnly)) return v is TimeOnly tm ? tm.ToString("HH:mm:ss.fffffff") : (v is TimeSpan ts ? TimeOnly.FromTimeSpan(ts).ToString("HH:mm:ss.fffffff") : TimeOnly.Parse(v!.ToString()!, System.Globalization.CultureInfo.InvariantCulture).ToString("HH:mm:ss.fffffff"));
        if (clr == typeof(decimal)) return Convert.ToDecimal(v, System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.InvariantCulture);
        // Providers that store booleans as integers yield numbers; any nonzero value becomes true.
        if (clr == typeof(bool)) return v is bool b ? b : Convert.ToInt64(v, System.Globalization.CultureInfo.InvariantCulture) != 0;
        if (clr == typeof(Guid)) return v!.ToString();
        if (clr == typeof(byte[])) return v is byte[] bytes ? Convert.ToBase64String(bytes) : v!.ToString();
        // Every integer width is widened to long; Denormalize casts it back to the column's width.
        if (clr == typeof(int) || clr == typeof(long) || clr == typeof(short) || clr == typeof(byte)) return Convert.ToInt64(v, System.Globalization.CultureInfo.InvariantCulture);
        if (clr == typeof(double) || clr == typeof(float)) return Convert.ToDouble(v, System.Globalization.CultureInfo.InvariantCulture);
        return v!.ToString();
    }

    private static object? Denormalize(System.Text.Json.JsonElement v, Type clr)
    {
        if (clr.IsEnum) clr = Enum.GetUnderlyingType(clr);
        // For non-string JSON the raw text is used, so a number 12.5 becomes "12.5" and still
        // parses as a decimal.
        string S() => v.ValueKind == System.Text.Json.JsonValueKind.String ? v.GetString()! : v.GetRawText();
        if (clr == typeof(DateTime)) return DateTime.Parse(S(), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind);
        if (clr == typeof(DateTimeOffset)) return DateTimeOffset.Parse(S(), System.Globalization.CultureInfo.InvariantCulture);
        // Only the first ten characters are parsed, so a value that carries a time part still
        // yields its date.
        if (clr == typeof(DateOnly)) return DateOnly.Parse(S()[..10], System.Globalization.CultureInfo.InvariantCulture);
        if (clr == typeof(TimeOnly)) return TimeOnly.Parse(S(), System.Globalization.CultureInfo.InvariantCulture);
        if (clr == typeof(decimal)) return decimal.Parse(S(), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture);
        // Accepts JSON true, any nonzero number, or the strings "1" and "true" in any case;
        // everything else is false.
        if (clr == typeof(bool)) return v.ValueKind == System.Text.Json.JsonValueKind.True || v.ValueKind == System.Text.Json.JsonValueKind.Number && v.GetInt64() != 0 || (v.ValueKind == System.Text.Json.JsonValueKind.String && (S() == "1" || S().Equals("true", StringComparison.OrdinalIgnoreCase)));
        if (clr == typeof(Guid)) return Guid.Parse(S());
        if (clr == typeof(byte[])) return Convert.FromBase64String(S());
        // These casts narrow the long written by Normalize back to the column's own integer width.
        if (clr == typeof(int)) return (int)v.GetInt64();
        if (clr == typeof(long)) return v.GetInt64();
        if (clr == typeof(short)) return (short)v.GetInt64();
        if (clr == typeof(byte)) return (byte)v.GetInt64();
        if (clr == typeof(double)) return v.GetDouble();
        if (clr == typeof(float)) return (float)v.GetDouble();
        // Unlisted types, such as strings, are returned as text.
        return S();
    }

    // ---------- import ----------

    public async Task<int> ImportAsync(DataSnapshot snapshot, int targetSchoolId, CancellationToken ct = default)
    {
        // The live model, not the snapshot, decides which tables and columns are written.
        var tables = Tables();
        var conn = _db.Database.GetDbConnection();
        if (conn.State != System.Data.ConnectionState.Open) await conn.OpenAsync(ct);
        if (IsSqlite) await Exec(conn, null, "PRAGMA foreign_keys = OFF;", ct);

        // Constraint checks are switched off for the reload and re-enabled with a full check
        // before the commit.
        await using var tx = await conn.BeginTransactionAsync(ct);
        // Counts only rows actually inserted; rows skipped by the user or role checks are not
        // counted.
        var imported = 0;
        // Collects the user keys inserted so far; user-child rows are kept only if their UserId is
        // in this set.
        var importedUserIds = new HashSet<string>(StringComparer.Ordinal);
        // Roles are shared by all schools and keep each database's own keys, so the users' role
        // links are matched to this database's roles by name.
        var roleIds = await RoleMapAsync(snapshot, conn, tx, ct);
        try
        {
            // SQL Server constraints are disabled per table so deletes and inserts don't trip
            // foreign keys mid-reload.
            if (!IsSqlite) await Exec(conn, tx, "EXEC sp_MSforeachtable 'ALTER TABLE ? NOCHECK CONSTRAINT ALL'", ct);

            // Children first, then their parents.
            foreach (var t in tables.AsEnumerable().Reverse())
            {
                // The same Filter as export selects the target school's rows, with targetSchoolId
                // bound to @school.
                var (where, hasParam) = Filter(t);
                // Tables not tied to a school are shared by all schools and are left as they are.
                if (!hasParam) continue;
                await using var cmd = conn.CreateCommand();
                cmd.Transaction = tx;
                cmd.CommandText = $"DELETE FROM {Q(t.Name)}{where}";
                if (hasParam) { var p = cmd.CreateParameter(); p.ParameterName = "@school"; p.Value = targetSchoolId; cmd.Parameters.Add(p); }
                await cmd.ExecuteNonQueryAsync(ct);
            }

            foreach (var t in tables)
            {
                // Tables without a school filter are not deleted above and not inserted here.
                if (!Filter(t).HasParam) continue;
                var data = snapshot.Tables.FirstOrDefault(x => x.Name.Equals(t.Name, StringComparison.OrdinalIgnoreCase));
                // The target's rows in this table were already deleted, so a missing or empty
                // snapshot table leaves it empty for this school.
                if (data is null || data.Rows.Count == 0) continue;
                // Only the columns the snapshot actually carries — a newer host's snapshot may
                // have gained columns this import doesn't know about yet (or vice versa).
                var cols = t.Columns.Where(c => data.Columns.Contains(c.Name, StringComparer.OrdinalIgnoreCase)).ToList();
                // Maps each kept column to its position in the snapshot row.
                var colIdx = cols.Select(c => data.Columns.FindIndex(n => n.Equals(c.Name, StringComparison.OrdinalIgnoreCase))).ToList();
                // SQL Server rejects explicit values in identity columns unless IDENTITY_INSERT is
                // on, and only one table may have it on at a time, hence the OFF after each table.
                var identityInsert = !IsSqlite && cols.Any(c => c.IsIdentityKey);
                if (identityInsert) await Exec(conn, tx, $"SET IDENTITY_INSERT {Q(t.Name)} ON", ct);

                await using var ins = conn.CreateCommand();
                ins.Transaction = tx;
                // Builds positional parameters @p0, @p1 and so on, one per kept column; the
                // command is reused for every row.
                ins.CommandText = $"INSERT INTO {Q(t.Name)} ({string.Join(", ", cols.Select(c => Q(c.Name)))}) VALUES ({string.Join(", ", cols.Select((_, i) => "@p" + i))})";
                var ps = cols.Select((_, i) => ins.CreateParameter()).ToList();
                foreach (var p in ps) { p.ParameterName = "@p" + ps.IndexOf(p); ins.Parameters.Add(p); }
                // Rows are re-homed onto the target school.
                var schoolIdCol = cols.FindIndex(c => c.Name.Equals("SchoolId", StringComparison.OrdinalIgnoreCase));
                var schoolsParentRestored = t.Name.Equals(SchoolsTable, StringComparison.OrdinalIgnoreCase);
                // The index of the Id column serves two uses: the school key on the schools table
                // and the user key on the users table.
                var schoolIdOrdinal = cols.FindIndex(c => c.Name.Equals("Id", StringComparison.OrdinalIgnoreCase));
                // Identity rows follow the users restored into the target school.
                var isUsers = t.Name.Equals(UsersTable, StringComparison.OrdinalIgnoreCase);
                var isUserChild = UserChildTables.Contains(t.Name, StringComparer.OrdinalIgnoreCase);
                // A user-child table with no UserId column keeps none of its rows, because the
                // check below sees userIdCol below zero.
                var userIdCol = cols.FindIndex(c => c.Name.Equals("UserId", StringComparison.OrdinalIgnoreCase));
                var isUserRoles = t.Name.Equals(TableOf(typeof(IdentityUserRole<string>)), StringComparison.OrdinalIgnoreCase);
                var roleIdCol = cols.FindIndex(c => c.Name.Equals("RoleId", StringComparison.OrdinalIgnoreCase));

                foreach (var row in data.Rows)
                {
                    for (int i = 0; i < cols.Count; i++)
                    {
                        var raw = row[colIdx[i]];
                        var clr = cols[i].ClrType;
                        // Values may arrive as JsonElement after Unpack or as plain CLR objects
                        // from an in-memory snapshot; the latter are serialized to an element
                        // first so both go through Denormalize.
                        object? val = raw is null ? DBNull.Value
                                    : raw is System.Text.Json.JsonElement je ? (je.ValueKind == System.Text.Json.JsonValueKind.Null ? DBNull.Value : Denormalize(je, clr))
                                    : Denormalize(JsonSerializer.SerializeToElement(raw), clr);
                        // Importing school 3's snapshot into school 7 turns every SchoolId of 3
                        // into 7, and the schools row's own Id from 3 into 7.
                        if (i == schoolIdCol) val = targetSchoolId;
                        if (schoolsParentRestored && i == schoolIdOrdinal) val = targetSchoolId; // School.Id = target
                        ps[i].Value = val;
                    }
                    // Skips identity rows whose user was not inserted earlier in this run; the
                    // users table comes first because these tables reference it.
                    if (isUserChild && (userIdCol < 0 || ps[userIdCol].Value is not string uid || !importedUserIds.Contains(uid))) continue;
                    if (isUserRoles)
                    {
                        // A role this database doesn't have leaves the link out.
                        if (ps[roleIdCol].Value is not string roleId || !roleIds.TryGetValue(roleId, out var localRoleId)) continue;
                        // The link is rewritten to the local role key found by name.
                        ps[roleIdCol].Value = localRoleId;
                    }
                    // Records the user's key after all values are set, so later child tables can
                    // match it.
                    if (isUsers && schoolIdOrdinal >= 0 && ps[schoolIdOrdinal].Value is string newUserId) importedUserIds.Add(newUserId);
                    await ins.ExecuteNonQueryAsync(ct);
                    imported++;
                }
                if (identityInsert) await Exec(conn, tx, $"SET IDENTITY_INSERT {Q(t.Name)} OFF", ct);
            }

            // WITH CHECK revalidates existing rows; a violation throws here, and the catch rolls
            // the whole import back.
            if (!IsSqlite) await Exec(conn, tx, "EXEC sp_MSforeachtable 'ALTER TABLE ? WITH CHECK CHECK CONSTRAINT ALL'", ct);
            await tx.CommitAsync(ct);
            return imported;
        }
        catch { await tx.RollbackAsync(ct); throw; }
        finally { if (IsSqlite) await Exec(conn, null, "PRAGMA foreign_keys = ON;", ct); }
    }

    /// <summary>Maps the snapshot's role keys to this database's role keys with the same name.</summary>
    private async Task<Dictionary<string, string>> RoleMapAsync(DataSnapshot snapshot, DbConnection conn, DbTransaction tx, CancellationToken ct)
    {
        // The snapshot's role key is matched to a local role by name, case-insensitively.
        var rolesTable = GlobalTables[0];
        var local = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        await using (var cmd = conn.CreateCommand())
        {
            cmd.Transaction = tx;
            cmd.CommandText = $"SELECT [Id], [Name] FROM {Q(rolesTable)}";
            await using var reader = await cmd.ExecuteReaderAsync(ct);
            while (await reader.ReadAsync(ct))
                if (!reader.IsDBNull(1)) local[reader.GetString(1)] = reader.GetString(0);
        }
        var map = new Dictionary<string, string>(StringComparer.Ordinal);
        var roles = snapshot.Tables.FirstOrDefault(x => x.Name.Equals(rolesTable, StringComparison.OrdinalIgnoreCase));
        // Without a roles table in the snapshot the map is empty, so every user-role link is
        // skipped on import.
        if (roles is null) return map;
        var idCol = roles.Columns.FindIndex(c => c.Equals("Id", StringComparison.OrdinalIgnoreCase));
        var nameCol = roles.Columns.FindIndex(c => c.Equals("Name", StringComparison.OrdinalIgnoreCase));
        foreach (var row in roles.Rows)
            if (row[nameCol]?.ToString() is { } name && local.TryGetValue(name, out var localId))
                map[row[idCol]!.ToString()!] = localId;
        return map;
    }

    private static async Task Exec(System.Data.Common.DbConnection conn, System.Data.Common.DbTransaction? tx, string sql, CancellationToken ct)
    {
        await using var cmd = conn.CreateCommand();
        cmd.Transaction = tx; cmd.CommandText = sql; await cmd.ExecuteNonQueryAsync(ct);
    }

    // ---------- packing ----------

    private static readonly JsonSerializerOptions JsonOpts = new() { DefaultIgnoreCondition = JsonIgnoreCondition.Never }; // null values are written too

    public static byte[] Pack(DataSnapshot snapshot)
    {
        // The gzip stream must be disposed before ToArray so its final block is flushed; leaveOpen
        // keeps the memory stream readable.
        using var ms = new MemoryStream();
        using (var gz = new GZipStream(ms, CompressionLevel.Optimal, leaveOpen: true))
            JsonSerializer.Serialize(gz, snapshot, JsonOpts);
        return ms.ToArray();
    }

    public static DataSnapshot Unpack(Stream gzipJson)
    {
        using var gz = new GZipStream(gzipJson, CompressionMode.Decompress);
        // A JSON literal null deserializes to null and is reported as an empty snapshot.
        return JsonSerializer.Deserialize<DataSnapshot>(gz, JsonOpts)
               ?? throw new InvalidDataException("Empty snapshot.");
    }

    // ---------- nested model ----------

    private sealed record Table(string Name, List<Column> Columns, HashSet<string> DependsOn);
    /// <summary>
    /// IsIdentityKey drives IDENTITY_INSERT on SQL Server; ClrType is the store-side type used by
    /// Normalize and Denormalize.
    /// </summary>
    private sealed record Column(string Name, Type ClrType, bool IsIdentityKey);
}
