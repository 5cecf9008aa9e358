/*
 * Moves the desktop's data to and from a cloud server over HTTP and runs uploads on a timer.
 * CloudSyncClient reads the local school and its settings, exports or imports a packed snapshot
 * through DataSnapshotService, and writes the outcome and time back into the settings row.
 * CloudSyncWorker opens a fresh scope every 15 minutes, checks whether the configured interval has
 * passed since the last recorded sync, and if so calls PushAsync. Failed attempts are recorded
 * too, so a failed upload also waits a full interval before the worker tries again.
 */
using LMS.Application.Abstractions;
using LMS.Domain.Entities;
using LMS.Infrastructure.Persistence;
using LMS.Infrastructure.Services;
using Microsoft.EntityFrameworkCore;

namespace LMS.Web.Services;

/// <summary>Talks to the cloud /api/cloud endpoints.</summary>
public sealed class CloudSyncClient
{
    private readonly AppDbContext _db;
    private readonly DataSnapshotService _snapshots;
    private readonly IHttpClientFactory _http;
    private readonly ISchoolContext _schoolContext;

    public CloudSyncClient(AppDbContext db, DataSnapshotService snapshots, IHttpClientFactory http, ISchoolContext schoolContext)
    {
        _db = db;
        _snapshots = snapshots;
        _http = http;
        _schoolContext = schoolContext;
    }

    /// <summary>
    /// Takes the school with the lowest Id, bypassing global query filters, and that school's first
    /// non-deleted settings row; FirstAsync throws when no school exists.
    /// </summary>
    private async Task<(int SchoolId, SchoolSetting? Settings)> Local(CancellationToken ct)
    {
        var school = await _db.Schools.IgnoreQueryFilters().OrderBy(s => s.Id).FirstAsync(ct);
        var settings = await _db.SchoolSettings.IgnoreQueryFilters()
            .FirstOrDefaultAsync(s => s.SchoolId == school.Id && !s.IsDeleted, ct);
        return (school.Id, settings);
    }

    /// <summary>Upload the whole desktop database to the cloud.</summary>
    public async Task<SyncOutcome> PushAsync(CancellationToken ct = default)
    {
        var (schoolId, setting) = await Local(ct);
        // Without both a URL and a key nothing is sent and nothing is recorded.
        if (setting is null || string.IsNullOrWhiteSpace(setting.CloudServerUrl) || string.IsNullOrWhiteSpace(setting.CloudSyncKey))
            return new SyncOutcome(false, "Cloud server URL and sync key are not set.");

        string note;
        try
        {
            var snapshot = await _snapshots.ExportAsync(schoolId, "desktop", ct);
            var bytes = DataSnapshotService.Pack(snapshot);

            var http = _http.CreateClient();
            // A whole-database upload can be large, so the client's timeout is raised to ten
            // minutes.
            http.Timeout = TimeSpan.FromMinutes(10);
            using var content = new ByteArrayContent(bytes);
            content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/gzip");
            using var req = new HttpRequestMessage(HttpMethod.Post, setting.CloudServerUrl.TrimEnd('/') + "/api/cloud/push")
            {
                Content = content
            };
            req.Headers.Add("X-Sync-Key", setting.CloudSyncKey);

            var res = await http.SendAsync(req, ct);
            var body = await res.Content.ReadAsStringAsync(ct);
            // The KB figure uses integer division, so 1,500 bytes reports 1 KB; error bodies are
            // cut to 200 characters by Trim.
            note = res.IsSuccessStatusCode
                ? $"Uploaded {snapshot.RowCount:N0} rows ({bytes.Length / 1024:N0} KB)."
                : $"Upload failed: {(int)res.StatusCode} {Trim(body)}";
            await Record(setting, note, ct);
            return new SyncOutcome(res.IsSuccessStatusCode, note);
        }
        catch (Exception ex)
        {
            note = "Upload failed: " + ex.Message;
            await Record(setting, note, ct);
            return new SyncOutcome(false, note);
        }
    }

    /// <summary>Download the cloud database and load it into this desktop.</summary>
    public async Task<SyncOutcome> PullAsync(CancellationToken ct = default)
    {
        var (schoolId, setting) = await Local(ct);
        if (setting is null || string.IsNullOrWhiteSpace(setting.CloudServerUrl) || string.IsNullOrWhiteSpace(setting.CloudSyncKey))
            return new SyncOutcome(false, "Cloud server URL and sync key are not set.");

        // These values are copied now because the import may overwrite the settings row; they are
        // written back afterwards so this desktop keeps its own cloud configuration.
        var url = setting.CloudServerUrl;
        var key = setting.CloudSyncKey;
        var hours = setting.CloudSyncHours;

        string note;
        try
        {
            var http = _http.CreateClient();
            http.Timeout = TimeSpan.FromMinutes(10);
            using var req = new HttpRequestMessage(HttpMethod.Get, url.TrimEnd('/') + "/api/cloud/pull");
            req.Headers.Add("X-Sync-Key", key);

            var res = await http.SendAsync(req, ct);
            if (!res.IsSuccessStatusCode)
            {
                note = $"Download failed: {(int)res.StatusCode} {Trim(await res.Content.ReadAsStringAsync(ct))}";
                await Record(setting, note, ct);
                return new SyncOutcome(false, note);
            }

            var bytes = await res.Content.ReadAsByteArrayAsync(ct);
            using var buffer = new MemoryStream(bytes);
            var snapshot = DataSnapshotService.Unpack(buffer);

            var rows = await _snapshots.ImportAsync(snapshot, schoolId, ct);

            // After the import the cached school context is dropped and the settings row is
            // re-read from the database, and the saved URL, key and interval are restored onto it.
            _schoolContext.Invalidate(schoolId);
            var updated = await _db.SchoolSettings.IgnoreQueryFilters()
                .FirstOrDefaultAsync(s => s.SchoolId == schoolId && !s.IsDeleted, ct);
            if (updated is not null)
            {
                updated.CloudServerUrl = url;
                updated.CloudSyncKey = key;
                updated.CloudSyncHours = hours;
                updated.CloudSyncLastOn = DateTime.UtcNow;
                updated.CloudSyncLastNote = $"Downloaded {rows:N0} rows from the cloud.";
                await _db.SaveChangesAsync(ct);
            }
            return new SyncOutcome(true, $"Downloaded {rows:N0} rows from the cloud. Sign in again with the cloud logins.");
        }
        catch (Exception ex)
        {
            note = "Download failed: " + ex.Message;
            // Record stamps the settings object loaded before the import, and a failure while
            // saving it is ignored.
            await Record(setting, note, ct);
            return new SyncOutcome(false, note);
        }
    }

    /// <summary>Check the cloud server is reachable.</summary>
    public async Task<SyncOutcome> TestAsync(string url, string key, CancellationToken ct = default)
    {
        try
        {
            var http = _http.CreateClient();
            // Only reachability and the key are checked here, so a short 20-second timeout is
            // used.
            http.Timeout = TimeSpan.FromSeconds(20);
            using var req = new HttpRequestMessage(HttpMethod.Get, url.TrimEnd('/') + "/api/cloud/status");
            req.Headers.Add("X-Sync-Key", key);
            var res = await http.SendAsync(req, ct);
            var body = await res.Content.ReadAsStringAsync(ct);
            return new SyncOutcome(res.IsSuccessStatusCode, res.IsSuccessStatusCode ? "Connected: " + Trim(body) : $"{(int)res.StatusCode} {Trim(body)}");
        }
        catch (Exception ex)
        {
            return new SyncOutcome(false, ex.Message);
        }
    }

    /// <summary>
    /// Stamps the UTC time and note on the settings entity and saves the context; a save failure is
    /// swallowed so the caller still gets its outcome.
    /// </summary>
    private async Task Record(SchoolSetting setting, string note, CancellationToken ct)
    {
        setting.CloudSyncLastOn = DateTime.UtcNow;
        setting.CloudSyncLastNote = note;
        try
        {
            await _db.SaveChangesAsync(ct);
        }
        catch
        {
            /* best effort */
        }
    }

    /// <summary>
    /// Keeps at most the first 200 characters of a response body for messages.
    /// </summary>
    private static string Trim(string s) => s.Length <= 200 ? s : s[..200];

    public sealed record SyncOutcome(bool Ok, string Message);
}

/// <summary>Background service that uploads the desktop database to the cloud on the configured schedule.</summary>
public sealed class CloudSyncWorker : BackgroundService
{
    private readonly IServiceScopeFactory _scopes;
    private readonly ILogger<CloudSyncWorker> _logger;

    public CloudSyncWorker(IServiceScopeFactory scopes, ILogger<CloudSyncWorker> logger)
    {
        _scopes = scopes;
        _logger = logger;
    }

    /// <summary>
    /// Cancellation during either delay throws and ends the loop; the catch filter lets
    /// OperationCanceledException through, so shutdown is not logged as a sync failure.
    /// </summary>
    protected override async Task ExecuteAsync(CancellationToken ct)
    {
        // Give the app time to finish starting up, then check every 15 minutes.
        await Task.Delay(TimeSpan.FromMinutes(2), ct);
        while (!ct.IsCancellationRequested)
        {
            try
            {
                // The hosted service outlives any request, so each pass creates its own scope to
                // get a fresh DbContext and client.
                using var scope = _scopes.CreateScope();
                var db = scope.ServiceProvider.GetRequiredService<AppDbContext>();
                var setting = await db.SchoolSettings.IgnoreQueryFilters().FirstOrDefaultAsync(s => !s.IsDeleted, ct);
                // Uploads only when the interval is positive, a key is set, and either no sync is
                // recorded or the interval has elapsed; e.g. with 6 hours and the last sync at
                // 08:00 UTC, the first check at or after 14:00 uploads.
                if (setting is not null && setting.CloudSyncHours > 0 && !string.IsNullOrWhiteSpace(setting.CloudSyncKey)
                    && (setting.CloudSyncLastOn is null || DateTime.UtcNow - setting.CloudSyncLastOn >= TimeSpan.FromHours(setting.CloudSyncHours)))
                {
                    var client = scope.ServiceProvider.GetRequiredService<CloudSyncClient>();
                    var result = await client.PushAsync(ct);
                    _logger.LogInformation("Cloud sync: {Message}", result.Message);
                }
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                _logger.LogWarning(ex, "Cloud sync failed");
            }

            await Task.Delay(TimeSpan.FromMinutes(15), ct);
        }
    }
}
