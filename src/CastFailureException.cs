/*
 * An InvalidCastException subtype that only passes its message to the base.
 */
using System;

internal sealed class CastFailureException : InvalidCastException
{
    public CastFailureException(string message) : base(message)
    {
    }
}
