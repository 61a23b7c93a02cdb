/*
 * Contract exposing a required Active flag, declared as defaulting to true.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Valtatia.Api.Common.Database;

public interface ISoftDeletable
{
    [Required]
    [DefaultValue(true)]
    bool Active { get; set; }
}
