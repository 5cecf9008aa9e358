/*
 * Shared base for persisted entities: an integer Id plus the audit fields of IAuditable and the
 * soft-delete fields of ISoftDelete.
 */
namespace LMS.Domain.Common;

public abstract class BaseEntity : IAuditable, ISoftDelete
{
    public int Id { get; set; }

    public DateTime CreatedOn { get; set; }
    public string? CreatedBy { get; set; }

    public DateTime? ModifiedOn { get; set; }
    public string? ModifiedBy { get; set; }

    public bool IsDeleted { get; set; }
    public DateTime? DeletedOn { get; set; }
    public string? DeletedBy { get; set; }
}
