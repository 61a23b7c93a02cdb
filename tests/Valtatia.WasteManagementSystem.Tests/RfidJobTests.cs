/*
 * Feeds RFID readings to the running service as a gateway would, then watches the background audit
 * turn them into tagged items, waste items and bin issues. Results are polled because the audit
 * runs on its own timer, which the test factory sets to one second.
 */
using System.Net.Http.Json;
using Valtatia.WasteManagementSystem.Contracts.v1.Response;

namespace Valtatia.WasteManagementSystem.Tests;

[Collection("service")]
public class RfidJobTests(ServiceFactory factory)
{
    /// <summary>
    /// Each RFID becomes one arrival from gateway gw-1 at strength -40; no departures are sent.
    /// </summary>
    private static object Readings(params string[] rfids) => new
    {
        Arrivals = rfids.Select(r => new { Rfid = r, GatewayId = "gw-1", Strength = -40f }).ToArray(),
        Departures = Array.Empty<object>(),
    };

    [Fact]
    public async Task Readings_AreSeenInTaggedItemsAndTheAgingList()
    {
        var admin = await factory.LoginAsync();
        var tenantId = await admin.CreateTenantAsync("Tag Tenant");
        await admin.CreateForkliftAsync("40:00:00:00:00:01", "TAG-F", tenantId);
        await admin.CreateBinAsync("40:00:00:00:00:02", "TAG-B");
        // The gateway client carries no token, so readings are posted without signing in.
        var gateway = factory.CreateClient();

        // Dashes are normalised to the stored colon form; readings go on while the list is polled.
        Assert.True(await HttpClientExtensions.EventuallyAsync(async () =>
        {
            (await gateway.PutAsJsonAsync("/api/v1/rfid-activity", Readings("40-00-00-00-00-01", "40-00-00-00-00-02"))).EnsureSuccessStatusCode();
            var tagged = await admin.GetAsync<GetTaggedItemsResponse>("/api/v1/rfid-activity/tagged-items");
            return tagged.Forklifts.Any(f => f.Registration == "TAG-F") && tagged.WasteBins.Any(b => b.ShortCode == "TAG-B");
        }));

        var agingList = await admin.GetAsync<GetAgingListDebugResponse>("/api/v1/rfid-activity/aging-list");
        var forklift = agingList.ListRfids.Single(r => r.Rfid == "40:00:00:00:00:01");
        // A forklift is described as its registration followed by its tenant's name in brackets.
        Assert.Equal(("Forklift", "TAG-F (Tag Tenant)"), (forklift.TagType, forklift.Description));
        // The debug view returns 60 readings for the forklift.
        Assert.Equal(60, forklift.Readings.Length);
        Assert.Equal("WasteBin", agingList.ListRfids.Single(r => r.Rfid == "40:00:00:00:00:02").TagType);
    }

    [Fact]
    public async Task ABinArrivingAndLeavingOnAForklift_GetsAWasteItemThenIsIssuedToTheForkliftsTenant()
    {
        var admin = await factory.LoginAsync();
        var tenantId = await admin.CreateTenantAsync("Auto Tenant");
        await admin.CreateForkliftAsync("50:00:00:00:00:01", "AUTO-F", tenantId);
        // These RFIDs differ from the first test's, so the shared store sees them as new tags.
        var binId = await admin.CreateBinAsync("50:00:00:00:00:02", "AUTO-B");

        // One strong reading each: a rise, so both arrive; then silence, so both depart.
        (await factory.CreateClient().PutAsJsonAsync("/api/v1/rfid-activity", Readings("50:00:00:00:00:01", "50:00:00:00:00:02"))).EnsureSuccessStatusCode();

        // The check passes only when an outstanding waste item exists for the bin with the
        // automatic comment.
        Assert.True(await HttpClientExtensions.EventuallyAsync(async () =>
            (await admin.GetAsync<GetWasteItemsResponse>($"/api/v1/waste-items/outstanding?tenantId={tenantId}")).WasteItems
                .Any(w => w.WasteBin?.Id == binId && w.Comment == "Received automatically")));
        // The pattern requires the bin's tenant to be the forklift's tenant and an issue date to
        // be set.
        Assert.True(await HttpClientExtensions.EventuallyAsync(async () =>
            (await admin.GetAsync<GetWasteBinResponse>($"/api/v1/waste-bins/{binId}")) is { Tenant.Id: var id, DateIssued: not null } && id == tenantId));
    }
}
