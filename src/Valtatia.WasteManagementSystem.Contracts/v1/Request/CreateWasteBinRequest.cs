/*
 * Request body for a new waste bin. The colour and tenant ids are nullable, so either may be left
 * out.
 */
namespace Valtatia.WasteManagementSystem.Contracts.v1.Request;

public class CreateWasteBinRequest
{
    public int? BinColourId { get; set; }

    public string Rfid { get; set; }

    public string ShortCode { get; set; }

    public int? TenantId { get; set; }
}
