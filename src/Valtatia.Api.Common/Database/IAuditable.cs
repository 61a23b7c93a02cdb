/*
 * Contract for entities recording who created and last updated them, and when; update fields are
 * nullable.
 */
using System.ComponentModel.DataAnnotations;

namespace Valtatia.Api.Common.Database;

public interface IAuditable
{
    [MaxLength(255)]
    string CreatedBy { get; set; }
    DateTimeOffset CreatedOn { get; set; }

    [MaxLength(255)]
    string? UpdatedBy { get; set; }
    DateTimeOffset? UpdatedOn { get; set; }
}
