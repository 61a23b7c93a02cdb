/*
 * Carries out one RFID pass. It audits the aging list, resolves the arriving and departing tag ids
 * to active forklifts and waste bins in the database, and acts on any bins found. Arriving bins
 * become new waste items. Departing bins are issued to a tenant. In both cases a "WasteActivity"
 * message goes to every SignalR client and the result is logged. The tenant is known only when the
 * batch holds exactly one forklift. Mode "disabled" stops right after the audit. "enabled" writes
 * to the database and broadcasts. Any other value builds and logs the messages without doing
 * either.
 */
using Serilog;
using Valtatia.WasteManagementSystem.Domain;
using Valtatia.WasteManagementSystem.Contracts.v1.Request;
using Valtatia.WasteManagementSystem.Validators;
using Valtatia.WasteManagementSystem.Commands.V1;
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.SignalR;
using Valtatia.WasteManagementSystem.Hubs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Valtatia.WasteManagementSystem.Queries.V1;

namespace Valtatia.WasteManagementSystem.RfidProcessing
{
    /// <summary>
    /// Holds the database records matched from one batch of tag ids, split by kind.
    /// </summary>
    public class RfidAudit
    {
        public int? TenantId
        {
            get
            {
                // Example: one forklift and three bins in a batch give that forklift's tenant,
                // while zero or two forklifts give null.
                if (Forklifts.Count == 1) return Forklifts[0].TenantId;
                else return null;
            }
        }
        public List<Forklift> Forklifts = new List<Forklift>();
        public List<WasteBin> WasteBins = new List<WasteBin>();
    }

    public class RfidEventCreator
    {
        WasteManagementSystemContext _dbContext;
        IHubContext<ActivityHub> _hubContext;
        IAgingList _agingList;
        ILogger _logger;
        string _automationMode;

        public RfidEventCreator(WasteManagementSystemContext dbContext, IHubContext<ActivityHub> hubContext, IAgingList agingList, ILogger logger, string automationMode = "enabled")
        {
            _dbContext = dbContext;
            _hubContext = hubContext;
            _agingList = agingList;
            _logger = logger;
            _automationMode = automationMode;
        }

        public async Task CreateRfidEvents()
        {
            // The audit runs before the mode check, so the aging list is still drained and pruned
            // when automation is disabled; the second list holds departures.
            var (arrivals, expiredItems) = _agingList.Audit();
            if (_automationMode == "disabled")
            {
                return;
            }
            _logger.Debug("Processing RFID Arrivals");
            RfidAudit audit = ProcessReadings(_dbContext, arrivals);

            if (audit.WasteBins.Count() > 0)
            {
                // A missing tenant is only logged, and the arrival still goes ahead with a null
                // TenantId.
                if (!audit.TenantId.HasValue)
                {
                    _logger.Error($"Bins {String.Join(", ", audit.WasteBins.Select(b => b.Id))} arrived but no forklift was identified");
                }
                // Every bin in the batch shares the same arrival time, the moment of this pass.
                var request = new CreateWasteItemsRequest() { WasteItems = audit.WasteBins.Select(b => new CreateWasteItemRequest() { WasteBinId = b.Id, TenantId = audit.TenantId, Comment = "Received automatically", ArrivalTime = DateTimeOffset.Now }).ToArray() };
                // The message is built in any mode other than "disabled", because it is also
                // written to the log below.
                var message = await GetActivityMessage("ARRIVED", audit);
                if (_automationMode == "enabled")
                {
                    var cmd = new CreateWasteItemsCommand(_dbContext, new WasteItemCreateValidator(_dbContext));
                    cmd.SetParameters(request);
                    // For arrivals the broadcast comes before DispatchAsync, so clients are
                    // notified even if the command then throws; the exception reaches the service
                    // loop.
                    await _hubContext.Clients.All.SendAsync("WasteActivity", message.ToJsonString());
                    await cmd.DispatchAsync();
                }

                _logger.Information("RFID automation: " + message.ToLogString());
            }
            else if (audit.Forklifts.Count() > 0)
            {
                // Forklifts seen without any bin cause no database change or broadcast.
                _logger.Debug("ARRIVAL: Unaccompanied Forklifts " + String.Join(",", audit.Forklifts.Select(f => f.Registration).ToList()));
            }
            _logger.Debug("Processing RFID Departures");
            audit = ProcessReadings(_dbContext, expiredItems);


            if (audit.WasteBins.Count() > 0)
            {
                if (!audit.TenantId.HasValue)
                {
                    _logger.Error($"Bins {String.Join(", ", audit.WasteBins.Select(b => b.Id))} departed but no forklift was identified");
                }
                var message = await GetActivityMessage("DEPARTED", audit);
                if (_automationMode == "enabled")
                {
                    // Departing bins with no identified tenant are not issued, but the departure
                    // is still broadcast.
                    if (audit.TenantId.HasValue)
                    {
                        var request = new IssueWasteBinsRequest() { TenantId = audit.TenantId.Value, WasteBinIds = audit.WasteBins.Select(b => b.Id).ToList() };
                        var cmd = new IssueWasteBinsCommand(_dbContext);
                        cmd.SetParameters(request);
                        await cmd.DispatchAsync();
                    }

                    // Unlike arrivals, the departure broadcast is sent only after the issue
                    // command has completed.
                    await _hubContext.Clients.All.SendAsync("WasteActivity", message.ToJsonString());
                }
                _logger.Information("RFID automation: " + message.ToLogString());
            }
            else if (audit.Forklifts.Count() > 0)
            {
                _logger.Debug("DEPARTURE: Unaccompanied Forklifts " + String.Join(",", audit.Forklifts.Select(f => f.Registration).ToList()));
            }
        }


        RfidAudit ProcessReadings(WasteManagementSystemContext dbContext, List<string> rfids)
        {
            RfidAudit audit = new RfidAudit();
            foreach (var rfid in rfids)
            {
                // Matching ignores case and colons, so "0a:1b:2c" matches a stored "0A1B2C"; only
                // active records count. Forklifts are checked first, so a tag stored on both a
                // forklift and a bin counts as a forklift.
                var forklift = dbContext.Forklifts.FirstOrDefault(f => f.Rfid != null && f.Rfid.ToUpper().Replace(":", "") == rfid.ToUpper().Replace(":", "") && f.Active == true);
                if(forklift != null)
                {
                    _logger.Debug($"RFID '{rfid}' is identified as a forklift '{forklift.Id}'");
                    audit.Forklifts.Add(forklift);
                }
                else
                {
                    var bin = dbContext.WasteBins.FirstOrDefault(b => b.Rfid != null && b.Rfid.ToUpper().Replace(":", "") == rfid.ToUpper().Replace(":", "") && b.Active == true);
                    if (bin != null)
                    {
                        _logger.Debug($"RFID '{rfid}' is identified as a waste bin '{bin.Id}'");
                        audit.WasteBins.Add(bin);
                    }
                    else
                    {
                        // Unmatched tags are dropped from the batch and only logged.
                        _logger.Debug($"RFID '{rfid}' was not identified");
                    }
                }

            }
            return audit;
        }

        async Task<RfidActivityMessage> GetActivityMessage(string eventType, RfidAudit audit)
        {
            // TenantId has a value only when there is exactly one forklift, so Forklifts[0] below
            // is that forklift.
            var tenantShortName = audit.TenantId.HasValue ? _dbContext.Tenants.FirstOrDefault(t => t.Id == audit.TenantId)!.ShortName : "Unknown";
            var forkliftRegistration = audit.TenantId.HasValue ? audit.Forklifts[0].Registration : "Unknown";

            List<Contracts.v1.Response.GetWasteBinResponse> wasteBins = new List<Contracts.v1.Response.GetWasteBinResponse>();
            foreach (var binId in audit.WasteBins.Select(b => b.Id))
            {
                // Each bin is loaded with its own query; a bin that returns null is left out of
                // the message.
                var query = new GetWasteBinQuery(_dbContext);
                query.SetParameters(binId);
                var bin = await query.DispatchAsync();
                if (bin != null) wasteBins.Add(bin);
            }

            return new RfidActivityMessage { Event = eventType, TenantShortName = tenantShortName, ForkliftRegistration = forkliftRegistration, WasteBins = wasteBins };
        }

    }
}
