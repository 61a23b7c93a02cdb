/*
 * Two states a tracked RFID tag moves between: present or absent.
 */
namespace Valtatia.WasteManagementSystem.RfidProcessing;

public enum TagState
{
	Present = 0,
	Absent = 1
}
