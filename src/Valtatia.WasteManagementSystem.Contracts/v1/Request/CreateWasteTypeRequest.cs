/*
 * Request body for a waste type, with an optional volume flag and standard charge.
 */
namespace Valtatia.WasteManagementSystem.Contracts.v1.Request;

public class CreateWasteTypeRequest
{
    public string Name { get; set; }

    public bool? ByVolume { get; set; }

    public decimal? StandardCharge { get; set; }
}
