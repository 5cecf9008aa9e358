/*
 * Describes the current user; every identity and school value can be null.
 */
namespace LMS.Application.Abstractions;

public interface ICurrentUser
{
    bool IsAuthenticated { get; }
    string? UserId { get; }
    string? UserName { get; }
    int? SchoolId { get; }
}
