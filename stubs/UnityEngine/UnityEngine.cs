// Stand-in for Unity's UnityEngine: only the members that CDebug calls, so that it builds and runs outside the engine.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum LogType
    {
        Warning,
        Log
    }

    public enum StackTraceLogType
    {
        None,
        ScriptOnly
    }

    public class Object
    {
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T();
        }
    }

    /// <summary>
    /// コンソールの代わりに標準出力へ書く。
    /// </summary>
    public static class Debug
    {
        public static bool isDebugBuild
        {
            get { return true; }
        }

        public static void Log( object message )
        {
            Write( LogType.Log, message );
        }

        public static void Log( object message, Object context )
        {
            // Ignores context, which Unity uses to link the console entry to that object.
            Write( LogType.Log, message );
        }

        public static void LogFormat( string format, params object[] args )
        {
            Write( LogType.Log, string.Format( format, args ) );
        }

        public static void LogWarning( object message )
        {
            Write( LogType.Warning, message );
        }

        static void Write( LogType type, object message )
        {
            System.Console.WriteLine( message ?? "Null" );
            if( Application.GetStackTraceLogType( type ) != StackTraceLogType.None )
            {
                System.Console.Write( new System.Diagnostics.StackTrace( 2, true ) );
            }
        }
    }

    public static class Application
    {
        static Dictionary<LogType, StackTraceLogType> traces = new Dictionary<LogType, StackTraceLogType>();

        public static StackTraceLogType GetStackTraceLogType( LogType logType )
        {
            StackTraceLogType type;
            return traces.TryGetValue( logType, out type ) ? type : StackTraceLogType.ScriptOnly;
        }

        public static void SetStackTraceLogType( LogType logType, StackTraceLogType stackTraceType )
        {
            traces[logType] = stackTraceType;
        }
    }

    /// <summary>
    /// 保存された設定はない。
    /// </summary>
    public static class PlayerPrefs
    {
        public static string GetString( string key, string defaultValue )
        {
            // Always the default, unlike Unity, which returns a stored value for an existing key.
            return defaultValue;
        }
    }

    /// <summary>
    /// アセットはない。
    /// </summary>
    public static class Resources
    {
        public static T Load<T>( string path ) where T : Object
        {
            // Always null, unlike Unity, which loads an existing asset at the path.
            return null;
        }
    }
}
