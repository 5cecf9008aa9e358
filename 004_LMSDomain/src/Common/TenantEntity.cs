/*
 * Base for school-scoped entities: BaseEntity's audit and soft-delete fields plus SchoolId.
 */
namespace LMS.Domain.Common;

public abstract class TenantEntity : BaseEntity, ITenantEntity
{
    public int SchoolId { get; set; }
}
