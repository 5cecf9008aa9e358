using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using System.Text.Json;

namespace LMS.Web.Controllers
{
    /// <summary>
    /// Public download centre for the native app installers.
    ///
    /// How an admin publishes a build:
    ///   1. Copy the installer into <c>downloads/</c>.
    ///   2. Add its entry to <c>downloads/manifest.json</c>
    ///      ({product, version, released, files:[{os,arch,kind,label,file,size,sha256,version}]}).
    /// The page re-reads the manifest on every request, so new builds show
    /// up with no redeploy.
    /// </summary>
    [AllowAnonymous]
    public sealed class DownloadController : Controller
    {
        private readonly IConfiguration _config;
        private readonly IWebHostEnvironment _env;

        public DownloadController(IConfiguration config, IWebHostEnvironment env)
        {
            _config = config;
            _env = env;
        }

        /// <summary>Downloads folder: Downloads:Path (relative to the content root) if set,
        /// else the web project's own downloads/ folder.</summary>
        public static string DownloadsPath(IConfiguration config, string contentRoot)
        {
            // A relative setting resolves against the content root, while an absolute one replaces
            // it, because Path.Combine keeps the second path when it is rooted.
            var p = config["Downloads:Path"];
            return string.IsNullOrWhiteSpace(p)
                ? Path.Combine(contentRoot, "downloads")
                : Path.GetFullPath(Path.Combine(contentRoot, p));
        }

        [HttpGet("/download"), HttpGet("/desktop")]
        public IActionResult Index()
        {
            DownloadManifest? manifest = null;
            // The manifest sits in the same folder as the installers, so its directory is also the
            // base for each listed file name.
            var path = Path.Combine(DownloadsPath(_config, _env.ContentRootPath), "manifest.json");
            try
            {
                if (System.IO.File.Exists(path))
                {
                    manifest = JsonSerializer.Deserialize<DownloadManifest>(
                        System.IO.File.ReadAllText(path), JsonOpts);
                    // Only offer files that are actually on disk.
                    var dir = Path.GetDirectoryName(path)!;
                    // A manifest file holding the JSON literal null deserializes to null and is
                    // passed on as null, like a missing manifest.
                    if (manifest is not null)
                        manifest = manifest with
                        {
                            Files = manifest.Files
                                .Where(f => System.IO.File.Exists(Path.Combine(dir, f.File))).ToList()
                        };
                }
            }
            catch (JsonException) { manifest = null; }
            // The view receives null when there is no manifest or it could not be parsed, and must
            // handle that case.
            return View(manifest);
        }

        /// <summary>
        /// Case-insensitive matching lets camelCase manifest keys such as "sha256" bind to the
        /// PascalCase record properties.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOpts = new() { PropertyNameCaseInsensitive = true };
    }

    /// <summary>One downloadable installer, as written in manifest.json.</summary>
    public sealed record DownloadFile(string Os, string Arch, string Kind, string Label,
                                      string File, long Size, string Sha256, string Version);
    /// <summary>
    /// The sizes and checksums are shown exactly as written in the manifest and are never
    /// recomputed from the files on disk.
    /// </summary>
    public sealed record DownloadManifest(string Product, string Version, string Released,
                                          List<DownloadFile> Files);
}
