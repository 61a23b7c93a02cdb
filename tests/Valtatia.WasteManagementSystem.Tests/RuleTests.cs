/*
 * Runs validators and commands directly against a private in-memory store. The tests check RFID
 * and short code clashes, waste type names, open waste items per bin, bin issue dates and the
 * protection of the administrator account. Each test adds just the records it needs, through
 * AddBin or the context, then builds a fresh validator or command over the same context.
 */
using Microsoft.AspNetCore.JsonPatch.SystemTextJson;
using Microsoft.EntityFrameworkCore;
using Valtatia.Api.Common.Exceptions;
using Valtatia.WasteManagementSystem.Commands.V1;
using Valtatia.WasteManagementSystem.Contracts.v1.Request;
using Valtatia.WasteManagementSystem.Domain;
using Valtatia.WasteManagementSystem.Validators;

namespace Valtatia.WasteManagementSystem.Tests;

/// <summary>
/// Validators and commands on a store of their own, seeded as the program seeds it.
/// </summary>
public class RuleTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own store from the
    /// constructor.
    /// </summary>
    private readonly WasteManagementSystemContext _db;
    /// <summary>
    /// Saved in the constructor so that its generated Id can be used by forklifts and patches.
    /// </summary>
    private readonly Tenant _tenant = new() { Name = "Rules", ShortName = "R", Billable = true, Active = true };
    private readonly BinColour _colour = new() { Name = "Red", UIBackground = "#f00", UIForeground = "#fff", Active = true };

    public RuleTests()
    {
        // The Guid name keeps this store apart from every other test's in-memory database.
        _db = new WasteManagementSystemContext(new DbContextOptionsBuilder<WasteManagementSystemContext>().UseInMemoryDatabase(Guid.NewGuid().ToString()).Options);
        // EnsureCreated applies the model's seed data. The last test relies on a user with Id 1
        // being present after this call.
        _db.Database.EnsureCreated();
        _db.Tenants.Add(_tenant);
        _db.BinColours.Add(_colour);
        _db.SaveChanges();
    }

    private WasteBin AddBin(string rfid, string shortCode, bool active = true)
    {
        // Bins get the shared colour, and saving at once gives each bin its Id before it is
        // returned.
        var bin = new WasteBin { Rfid = rfid, ShortCode = shortCode, BinColourId = _colour.Id, Active = active };
        _db.WasteBins.Add(bin);
        _db.SaveChanges();
        return bin;
    }

    /// <summary>
    /// Assert.Contains on these arrays needs an exact match, so the trailing full stop in some
    /// messages matters.
    /// </summary>
    private static string[] Messages(FluentValidation.Results.ValidationResult result) => result.Errors.Select(e => e.ErrorMessage).ToArray();

    [Fact]
    public async Task ForkliftsAndBins_ShareOneRfidSpace_OnlyActiveRecordsClash()
    {
        AddBin("aa", "B-aa");
        // An inactive bin holds "bb" without blocking it, as the second assertion shows.
        AddBin("bb", "B-bb", active: false);
        _db.Forklifts.Add(new Forklift { Rfid = "cc", Registration = "F-cc", TenantId = _tenant.Id, Active = true });
        _db.SaveChanges();
        var forklifts = new ForkliftValidator(_db);
        var bins = new WasteBinValidator(_db);

        Assert.Contains("An active waste bin with that RFID already exists", Messages(await forklifts.ValidateAsync(new Forklift { Rfid = "aa", TenantId = _tenant.Id })));
        Assert.True((await forklifts.ValidateAsync(new Forklift { Rfid = "bb", TenantId = _tenant.Id })).IsValid);
        Assert.Contains("An active forklift with that RFID already exists", Messages(await forklifts.ValidateAsync(new Forklift { Rfid = "cc", TenantId = _tenant.Id })));
        // The bin validator's message ends in a full stop, while the forklift validator's does
        // not.
        Assert.Contains("An active forklift with that RFID already exists.", Messages(await bins.ValidateAsync(new WasteBin { Rfid = "cc", ShortCode = "new", BinColourId = null })));
        // Tags clash as the readings match them, ignoring case and colons.
        Assert.Contains("An active waste bin with that RFID already exists", Messages(await forklifts.ValidateAsync(new Forklift { Rfid = "A:A", TenantId = _tenant.Id })));
        Assert.Contains("An active forklift with that RFID already exists", Messages(await forklifts.ValidateAsync(new Forklift { Rfid = "C:C", TenantId = _tenant.Id })));
        Assert.Contains("An active forklift with that RFID already exists.", Messages(await bins.ValidateAsync(new WasteBin { Rfid = "C:C", ShortCode = "new", BinColourId = null })));
    }

    [Fact]
    public async Task RecordsKeepTheirOwnRfidAndShortCode_ButShortCodesAreUniqueAcrossAllBins()
    {
        var bin = AddBin("dd", "B-dd");
        AddBin("ee", "B-old", active: false);
        var forklift = new Forklift { Rfid = "ff", Registration = "F-ff", TenantId = _tenant.Id, Active = true };
        _db.Forklifts.Add(forklift);
        _db.SaveChanges();
        var bins = new WasteBinValidator(_db);

        // Validating a saved bin must not flag its own RFID or its own short code.
        var own = await bins.ValidateAsync(bin);
        Assert.DoesNotContain("An active waste bin with that RFID already exists.", Messages(own));
        Assert.DoesNotContain("Waste Bin ShortCode is not unique", Messages(own));
        Assert.True((await new ForkliftValidator(_db).ValidateAsync(forklift)).IsValid);

        // B-old belongs to an inactive bin yet still clashes, so short codes stay unique across
        // active and inactive bins alike.
        Assert.Contains("Waste Bin ShortCode is not unique", Messages(await bins.ValidateAsync(new WasteBin { Rfid = "new", ShortCode = "B-old", BinColourId = null })));
        Assert.Contains("An active waste bin with that RFID already exists.", Messages(await bins.ValidateAsync(new WasteBin { Rfid = "dd", ShortCode = "new", BinColourId = null })));
    }

    [Fact]
    public async Task WasteTypeNames_ClashOnCreateAndOnUpdateOfAnotherType()
    {
        var glass = new WasteType { Name = "Glass", ByVolume = true, StandardCharge = 1, Active = true };
        _db.WasteTypes.Add(glass);
        _db.SaveChanges();
        const string clash = "A Waste Type. With that name has already been added.";

        // The padded name " Glass " still clashes with "Glass".
        Assert.Contains(clash, Messages(await new WasteTypeCreateValidator(_db).ValidateAsync(new WasteType { Name = " Glass ", ByVolume = true, StandardCharge = 1 })));
        // Updating a type under its own name is allowed.
        Assert.True((await new WasteTypeUpdateValidator(_db).ValidateAsync(glass)).IsValid);
        // A different Id with the same name is refused on update.
        Assert.Contains(clash, Messages(await new WasteTypeUpdateValidator(_db).ValidateAsync(new WasteType { Id = glass.Id + 1, Name = "Glass", ByVolume = true, StandardCharge = 1 })));
        Assert.Contains("Standard Charge must be greater than or equal to 0.", Messages(await new WasteTypeCreateValidator(_db).ValidateAsync(new WasteType { Name = "Paper", ByVolume = true, StandardCharge = -1 })));
    }

    [Fact]
    public async Task CreateWasteItems_SkipsABinWithAnOpenItem_UntilThatItemIsProcessed()
    {
        var bin = AddBin("gg", "B-gg");
        var request = new CreateWasteItemsRequest { WasteItems = [new CreateWasteItemRequest { ArrivalTime = DateTimeOffset.Now, WasteBinId = bin.Id }] };
        // Each call builds a new command but reads the request variable when it runs, so the
        // reassignments below change what it sends.
        async Task Create()
        {
            var command = new CreateWasteItemsCommand(_db, new WasteItemCreateValidator(_db));
            command.SetParameters(request);
            Assert.True((await command.DispatchAsync()).IsSuccess);
        }

        await Create();
        // The second call still succeeds, but because the bin already has an open item, no second
        // item is added.
        await Create();
        Assert.Equal(1, _db.WasteItems.Count(i => i.WasteBinId == bin.Id));
        var twice = AddBin("g2", "B-g2");
        // Two items for the same bin in one request also yield only one item.
        request = new CreateWasteItemsRequest { WasteItems = [new CreateWasteItemRequest { ArrivalTime = DateTimeOffset.Now, WasteBinId = twice.Id }, new CreateWasteItemRequest { ArrivalTime = DateTimeOffset.Now, WasteBinId = twice.Id }] };
        await Create();
        Assert.Equal(1, _db.WasteItems.Count(i => i.WasteBinId == twice.Id));
        request = new CreateWasteItemsRequest { WasteItems = [new CreateWasteItemRequest { ArrivalTime = DateTimeOffset.Now, WasteBinId = bin.Id }] };

        // Marking the item processed closes it, so the next request may add another.
        _db.WasteItems.Single(i => i.WasteBinId == bin.Id).ProcessedTime = DateTimeOffset.Now;
        _db.SaveChanges();
        await Create();
        Assert.Equal(2, _db.WasteItems.Count(i => i.WasteBinId == bin.Id));

        var unknownBin = new CreateWasteItemsCommand(_db, new WasteItemCreateValidator(_db));
        unknownBin.SetParameters(new CreateWasteItemsRequest { WasteItems = [new CreateWasteItemRequest { ArrivalTime = DateTimeOffset.Now, WasteBinId = 9999 }] });
        // An unknown bin throws a ClientException instead of returning a failed result.
        await Assert.ThrowsAsync<ClientException>(unknownBin.DispatchAsync);
    }

    [Fact]
    public async Task UpdateWasteBin_SetsTheIssueDateWithATenant_AndClearsItWithout()
    {
        var bin = AddBin("hh", "B-hh");
        // The bin is tracked by the same context the command uses, so its properties show the
        // command's changes without a reload.
        async Task Patch(Action<JsonPatchDocument> operations)
        {
            var patch = new JsonPatchDocument();
            operations(patch);
            var command = new UpdateWasteBinCommand(_db, new WasteBinValidator(_db));
            command.SetParameters(bin.Id, patch);
            Assert.True((await command.DispatchAsync()).IsSuccess);
        }

        // Setting a tenant also stamps DateIssued.
        await Patch(p => p.Replace("/TenantId", _tenant.Id));
        Assert.Equal(_tenant.Id, bin.TenantId);
        Assert.NotNull(bin.DateIssued);

        await Patch(p => p.Replace("/TenantId", null));
        Assert.Null(bin.TenantId);
        Assert.Null(bin.DateIssued);
    }

    [Fact]
    public async Task PutApplicationUser_NeverDeactivatesTheAdministrator_ButDeactivatesOthers()
    {
        var user = new ApplicationUser { Username = "someone", HashedPassword = "x", Active = true };
        _db.ApplicationUsers.Add(user);
        _db.SaveChanges();

        // The same request goes first to user 1, the administrator, and then to the new user.
        foreach (var id in new[] { 1, user.Id })
        {
            var command = new PutApplicationUserCommand(_db);
            command.SetParameters(id, new PutApplicationUserRequest { Username = "ignored", Active = false, Permissions = [new ApplicationUserPermissionRequest { PermissionId = 7 }] });
            Assert.True((await command.DispatchAsync()).IsSuccess);
        }

        // User 1 stays active after a request with Active false, yet its permissions are still
        // replaced by the one that was sent.
        Assert.True(_db.ApplicationUsers.Find(1)!.Active);
        Assert.False(user.Active);
        Assert.Equal([7], _db.ApplicationUserPermission.Where(p => p.ApplicationUserId == 1).Select(p => p.PermissionId));
    }
}
