/*
 * Sends one text body to one number through a named provider and returns a result object.
 */
namespace LMS.Application.Abstractions;

public interface ISmsSender
{
    string ProviderName { get; }
    Task<SmsSendResult> SendAsync(string toNumber, string body, CancellationToken ct = default);
}
