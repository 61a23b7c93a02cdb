/*
 * End-to-end tests that drive the running service over HTTP as a logged-in admin. Each test builds
 * its own tenant and bin, then checks two flows through the API responses. The first records a
 * waste item, processes it with a JSON Patch, and confirms the change in listings and on the bin.
 * The second creates a disposal event and checks the validation for a missing item list.
 */
using System.Net;
using System.Net.Http.Json;
using Valtatia.WasteManagementSystem.Contracts.v1.Response;

namespace Valtatia.WasteManagementSystem.Tests;

/// <summary>
/// xUnit runs every test in the "service" collection one after another and shares one
/// ServiceFactory instance among them, so each test creates its own uniquely named tenant and bin.
/// </summary>
[Collection("service")]
public class WasteItemJobTests(ServiceFactory factory)
{
    [Fact]
    public async Task WasteItems_AreRecordedProcessedAndListed_AndProcessingReleasesTheBin()
    {
        var admin = await factory.LoginAsync();
        var tenantId = await admin.CreateTenantAsync("Item Tenant");
        var binId = await admin.CreateBinAsync("30:00:00:00:00:01", "WI1");
        // Issuing the bin to the tenant here is what makes the release check at the end
        // meaningful.
        await admin.PutAsJsonAsync("/api/v1/waste-bins/issue", new { TenantId = tenantId, WasteBinIds = new[] { binId } });
        await admin.PostOkAsync("/api/v1/waste-types", new { Name = "Cans", ByVolume = true, StandardCharge = 2m });
        var typeId = (await admin.GetAsync<GetWasteTypesResponse>("/api/v1/waste-types")).WasteTypes.Single(w => w.Name == "Cans").Id;

        await admin.PostOkAsync("/api/v1/waste-items", new { WasteItems = new[] { new { ArrivalTime = DateTimeOffset.Now, TenantId = tenantId, WasteBinId = binId } } });
        // The tenant is new, so Single holds: the outstanding list has exactly the one item posted
        // above.
        var item = (await admin.GetAsync<GetWasteItemsResponse>($"/api/v1/waste-items/outstanding?tenantId={tenantId}")).WasteItems.Single();
        Assert.Equal("WI1", item.WasteBin!.ShortCode);

        // The $$ raw string makes {{typeId}} an interpolation while single braces stay literal
        // JSON.
        var processed = await admin.PatchAsync($"/api/v1/waste-items/{item.Id}", $$"""
            [{"op":"replace","path":"/WasteTypeId","value":{{typeId}}},{"op":"replace","path":"/RecordedWeight","value":12},
             {"op":"replace","path":"/DisposalCharge","value":3},{"op":"replace","path":"/ProcessedById","value":1},
             {"op":"replace","path":"/ProcessedTime","value":"2026-05-04T10:00:00+00:00"}]
            """);
        Assert.Equal(HttpStatusCode.OK, processed.StatusCode);

        Assert.Empty((await admin.GetAsync<GetWasteItemsResponse>($"/api/v1/waste-items/outstanding?tenantId={tenantId}")).WasteItems);
        // A range of 2026-05-04 to 2026-05-04 must include an item processed at 10:00 UTC that
        // day.
        var completed = (await admin.GetAsync<GetWasteItemsResponse>("/api/v1/waste-items/completed?startDate=2026-05-04&endDate=2026-05-04")).WasteItems.Single(w => w.Id == item.Id);
        // The user with ProcessedById 1 is expected to resolve to the admin's username.
        Assert.Equal(("Cans", "ValtatiaAdmin"), (completed.WasteType!.Name, completed.ProcessedBy!.Username));
        Assert.Contains((await admin.GetAsync<GetWasteItemsResponse>("/api/v1/waste-items/completed")).WasteItems, w => w.Id == item.Id);
        Assert.DoesNotContain((await admin.GetAsync<GetWasteItemsResponse>("/api/v1/waste-items/completed?startDate=2026-05-05&endDate=2026-05-06")).WasteItems, w => w.Id == item.Id);

        // Processing the item must clear the bin's tenant and issue date.
        var bin = await admin.GetAsync<GetWasteBinResponse>($"/api/v1/waste-bins/{binId}");
        Assert.Null(bin.Tenant);
        Assert.Null(bin.DateIssued);

        // A WasteTypeId with no matching type is expected to give 422, not 404 or 500.
        var noType = await admin.PatchAsync($"/api/v1/waste-items/{item.Id}", """[{"op":"replace","path":"/WasteTypeId","value":9999}]""");
        Assert.Equal(HttpStatusCode.UnprocessableEntity, noType.StatusCode);
    }

    [Fact]
    public async Task DisposalEvents_AreCreatedAndListedWhileOutstanding()
    {
        var admin = await factory.LoginAsync();
        var tenantId = await admin.CreateTenantAsync("Disposal Tenant");
        var binId = await admin.CreateBinAsync("30:00:00:00:00:02", "DE1");

        await admin.PostOkAsync("/api/v1/disposal-events", new
        {
            StartDateTime = DateTimeOffset.Now,
            TenantId = tenantId,
            StartedById = 1,
            WasteItems = new[] { new { WasteBinId = binId, RecordedWeight = 8m, ItemCount = 3 } },
        });
        var disposalEvent = (await admin.GetAsync<GetDisposalEventsResponse>($"/api/v1/disposal-events/outstanding?tenantId={tenantId}")).DisposalEvents!.Single();
        Assert.Equal(("Disposal Tenant", "ValtatiaAdmin"), (disposalEvent.Tenant!.ShortName, disposalEvent.StartedBy!.Username));
        Assert.Equal((3, "DE1"), (disposalEvent.WasteItems!.Single().ItemCount, disposalEvent.WasteItems!.Single().WasteBin!.ShortCode));

        // A disposal event posted without WasteItems must be rejected with 422.
        var noItems = await admin.PostAsJsonAsync("/api/v1/disposal-events", new { StartDateTime = DateTimeOffset.Now, TenantId = tenantId });
        Assert.Equal(HttpStatusCode.UnprocessableEntity, noItems.StatusCode);
    }
}
