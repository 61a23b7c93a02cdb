/*
 * One bin colour with its display colours and active flag, plus a wrapper that holds an array of
 * them.
 */
namespace Valtatia.WasteManagementSystem.Contracts.v1.Response;

public class GetBinColourResponse
{
    public int Id { get; set; }

    public string Name { get; set; }

    /// <summary>
    /// null! only silences nullable warnings; the value stays null until it is assigned.
    /// </summary>
    public string UIBackground { get; set; } = null!;

    public string UIForeground { get; set; } = null!;

    public bool Active { get; set; }
}

public class GetBinColoursResponse
{
    public GetBinColourResponse[] BinColours { get; set; }
}
