/*
 * Groups the forklifts and the waste bins returned in one response.
 */
namespace Valtatia.WasteManagementSystem.Contracts.v1.Response;

public class GetTaggedItemsResponse
{
    public GetForkliftResponse[] Forklifts { get; set; }

    public GetWasteBinResponse[] WasteBins { get; set; }
}
