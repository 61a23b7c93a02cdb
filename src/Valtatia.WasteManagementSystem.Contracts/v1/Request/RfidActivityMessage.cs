/*
 * Describes one RFID event for a forklift and tenant, together with the waste bins involved. It
 * renders the event either as camel-case JSON or as a one-line log entry.
 */
using System.Text.Json;
using Valtatia.WasteManagementSystem.Contracts.v1.Response;

namespace Valtatia.WasteManagementSystem.Contracts.v1.Request;

public class RfidActivityMessage
{
    public required string Event { get; set; }
    public required string TenantShortName { get; set; }
    public required string ForkliftRegistration { get; set; }
    public required List<GetWasteBinResponse> WasteBins { get; set; } = new();

    public string ToJsonString()
    {
        // Camel-case naming turns TenantShortName into tenantShortName in the JSON output.
        var options = new JsonSerializerOptions()
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase
        };

        return JsonSerializer.Serialize(this, options);
    }

    public string ToLogString()
    {
        // Each bin becomes its colour name and short code joined by a hyphen: colour Red with code
        // 12 gives Red-12. Every bin must carry a BinColour.
        var tags = WasteBins.Select(b => $"{b.BinColour.Name}-{b.ShortCode}").ToArray();

        return $"{Event} Forklift: {ForkliftRegistration}; Tenant: {TenantShortName}; Waste Bins: {string.Join(", ", tags)}";
    }
}
