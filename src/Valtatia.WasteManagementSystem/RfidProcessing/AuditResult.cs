/*
 * Outcome of an RFID audit: no change, a tag arriving, or departing.
 */
namespace Valtatia.WasteManagementSystem.RfidProcessing;

public enum AuditResult
{
	NoChange = 0,
	Arrived = 1,
	Departed = 2
}
