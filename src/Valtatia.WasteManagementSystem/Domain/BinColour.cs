/*
 * A soft-deletable bin colour with a display name and UI background and foreground values, linked
 * to its waste bins.
 */
using Valtatia.Api.Common.Database;

namespace Valtatia.WasteManagementSystem.Domain;

public class BinColour : DomainEntity, ISoftDeletable
{
    public string Name { get; set; }

    public string UIBackground { get; set; }

    public string UIForeground { get; set; }

    public List<WasteBin> WasteBins { get; set; } = [];

    public bool Active { get; set; }
}
