/*
 * Flag set selecting logging sinks; 3 enables both.
 */
namespace Valtatia.Api.Common.DataTypes;

[Flags]
public enum EnabledLoggingTypes
{
    ApplicationInsights = 1,
    File = 2,
}
