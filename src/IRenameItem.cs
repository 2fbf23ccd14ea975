/// <summary>
/// A rule as the rules list shows it, and its model.
/// </summary>
internal interface IRenameItem
{
    string? Title { get; set; }

    bool IsEnabled { get; set; }

    bool IsExpanded { get; set; }

    SourceItem ToModel();

    void LoadModel(SourceItem item);
}
