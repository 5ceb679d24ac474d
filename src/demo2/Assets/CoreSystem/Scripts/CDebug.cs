/*
 * Wraps Unity's Debug logging with tagged, colored output that can drop stack traces, controlled
 * by a CDebugSetting asset that is loaded once and cached. Tagged entry points take or build a
 * CDebugLogset. Logx and Logs pass it through GetSettingLogset, which copies it and applies the
 * enable and trace flags of a same-named entry in the asset's Sets. Logx and the Sys methods then
 * go to CoreInternal for markup, while Logs and LogsFormat go straight to LogInternal or
 * LogFormatInternal. Tagged output appears only in debug builds, while Log and LogFormat always
 * pass through.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// CDebugの処理。
/// </summary>
public class CDebug
{
    public static void Log( object message )
    {
        Debug.Log( message );
    }

    public static void Log( object message, Object context )
    {
        Debug.Log( message, context );
    }

    public static void LogFormat( string format, params object[] args )
    {
        Debug.LogFormat( format, args );
    }

    /// <summary>
    /// When trace is false, the stack trace type for LogType.Log is switched to None around this
    /// one message and restored afterwards. That setting is global Application state, so the
    /// restore must follow the log call. If the type is already None, it is left untouched. When
    /// exec is false, nothing is logged.
    /// </summary>
    static void LogInternal( bool exec, bool trace, object message )
    {
        if( exec )
        {
            if( trace )
            {
                Debug.Log( message );
            }
            else
            {
                StackTraceLogType type = Application.GetStackTraceLogType( LogType.Log );
                if( type != StackTraceLogType.None )
                {
                    Application.SetStackTraceLogType( LogType.Log, StackTraceLogType.None );
                }
                Debug.Log( message );
                if( type != StackTraceLogType.None )
                {
                    Application.SetStackTraceLogType( LogType.Log, type );
                }
            }
        }
    }

    /// <summary>
    /// Same as the overload above, but passes a context object to Debug.Log.
    /// </summary>
    static void LogInternal( bool exec, bool trace, object message, Object context )
    {
        if( exec )
        {
            if( trace )
            {
                Debug.Log( message, context );
            }
            else
            {
                StackTraceLogType type = Application.GetStackTraceLogType( LogType.Log );
                if( type != StackTraceLogType.None )
                {
                    Application.SetStackTraceLogType( LogType.Log, StackTraceLogType.None );
                }
                Debug.Log( message, context );
                if( type != StackTraceLogType.None )
                {
                    Application.SetStackTraceLogType( LogType.Log, type );
                }
            }
        }
    }

    /// <summary>
    /// Format variant of LogInternal, with the same temporary stack-trace switch.
    /// </summary>
    static void LogFormatInternal( bool exec, bool trace, string format, params object[] args )
    {
        if( exec )
        {
            if( trace )
            {
                Debug.LogFormat( format, args );
            }
            else
            {
                StackTraceLogType type = Application.GetStackTraceLogType( LogType.Log );
                if( type != StackTraceLogType.None )
                {
                    Application.SetStackTraceLogType( LogType.Log, StackTraceLogType.None );
                }
                Debug.LogFormat( format, args );
                if( type != StackTraceLogType.None )
                {
                    Application.SetStackTraceLogType( LogType.Log, type );
                }
            }
        }
    }

    /// <summary>
    /// Builds the markup from the logset's name and color. For example, name "SYS", empty cls,
    /// message "boot" and color "#ffffffff" give "&lt;color=#ffffffff&gt;[SYS] boot&lt;/color&gt;".
    /// An empty name or cls adds no bracket or dot. The debug-build and enable checks happen here,
    /// so LogInternal is called with exec true.
    /// </summary>
    static void CoreInternal( CDebugLogset logset, string cls, object message )
    {
        if( Debug.isDebugBuild && logset.enable )
        {
            string tag = string.Empty;
            if( !string.IsNullOrEmpty( logset.name ) )
            {
                tag = string.Format( "[{0}] ", logset.name);
            }

            string prefix = string.Empty;
            if( !string.IsNullOrEmpty( cls ) )
            {
                prefix = string.Format( "{0}.", cls );
            }

            string msg = string.Format("<color={3}>{0}{1}{2}</color>", tag, prefix, message, logset.color );
            LogInternal( true, logset.trace, msg );
        }
    }

    /// <summary>
    /// Holds the latest message for each name. A later Monitor call with the same name overwrites
    /// it, and nothing in this class removes entries.
    /// </summary>
    public static Dictionary<string, string> Monitors = new Dictionary<string, string>();

    public static void Monitor( string name, string format, params object[] args )
    {
        CDebugSetting setting = CDebug.GetSetting();

        if( Debug.isDebugBuild )
        {
            string msg = format;
            // With no args the format string is stored as is, so braces in it are not parsed and
            // cannot throw a FormatException.
            if( args.Length > 0 )
            {
                msg = string.Format( format, args );
            }
            if( Monitors.ContainsKey( name ) )
            {
                Monitors[name] = msg;
            }
            else
            {
                Monitors.Add( name, msg );
            }
        }
    }

    /// <summary>
    /// The white SYS tag is built here rather than taken from GetSettingLogset, so a Sets entry
    /// named "SYS" has no effect. The message is always enabled, and only the trace flag comes from
    /// SystemTrace.
    /// </summary>
    public static void Sys( string format, params object[] args )
    {
        CDebugSetting setting = CDebug.GetSetting();

        CDebugLogset tag = new CDebugLogset("SYS", "#ffffffff");
        tag.trace = setting.SystemTrace;

        string msg = format;
        if( args.Length > 0 )
        {
            msg = string.Format( format, args );
        }
        CoreInternal( tag, string.Empty, msg );
    }

    /// <summary>
    /// Same as Sys but colored red. It still logs at Debug.Log level.
    /// </summary>
    public static void SysError( string format, params object[] args )
    {
        CDebugSetting setting = CDebug.GetSetting();

        CDebugLogset tag = new CDebugLogset("SYS", "#ff0000ff");
        tag.trace = setting.SystemTrace;

        string msg = format;
        if( args.Length > 0 )
        {
            msg = string.Format( format, args );
        }
        CoreInternal( tag, string.Empty, msg );
    }

    /// <summary>
    /// Uses a gray "LOG" tag with no format wrapper.
    /// </summary>
    public static void Logx( string format, params object[] args )
    {
        CDebugLogset tag = new CDebugLogset( "LOG", "#808080ff" );
        Logx( tag, format, args );
    }

    /// <summary>
    /// A non-empty tag.format acts as an outer template: its {0} receives the caller's format
    /// string and {1} onward receive the args. For example, tag.format "{0}: {1}" with format "hp"
    /// and args [5] gives "hp: 5". The wrapper applies only when args is non-empty.
    /// </summary>
    public static void Logx( CDebugLogset tag, string format, params object[] args )
    {
        // Works on a copy, so the asset's flags never change the caller's tag instance. A null tag
        // becomes a default, unnamed white logset.
        tag = CDebug.GetSettingLogset( tag );

        string msg = format;
        if( args.Length > 0 )
        {
            if( !string.IsNullOrEmpty( tag.format ) )
            {
                object[] arg = new object[args.Length+1];
                arg[0] = format;
                args.CopyTo( arg, 1 );
                msg = string.Format( tag.format, arg );
            }
            else
            {
                msg = string.Format( format, args );
            }
        }
        CoreInternal( tag, string.Empty, msg );
    }

    /// <summary>
    /// Unlike Logx, adds no tag, prefix or color markup. Output is gated only by debug build and
    /// the tag's enable flag.
    /// </summary>
    public static void Logs( CDebugLogset tag, object message )
    {
        tag = CDebug.GetSettingLogset( tag );
        LogInternal( Debug.isDebugBuild && tag.enable, tag.trace, message );
    }

    public static void Logs( CDebugLogset tag, object message, Object context )
    {
        tag = CDebug.GetSettingLogset( tag );
        LogInternal( Debug.isDebugBuild && tag.enable, tag.trace, message, context );
    }

    public static void LogsFormat( CDebugLogset tag, string format, params object[] args )
    {
        tag = CDebug.GetSettingLogset( tag );
        LogFormatInternal( Debug.isDebugBuild && tag.enable, tag.trace, format, args );
    }

    /// <summary>
    /// Logs as a warning when NullEnabled is set. This is not gated on Debug.isDebugBuild.
    /// </summary>
    public static void Null( object obj )
    {
        CDebugSetting setting = CDebug.GetSetting();
        if( setting.NullEnabled )
        {
            Debug.LogWarning( obj );
        }
    }

    /// <summary>
    /// The lambda body must be a member access; for example, () =&gt; obj.count returns "count".
    /// Any other body makes the cast throw InvalidCastException.
    /// </summary>
    public static string NameOf<T>(System.Linq.Expressions.Expression<System.Func<T>> e)
    {
        return ((System.Linq.Expressions.MemberExpression)e.Body).Member.Name;
    }

    private static CDebugSetting _setting = null;
    /// <summary>
    /// Loads the asset from a Resources path stored under a PlayerPrefs key, defaulting to
    /// "CDebugSetting". If no asset is found, an in-memory instance with field defaults is used.
    /// The result is cached, so later changes to the key are not picked up.
    /// </summary>
    public static CDebugSetting GetSetting()
    {
        if( _setting == null )
        {
            string path = PlayerPrefs.GetString( "CoreSystem_CDebugSetting_File", "CDebugSetting" );
            var res = Resources.Load<CDebugSetting>( path );
            if( res != null )
            {
                _setting = res;
            }
            else
            {
                _setting = ScriptableObject.CreateInstance<CDebugSetting>();
            }
        }
        return _setting;
    }

    /// <summary>
    /// Always returns a new instance, so callers may change it freely.
    /// </summary>
    public static CDebugLogset GetSettingLogset( CDebugLogset tag )
    {
        CDebugLogset settag;
        if( tag != null )
        {
            settag  = new CDebugLogset( tag );
            var setting = CDebug.GetSetting();
            setting.SetSets( settag );
        }
        else
        {
            settag = new CDebugLogset();
        }

        return settag;
    }
}

/// <summary>
/// Per-name flags that are serialized into the setting asset's Sets array.
/// </summary>
[System.Serializable]
public class CDebugLogs
{
    public string name = string.Empty;
    public bool enable = true;
    public bool trace = true;

    public CDebugLogs()
    {
        name = string.Empty;
        enable = true;
        trace = true;
    }
}

/// <summary>
/// Adds color, which is placed in the &lt;color=...&gt; markup, and format, which Logx uses as an
/// outer template.
/// </summary>
public class CDebugLogset : CDebugLogs
{
    public string color = "white";
    public string format = string.Empty;

    public CDebugLogset()
    {
        name = string.Empty;
        enable = true;
        trace = true;
        color = "white";
        format = string.Empty;
    }

    public CDebugLogset( string nm )
    {
        name = nm;
        enable = true;
        trace = true;
        color = "white";
        format = string.Empty;
    }

    public CDebugLogset( string nm, string co )
    {
        name = nm;
        enable = true;
        trace = true;
        color = co;
        format = string.Empty;
    }

    public CDebugLogset( string nm, string co, string fm )
    {
        name = nm;
        enable = true;
        trace = true;
        color = co;
        format = fm;
    }

    /// <summary>
    /// Field-by-field copy; d must not be null.
    /// </summary>
    public CDebugLogset( CDebugLogset d )
    {
        name = d.name;
        enable = d.enable;
        trace = d.trace;
        color = d.color;
        format = d.format;
    }
}

public class CDebugSetting : ScriptableObject
{
    public bool DebugMenu = false;
    public bool NullEnabled = false;
    public bool SystemTrace = true;

    public CDebugLogs[] Sets = new CDebugLogs[]{

    };

    /// <summary>
    /// Returns the first entry whose name matches exactly, or null if none does. With duplicate
    /// names, the earliest one wins.
    /// </summary>
    public CDebugLogs GetSets(string tag)
    {
        return System.Array.Find( Sets, set => set.name == tag );
    }

    /// <summary>
    /// Only enable and trace are overridden; the tag's color and format are kept. Without a
    /// matching entry, the tag is unchanged.
    /// </summary>
    public void SetSets( CDebugLogset tag )
    {
        CDebugLogs set = GetSets(tag.name);
        if( set != null )
        {
            tag.enable = set.enable;
            tag.trace = set.trace;
        }
    }

    public bool IsSets(string tag)
    {
        return GetSets(tag) != null;
    }

}
