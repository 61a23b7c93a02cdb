/*
 * Keeps a rolling window of timestamped signal readings, dropping the oldest entry once
 * HistorySize is exceeded, and calls the item present when the window's mean reaches
 * SignalStrengthCutoff.
 */
namespace Valtatia.WasteManagementSystem.RfidProcessing;

public class RfidReadingHistory
{
    public RfidType RfidType { get; set; }
    public int HistorySize { get; set; }
    public int SignalStrengthCutoff { get; set; }
    public ItemState LastItemState { get; set; } = ItemState.Absent;

    public Dictionary<DateTimeOffset, float> History = new Dictionary<DateTimeOffset, float>();
    public void AddReading(float reading)
    {
        History.Add(DateTimeOffset.Now, reading);
        // One entry is removed per call, so the window stays at HistorySize; e.g. with HistorySize
        // 3, a fourth reading drops the earliest.
        if (History.Count > HistorySize)
        {
            var smallestDate = History.Keys.Min();
            History.Remove(smallestDate);
        }
    }

    public ItemState CurrentState()
    {
        // Average throws when History is empty, so AddReading must come first; e.g. readings 40
        // and 60 average 50, giving Present at cutoff 50.
        if (History.Values.Average() >= SignalStrengthCutoff)
            return ItemState.Present;
        else
            return ItemState.Absent;
    }
    public DateTimeOffset LastRegistration()
    {
        return History.Keys.Max();
    }
    /// <summary>
    /// History is copied into a new dictionary, so later readings on either instance leave the
    /// other unchanged.
    /// </summary>
    public RfidReadingHistory Clone() => new()
    {
        RfidType = this.RfidType,
        HistorySize = HistorySize,
        SignalStrengthCutoff = SignalStrengthCutoff,
        LastItemState = LastItemState,
        History = new Dictionary<DateTimeOffset,float>(History)
    };
}
