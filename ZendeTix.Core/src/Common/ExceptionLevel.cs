namespace ZendeTix.Core.Common
{
    /// <summary>
    /// Ordered by severity: Info is 0 and Fatal is 3, so levels compare numerically.
    /// </summary>
    public enum ExceptionLevel { Info, Warning, Error, Fatal }
}
