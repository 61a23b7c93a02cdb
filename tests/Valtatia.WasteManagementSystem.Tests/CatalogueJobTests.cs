/*
 * Drives the running service over HTTP as the administrator to create, read, change and remove
 * waste types, bin colours, tenants, waste bins and forklifts. Changes are sent as JSON Patch
 * documents. A delete leaves the record readable, with Active set to false. Every test shares one
 * service and one store through the "service" collection, so names and RFIDs are kept distinct
 * between tests.
 */
using System.Net;
using System.Net.Http.Json;
using Valtatia.WasteManagementSystem.Contracts.v1.Response;

namespace Valtatia.WasteManagementSystem.Tests;

/// <summary>
/// Joining the collection shares one ServiceFactory instance with the other job tests, and so one
/// in-memory store.
/// </summary>
[Collection("service")]
public class CatalogueJobTests(ServiceFactory factory)
{
    [Fact]
    public async Task WasteTypes_AreCreatedReadPatchedAndDeleted()
    {
        var admin = await factory.LoginAsync();
        // Charged by weight with no standard charge: both must pass.
        await admin.PostOkAsync("/api/v1/waste-types", new { Name = "Glass", ByVolume = false, StandardCharge = 0m });
        // Picking the record by name with Single relies on no other test creating a waste type
        // called Glass.
        var glass = (await admin.GetAsync<GetWasteTypesResponse>("/api/v1/waste-types")).WasteTypes.Single(w => w.Name == "Glass");
        Assert.Equal((false, 0m), (glass.ByVolume, glass.StandardCharge));

        // The string overload sends the raw JSON with the JSON Patch content type.
        Assert.Equal(HttpStatusCode.OK, (await admin.PatchAsync($"/api/v1/waste-types/{glass.Id}", """[{"op":"replace","path":"/StandardCharge","value":4.5}]""")).StatusCode);
        Assert.Equal(4.5m, (await admin.GetAsync<GetWasteTypeResponse>($"/api/v1/waste-types/{glass.Id}")).StandardCharge);

        Assert.Equal(HttpStatusCode.OK, (await admin.DeleteAsync($"/api/v1/waste-types/{glass.Id}")).StatusCode);
        Assert.False((await admin.GetAsync<GetWasteTypeResponse>($"/api/v1/waste-types/{glass.Id}")).Active);
        // Deleting again changes nothing: 304 with no body.
        Assert.Equal(HttpStatusCode.NotModified, (await admin.DeleteAsync($"/api/v1/waste-types/{glass.Id}")).StatusCode);
    }

    [Fact]
    public async Task BinColours_AreCreatedReadPatchedAndDeleted()
    {
        var admin = await factory.LoginAsync();
        await admin.PostOkAsync("/api/v1/bin-colours", new { Name = "Teal", UIBackground = "#0aa", UIForeground = "#fff" });
        var teal = (await admin.GetAsync<GetBinColoursResponse>("/api/v1/bin-colours")).BinColours.Single(c => c.Name == "Teal");

        await admin.PatchAsync($"/api/v1/bin-colours/{teal.Id}", """[{"op":"replace","path":"/UIForeground","value":"#000"}]""");
        Assert.Equal("#000", (await admin.GetAsync<GetBinColourResponse>($"/api/v1/bin-colours/{teal.Id}")).UIForeground);

        // A path that names no property of the bin colour is refused with 400 rather than ignored.
        var badPatch = await admin.PatchAsync($"/api/v1/bin-colours/{teal.Id}", """[{"op":"replace","path":"/NoSuchField","value":"x"}]""");
        Assert.Equal(HttpStatusCode.BadRequest, badPatch.StatusCode);

        await admin.DeleteAsync($"/api/v1/bin-colours/{teal.Id}");
        Assert.False((await admin.GetAsync<GetBinColourResponse>($"/api/v1/bin-colours/{teal.Id}")).Active);
        // An empty patch is enough to show that an unknown Id answers 404.
        Assert.Equal(HttpStatusCode.NotFound, (await admin.PatchAsync("/api/v1/bin-colours/9999", "[]")).StatusCode);
    }

    [Fact]
    public async Task Tenants_AreCreatedReadPatchedAndDeleted_BillableOrNot()
    {
        var admin = await factory.LoginAsync();
        // Billable false is sent explicitly here; the helper's default is true.
        var id = await admin.CreateTenantAsync("Harbour Cafe", billable: false);
        Assert.False((await admin.GetAsync<GetTenantResponse>($"/api/v1/tenants/{id}")).Billable);

        // Both operations go in one document and are applied in a single request.
        await admin.PatchAsync($"/api/v1/tenants/{id}", """[{"op":"replace","path":"/Billable","value":true},{"op":"replace","path":"/ClientCode","value":"HC1"}]""");
        var tenant = await admin.GetAsync<GetTenantResponse>($"/api/v1/tenants/{id}");
        Assert.Equal((true, "HC1"), (tenant.Billable, tenant.ClientCode));

        // A body without Billable fails with 422.
        Assert.Equal(HttpStatusCode.UnprocessableEntity, (await admin.PostAsJsonAsync("/api/v1/tenants", new { Name = "No status", ShortName = "NS" })).StatusCode);

        await admin.DeleteAsync($"/api/v1/tenants/{id}");
        Assert.False((await admin.GetAsync<GetTenantResponse>($"/api/v1/tenants/{id}")).Active);
        // The plain GetAsync returns the response instead of throwing, so the 404 can be checked.
        Assert.Equal(HttpStatusCode.NotFound, (await admin.GetAsync("/api/v1/tenants/9999")).StatusCode);
    }

    [Fact]
    public async Task WasteBins_AreCreatedFilteredPatchedIssuedAndDeleted()
    {
        var admin = await factory.LoginAsync();
        var tenantId = await admin.CreateTenantAsync("Bin Tenant");
        // Each call to the bin helper also creates its own colour, named after the short code.
        var binId = await admin.CreateBinAsync("10:00:00:00:00:01", "WB1");
        var otherId = await admin.CreateBinAsync("10:00:00:00:00:02", "WB2");

        await admin.PatchAsync($"/api/v1/waste-bins/{binId}", """[{"op":"replace","path":"/ShortCode","value":"WB1A"}]""");
        Assert.Equal("WB1A", (await admin.GetAsync<GetWasteBinResponse>($"/api/v1/waste-bins/{binId}")).ShortCode);

        // Issuing takes a tenant and a list of bin Ids in a single PUT.
        var issue = await admin.PutAsJsonAsync("/api/v1/waste-bins/issue", new { TenantId = tenantId, WasteBinIds = new[] { binId, otherId } });
        Assert.Equal(HttpStatusCode.OK, issue.StatusCode);
        var issued = await admin.GetAsync<GetWasteBinsResponse>($"/api/v1/waste-bins?tenantId={tenantId}");
        // Filtering by tenantId returns exactly the two issued bins. Order makes the comparison
        // independent of the order of the response.
        Assert.Equal([binId, otherId], issued.WasteBins.Select(b => b.Id).Order());
        Assert.All(issued.WasteBins, b => Assert.NotNull(b.DateIssued));
        // One unknown Id in the list makes the whole request fail with 422. This relies on no bin
        // in the shared store having Id 9999.
        var unknownBin = await admin.PutAsJsonAsync("/api/v1/waste-bins/issue", new { TenantId = tenantId, WasteBinIds = new[] { binId, 9999 } });
        Assert.Equal(HttpStatusCode.UnprocessableEntity, unknownBin.StatusCode);

        var report = await admin.GetAsync<GetIssuedWasteBinsReportResponse>("/api/v1/reports/issued-waste-bins");
        // Report rows carry the tenant that each bin was issued to.
        Assert.Equal("Bin Tenant", report.Rows.Single(r => r.Id == binId).Tenant!.Name);

        await admin.DeleteAsync($"/api/v1/waste-bins/{otherId}");
        Assert.False((await admin.GetAsync<GetWasteBinResponse>($"/api/v1/waste-bins/{otherId}")).Active);
        report = await admin.GetAsync<GetIssuedWasteBinsReportResponse>("/api/v1/reports/issued-waste-bins");
        // Once deleted, the bin drops out of the issued report.
        Assert.DoesNotContain(report.Rows, r => r.Id == otherId);
    }

    [Fact]
    public async Task Forklifts_AreCreatedFilteredPatchedAndDeleted()
    {
        var admin = await factory.LoginAsync();
        var tenantId = await admin.CreateTenantAsync("Forklift Tenant");
        // The forklift is tied to its tenant when it is created, so reading it back returns the
        // tenant's name.
        var id = await admin.CreateForkliftAsync("20:00:00:00:00:01", "FL-1", tenantId);

        await admin.PatchAsync($"/api/v1/forklifts/{id}", """[{"op":"replace","path":"/Registration","value":"FL-1B"}]""");
        var forklift = await admin.GetAsync<GetForkliftResponse>($"/api/v1/forklifts/{id}");
        Assert.Equal(("FL-1B", "Forklift Tenant"), (forklift.Registration, forklift.Tenant.Name));
        // The tenantId filter returns only this forklift.
        Assert.Equal([id], (await admin.GetAsync<GetForkliftsResponse>($"/api/v1/forklifts?tenantId={tenantId}")).Forklifts.Select(f => f.Id));

        // A TenantId that matches no tenant gives 422.
        var unknownTenant = await admin.PostAsJsonAsync("/api/v1/forklifts", new { Rfid = "20:00:00:00:00:02", Registration = "FL-2", TenantId = 9999 });
        Assert.Equal(HttpStatusCode.UnprocessableEntity, unknownTenant.StatusCode);

        await admin.DeleteAsync($"/api/v1/forklifts/{id}");
        Assert.False((await admin.GetAsync<GetForkliftResponse>($"/api/v1/forklifts/{id}")).Active);
    }
}
