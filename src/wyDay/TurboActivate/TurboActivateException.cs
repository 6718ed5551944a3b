/*
 * Exception type that the licensing code above catches for TurboActivate failures.
 */
namespace wyDay.TurboActivate
{
  using System;

  public class TurboActivateException : Exception
  {
    public TurboActivateException(string message) : base(message) { }
  }
}
