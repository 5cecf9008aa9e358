/*
 * Contract for marking a record deleted while keeping it, with when and by whom.
 */
namespace LMS.Domain.Common;

public interface ISoftDelete
{
    bool IsDeleted { get; set; }
    DateTime? DeletedOn { get; set; }
    string? DeletedBy { get; set; }
}
