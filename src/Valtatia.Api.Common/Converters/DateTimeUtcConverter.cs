/*
 * Normalizes every DateTime to UTC both when reading JSON and when writing it.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Valtatia.Api.Common.Converters;

public class DateTimeUtcConverter : JsonConverter<DateTime>
{
    public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // ToUniversalTime treats an Unspecified-kind value as local time and shifts it by the
        // server's offset.
        return reader.GetDateTime().ToUniversalTime();
    }

    public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
    {
        writer.WriteStringValue(value.ToUniversalTime());
    }
}
