namespace LMS.Infrastructure.Services;

/// <summary>Local-disk storage settings (bound from the "FileStorage" config section).</summary>
public sealed class FileStorageOptions
{
    /// <summary>Folder on disk under which uploads are written (served by Kestrel as static files).</summary>
    public string RootPath { get; set; } = string.Empty;

    /// <summary>Sub-folder inside wwwroot for uploaded files.</summary>
    public string UploadsFolder { get; set; } = "uploads";
}
