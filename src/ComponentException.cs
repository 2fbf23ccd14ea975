/*
 * Exception type deriving from AppException whose three constructors pass message and inner
 * exception straight to the base.
 */
using System;

internal sealed class ComponentException : AppException
{
    public ComponentException()
    {
    }

    public ComponentException(string message) : base(message)
    {
    }

    public ComponentException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
