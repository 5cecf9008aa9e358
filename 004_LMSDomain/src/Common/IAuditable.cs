/*
 * Contract for creation and last-modification stamps; the modification fields are nullable.
 */
namespace LMS.Domain.Common;

public interface IAuditable
{
    DateTime CreatedOn { get; set; }
    string? CreatedBy { get; set; }
    DateTime? ModifiedOn { get; set; }
    string? ModifiedBy { get; set; }
}
