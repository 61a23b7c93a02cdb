/*
 * Request body for a new bin colour: a name plus the background and foreground strings used for
 * display.
 */
namespace Valtatia.WasteManagementSystem.Contracts.v1.Request;

public class CreateBinColourRequest
{
    public string Name { get; set; }

    public string UIBackground { get; set; }

    public string UIForeground { get; set; }
}
