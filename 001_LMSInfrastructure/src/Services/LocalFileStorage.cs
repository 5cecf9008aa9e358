using LMS.Application.Abstractions;

namespace LMS.Infrastructure.Services;

/// <summary>
/// Writes uploads straight to wwwroot/uploads. Ships working with zero extra setup; swap the
/// registration for a cloud bucket implementation when you outgrow it (the interface won't change).
/// </summary>
internal sealed class LocalFileStorage : IFileStorage
{
    private readonly FileStorageOptions _options;

    public LocalFileStorage(FileStorageOptions options) => _options = options;

    public async Task<string> SaveAsync(Stream content, string originalFileName, string folder, CancellationToken ct = default)
    {
        // Keep only the extension (never trust the caller's filename for the path).
        string ext = Path.GetExtension(originalFileName).ToLowerInvariant();
        // Empty, "." and ".." segments are dropped, so "a/../b" becomes "a/b" and the saved path
        // cannot climb out of the uploads folder.
        string safeFolder = string.Join('/', folder.Split(['/', '\\']).Where(p => p.Length > 0 && p != ".." && p != "."));
        // A new GUID name per call means two uploads never share a path, even with identical
        // original names.
        string relative = $"{_options.UploadsFolder}/{safeFolder}/{Guid.NewGuid():N}{ext}";

        string fullPath = Path.Combine(_options.RootPath, relative.Replace('/', Path.DirectorySeparatorChar));
        Directory.CreateDirectory(Path.GetDirectoryName(fullPath)!);

        await using var fs = File.Create(fullPath);
        await content.CopyToAsync(fs, ct);

        // The leading slash makes the result a site-relative URL under the static-files root;
        // Delete expects exactly this shape.
        return "/" + relative;
    }

    public void Delete(string relativeUrl)
    {
        if (string.IsNullOrWhiteSpace(relativeUrl)) return;
        string prefix = "/" + _options.UploadsFolder + "/";
        // Anything outside "/{UploadsFolder}/" or containing ".." is silently ignored rather than
        // thrown.
        if (!relativeUrl.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) || relativeUrl.Contains("..")) return;

        string fullPath = Path.GetFullPath(Path.Combine(_options.RootPath, relativeUrl.TrimStart('/').Replace('/', Path.DirectorySeparatorChar)));
        // Resolved full paths are compared so only files under the uploads root can ever be
        // deleted.
        string uploadsRoot = Path.GetFullPath(Path.Combine(_options.RootPath, _options.UploadsFolder));
        if (fullPath.StartsWith(uploadsRoot, StringComparison.OrdinalIgnoreCase) && File.Exists(fullPath))
            File.Delete(fullPath);
    }
}
