/*
 * Forklift operators as id and username pairs. Username starts empty rather than null.
 */
namespace Valtatia.WasteManagementSystem.Contracts.v1.Response;

public class GetForkliftOperatorResponse
{
    public int Id { get; set; }

    public string Username { get; set; } = string.Empty;
}

public class GetForkliftOperatorsResponse
{
    public GetForkliftOperatorResponse[] ForkliftOperators { get; set; }
}
