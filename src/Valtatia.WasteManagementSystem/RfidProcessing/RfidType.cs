/*
 * Categorises an RFID reading as coming from a forklift or a waste bin.
 */
namespace Valtatia.WasteManagementSystem.RfidProcessing;

public enum RfidType
{
	Forklift = 0,
	WasteBin = 1
}
