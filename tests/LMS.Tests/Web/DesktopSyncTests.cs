using System.Diagnostics;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace LMS.Tests.Web;

/// <summary>The desktop program started headless, and cloud sync between two running apps.</summary>
[Collection("web")]
public sealed class DesktopSyncTests
{
    [Fact]
    public async Task Desktop_starts_headless_with_its_data_folder_and_admin_and_keeps_the_30_newest_backups()
    {
        var home = Directory.CreateTempSubdirectory("lms-desktop-").FullName;
        var data = Path.Combine(home, "LMS Desktop");
        try
        {
            await StartDesktopAsync(home, async c =>
            {
                Assert.True(File.Exists(Path.Combine(data, "lms.db")));
                Assert.Contains("admin@lms.local / Admin12345", File.ReadAllText(Path.Combine(data, "FIRST-LOGIN.txt")));
                Assert.Contains("listening on http://127.0.0.1:", File.ReadAllText(Path.Combine(data, "desktop.log")));
                // The styles are served from the web root copied beside the program.
                Assert.Equal(HttpStatusCode.OK, (await c.GetAsync("/lib/bootstrap/dist/css/bootstrap.min.css")).StatusCode);
                await WebApp.CreateClassAsync(c, "I7 Desk Class");
            });

            var backups = Directory.CreateDirectory(Path.Combine(data, "backups")).FullName;
            for (var day = 1; day <= 35; day++)
                File.WriteAllText(Path.Combine(backups, $"lms-2001{(day - 1) / 28 + 1:00}{(day - 1) % 28 + 1:00}.db"), "old");

            await StartDesktopAsync(home, async c =>
                Assert.Contains("I7 Desk Class", await c.GetStringAsync("/Admin/Classes")));
            var kept = Directory.GetFiles(backups).Select(Path.GetFileName).Order().ToList();
            Assert.Equal(30, kept.Count);
            Assert.Equal($"lms-{DateTime.Today:yyyyMMdd}.db", kept[^1]);
            Assert.Equal("lms-20010107.db", kept[0]);

            // A start that cannot listen (its port taken) writes the failure to desktop.log.
            using var taken = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            taken.Start();
            using var failed = Process.Start(DesktopStart(home, ((IPEndPoint)taken.LocalEndpoint).Port))!;
            failed.BeginOutputReadLine();
            failed.BeginErrorReadLine();
            await failed.WaitForExitAsync().WaitAsync(TimeSpan.FromMinutes(2));
            Assert.Equal(1, failed.ExitCode);
            Assert.Contains("FAILED", File.ReadAllText(Path.Combine(data, "desktop.log")));
        }
        finally
        {
            try { Directory.Delete(home, true); } catch (IOException) { }
        }
    }

    /// <summary>Runs the built desktop program headless with its local data under <paramref name="home"/>,
    /// signs in as the first admin, runs <paramref name="check"/>, then stops the program.</summary>
    private static async Task StartDesktopAsync(string home, Func<HttpClient, Task> check)
    {
        int port;
        using (var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0)) { probe.Start(); port = ((IPEndPoint)probe.LocalEndpoint).Port; }
        using var process = Process.Start(DesktopStart(home, port))!;
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        try
        {
            var c = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false })
                { BaseAddress = new Uri($"http://127.0.0.1:{port}") };
            for (var waited = 0; ; waited++)
            {
                Assert.False(process.HasExited, "The desktop program stopped.");
                Assert.True(waited < 240, "The desktop program did not start.");
                try { if ((await c.GetAsync("/health")).IsSuccessStatusCode) break; } catch (HttpRequestException) { }
                await Task.Delay(500);
            }
            Assert.Equal(HttpStatusCode.Redirect, (await WebApp.SignInAsync(c, "admin@lms.local", "Admin12345")).StatusCode);
            await check(c);
        }
        finally
        {
            process.Kill(true);
            await process.WaitForExitAsync();
        }
    }

    /// <summary>The built desktop program, headless on the given port, with its local data under <paramref name="home"/>.</summary>
    private static ProcessStartInfo DesktopStart(string home, int port)
    {
        var testBin = AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
        var root = new DirectoryInfo(testBin);
        while (!File.Exists(Path.Combine(root.FullName, "LMS.slnx"))) root = root.Parent!;
        var configuration = Path.GetFileName(Path.GetDirectoryName(testBin))!;
        var program = Path.Combine(root.FullName, "002_LMSDesktop", "src", "bin", configuration, Path.GetFileName(testBin), "LMS.Desktop.dll");
        var start = new ProcessStartInfo("dotnet", $"\"{program}\"") { RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = home };
        start.Environment["XDG_DATA_HOME"] = home; // the local application data folder on Linux
        start.Environment["LMS_DESKTOP_HEADLESS"] = "1";
        start.Environment["LMS_DESKTOP_PORT"] = port.ToString();
        return start;
    }

    [Fact]
    public async Task Desktop_pushes_to_the_web_app_and_pulls_back_and_a_wrong_key_is_refused()
    {
        WebApp cloud = new(), desk = new();
        await cloud.InitializeAsync();
        await desk.InitializeAsync();
        try
        {
            desk.App.Configuration["Desktop:Enabled"] = "true";
            var cc = await cloud.SignedInAsync();
            await WebApp.PostAsync(cc, "/Admin/Settings/CloudSyncKey", new());
            var key = Regex.Match(await cc.GetStringAsync("/Admin/Settings/CloudSync"), "<code>([0-9a-f]{48})</code>").Groups[1].Value;
            Assert.NotEmpty(key);

            var dc = await desk.SignedInAsync();
            await WebApp.CreateClassAsync(dc, "I7 Desk Class");
            var server = cloud.BaseAddress.ToString().TrimEnd('/');
            async Task<string> Run(string action, string syncKey)
            {
                await WebApp.PostAsync(dc, "/Admin/Settings/CloudSync", new() { ["ServerUrl"] = server, ["SyncKey"] = syncKey, ["Hours"] = "0" });
                await WebApp.PostAsync(dc, action, new() { ["ServerUrl"] = server, ["SyncKey"] = syncKey });
                return await WebApp.DecodedPageAsync(dc, "/Admin/Settings/CloudSync");
            }

            Assert.Contains("401", await Run("/Admin/Settings/CloudSyncTest", "not-the-key-not-the-key"));
            Assert.Contains("Connected: ", await Run("/Admin/Settings/CloudSyncTest", key));
            Assert.Contains("Uploaded ", await Run("/Admin/Settings/CloudSyncPush", key));

            // The web app now holds the desktop's school: its admin signs in there and sees the class.
            cc = await cloud.SignedInAsync();
            Assert.Contains("I7 Desk Class", await cc.GetStringAsync("/Admin/Classes"));
            await WebApp.CreateClassAsync(cc, "I7 Cloud Class");

            Assert.Contains("Download failed: 401", await Run("/Admin/Settings/CloudSyncPull", "not-the-key-not-the-key"));
            Assert.DoesNotContain("I7 Cloud Class", await dc.GetStringAsync("/Admin/Classes"));

            Assert.Contains("Downloaded ", await Run("/Admin/Settings/CloudSyncPull", key));
            Assert.Single(Directory.GetFiles(Path.Combine(desk.Dir, "backups"), "lms-before-download-*.db"));
            dc = await desk.SignedInAsync();
            Assert.Contains("I7 Cloud Class", await dc.GetStringAsync("/Admin/Classes"));
        }
        finally
        {
            await desk.DisposeAsync();
            await cloud.DisposeAsync();
        }
    }
}
