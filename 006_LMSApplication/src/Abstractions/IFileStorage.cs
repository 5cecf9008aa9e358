/*
 * Saves a stream under a folder and returns a string; Delete takes a relative URL.
 */
namespace LMS.Application.Abstractions;

public interface IFileStorage
{
    Task<string> SaveAsync(Stream content, string originalFileName, string folder, CancellationToken ct = default);
    void Delete(string relativeUrl);
}
