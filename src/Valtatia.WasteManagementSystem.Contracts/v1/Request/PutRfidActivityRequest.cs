/*
 * A batch of RFID readings from gateways, split into tags that arrived and tags that departed,
 * each with its signal strength.
 */
namespace Valtatia.WasteManagementSystem.Contracts.v1.Request;

public class RfidActivityRequest
{
    public required List<RfidReading> Arrivals { get; set; }

    public required List<RfidReading> Departures { get; set; }
}

public class RfidReading
{
    public required string Rfid { get; set; }

    public required string GatewayId { get; set; }

    public required float Strength { get; set; }
}
