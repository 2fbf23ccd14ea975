/*
 * Declares an internal sealed exception whose constructors forward message and inner exception to
 * Exception.
 */
using System;

internal sealed class ProcessingException : Exception
{
  public ProcessingException()
  {
  }

  public ProcessingException(string message)
    : base(message)
  {
  }

  public ProcessingException(string message, Exception innerException)
    : base(message, innerException)
  {
  }
}
