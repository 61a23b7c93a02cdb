/*
 * Debug listing of tracked RFID tags. Each tag has a type, description, current state, signal
 * cutoff and an array of readings whose entries may be null.
 */
namespace Valtatia.WasteManagementSystem.Contracts.v1.Response;

public class GetAgingListDebugResponse
{
    public RfidDebugResponse[] ListRfids { get; set; }
}

public class RfidDebugResponse
{
    public string Rfid { get; set; }
    public string TagType { get; set; }
    public string Description { get; set; }
    public string CurrentState { get; set; }
    public int SignalStrengthCutoff { get; set; }
    public float?[] Readings { get; set; }
}
