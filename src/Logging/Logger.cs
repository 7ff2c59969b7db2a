/*
 * Writes each error message as one line to the standard error stream.
 */
namespace CyreLio.Logging;

internal static class Logger
{
    public static void Error(string message)
    {
        Console.Error.WriteLine(message);
    }
}
