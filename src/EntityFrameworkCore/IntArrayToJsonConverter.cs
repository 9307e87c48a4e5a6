/*
 * Lets EF Core store an int array in a text column as JSON, e.g. [1,2,3] becomes the text
 * "[1,2,3]" and reads back the same. A null array is written as "[]", and null or blank text reads
 * back as an empty array.
 */
using System.Text.Json;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace RenraTia.EntityFrameworkCore;

/// <summary>Serializes <see cref="int[]"/> as a JSON array string for text columns.</summary>
public sealed class IntArrayToJsonConverter : ValueConverter<int[], string>
{
    private static readonly JsonSerializerOptions SerializerOptions =
        new(JsonSerializerDefaults.General);

    public IntArrayToJsonConverter()
        : base(
            model => ToJson(model),
            provider => FromJson(provider),
            mappingHints: null)
    {
    }

    private static string ToJson(int[]? value)
    {
        return JsonSerializer.Serialize(value ?? [], SerializerOptions);
    }

    private static int[] FromJson(string? value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return [];
        }

        // Text holding the JSON literal null deserializes to null and is replaced by an empty
        // array; malformed JSON throws a JsonException.
        return JsonSerializer.Deserialize<int[]>(value, SerializerOptions) ?? [];
    }
}
