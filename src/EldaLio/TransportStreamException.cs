/*
 * Exception type under ProcessingException whose three constructors pass any message and inner
 * exception straight to the base.
 */
using System;

namespace EldaLio;

internal class TransportStreamException : ProcessingException
{
    public TransportStreamException()
    {
    }

    public TransportStreamException(string message)
        : base(message)
    {
    }

    public TransportStreamException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
