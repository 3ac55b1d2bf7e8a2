using UnityEngine;

/// <summary>
/// The project's log: the same three calls as the engine's, each message ("#Tag# text") written
/// onto the engine's log.
/// </summary>
public static class Debug
{
    public static void Log(object message)
    {
        Engine.Log(LogType.Log, message?.ToString());
    }

    public static void LogWarning(object message)
    {
        Engine.Log(LogType.Warning, message?.ToString());
    }

    public static void LogError(object message)
    {
        Engine.Log(LogType.Error, message?.ToString());
    }
}
