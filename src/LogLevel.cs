/*
 * Five logging severity levels, declared in order from Debug to Crazy.
 */
namespace ZenlaLor
{
    public enum LogLevel
    {
        Debug,
        Info,
        Warn,
        Error,
        Crazy
    }
}
