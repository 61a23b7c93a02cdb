/*
 * Keeps an in-memory map from tag id to its readings, and every public method that touches the map
 * holds one Mutex while it does. Register feeds readings in, creating an entry that takes its
 * signal cutoff and delta threshold from the settings for its tag type. Audit is meant to be
 * called periodically. It asks each entry to audit itself and returns the tags reported as arrived
 * and departed. Entries with neither outcome that have passed the maximum age are dropped. While
 * the initial grace period runs, the audits still happen but their outcomes are thrown away.
 * GetList returns the tags in the Present state, and GetReadingsDebug returns cloned entries.
 */
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Valtatia.WasteManagementSystem.RfidProcessing
{
    public class RfidAgingConfiguration
    {
        public int RssiStrengthCutoff { get; set; }
        public int MinimumActivityCount { get; set; }
        
    }

    public class RfidAgingList : IAgingList
    {
        /// <summary>
        /// Keys are the tag strings exactly as given to Register; nothing here normalises case or
        /// separators.
        /// </summary>
        Dictionary<string, RfidTagReadings> _readings;
        Dictionary<RfidType, RfidTagConfiguration> _configurations;
        /// <summary>
        /// A Mutex belongs to the thread that acquired it, so each method calls WaitOne and
        /// ReleaseMutex within one synchronous body with no await in between.
        /// </summary>
        Mutex _lock;
        double _maxAgeSecs;
        int _initialGracePeriodSecs;
        /// <summary>
        /// The grace period is measured from construction, not from the first reading.
        /// </summary>
        DateTimeOffset _dateInitialised;

        public RfidAgingList(IConfiguration configuration)
        {
            _readings = new Dictionary<string, RfidTagReadings>();
            _configurations = ReadConfiguration(configuration);
            _lock = new Mutex();
            _maxAgeSecs = configuration.GetValue<int>("AgingListSettings:MaxAgeSeconds");
            _initialGracePeriodSecs = configuration.GetValue<int>("AgingListSettings:InitialGracePeriodSeconds");
            _dateInitialised = DateTimeOffset.Now;
        }

        /// <summary>
        /// Only WasteBin and Forklift get settings, so Register with any other RfidType throws
        /// KeyNotFoundException at the _configurations lookup.
        /// </summary>
        private static Dictionary<RfidType, RfidTagConfiguration> ReadConfiguration(IConfiguration configuration)
        {
            var configurations = new Dictionary<RfidType, RfidTagConfiguration>();
            foreach (var type in new RfidType[] { RfidType.WasteBin, RfidType.Forklift })
            {
                // This builds keys such as "AgingListSettings:Forklift:DeltaTriggerThreshold"; a
                // missing key gives 0.
                var typeName = Enum.GetName(typeof(RfidType), type);
                configurations.Add(type, new RfidTagConfiguration()
                {
                    RssiStrengthCutoff = configuration.GetValue<int>("AgingListSettings:" + typeName + ":SignalStrengthThreshold"),
                    DeltaTriggerThreshold = configuration.GetValue<int>("AgingListSettings:" + typeName + ":DeltaTriggerThreshold")
                });
            }
            return configurations;
        }

        public (List<string>, List<string>) Audit()
        {
            _lock.WaitOne();
            var now = DateTimeOffset.Now;
            var arrivals = new List<string>();
            var departures = new List<string>();
            var expired = new List<string>();
            // Example: a grace period of 60 with construction at 09:00:00 means every Audit before
            // 09:01:00 returns two empty lists.
            if(now < _dateInitialised.AddSeconds(_initialGracePeriodSecs))
            {
                foreach (var (rfid, rfidTagReadings) in _readings)
                {
                    // Each tag's Audit is still called here with its result discarded, and nothing
                    // is expired during the grace period.
                    rfidTagReadings.Audit();
                }
            } else
            {
                foreach (var (rfid, rfidTagReadings) in _readings)
                {
                    var auditResult = rfidTagReadings.Audit();
                    if (auditResult == AuditResult.Arrived)
                    {
                        arrivals.Add(rfid);
                    }
                    else if (auditResult == AuditResult.Departed)
                    {
                        departures.Add(rfid);
                    }
                    else
                    {
                        // Only tags with no arrival or departure in this pass are checked for age,
                        // so a tag that has just departed stays in the map at least until the next
                        // pass.
                        if (rfidTagReadings.Expired(_maxAgeSecs))
                        {
                            expired.Add(rfid);
                        }
                    }
                }

                // Remove expired entries from the list
                foreach (var rfidTag in expired)
                {
                    // Removal waits until enumeration has finished, because a Dictionary cannot be
                    // modified while a foreach walks it.
                    _readings.Remove(rfidTag);
                }
            }

            _lock.ReleaseMutex();
            return (arrivals, departures);
        }

        public List<string> GetList()
        {
            // Taken under the lock, so Register and Audit cannot change _readings while it is read.
            _lock.WaitOne();
            var list = _readings.Where(kvp => kvp.Value.State == TagState.Present).Select(kvp => kvp.Key).ToList();
            _lock.ReleaseMutex();
            return list;
        }

        public Dictionary<string, RfidTagReadings> GetReadingsDebug()
        {
            _lock.WaitOne();
            Dictionary<string, RfidTagReadings> readings = new Dictionary<string, RfidTagReadings>();
            foreach ( var (rfid, reading) in _readings )
            {
                // The caller gets a new dictionary whose values come from Clone(), not the stored
                // entries.
                readings.Add( rfid, reading.Clone() );
            }
            _lock.ReleaseMutex();
            return readings;
        }

        public void Register(string rfid, RfidType type, float reading)
        {
            _lock.WaitOne();
            // The first reading of a tag fixes its type and settings. Later calls that pass a
            // different type still use the original entry.
            if (!_readings.Keys.Contains(rfid))
            {
                _readings.Add(rfid, new RfidTagReadings() { RfidType = type, SignalStrengthCutoff = _configurations[type].RssiStrengthCutoff, ReadingDeltaTriggerSize = _configurations[type].DeltaTriggerThreshold});
            }
            _readings[rfid].AddReading(reading);
            _lock.ReleaseMutex();
            
        }

        public void SetMaxAgeSecs(int maxAgeSecs)
        {
            // The new age in seconds is picked up by the next Audit's expiry check.
            _maxAgeSecs = maxAgeSecs;
        }
    }

    class RfidTagConfiguration
    {
        public int RssiStrengthCutoff { get; set; }
        public int DeltaTriggerThreshold { get; set; }
    }
}
