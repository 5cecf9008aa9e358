/*
 * Contract for records scoped to a single school by an integer SchoolId.
 */
namespace LMS.Domain.Common;

public interface ITenantEntity
{
    int SchoolId { get; set; }
}
