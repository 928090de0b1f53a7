// Stand-in of the NativeCamera plug-in's permission calls, written for this project: the machine's
// camera (WebCam.cs) needs no permission, so it is granted.
public static partial class NativeCamera
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }

    public static Permission CheckPermission() { return Permission.Granted; }
    public static Permission RequestPermission() { return Permission.Granted; }
    /// <summary>There is no settings app on this machine.</summary>
    public static bool CanOpenSettings() { return false; }
    public static void OpenSettings() { }
}
