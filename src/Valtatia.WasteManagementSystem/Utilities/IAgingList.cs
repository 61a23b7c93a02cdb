/*
 * Contract for a list that tracks sightings of items and reports arrivals and departures.
 */
using System.Collections.Generic;

namespace Valtatia.WasteManagementSystem.Utilities;

public interface IAgingList
{
    public void SetMaxAgeSecs(int maxAgeSecs);

    public void Register(string item);
    public (List<string> Arrived, List<string> Departed) Audit();
    public List<string> GetList();
}
