namespace Valtatia.WasteManagementSystem.RfidProcessing;

public interface IAgingList
{

	/// <summary>
	/// Set the number of seconds before when the last reading may have occurred.
	/// </summary>
	/// <param name="maxAgeSecs">the maximum age</param>
	void SetMaxAgeSecs(int maxAgeSecs);

	/// <summary>
	/// Register the fact that we got a recent RFID read from some antenna.
	/// </summary>
	/// <param name="rfid">the RFID string</param>
	void Register(string rfid, RfidType type, float reading);

	/// <summary>
	/// Automatically purges all tags that are too old from the list.
	/// Looks at the entire list of RFIDs seen since the last purge and tells
	/// you which have arrived (bin rison) or departed (bin dropped).
	/// </summary>
	/// <returns>tuple of lists of rfids , new and then missing</returns>
	(List<string>, List<string>) Audit();

	/// <summary>
	/// Return the current list of tags.
	/// </summary>
	/// <returns>list of current tags</returns>
	List<string> GetList();

	/// <summary>
	/// For debugging/visualization, return a lists of reads from a tag
	/// in the order they were seen.
	/// </summary>
	Dictionary<string, RfidTagReadings> GetReadingsDebug();
}
