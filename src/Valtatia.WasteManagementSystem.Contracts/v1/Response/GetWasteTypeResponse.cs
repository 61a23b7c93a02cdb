/*
 * A waste type with its volume flag, optional standard charge and active flag. The plural wrapper
 * holds an array of them.
 */
namespace Valtatia.WasteManagementSystem.Contracts.v1.Response;

public class GetWasteTypeResponse
{
    public int Id { get; set; }

    public string Name { get; set; }

    public bool? ByVolume { get; set; }

    public decimal? StandardCharge { get; set; }

    public bool Active { get; set; }
}

public class GetWasteTypesResponse
{
    public GetWasteTypeResponse[] WasteTypes { get; set; }
}
