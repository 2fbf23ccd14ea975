using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using App.DragDrop;

/// <summary>
/// A rule model that FileRenamer runs: whether it is on, and the provider that makes its strategy.
/// </summary>
[JsonDerivedType(typeof(EnabledPolicy), "EnabledPolicy")]
internal interface SourceItem
{
    bool IsEnabled { get; }

    NamedProviderBase Provider { get; }
}

/// <summary>
/// The settings of a rule: the part of the path it works on, the range within that part, and
/// what replaces the range.
/// </summary>
internal interface IPolicy
{
    PathPart Parts { get; }

    PolicyEntry Start { get; }

    PolicyEntry Stop { get; }

    PolicyContext Context { get; }
}

internal abstract class NamedProviderBase
{
    [JsonIgnore]
    public Func<RenameStrategy> CreateStrategy => () => new RenameStrategy();
}

/// <summary>
/// A location within a part of the path, kept inside the part.
/// </summary>
[JsonDerivedType(typeof(BeginningLocation), "Beginning")]
[JsonDerivedType(typeof(EndLocation), "End")]
[JsonDerivedType(typeof(PositionLocation), "Position")]
internal abstract class PolicyEntry
{
    public abstract int IndexIn(int length);
}

internal sealed class BeginningLocation : PolicyEntry
{
    public override int IndexIn(int length) => 0;
}

internal sealed class EndLocation : PolicyEntry
{
    public override int IndexIn(int length) => length;
}

/// <summary>
/// A position counted from the left, or from the right when IsFromTheRight is set.
/// </summary>
internal sealed class PositionLocation : PolicyEntry
{
    public int? Position { get; set; }

    public bool IsFromTheRight { get; set; }

    public override int IndexIn(int length)
    {
        int index = IsFromTheRight ? length - (Position ?? 0) : Position ?? 0;
        return Math.Clamp(index, 0, length);
    }
}

/// <summary>
/// The value a rule puts in place of its range.
/// </summary>
[JsonDerivedType(typeof(TextType), "Text")]
[JsonDerivedType(typeof(SequenceType), "Sequence")]
internal abstract class PolicyContext
{
    public abstract string ValueFor(RenameProgress progress);
}

internal sealed class TextType : PolicyContext
{
    public string? Text { get; set; }

    public override string ValueFor(RenameProgress progress) => Text ?? string.Empty;
}

/// <summary>
/// StartAt + n x StepBy, n being the file's index, or its index in its folder when PerFolder,
/// padded with zeros to Padding digits.
/// </summary>
internal sealed class SequenceType : PolicyContext
{
    public int? StartAt { get; set; }

    public int? StepBy { get; set; }

    public int? Padding { get; set; }

    public bool PerFolder { get; set; }

    public override string ValueFor(RenameProgress progress)
    {
        int n = PerFolder ? progress.DirectoryIndex : progress.Index;
        int value = (StartAt ?? 0) + n * (StepBy ?? 1);
        return value.ToString("D" + Math.Max(Padding ?? 0, 0), CultureInfo.InvariantCulture);
    }
}

/// <summary>
/// The rule: cuts the item's part out of the name, replaces the range from its start to its stop
/// location with its value, and puts the part back. A stop before the start removes nothing.
/// </summary>
internal sealed class RenameStrategy
{
    public Task<string> ApplyAsync(SourceItem item, string name, RenameProgress progress, CancellationToken cancellationToken, PauseToken pauseToken)
    {
        IPolicy policy = (IPolicy)item;
        string value = policy.Context.ValueFor(progress);
        string Replace(string part)
        {
            int start = policy.Start.IndexIn(part.Length);
            int stop = Math.Max(start, policy.Stop.IndexIn(part.Length));
            return part.Substring(0, start) + value + part.Substring(stop);
        }
        string directory = Path.GetDirectoryName(name) ?? string.Empty;
        string stem = Path.GetFileNameWithoutExtension(name);
        string extension = Path.GetExtension(name).TrimStart('.');
        string file = Join(stem, extension);
        string result = policy.Parts switch
        {
            PathPart.Name => Path.Combine(directory, Join(Replace(stem), extension)),
            PathPart.Extension => Path.Combine(directory, Join(stem, Replace(extension))),
            PathPart.NameAndExtension => Path.Combine(directory, Replace(file)),
            PathPart.Directory => Path.Combine(Replace(directory), file),
            PathPart.DirectoryAndName => Join(Replace(Path.Combine(directory, stem)), extension),
            _ => Replace(name)
        };
        return Task.FromResult(result);
    }

    private static string Join(string stem, string extension)
    {
        return extension.Length > 0 ? stem + "." + extension : stem;
    }
}

/// <summary>
/// Gives the name a rule works from: the full, normalised path.
/// </summary>
internal sealed class NameResolver
{
    public Task<string> ResolveAsync(string name, NamedProviderBase provider)
    {
        return Task.FromResult(Path.GetFullPath(name));
    }
}

internal abstract class RenamerBase
{
    /// <summary>
    /// Merges a rule's output with the name held before the rule: an empty output keeps that name,
    /// and a relative one is taken against its folder.
    /// </summary>
    protected string ComposeName(string previousName, string result, NamedProviderBase provider)
    {
        if (string.IsNullOrEmpty(result))
            return previousName;
        return Path.Combine(Path.GetDirectoryName(previousName) ?? string.Empty, result);
    }
}
