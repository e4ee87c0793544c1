/*
 * Adjust log levels from Verbose at 1 up to Suppress at 7, in order of rising severity.
 */
namespace com.adjust.sdk
{
    public enum AdjustLogLevel
    {
        Verbose = 1,
        Debug,
        Info,
        Warn,
        Error,
        Assert,
        Suppress
    }
}
