// Publishing a slice of the textbook catalogue into tenant databases.
using RenraTia.TextbookInfo;

namespace RenraTia.MultiTenancy;

/// <summary>
/// TakeSnapshotAsync depends only on the scope, not on a tenant, so one snapshot can be handed to
/// SyncAsync for each tenant in turn.
/// </summary>
public interface ITenantContentSynchronizer
{
    Task<ContentSnapshot> TakeSnapshotAsync(ContentPublishScopeType scopeType, string scopeValue, CancellationToken cancellationToken = default);

    Task<ContentSyncResult> SyncAsync(Guid tenantId, ContentSnapshot snapshot, CancellationToken cancellationToken = default);
}

public enum ContentPublishScopeType
{
    /// <summary>
    /// Full ignores ScopeValue; Subject and Textbook read it as a list of ids.
    /// </summary>
    Full,
    Subject,
    Textbook
}

public class ContentSnapshot
{
    public ContentPublishScopeType ScopeType { get; set; }
    public string ScopeValue { get; set; }
    /// <summary>
    /// Expand sets neither TakenAt nor ContentVersion, so both keep their defaults until a caller
    /// fills them.
    /// </summary>
    public DateTime TakenAt { get; set; }
    public List<PublishingHouse> PublishingHouses { get; set; } = [];
    public List<Subject> Subjects { get; set; } = [];
    public List<Textbook> Textbooks { get; set; } = [];
    public List<Volume> Volumes { get; set; } = [];
    public List<Unit> Units { get; set; } = [];
    public int[] TextbookIds { get; set; } = [];
    public int[] SubjectIds { get; set; } = [];
    public string ContentVersion { get; set; }
}

public class ContentSyncResult
{
    public bool Success { get; set; }
    public string? ContentVersion { get; set; }
    public int SyncedTextbookCount { get; set; }
    public long DurationMs { get; set; }
    public string? ErrorStep { get; set; }
    public string? ErrorMessage { get; set; }
}

public static class ContentPublishScopeExpander
{
    // Full keeps everything. Subject and Textbook take comma-separated ids in scopeValue and keep
    // the textbooks chosen by them, their volumes and units, and the subjects and publishing
    // houses these rows refer to.
    public static ContentSnapshot Expand(ContentPublishScopeType scopeType, string scopeValue, List<PublishingHouse> houses, List<Subject> subjects, List<Textbook> textbooks, List<Volume> volumes, List<Unit> units)
    {
        var full = scopeType == ContentPublishScopeType.Full;
        // Empty items are dropped and spaces trimmed, so "3, 5,,7" yields {3, 5, 7}; int.Parse
        // throws on any item that is not a whole number.
        HashSet<int> ids = full ? [] : scopeValue.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(int.Parse).ToHashSet();
        // Subject scope matches on SubjectId and Textbook scope on Id: with scopeValue "2",
        // Subject keeps every textbook of subject 2, while Textbook keeps only textbook 2.
        var chosen = textbooks.Where(t => full || ids.Contains(scopeType == ContentPublishScopeType.Subject ? t.SubjectId : t.Id)).ToList();
        var textbookIds = chosen.Select(t => t.Id).ToArray();
        // Volumes and units are kept only when their textbook was chosen, even under Full, so rows
        // naming a textbook absent from the list are left out.
        var chosenVolumes = volumes.Where(v => textbookIds.Contains(v.TextbookId)).ToList();
        var chosenUnits = units.Where(u => textbookIds.Contains(u.TextbookId)).ToList();
        // Subjects reached through volumes and units count too, so a subject used only by a volume
        // still ends up in the snapshot; a null volume SubjectId matches no subject.
        var subjectIds = chosen.Select(t => (int?)t.SubjectId).Concat(chosenVolumes.Select(v => v.SubjectId)).Concat(chosenUnits.Select(u => (int?)u.SubjectId)).ToHashSet();
        // Publishing houses are taken only from the chosen textbooks.
        var houseIds = chosen.Select(t => t.PublishingHouseId).ToHashSet();
        var chosenSubjects = subjects.Where(s => full || subjectIds.Contains(s.Id)).ToList();
        return new ContentSnapshot
        {
            ScopeType = scopeType,
            ScopeValue = scopeValue,
            PublishingHouses = houses.Where(h => full || houseIds.Contains(h.Id)).ToList(),
            Subjects = chosenSubjects,
            Textbooks = chosen,
            Volumes = chosenVolumes,
            Units = chosenUnits,
            TextbookIds = textbookIds,
            SubjectIds = chosenSubjects.Select(s => s.Id).ToArray()
        };
    }
}
