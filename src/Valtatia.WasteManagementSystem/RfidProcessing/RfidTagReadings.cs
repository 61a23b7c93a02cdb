/*
 * Tracks one tag's signal history and decides from it whether the tagged asset has arrived or
 * departed. AddReading stores exponentially smoothed strengths keyed by time. GetActivityWindow
 * folds the last two minutes into two-second slots. Audit compares the lowest and highest values
 * in that window to detect a rising or falling trend. Audit, LastRegistration and Expired read the
 * newest history key, so at least one AddReading must come first.
 */
namespace Valtatia.WasteManagementSystem.RfidProcessing
{
    public class RfidTagReadings
    {
        /// <summary>
        /// Weight of the new raw reading; the previous smoothed value keeps the other 0.9.
        /// </summary>
        const float SMOOTHING_ALPHA = 0.1f;
        const int BUFFER_AVERAGING_SIZE = 10;
        const int ACTIVITY_WINDOW_DURATION_SECS = 120;
        const int ACTIVITY_SAMPLE_SECS = 2;

        /// <summary>
        /// This field is static, so the 300-entry cap is shared by every instance.
        /// </summary>
        private static int _historySize = 300;

        public RfidType RfidType { get; set; }
        public TagState State { get; set; } = TagState.Absent;
        public int SignalStrengthCutoff { get; set; }
        public int ReadingDeltaTriggerSize { get; set; }


        private DateTimeOffset _lastAudit = DateTimeOffset.MinValue;

        public SortedList<DateTimeOffset, float> History = new();

        public void AddReading(float reading)
        {
            if (History.Count == 0)
            {
                // Seeds ten entries, one per second up to a second ago, so smoothing has a
                // baseline. With cutoff -70, a first reading of -50 seeds -100 and is stored as
                // 0.1×-50 + 0.9×-100 = -95. A first reading of -80, which is below the cutoff,
                // seeds -80 itself.
                var minimumCutoff = reading >= SignalStrengthCutoff ? -100 : reading;

                History = new SortedList<DateTimeOffset, float>();
                var now = DateTimeOffset.Now;
                for (var i = BUFFER_AVERAGING_SIZE; i > 0; i--)
                {
                    History.Add(now.AddSeconds(-i), minimumCutoff);
                }
            }

            History.Add(DateTimeOffset.Now, Smooth(reading));

            if (History.Count > _historySize)
            {
                var firstKey = History.Keys.Min();
                History.Remove(firstKey);
            }

            float Smooth(float val)
            {
                var lastKey = History.Keys.Max();
                var previousReading = History[lastKey];
                return (SMOOTHING_ALPHA * val) + ((1 - SMOOTHING_ALPHA) * previousReading);
            }
        }

        public DateTimeOffset LastRegistration()
        {
            return History.Keys.Max();
        }

        public AuditResult Audit()
        {
            if (_lastAudit > History.Keys.Max())
            {
                if (State == TagState.Present)
                {
                    // the tag hasnt been registered since the last audit, so the asset has departed
                    State = TagState.Absent;
                    return AuditResult.Departed;
                }
                _lastAudit = DateTimeOffset.Now;
                return AuditResult.NoChange;
            }

            _lastAudit = DateTimeOffset.Now;
            var window = GetActivityWindow(_lastAudit);

            // These are sentinels: the first non-null value replaces both, and the strict
            // comparisons keep the earliest time on ties. An all-null window leaves the sentinels
            // in place, and their difference cannot pass the trigger, so the result is NoChange.
            var lower = new KeyValuePair<DateTimeOffset, float?>(DateTimeOffset.MaxValue, float.MaxValue);
            var upper = new KeyValuePair<DateTimeOffset, float?>(DateTimeOffset.MinValue, float.MinValue);

            foreach (var (key, value) in window)
            {
                if (value == null)
                    continue;

                if (value < lower.Value)
                    lower = new KeyValuePair<DateTimeOffset, float?>(key, value);

                if (value > upper.Value)
                    upper = new KeyValuePair<DateTimeOffset, float?>(key, value);
            }

            // Example with trigger 10: -90 in an earlier slot and -72 in a later one give a spread
            // of 18 with the minimum first. The signal is rising, so a tag that is not Present
            // becomes Present and the result is Arrived; the reverse order gives Departed.
            if (upper.Value - lower.Value > ReadingDeltaTriggerSize)
            {
                if (lower.Key > upper.Key)
                {
                    if (State != TagState.Absent)
                    {
                        State = TagState.Absent;
                        return AuditResult.Departed;
                    }
                }
                else if (lower.Key < upper.Key)
                {
                    if (State != TagState.Present)
                    {
                        State = TagState.Present;
                        return AuditResult.Arrived;
                    }
                }
            }

            return AuditResult.NoChange;
        }

        public SortedList<DateTimeOffset, float?> GetActivityWindow(DateTimeOffset auditTimestamp)
        {
            var tailEnd = new SortedList<DateTimeOffset, float?>();
            var firstTimeSlice = auditTimestamp.AddSeconds(-ACTIVITY_WINDOW_DURATION_SECS);
            for (var timeSlice = firstTimeSlice; timeSlice < auditTimestamp; timeSlice = timeSlice.AddSeconds(ACTIVITY_SAMPLE_SECS))
            {
                tailEnd.Add(timeSlice, null);
            }

            // Each entry goes into the last slot starting strictly before its timestamp, so a
            // reading exactly on a slot boundary lands in the previous slot. Later entries in the
            // same slot overwrite earlier ones, leaving the newest.
            foreach (var kvp in History.Where(kvp => kvp.Key >= firstTimeSlice))
            {
                var insertionPoint = tailEnd.Last(s => s.Key < kvp.Key);
                tailEnd[insertionPoint.Key] = kvp.Value;
            }
            return tailEnd;
        }

        /// <summary>
        /// True when the newest entry is older than the given number of seconds before now.
        /// </summary>
        public bool Expired(double inactivitySeconds)
        {
            return History.Keys.Max() < DateTimeOffset.Now.AddSeconds(-inactivitySeconds);
        }
        /// <summary>
        /// ReadingDeltaTriggerSize and the last audit time are not copied, so the clone starts with
        /// a trigger of 0 and with no previous audit.
        /// </summary>
        public RfidTagReadings Clone()
        {
            var retVal = new RfidTagReadings()
            {
                RfidType = this.RfidType,
                SignalStrengthCutoff = this.SignalStrengthCutoff,
                State = this.State
            };

            retVal.History = new SortedList<DateTimeOffset, float>();
            foreach (var (time, value) in History)
            {
                retVal.History.Add(time, value);
            }

            return retVal;
        }
    }
}
