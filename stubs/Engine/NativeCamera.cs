// Stand-in of the NativeCamera plug-in's permission calls, written for this project: the setting
// ENGINE_CAMERA_PERMISSION (Granted, Denied or ShouldAsk; Granted when unset) is the user's answer
// so far; asking grants it unless it is Denied.
using System;

public static partial class NativeCamera
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }

    public static Permission CheckPermission()
    {
        string set = Environment.GetEnvironmentVariable("ENGINE_CAMERA_PERMISSION");
        return string.IsNullOrEmpty(set) ? Permission.Granted : (Permission)Enum.Parse(typeof(Permission), set, true);
    }
    public static Permission RequestPermission() { return CheckPermission() == Permission.Denied ? Permission.Denied : Permission.Granted; }
    /// <summary>There is no settings app on this machine.</summary>
    public static bool CanOpenSettings() { return false; }
    public static void OpenSettings() { }
}
