/*
 * Exception type derived from ProcessingError whose three constructors forward their arguments
 * unchanged to the matching base constructors.
 */
using System;

internal sealed class ProcessingFailure : ProcessingError
{
    public ProcessingFailure() : base()
    {
    }

    public ProcessingFailure(string message) : base(message)
    {
    }

    public ProcessingFailure(string message, Exception innerException) : base(message, innerException)
    {
    }
}
