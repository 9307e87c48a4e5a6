// Reduces a caller's sort string to the items that name properties of the row type.
namespace RenraTia.Platform.Sorting;

public static class ListSorting
{
    public static string? Resolve(Type type, string sorting)
    {
        var kept = sorting.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Where(item =>
        {
            var parts = item.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // An item with more than two words, or whose second word is not asc or desc in any
            // case, is dropped.
            if (parts.Length > 2 || parts.Length == 2 && parts[1].ToLowerInvariant() is not ("asc" or "desc"))
            {
                return false;
            }

            Type? current = type;
            // Walks a dotted path such as Owner.Name, ignoring case; a single unknown segment
            // makes current null.
            foreach (var name in parts[0].Split('.'))
            {
                current = current?.GetProperties().FirstOrDefault(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase))?.PropertyType;
            }

            return current != null;
        }).ToList();
        // Kept items keep the caller's text and are joined by ", "; the result is null when
        // nothing survives.
        return kept.Count > 0 ? string.Join(", ", kept) : null;
    }
}
