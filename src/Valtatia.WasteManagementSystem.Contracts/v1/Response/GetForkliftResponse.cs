/*
 * One forklift with its RFID tag, registration, active flag and a nested tenant summary. The
 * plural wrapper holds an array of them.
 */
namespace Valtatia.WasteManagementSystem.Contracts.v1.Response;

public class GetForkliftResponse
{
    /// <summary>
    /// Declared as a nested type, so it does not clash with the other classes named TenantResponse.
    /// </summary>
    public class TenantResponse
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
    }

    public int Id { get; set; }

    public string Rfid { get; set; }

    public string Registration { get; set; }

    public TenantResponse Tenant { get; set; }

    public bool Active { get; set; }
}

public class GetForkliftsResponse
{
    public GetForkliftResponse[] Forklifts { get; set; }
}
