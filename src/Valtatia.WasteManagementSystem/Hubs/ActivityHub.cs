using Microsoft.AspNetCore.SignalR;

namespace Valtatia.WasteManagementSystem.Hubs;

/// <summary>
/// Live channel to the screens; RfidEventCreator sends "WasteActivity" messages to all clients.
/// </summary>
public class ActivityHub : Hub
{
}
