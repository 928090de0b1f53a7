// Stand-in of the UniWebView plug-in's safe-browsing view, written for this project: only the type
// and the event that tells its page was closed (links open through Application.OpenURL instead).
public partial class UniWebViewSafeBrowsing
{
    public delegate void OnSafeBrowsingFinishedDelegate(UniWebViewSafeBrowsing browser);
    public event OnSafeBrowsingFinishedDelegate OnSafeBrowsingFinished;
}
