/*
 * Two-valued result for whether an item's signal is currently detected.
 */
namespace Valtatia.WasteManagementSystem.RfidProcessing;

public enum ItemState { Present, Absent}
