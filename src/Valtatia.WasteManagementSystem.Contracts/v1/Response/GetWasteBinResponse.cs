/*
 * One waste bin with its RFID tag, short code, optional issue date, and nested tenant and colour
 * summaries. The plural wrapper holds an array of them. RfidActivityMessage reuses this shape for
 * its list of bins.
 */
namespace Valtatia.WasteManagementSystem.Contracts.v1.Response;

public class GetWasteBinResponse
{
    public class TenantResponse
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// RfidActivityMessage.ToLogString reads Name from this type to build each bin's log tag.
    /// </summary>
    public class BinColourResponse
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string UIBackground { get; set; } = null!;

        public string UIForeground { get; set; } = null!;
    }

    public int Id { get; set; }

    public string Rfid { get; set; }

    public string ShortCode { get; set; }

    public TenantResponse Tenant { get; set; }

    public DateTimeOffset? DateIssued { get; set; }

    public BinColourResponse BinColour { get; set; }

    public bool Active { get; set; }
}

public class GetWasteBinsResponse
{
    public GetWasteBinResponse[] WasteBins { get; set; }
}
