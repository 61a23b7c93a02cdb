/*
 * Builds a diagnostic snapshot of the RFID tags held by an aging list, and separately resolves
 * lists of tag identifiers to active forklift and waste-bin records. DispatchAsync walks every
 * cached tag. It labels each tag from the matching active forklift or bin and attaches the tag's
 * type, current state, cutoff and two-minute activity window. LookupRfids takes its database
 * context as an argument rather than using the instance one, so it can be called without building
 * the query object.
 */
using Valtatia.WasteManagementSystem.CQRS.Queries;
using Valtatia.WasteManagementSystem.Contracts.v1;
using Valtatia.WasteManagementSystem.Contracts.v1.Request;
using Valtatia.WasteManagementSystem.Contracts.v1.Response;
using Valtatia.WasteManagementSystem.RfidProcessing;
using Microsoft.EntityFrameworkCore;

namespace Valtatia.WasteManagementSystem.Queries.V1
{
    public class GetAgingListDebugQuery : IDispatchableQuery<GetAgingListDebugResponse>
    {
        private WasteManagementSystemContext _dbContext;

        private IAgingList _agingList;

        public GetAgingListDebugQuery(WasteManagementSystemContext dbContext, IAgingList agingList)
        {
            _dbContext = dbContext;
            _agingList = agingList;
        }

        public async Task<GetAgingListDebugResponse> DispatchAsync()
        {
            var rfidCache = _agingList.GetReadingsDebug();

            // These lines only define the filtered queries; nothing is read here. Each
            // FirstOrDefault in the loop below sends its own database query, so one query runs per
            // cached tag, and inactive forklifts or bins never match.
            var forkliftLookup = _dbContext.Forklifts
                .Include(f => f.Tenant)
                .AsNoTracking()
                .Where(f => f.Active == true);
            var wasteBinLookup = _dbContext.WasteBins
                .Include(b => b.Tenant)
                .Include(b => b.BinColour)
                .AsNoTracking()
                .Where(b => b.Active == true);

            var foundItems = new List<RfidDebugResponse>();
            foreach (var (rfid, activity) in rfidCache)
            {
                // Stays empty when no active record carries this tag.
                var description = "";

                // Any type other than Forklift is looked up as a waste bin.
                if (activity.RfidType == RfidType.Forklift)
                {
                    var fk = forkliftLookup.FirstOrDefault(f => f.Rfid == rfid);

                    if (fk != null)
                    {
                        description = $"{fk.Registration} ({fk.Tenant.ShortName})";
                    }
                }
                else
                {
                    var bin = wasteBinLookup.FirstOrDefault(w => w.Rfid == rfid);
                    if (bin != null)
                    {
                        // A bin without a colour gives a label that starts with the hyphen; for
                        // example, short code B7 becomes "-B7".
                        description = $"{bin.BinColour?.Name}-{bin.ShortCode}";
                    }
                }
                // The window is taken against the current time, and its slots with no reading hold
                // null. Only the values go into the response, not their timestamps.
                var readings = activity.GetActivityWindow(DateTimeOffset.Now);
                foundItems.Add(new RfidDebugResponse()
                {
                    Rfid = rfid,
                    TagType = Enum.GetName(activity.RfidType),
                    Description = description,
                    CurrentState = Enum.GetName(activity.State),
                    SignalStrengthCutoff = activity.SignalStrengthCutoff,
                    Readings = readings.Values.ToArray()
                });
            }
            return new GetAgingListDebugResponse()
            {
                ListRfids = foundItems.ToArray()
            };
        }

        /// <summary>
        /// Each identifier is tried as an active forklift first, and as an active waste bin only
        /// when that misses. A tag held by both therefore appears only as a forklift, and an
        /// identifier matching neither is dropped without trace. Results keep input order, and an
        /// empty list runs no query and returns two empty arrays.
        /// </summary>
        public static async Task<GetTaggedItemsResponse> LookupRfids(WasteManagementSystemContext dbContext, List<string> rfids)
        {
            var forklifts = new List<GetForkliftResponse>();
            var wasteBins = new List<GetWasteBinResponse>();

            var forkliftLookup = dbContext.Forklifts
                .Include(f => f.Tenant)
                .AsNoTracking()
                .Where(f => f.Active == true);
            var wasteBinLookup = dbContext.WasteBins
                .Include(b => b.Tenant)
                .Include(b => b.BinColour)
                .AsNoTracking()
                .Where(b => b.Active == true);

            // Each identifier costs one database query, or two when the forklift lookup misses.
            foreach (var rfid in rfids)
            {
                var forklift = forkliftLookup.FirstOrDefault(f => f.Rfid == rfid);
                if (forklift != null)
                {
                    forklifts.Add(new GetForkliftResponse()
                    {
                        Id = forklift.Id,
                        Rfid = forklift.Rfid,
                        Registration = forklift.Registration,
                        Tenant = new GetForkliftResponse.TenantResponse()
                        {
                            Id = forklift.Tenant.Id,
                            Name = forklift.Tenant.Name,
                            ShortName = forklift.Tenant.ShortName
                        },
                        Active = forklift.Active,
                    });
                }
                else
                {
                    var wasteBin = wasteBinLookup.FirstOrDefault(b => b.Rfid == rfid);

                    if (wasteBin != null)
                    {
                        wasteBins.Add(new GetWasteBinResponse()
                        {
                            Id = wasteBin.Id,
                            Rfid = wasteBin.Rfid,
                            BinColour = wasteBin.BinColour == null ? null : new GetWasteBinResponse.BinColourResponse()
                            {
                                Id = wasteBin.BinColour.Id,
                                Name = wasteBin.BinColour.Name,
                                UIBackground = wasteBin.BinColour.UIBackground,
                                UIForeground = wasteBin.BinColour.UIForeground,
                            },
                            ShortCode = wasteBin.ShortCode,
                            Tenant = wasteBin.Tenant == null ? null : new GetWasteBinResponse.TenantResponse()
                            {
                                Id = wasteBin.Tenant.Id,
                                Name = wasteBin.Tenant.Name
                            },
                            DateIssued = wasteBin.DateIssued,
                            Active = wasteBin.Active
                        });
                    }
                }
            }
            return new GetTaggedItemsResponse
            {
                Forklifts = forklifts.ToArray(),
                WasteBins = wasteBins.ToArray()
            };
        }
    }
}
