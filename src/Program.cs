/*
 * Holds a parsed path and optional rename options, built either from a Session of one or two
 * arguments or directly from already-parsed values.
 */
using System;

internal sealed class ArgumentBinding : SessionWrapperBase
{
    private readonly ValueSource Path;

    private readonly ValueFormatter RenameOptions;

    private ArgumentBinding(Session args)
    {
        if (args == null)
        {
            throw new ArgumentNullException("args");
        }

        // Counts outside 1 to 2 are rejected, so args[0] always exists below.
        if (args.GetCount() < 1 || args.GetCount() > 2)
        {
            throw new ArgumentException("Incorrect number of arguments. Expected 1 or 2, got " + args.GetCount(), "args");
        }

        this.Path = ValueSource.Parse(args[0].GetValue());

        // With a single argument RenameOptions stays null, matching the one-parameter public
        // constructor.
        if (args.GetCount() > 1)
        {
            this.RenameOptions = ValueFormatter.Parse(args[1].GetValue());
        }
    }

    public ArgumentBinding(ValueSource path) : this(path, null)
    {
    }

    public ArgumentBinding(ValueSource path, ValueFormatter options)
    {
        if (path == null)
        {
            throw new ArgumentNullException("path");
        }

        this.Path = path;
        this.RenameOptions = options;
    }
}
