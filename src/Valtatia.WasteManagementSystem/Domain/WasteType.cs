/*
 * Stores a waste type. Its Active flag is cleared by the delete command instead of the row being
 * removed.
 */
using Valtatia.Api.Common.Database;

namespace Valtatia.WasteManagementSystem.Domain;

public class WasteType : DomainEntity, ISoftDeletable
{
    public string Name { get; set; }

    public bool? ByVolume { get; set; }

    public decimal? StandardCharge { get; set; }

    public bool Active { get; set; }
}
