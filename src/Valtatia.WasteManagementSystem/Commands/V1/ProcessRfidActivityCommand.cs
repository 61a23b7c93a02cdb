/*
 * Takes a batch of RFID readings, logs which ones match known forklifts and waste bins, and
 * registers the strong enough tags with the shared aging list, whose later audits turn them into
 * arrival and departure events. SetParameters must be called before DispatchAsync, because
 * DispatchAsync reads the readings list it stores.
 */
using Valtatia.WasteManagementSystem.Domain;
using Valtatia.WasteManagementSystem.Queries.V1;
using Valtatia.WasteManagementSystem.CQRS.Commands;
using FluentResults;
using Microsoft.Data.SqlClient;
using Serilog;
using Valtatia.WasteManagementSystem.Utilities;
using Valtatia.WasteManagementSystem.Contracts.v1.Request;
using Microsoft.Extensions.Configuration;

namespace Valtatia.WasteManagementSystem.Commands.V1;

public class ProcessRfidActivityCommand : IDispatchableCommand
{
    WasteManagementSystemContext _dbContext;
    private IAgingList _agingList;
    private Serilog.ILogger _logger;
    private IConfiguration _configuration;

    private List<RfidReading> _readings;

    public ProcessRfidActivityCommand(
        WasteManagementSystemContext dbContext, IAgingList agingList,
        Serilog.ILogger logger, IConfiguration configuration)
    {
        _dbContext = dbContext;
        _agingList = agingList;
        _logger = logger;
        _configuration = configuration;
    }

    public void SetParameters(List<RfidReading> readings)
    {
        _readings = readings;
    }

    public async Task<Result> DispatchAsync()
    {
        void ReadingLogger(string type, string itemDisplayCode, RfidReading? reading)
        {
            _logger.Verbose($"{type} detected: {itemDisplayCode} {reading?.Rfid} {reading?.Strength} gw: {reading?.GatewayId}");
        }

        // The lookup result is used only for verbose logging; registration below goes by the raw
        // readings, so tags that match nothing are still registered.
        var items = await GetTaggedItemsQuery.LookupRfids(_dbContext, _readings.Select(r => r.Rfid).ToList());

        foreach (var item in items.Forklifts)
        {
            // If a tag appears in several readings, only the first one's strength and gateway are
            // logged.
            ReadingLogger("Forklift", item.Registration, _readings.FirstOrDefault(r => r.Rfid == item.Rfid));
        }

        foreach (var item in items.WasteBins)
        {
            ReadingLogger("WasteBin", item.ShortCode, _readings.FirstOrDefault(r => r.Rfid == item.Rfid));
        }

        // Readings at or above this value count, e.g. with a threshold of 60 a strength of 60 is
        // registered and 59 is not; a missing setting reads as 0.
        int rssiThreshold = _configuration.GetValue<int>("AgingListSettings:SignalStrengthThreshold");

        _readings.Where(r => r.Strength >= rssiThreshold).ToList().ForEach(r => _agingList.Register(r.Rfid));

        // if rssi is below threshold we treat the forklift as not being detected even if it's loosely picked up

        return Result.Ok();
    }
}
