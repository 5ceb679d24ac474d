/*
 * Tests CDebug by capturing what it writes to the console and comparing that text, including
 * whether a stack trace follows. CDebug's setting and monitors are shared static state, so each
 * test that changes them restores them in a finally block.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// CDebugは静的な状態を持つので、一つのクラスで順に実行する。
/// </summary>
public class CDebugTests
{
    /// <summary>
    /// Every frame line of a System.Diagnostics.StackTrace starts with this prefix, so finding it
    /// in the output shows that a trace was printed.
    /// </summary>
    const string Trace = "   at ";

    /// <summary>
    /// Restores the old writer even if the action throws, and drops carriage returns so the
    /// expected text can use \n on any platform.
    /// </summary>
    static string Capture( System.Action act )
    {
        TextWriter old = System.Console.Out;
        StringWriter w = new StringWriter();
        System.Console.SetOut( w );
        try
        {
            act();
        }
        finally
        {
            System.Console.SetOut( old );
        }
        return w.ToString().Replace( "\r", "" );
    }

    static CDebugLogs Sets( string name, bool enable, bool trace )
    {
        CDebugLogs s = new CDebugLogs();
        s.name = name;
        s.enable = enable;
        s.trace = trace;
        return s;
    }

    [Fact]
    public void LogReachesConsole()
    {
        string o = Capture( () =>
        {
            CDebug.Log( "plain" );
            CDebug.Log( "ctx", new Object() );
            CDebug.LogFormat( "{0}+{1}", 1, 2 );
        } );
        Assert.Contains( "plain\n", o );
        Assert.Contains( "ctx\n", o );
        Assert.Contains( "1+2\n", o );
    }

    [Fact]
    public void SysTagsAndFormatsOnlyWithArgs()
    {
        CDebugSetting setting = CDebug.GetSetting();
        Assert.Contains( Trace, Capture( () => CDebug.Sys( "up {0}", 5 ) ) );
        // With SystemTrace on, a trace follows the message; turning it off leaves exactly one line
        // to compare.
        setting.SystemTrace = false;
        try
        {
            Assert.Equal( "<color=#ffffffff>[SYS] up 5</color>\n", Capture( () => CDebug.Sys( "up {0}", 5 ) ) );
            // With no arguments the text is not formatted, so {0} stays literal; errors are red
            // where plain Sys is white.
            Assert.Equal( "<color=#ff0000ff>[SYS] {0} raw</color>\n", Capture( () => CDebug.SysError( "{0} raw" ) ) );
        }
        finally
        {
            setting.SystemTrace = true;
        }
    }

    [Fact]
    public void LogxTagsFormatsAndSwitchesOff()
    {
        CDebugLogset net = new CDebugLogset( "NET", "cyan", "<b>{0}</b> {1}" );
        // Default Logx tags with [LOG] in grey; only the start is checked because a trace follows.
        Assert.StartsWith( "<color=#808080ff>[LOG] n=3</color>\n", Capture( () => CDebug.Logx( "n={0}", 3 ) ) );
        // The set's format gets the message as {0} and the first argument as {1}, so recv and 7
        // give <b>recv</b> 7.
        Assert.StartsWith( "<color=cyan>[NET] <b>recv</b> 7</color>\n", Capture( () => CDebug.Logx( net, "recv", 7 ) ) );

        CDebugSetting setting = CDebug.GetSetting();
        setting.Sets = new CDebugLogs[]{ Sets( "NET", false, true ) };
        try
        {
            // A Sets entry with the same name and enable false silences the set entirely.
            Assert.Equal( "", Capture( () => CDebug.Logx( net, "recv", 7 ) ) );
        }
        finally
        {
            setting.Sets = new CDebugLogs[]{ };
        }
    }

    [Fact]
    public void LogsWithoutTraceRestoresStackTraceType()
    {
        CDebugLogset ai = new CDebugLogset( "AI" );
        ai.trace = false;
        string o = Capture( () =>
        {
            CDebug.Logs( ai, "think" );
            CDebug.Logs( ai, "ctx", new Object() );
            CDebug.LogsFormat( ai, "to={0}", "player" );
        } );
        Assert.Equal( "think\nctx\nto=player\n", o );
        // After logging without a trace, the Log stack trace type must be back at its ScriptOnly
        // default.
        Assert.Equal( StackTraceLogType.ScriptOnly, Application.GetStackTraceLogType( LogType.Log ) );
        ai.trace = true;
        Assert.Contains( Trace, Capture( () => CDebug.Logs( ai, "think" ) ) );
    }

    [Fact]
    public void MonitorAddsThenReplaces()
    {
        try
        {
            CDebug.Monitor( "hp", "{0}/{1}", 3, 10 );
            Assert.Equal( "3/10", CDebug.Monitors["hp"] );
            CDebug.Monitor( "hp", "dead" );
            Assert.Equal( "dead", CDebug.Monitors["hp"] );
        }
        finally
        {
            CDebug.Monitors.Remove( "hp" );
        }
    }

    [Fact]
    public void NullWarnsOnlyWhenEnabled()
    {
        CDebugSetting setting = CDebug.GetSetting();
        Assert.Equal( "", Capture( () => CDebug.Null( null ) ) );
        setting.NullEnabled = true;
        try
        {
            // Once enabled, passing null writes a line reading Null.
            Assert.StartsWith( "Null\n", Capture( () => CDebug.Null( null ) ) );
        }
        finally
        {
            setting.NullEnabled = false;
        }
    }

    [Fact]
    public void NameOfGivesMemberName()
    {
        int score = 0;
        Assert.Equal( "score", CDebug.NameOf( () => score ) );
    }

    [Fact]
    public void SettingLogsetTakesMatchingSets()
    {
        CDebugSetting setting = CDebug.GetSetting();
        Assert.Same( setting, CDebug.GetSetting() );

        CDebugLogset ui = new CDebugLogset( "UI", "red", "{0}!" );
        setting.Sets = new CDebugLogs[]{ Sets( "UI", false, false ) };
        try
        {
            CDebugLogset got = CDebug.GetSettingLogset( ui );
            // The result is a new logset: name, color and format come from the argument, enable
            // and trace from the matching Sets entry, and the argument is left unchanged.
            Assert.NotSame( ui, got );
            Assert.Equal( new object[]{ "UI", "red", "{0}!", false, false }, new object[]{ got.name, got.color, got.format, got.enable, got.trace } );
            Assert.True( ui.enable && ui.trace );
            Assert.True( setting.IsSets( "UI" ) );
            Assert.False( setting.IsSets( "NET" ) );
        }
        finally
        {
            setting.Sets = new CDebugLogs[]{ };
        }

        CDebugLogset none = CDebug.GetSettingLogset( null );
        // A null argument gives a logset with an empty name and with enable and trace both true.
        Assert.True( none.name == string.Empty && none.enable && none.trace );
    }
}
