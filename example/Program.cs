/*
 * Calls CDebug the way a game script would: system lines, tagged and formatted logs, a log set
 * switched off by name through the shared setting, monitor values read back, a null check turned
 * on by a flag, and a member's name taken from a lambda.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ゲームのスクリプトとしてCDebugを呼ぶ例。
/// </summary>
public class Program
{
    static int score = 120;

    public static void Main()
    {
        CDebug.Sys( "起動 {0}", "demo2" );
        CDebug.SysError( "セーブデータがない" );

        CDebug.Logx( "score={0}", score );
        CDebugLogset net = new CDebugLogset( "NET", "cyan", "<b>{0}</b> {1}" );
        CDebug.Logx( net, "recv", 64 );

        CDebugLogset ai = new CDebugLogset( "AI" );
        ai.trace = false;
        CDebug.Logs( ai, "think" );
        CDebug.LogsFormat( ai, "target={0}", "player" );

        CDebugLogs off = new CDebugLogs();
        off.name = "NET";
        off.enable = false;
        // Because the NET entry is disabled, the next Logx through the net set prints nothing.
        CDebug.GetSetting().Sets = new CDebugLogs[]{ off };
        CDebug.Logx( net, "not shown", 0 );

        CDebug.Monitor( "hp", "{0}/{1}", 80, 100 );
        // The same key replaces the earlier value, so the loop prints hp = 75/100 once.
        CDebug.Monitor( "hp", "{0}/{1}", 75, 100 );
        foreach( KeyValuePair<string, string> m in CDebug.Monitors )
        {
            System.Console.WriteLine( "{0} = {1}", m.Key, m.Value );
        }

        CDebug.GetSetting().NullEnabled = true;
        CDebug.Null( null );

        CDebug.Log( CDebug.NameOf( () => score ) );
    }
}
