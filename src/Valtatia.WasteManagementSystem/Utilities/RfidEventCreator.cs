/*
 * Turns one aging-list audit into waste handling: arriving tags become new waste items and
 * departing tags become bin issues. Each is announced to every SignalR client as a WasteActivity
 * JSON message. Tags are resolved to active forklifts or bins, and the tenant comes from a
 * forklift only when exactly one forklift is in the same batch as the bins. Each call to
 * CreateRfidEvents performs its own Audit, so the arrivals and departures it handles are not
 * returned by a later audit.
 */
using Microsoft.AspNetCore.SignalR;
using System.Text.Json;
using Serilog;
using Valtatia.WasteManagementSystem.Hubs;
using Valtatia.WasteManagementSystem.Validators;
using Valtatia.WasteManagementSystem.Commands.V1;
using Valtatia.WasteManagementSystem.Contracts.v1.Request;
using Valtatia.WasteManagementSystem.Queries.V1;
using Valtatia.WasteManagementSystem.Domain;

namespace Valtatia.WasteManagementSystem.Utilities;

public class RfidEventCreator
{
    private class RfidAudit
    {
        public List<Forklift> Forklifts = new List<Forklift>();
        public List<WasteBin> WasteBins = new List<WasteBin>();
    }

    private WasteManagementSystemContext _dbContext;
    private IHubContext<ActivityHub> _hubContext;
    private IAgingList _agingList;
    Serilog.ILogger _logger;

    public RfidEventCreator(WasteManagementSystemContext dbContext, IHubContext<ActivityHub> hubContext, IAgingList agingList, Serilog.ILogger logger)
    {
        this._dbContext = dbContext;
        this._hubContext = hubContext;
        this._agingList = agingList;
        this._logger = logger;
    }

    public async Task CreateRfidEvents()
    {
        var (arrivals, expiredItems) = _agingList.Audit();

        _logger.Debug($"Processing RFID Arrivals.  List hashcode {_agingList.GetHashCode()}");
        var audit = ProcessReadings(_dbContext, arrivals);

        if (audit.WasteBins.Count() > 0)
        {
            // Zero or several forklifts among the arrivals give no tenant; for example, two
            // forklifts arriving with a bin leave the tenant null.
            int? tenantId = audit.Forklifts.Count() == 1 ? audit.Forklifts.First().TenantId : null;

            if (!tenantId.HasValue)
            {
                // The waste items are still built and dispatched below, with a null tenant.
                _logger.Error("Bins " + string.Join(", ", audit.WasteBins.Select(b => b.Id).ToArray()) + " arrived but no forklift was identified");
            }

            var request = new CreateWasteItemsRequest
            {
                WasteItems = audit.WasteBins.Select(b => new CreateWasteItemRequest
                {
                    WasteBinId = b.Id,
                    TenantId = tenantId,
                    Comment = "Received automatically",
                    ArrivalTime = DateTimeOffset.Now
                }).ToArray(),
            };

            WasteItemCreateValidator validator = new WasteItemCreateValidator(_dbContext);
            var cmd = new CreateWasteItemsCommand(_dbContext, validator);
            cmd.SetParameters(request);

            // Clients are sent the arrival message before the create command is dispatched.
            var message = await GetActivityMessage("ARRIVED", tenantId, request.WasteItems.Select(i => i.WasteBinId!.Value).ToList());

            await _hubContext.Clients.All.SendAsync("WasteActivity", message);
            await cmd.DispatchAsync();
        }

        _logger.Debug($"Processing RFID Departures");
        audit = ProcessReadings(_dbContext, expiredItems);

        if (audit.WasteBins.Count() > 0)
        {
            int? tenantId = null;

            // Departing bins are issued only when exactly one forklift departed in the same audit;
            // otherwise nothing is issued, but the message below is still sent with the tenant
            // shown as Unknown.
            if (audit.Forklifts.Count() == 1)
            {
                tenantId = audit.Forklifts.First().TenantId;
                var request = new IssueWasteBinsRequest {
                    TenantId = tenantId.Value,
                    WasteBinIds = audit.WasteBins.Select(b => b.Id).ToList()
                };

                var cmd = new IssueWasteBinsCommand(_dbContext);
                cmd.SetParameters(request);

                await cmd.DispatchAsync();
            }
            else
            {
                _logger.Error("Bins " + string.Join(", ", audit.WasteBins.Select(b => b.Id).ToArray()) + " departed but no forklift was identified");
            }

            var message = await GetActivityMessage("DEPARTED", tenantId, audit.WasteBins.Select(i => i.Id).ToList());

            await _hubContext.Clients.All.SendAsync("WasteActivity", message);
        }

    }

    /// <summary>
    /// Each tag is matched against active forklifts first and then active bins, ignoring case and
    /// colons, so aa:bb:cc matches AABBCC; a tag that matches neither is only logged. Each tag
    /// costs one or two database queries.
    /// </summary>
    private RfidAudit ProcessReadings(WasteManagementSystemContext dbContext, List<string> rfids)
    {
        var audit = new RfidAudit();
        foreach (var rfid in rfids)
        {
            var f = dbContext.Forklifts
                .FirstOrDefault(f => f.Rfid != null && f.Rfid.ToUpper().Replace(":", "") == rfid.ToUpper().Replace(":", "") && f.Active == true);

            if (f != null)
            {
                _logger.Debug($"RFID '{rfid}' is identified as a forklift '{f.Id}'");
                audit.Forklifts.Add(f);
            }
            else
            {
                WasteBin? b = dbContext.WasteBins.FirstOrDefault(b => b.Rfid != null && b.Rfid.ToUpper().Replace(":", "") == rfid.ToUpper().Replace(":", "") && b.Active == true);
                if (b != null)
                {
                    _logger.Debug($"RFID '{rfid}' is identified as a waste bin '{b.Id}'");
                    audit.WasteBins.Add(b);
                }
                else
                {
                    _logger.Debug($"RFID '{rfid}' was not identified");

                }
            }
        }
        return audit;
    }

    private async Task<string> GetActivityMessage(string eventType, int? tenantId, List<int> wasteBinIds)
    {
        // A null tenant yields the name Unknown; otherwise the tenant is looked up by id.
        string tenantShortName = tenantId == null ? "Unknown" : _dbContext.Tenants.FirstOrDefault(t => t.Id == tenantId)!.ShortName;

        List<Contracts.v1.Response.GetWasteBinResponse> wasteBins = new List<Contracts.v1.Response.GetWasteBinResponse>();

        foreach (int id in wasteBinIds)
        {
            var query = new GetWasteBinQuery(_dbContext);
            query.SetParameters(id);
            var wasteBin = await query.DispatchAsync();
            // Bins for which the query returns null are left out of the message.
            if (wasteBin != null)
            {
                wasteBins.Add(wasteBin);
            }
        }

        JsonSerializerOptions options = new JsonSerializerOptions()
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase
        };

        // ForkliftRegistration is always Unknown here; the options above camel-case property
        // names, e.g. TenantShortName becomes tenantShortName.
        RfidActivityMessage message = new RfidActivityMessage() { Event = eventType, TenantShortName = tenantShortName, ForkliftRegistration = "Unknown", WasteBins = wasteBins };
        return JsonSerializer.Serialize(message, options);
    }
}
