/*
 * Request body that registers a forklift by its RFID tag and registration and links it to one
 * tenant.
 */
namespace Valtatia.WasteManagementSystem.Contracts.v1.Request;

public class CreateForkliftRequest
{
    public string Rfid { get; set; }

    public string Registration { get; set; }

    public int TenantId { get; set; }
}
