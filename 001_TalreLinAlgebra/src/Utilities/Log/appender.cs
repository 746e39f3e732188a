/*
 * Declares a log output target that takes one message string per call.
 */
namespace TalreLin.Algebra.Utilities.Log
{
    public interface Appender
    {
        void Log(string Message);
    }
}
