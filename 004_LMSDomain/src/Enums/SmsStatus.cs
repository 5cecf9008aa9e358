/*
 * SMS delivery state: Queued is 1, Sent is 2 and Failed is 3.
 */
namespace LMS.Domain.Enums;

public enum SmsStatus
{
    Queued = 1,
    Sent,
    Failed,
}
