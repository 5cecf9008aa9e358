/*
 * Launches the LMS web app as a desktop program. It prepares a per-user data folder, snapshots the
 * SQLite database, and builds the web host on a loopback port. In-memory settings point the
 * database, storage and keys into that folder, and the site is then shown in a native Photino
 * window. Closing the window stops the host, while the headless variable skips the window
 * entirely. Any exception is logged, the log is opened, and Main returns 1.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Photino.NET;

namespace LMS.Desktop;

public static class Program
{
    [STAThread]
    public static int Main(string[] args)
    {
        var dataDir = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LMS Desktop");
        Directory.CreateDirectory(dataDir);
        var dbPath = Path.Combine(dataDir, "lms.db");
        var log = Path.Combine(dataDir, "desktop.log");
        // WriteAllText overwrites the log, so it only ever holds the current run; later entries
        // use AppendAllText.
        File.WriteAllText(log, $"{DateTime.Now:u} starting\n");

        try
        {
            // Daily backup: copy the single database file on startup
            BackupDatabase(dataDir, dbPath);

            var envPort = Environment.GetEnvironmentVariable("LMS_DESKTOP_PORT");
            // The variable is used only when it is non-empty and parses as an int, so "" or "abc"
            // falls back to an OS-chosen port.
            var port = (envPort is { Length: > 0 } && int.TryParse(envPort, out var p))
                ? p
                : FreePort();
            var url = $"http://127.0.0.1:{port}";

            var app = LMS.Web.LmsHost.Build(args, b =>
            {
                b.Environment.EnvironmentName = "Production";
                b.Environment.ContentRootPath = AppContext.BaseDirectory;
                b.Environment.WebRootPath = Path.Combine(AppContext.BaseDirectory, "wwwroot");
                b.WebHost.UseUrls(url);
                b.Configuration.AddInMemoryCollection(new Dictionary<string, string?>
                {
                    ["Desktop:Enabled"] = "true",
                    ["Database:Provider"] = "Sqlite",
                    ["ConnectionStrings:DefaultConnection"] = $"Data Source={dbPath}",
                    ["Storage:Root"] = Path.Combine(dataDir, "data"),
                    ["DataProtection:KeysPath"] = Path.Combine(dataDir, "keys"),
                    // One-click install values
                    ["Seed:SchoolName"] = "My School",
                    ["Seed:AdminEmail"] = "admin@lms.local",
                    ["Seed:AdminPassword"] = "Admin12345",
                    ["Sms:Provider"] = "Log", // no SMS gateway configured out of the box
                    ["Logging:LogLevel:Default"] = "Warning",
                });
            });

            // Initialization runs to completion before StartAsync, so the host begins listening
            // only after it finishes.
            LMS.Web.LmsHost.InitializeAsync(app).GetAwaiter().GetResult();
            app.StartAsync().GetAwaiter().GetResult();

            File.AppendAllText(log, $"{DateTime.Now:u} listening on {url}\n");
            // Plain-language first-login note so a non-technical owner knows the credentials
            // and is told to change the password
            File.WriteAllText(Path.Combine(dataDir, "FIRST-LOGIN.txt"),
                "First sign-in: admin@lms.local / Admin12345. Change it under Account settings, Change password.\n");

            // With the variable set to "1", no window is created and the process blocks until the
            // host is told to shut down.
            if (Environment.GetEnvironmentVariable("LMS_DESKTOP_HEADLESS") == "1")
            {
                app.WaitForShutdown();
                return 0;
            }

            new PhotinoWindow()
                .SetTitle("LMS Desktop")
                .SetUseOsDefaultSize(false)
                .SetSize(1366, 860)
                .Center()
                .SetResizable(true)
                .SetContextMenuEnabled(false)
                .Load(url)
                .WaitForClose();

            // Reached once the user closes the window; stopping the host lets Main return 0.
            app.StopAsync().GetAwaiter().GetResult();
            return 0;
        }
        catch (Exception ex)
        {
            File.AppendAllText(log, $"{DateTime.Now:u} FAILED: {ex}\n");
            try
            {
                // UseShellExecute opens the log with the system's default handler for the file.
                System.Diagnostics.Process.Start(
                    new System.Diagnostics.ProcessStartInfo(log) { UseShellExecute = true });
            }
            catch
            {
                // Opening the log is best-effort.
            }
            return 1;
        }
    }

    // Copies the single SQLite file into /backups once per day, keeping the 30 newest copies.
    private static void BackupDatabase(string dataDir, string dbPath)
    {
        if (!File.Exists(dbPath)) return;
        var dir = Path.Combine(dataDir, "backups");
        Directory.CreateDirectory(dir);
        // On a second start the same day the target already exists, so no copy is made.
        var target = Path.Combine(dir, $"lms-{DateTime.Today:yyyyMMdd}.db");
        if (!File.Exists(target))
            File.Copy(dbPath, target);
        // The fixed-width yyyyMMdd stamp makes name order match date order, so descending order
        // puts the newest first and Skip(30) removes only older copies.
        var files = new DirectoryInfo(dir).GetFiles("lms-*.db").OrderByDescending(f => f.Name).ToList();
        foreach (var old in files.Skip(30))
            old.Delete();
    }

    private static int FreePort()
    {
        // Port 0 asks the OS for any free port, and the listener is disposed when the method
        // returns so the host can bind that port.
        using var sock = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        sock.Start();
        return ((System.Net.IPEndPoint)sock.LocalEndpoint).Port;
    }
}
