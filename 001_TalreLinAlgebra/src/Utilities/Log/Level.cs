/*
 * Lists log severities from Debug up to Error, followed by None, with values increasing in that
 * order.
 */
namespace TalreLin.Algebra.Utilities.Log
{
    public enum Level
    {
        Debug,
        Info,
        Warning,
        Error,
        None
    }
}
