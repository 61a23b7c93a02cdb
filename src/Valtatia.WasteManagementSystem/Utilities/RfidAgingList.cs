/*
 * Tracks when each RFID tag was last seen. Each audit reports tags that appeared since the
 * previous audit and tags not seen for longer than MaxAgeSeconds, and drops the latter. Register,
 * Audit and GetList all touch the dictionary only under one mutex. For InitialGracePeriodSeconds
 * after the first registration, audits report nothing, so tags already in range at startup never
 * count as arrivals.
 */
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valtatia.WasteManagementSystem.Utilities;

public class RfidAgingList : IAgingList
{
    private class Registration
    {
        public DateTimeOffset? LastSeen;
        /// <summary>
        /// Starts true and is cleared by the next audit, so a tag is reported as arrived at most
        /// once per stay in the dictionary.
        /// </summary>
        public bool IsNew = true;
    }

    private Mutex _lock;
    private double _maxAgeSecs;
    private int _initialGracePeriodSecs;

    private Dictionary<string, Registration> _dict;
    private Guid _guid;

    private DateTimeOffset? _lastInitialise;
    private DateTimeOffset? _lastRegister;
    private DateTimeOffset? _lastAudit;

    public RfidAgingList(IConfiguration configuration)
    {
        _lock = new Mutex();
        _maxAgeSecs = configuration.GetValue<int>("AgingListSettings:MaxAgeSeconds");
        _initialGracePeriodSecs = configuration.GetValue<int>("AgingListSettings:InitialGracePeriodSeconds");
        _dict = new Dictionary<string, Registration>();
        _guid = Guid.NewGuid();
    }

    public void SetMaxAgeSecs(int maxAgeSecs)
    {
        _maxAgeSecs = maxAgeSecs;
    }

    public void Register(string item)
    {
        _lock.WaitOne();

        DateTimeOffset ts = DateTimeOffset.Now;

        if (!_dict.Keys.Contains(item))
        {
            // A tag removed as departed comes back here as a fresh entry, so it can be reported as
            // arrived again.
            _dict[item] = new Registration();
        }

        _dict[item].LastSeen = ts;
        _lastRegister = ts;


        // Only the first registration sets this, which starts the grace period that Audit checks.
        if (_lastInitialise == null)
        {
            _lastInitialise = ts;
        }

        _lock.ReleaseMutex();
    }

    public (List<string> Arrived, List<string> Departed) Audit()
    {
        _lock.WaitOne();

        DateTimeOffset nowTs = DateTimeOffset.Now;
        List<string> newList = new List<string>();
        List<string> departedList = new List<string>();

        _lastAudit = nowTs;
        if (_lastInitialise == null || nowTs < _lastInitialise.Value.AddSeconds(_initialGracePeriodSecs))
        {
            // we've just started the aging list, so nothing already detected counts as an arrival
            foreach (var i in _dict.Values)
            {
                i.IsNew = false;
            }
        }
        else
        {
            // Worked example: with MaxAgeSeconds 30 and an audit at 12:00:40, a tag last seen at
            // 12:00:05 falls before the 12:00:10 cutoff and departs, while one seen at 12:00:15
            // stays.
            DateTimeOffset cutoff = DateTimeOffset.Now.AddSeconds(-_maxAgeSecs);

            // Collected before the flags are cleared below; a tag can land in both lists if it was
            // new but was last seen before the cutoff.
            newList = _dict.Where(i => i.Value.IsNew).Select(i => i.Key).ToList();
            foreach (var i in _dict.Values)
            {
                i.IsNew = false;
            }

            departedList = _dict.Where(i => i.Value.LastSeen < cutoff).Select(i => i.Key).ToList();

            // Remove old entries
            foreach (var k in departedList)
            {
                _dict.Remove(k);
            }
        }
        _lock.ReleaseMutex();
        return (newList, departedList);
    }

    public List<string> GetList()
    {
        // Taken under the mutex, so Register and Audit cannot change the dictionary while it is read.
        _lock.WaitOne();
        var list = _dict.Keys.ToList();
        _lock.ReleaseMutex();
        return list;
    }
}
