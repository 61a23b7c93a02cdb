/*
 * Runs RFID audit passes in a background loop until the host asks it to stop, pausing for a
 * configured number of seconds after each pass. Each pass opens a fresh DI scope, takes the
 * database context, the SignalR hub context and the aging list from it, and hands them to a new
 * RfidEventCreator. The automation mode is read once at startup and given to every creator. A pass
 * that throws is logged and does not end the loop.
 */
using Valtatia.WasteManagementSystem.Domain;
using Valtatia.WasteManagementSystem.Hubs;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Serilog;
using System;
using System.ComponentModel.Design;
using System.Threading;
using System.Threading.Tasks;

namespace Valtatia.WasteManagementSystem.RfidProcessing
{
    public class RfidActivityDetectionService : BackgroundService
    {
        private IServiceScopeFactory _scopeProvider;
        private ILogger _logger;
        private IConfiguration _configuration;

        public RfidActivityDetectionService(IServiceScopeFactory scopeProvider, ILogger logger, IConfiguration configuration)
        {
            _scopeProvider = scopeProvider;
            _logger = logger;
            _configuration = configuration;
        }
        protected async override Task ExecuteAsync(CancellationToken stoppingToken)
        {
            _logger.Information("RfidActivityDetectionService started");

            // GetValue<int> returns 0 when the key is absent, and the loop then runs passes back
            // to back with no pause.
            var delaySecs = _configuration.GetValue<int>("AgingListSettings:CheckFrequencySeconds");
            // The mode falls back to "enabled" when unset; RfidEventCreator decides what
            // "disabled" and any other value mean.
            var automationMode = _configuration.GetValue<string>("AgingListSettings:AutomationMode", "enabled");

            // Cancellation is only checked between passes, so a running audit always completes
            // first.
            while (!stoppingToken.IsCancellationRequested)
            {
                _logger.Verbose("RfidActivityDetectionService Checking Events");
                // Because of the using declaration, the scope and its DbContext are disposed at
                // the end of each iteration, so tracked entities never carry over from one pass to
                // the next.
                using var scope = _scopeProvider.CreateScope();
                var context = scope.ServiceProvider.GetRequiredService<WasteManagementSystemContext>();
                var hubContext = scope.ServiceProvider.GetRequiredService<IHubContext<ActivityHub>>();
                var agingList = scope.ServiceProvider.GetRequiredService<IAgingList>();
                var creator = new RfidEventCreator(context, hubContext, agingList, _logger, automationMode);
                // A failed audit is logged and the next pass tries again.
                try
                {
                    await creator.CreateRfidEvents();
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "RfidActivityDetectionService failed to create RFID events");
                }
                // The setting is in seconds and Task.Delay takes milliseconds, e.g. 15 becomes
                // 15000.
                await Task.Delay(delaySecs * 1000);
            }
            _logger.Information("RfidActivityDetectionService Stopped");
        }
    }
}
