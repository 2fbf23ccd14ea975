/*
 * Carries an old name, a new name and a copy flag for an event; every value can only be set when
 * the object is initialised.
 */
using System;

internal sealed class UnchangedEventArgs : EventArgs
{
    private readonly string? _originalName;
    private readonly string? _newName;
    private readonly bool _retryingAfterNameCollision;

    public UnchangedEventArgs()
    {
    }

    public string? NewName
    {
        get => _newName;
        init => _newName = value;
    }

    public string? OldName
    {
        get => _originalName;
        init => _originalName = value;
    }

    public bool IsCopy { get; init; }
}
