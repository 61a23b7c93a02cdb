/*
 * Runs a background loop that, about once a second, drains the shared static reading queue and
 * collapses the batch to one reading per tag. It then resolves those tags to active forklifts and
 * waste bins and registers each match with the aging list, together with its signal strength.
 * Producers only need to enqueue onto RfidReadingQueue, and readings for tags that match no active
 * asset are dropped after the lookup. Each pass creates a fresh dependency scope and resolves the
 * database context and aging list from it.
 */
using Valtatia.WasteManagementSystem.Contracts.v1.Request;
using Valtatia.WasteManagementSystem.Queries.V1;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Serilog;
using System.Collections.Concurrent;
using System.Text.RegularExpressions;

namespace Valtatia.WasteManagementSystem.RfidProcessing
{
    public class RfidReadingQueueService : BackgroundService
    {
        public static ConcurrentQueue<RfidReading> RfidReadingQueue = new();

        private IServiceScopeFactory _scopeProvider;
        private ILogger _logger;
        private IConfiguration _configuration;

        public RfidReadingQueueService(IServiceScopeFactory scopeProvider, ILogger logger, IConfiguration configuration)
        {
            _scopeProvider = scopeProvider;
            _logger = logger;
            _configuration = configuration;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            _logger.Information("RfidReadingQueueService started");

            int idleDelaySecs = 1;

            var config = ReadConfiguration(_configuration);

            while (!stoppingToken.IsCancellationRequested)
            {
                // The scope is disposed at the end of each iteration, so the context never
                // outlives one pass.
                using var scope = _scopeProvider.CreateScope();

                var dbContext = scope.ServiceProvider.GetRequiredService<WasteManagementSystemContext>();
                var agingList = scope.ServiceProvider.GetRequiredService<IAgingList>();

                var rawReadings = new List<RfidReading>();

                // Takes everything queued so far; readings enqueued during the rest of the pass
                // wait for the next one.
                while (RfidReadingQueue.TryDequeue(out var reading))
                {
                    rawReadings.Add(reading);
                }
                // Keeps one reading per normalised tag, the strongest one; on equal strength the
                // first seen wins.
                var uniqueReadings = new Dictionary<string, RfidReading>();
                rawReadings.ForEach(r =>
                {
                    // The reading object itself is rewritten with the normalised identifier.
                    // Dictionary keys are case-sensitive, so "aabbccddeeff" and "AABBCCDDEEFF"
                    // become "aa:bb:cc:dd:ee:ff" and "AA:BB:CC:DD:EE:FF" and are kept as two
                    // entries.
                    r.Rfid = NormaliseMAC(r.Rfid);
                    if (!uniqueReadings.ContainsKey(r.Rfid) || uniqueReadings[r.Rfid].Strength < r.Strength)
                    {
                        uniqueReadings[r.Rfid] = r;
                    }
                });

                var readings = uniqueReadings.Values.ToList();

                // With an empty batch, the lookup runs no database query and both result arrays
                // are empty.
                var assets = await GetTaggedItemsQuery.LookupRfids(dbContext, readings.Select(r => r.Rfid).ToList());

                assets.Forklifts.ToList().ForEach(f =>
                {
                    // Matched ignoring case, as the lookup's database collation matches it.
                    var reading = readings.FirstOrDefault(r => string.Equals(r.Rfid, f.Rfid, StringComparison.OrdinalIgnoreCase));
                    WriteReadingDetectedLog("Forklift", f.Registration, reading);
                    agingList.Register(f.Rfid, RfidType.Forklift, reading.Strength);
                });
                assets.WasteBins.ToList().ForEach(b =>
                {
                    var reading = readings.FirstOrDefault(r => string.Equals(r.Rfid, b.Rfid, StringComparison.OrdinalIgnoreCase));
                    WriteReadingDetectedLog("WasteBin", b.ShortCode, reading);
                    agingList.Register(b.Rfid, RfidType.WasteBin, reading.Strength);
                });

                // Waits a second between passes; the stopping token also cuts the wait short.
                await Task.Delay(idleDelaySecs * 1000, stoppingToken);
            }
            _logger.Information("RfidReadingQueueService Stopped");
        }

        /// <summary>
        /// Builds one entry each for WasteBin and Forklift from
        /// AgingListSettings:&lt;type&gt;:SignalStrengthThreshold and MinimumActivityCount; a
        /// missing key reads as 0.
        /// </summary>
        private Dictionary<string, RfidAgingConfiguration> ReadConfiguration(IConfiguration config)
        {
            var retVal = new Dictionary<string, RfidAgingConfiguration>();
            var types = new string[] { "WasteBin", "Forklift" };
            foreach (var type in types)
            {
                retVal.Add(type, new RfidAgingConfiguration()
                {
                    RssiStrengthCutoff = config.GetValue<int>($"AgingListSettings:{type}:SignalStrengthThreshold"),
                    MinimumActivityCount = config.GetValue<int>($"AgingListSettings:{type}:MinimumActivityCount")
                });
            }

            return retVal;
        }

        /// <summary>
        /// Collects non-overlapping pairs of hex digits, and only when exactly six are found does
        /// it join them with colons, keeping their case. Any other count returns the input
        /// unchanged. For example, "AABBCCDDEEFF" gives "AA:BB:CC:DD:EE:FF", while "0A1B2C3D4E5F6"
        /// gives "0A:1B:2C:3D:4E:5F" because the trailing digit is ignored.
        /// </summary>
        static internal string NormaliseMAC(string mac)
        {
            var regex = new Regex(@"[0-9A-Fa-f]{2}");
            MatchCollection matches = regex.Matches(mac);
            if (matches.Count != 6)
            {
                return mac;
            }
            return string.Join(":", matches.Cast<Match>()
                          .Select(m => m.Value)
                          .ToArray());
        }

        /// <summary>
        /// Logs at verbose level only, and writes nothing when no reading matched.
        /// </summary>
        private void WriteReadingDetectedLog(string type, string itemDisplayCode, RfidReading? reading)
        {
            if (reading != null)
            {
                _logger.Verbose($"{type} detected: '{itemDisplayCode}' {reading.Rfid} {reading.Strength} gw: {reading.GatewayId}");
            }
        }
    }
}
