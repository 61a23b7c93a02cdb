/*
 * Runs a background loop that, every CheckFrequencySeconds, audits the aging list in a fresh DI
 * scope. When waste item automation is enabled, it hands the audit to RfidEventCreator, which
 * records and broadcasts arrivals and departures. Each pass resolves its own database context, hub
 * context and aging list. The tracked tags carry over between passes only if the container returns
 * the same aging list instance each time.
 */
using Valtatia.WasteManagementSystem.Hubs;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Valtatia.WasteManagementSystem.Utilities;

public class RfidActivityDetectionService : BackgroundService
{
    private IServiceScopeFactory _scopeProvider;
    private Serilog.ILogger _logger;
    private IConfiguration _configuration;

    public RfidActivityDetectionService(
        IServiceScopeFactory scopeProvider, Serilog.ILogger logger, IConfiguration configuration)
    {
        this._scopeProvider = scopeProvider;
        this._logger = logger;
        this._configuration = configuration;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        _logger.Information("RfidActivityDetectionService started");
        // Read once before the loop, so a later change to this setting is not picked up; the delay
        // below is this value in milliseconds, e.g. 15 gives 15000.
        int delaySecs = _configuration.GetValue<int>("AgingListSettings:CheckFrequencySeconds");

        while (!stoppingToken.IsCancellationRequested)
        {
            _logger.Information("RfidActivityDetectionService Checking Events");

            using IServiceScope scope = _scopeProvider.CreateScope();

            var dbContext = scope.ServiceProvider.GetRequiredService<WasteManagementSystemContext>();
            var hubContext = scope.ServiceProvider.GetRequiredService<IHubContext<ActivityHub>>();
            var agingList = scope.ServiceProvider.GetRequiredService<IAgingList>();

            // Read on every pass, unlike the frequency, so a changed value is seen on the next
            // pass.
            bool enableWasteItemAutomation = _configuration.GetValue<bool>("AgingListSettings:EnableWasteItemAutomation");

            // When disabled, the audit still runs, clearing new flags and dropping stale tags, so
            // re-enabling does not report tags seen in the meantime as arrivals.
            if (enableWasteItemAutomation)
            {
                var rfidEventCreator = new RfidEventCreator(dbContext, hubContext, agingList, _logger);
                // A failed audit is logged and the next pass tries again.
                try
                {
                    await rfidEventCreator.CreateRfidEvents();
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "RfidActivityDetectionService failed to create RFID events");
                }
            }
            else
            {
                // get the data from the aging list but do not create arrival or departure events
                agingList.Audit();
            }

            await Task.Delay(delaySecs * 1000, stoppingToken);
        }

        _logger.Information("RfidActivityDetectionService Stopped");
    }
}
