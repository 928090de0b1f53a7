using System.IO;
using UnityEngine;

namespace Zalrarix
{
	public class Filef
	{
		// The bytes of a file under the streaming assets folder, or null when there is no such file
		public static byte[] LoadFileFromStreamingAssetsAsBytes(string localPath)
		{
			string path = Path.Combine(Application.streamingAssetsPath, localPath);
			return File.Exists(path) ? File.ReadAllBytes(path) : null;
		}
		
		// The url that a web request loads a file under the streaming assets folder from; bEscapeURL escapes the characters a url may not hold, such as spaces
		public static string GetStreamingAssetsUrlAsWWW(string localPath, bool bEscapeURL)
		{
			string path = Path.Combine(Application.streamingAssetsPath, localPath);
			return bEscapeURL ? new System.Uri(path).AbsoluteUri : "file://" + path;
		}
		
		// The path of a file in the writable data folder, where downloaded data is kept; bAsWWW gives it as the url a web request loads it from
		public static string GetDataUrl(string localPath, bool bAsWWW)
		{
			string path = Path.Combine(Application.persistentDataPath, localPath);
			return bAsWWW ? "file://" + path : path;
		}
	}
}
