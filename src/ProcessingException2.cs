using System;

internal sealed class ProcessingException2 : Exception
{
  public ProcessingException2()
  {
  }

  public ProcessingException2(string message)
    : base(message)
  {
  }

  /// <summary>
  /// Keeps the underlying failure reachable through InnerException when wrapping it.
  /// </summary>
  public ProcessingException2(string message, Exception innerException)
    : base(message, innerException)
  {
  }
}
