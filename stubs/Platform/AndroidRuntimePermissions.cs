// Stand-in for the Android runtime permissions plugin: a plain stand-in; the device answers with the host's setting.
using System.Collections.Generic;
using UnityEngine;

public static class AndroidRuntimePermissions
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }

    /// <summary>What the device answers to a check (and to a request unless Choice is set).</summary>
    public static Permission Answer = Permission.ShouldAsk;

    /// <summary>What the user picks when a request asks; it then becomes the answer. Unset, a request answers as a check does.</summary>
    public static Permission? Choice;

    /// <summary>The permissions requested so far, in order.</summary>
    public static readonly List<string> Requested = new List<string>();

    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Hook() => Host.OnReset(() =>
    {
        Answer = Permission.ShouldAsk;
        Choice = null;
        Requested.Clear();
    });

    public static Permission CheckPermission(string permission) => Answer;

    public static Permission RequestPermission(string permission)
    {
        Requested.Add(permission);
        Answer = Choice ?? Answer;
        return Answer;
    }
}
