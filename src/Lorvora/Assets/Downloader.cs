/*
 * Queues HTTP downloads and runs them one at a time on a hidden object that is created on demand
 * and kept across scene loads. GetAsset and SaveAsset build an AssetRequest and add it to the back
 * or front of the queue. A coroutine then takes requests from the front, fetches each into memory
 * or into a local file through one shared WebRequest helper, and calls the caller's callbacks.
 * When the queue is empty, the object destroys itself, and the next call creates a new one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Lorvora.Assets
{
	public class Downloader : MonoBehaviour
	{
		/// <summary>
		/// Set by GetInstance and cleared when the queue drains, so null means no downloader object
		/// exists right now.
		/// </summary>
		private static Downloader instance;

		private List<AssetRequest> assetRequests;
		/// <summary>
		/// True while AssetRequestLoop runs, so AddRequest never starts a second loop.
		/// </summary>
		private bool bIsDownloading;
		/// <summary>
		/// One helper is reused for every request, so its bytes and error fields describe only the
		/// latest request.
		/// </summary>
		private WebRequest webRequest;

		/// <summary>
		/// Leaves localURL empty, which sends the request to the in-memory fetch; on success the
		/// data arrives in request.bytes.
		/// </summary>
		public static void GetAsset(string downloadURL, AssetEvent callback, AssetDownloadProgressEvent downloadUpdate, AssetEvent failedCallback, bool nextInQueue = false, object customData = null)
		{
			AssetRequest request = new AssetRequest();
			request.downloadURL = downloadURL;
			request.receivedCallback = callback;
			request.failedCallback = failedCallback;
			request.customData = customData;
			request.downloadUpdate = downloadUpdate;
			GetInstance().AddRequest(request, nextInQueue);
		}
		
		/// <summary>
		/// Setting localURL sends the request to a file download; request.bytes stays null on
		/// success because the file path never fills it.
		/// </summary>
		public static void SaveAsset(string downloadURL, string localURL, AssetEvent callback, AssetDownloadProgressEvent downloadUpdate, AssetEvent failedCallback, bool nextInQueue = false, object customData = null)
		{
			AssetRequest request = new AssetRequest();
			request.downloadURL = downloadURL;
			request.savedCallback = callback;
			request.localURL = localURL;
			request.failedCallback = failedCallback;
			request.customData = customData;
			request.downloadUpdate = downloadUpdate;
			GetInstance().AddRequest(request, nextInQueue);
		}
		
		private static Downloader GetInstance()
		{
			if (instance == null)
			{
				GameObject newObj = new GameObject("Lorvora.Assets.Downloader");
				instance = newObj.AddComponent<Downloader>();
				// AddComponent runs Awake at once, so the queue exists before AddRequest uses it;
				// DontDestroyOnLoad keeps queued downloads alive across scene changes.
				DontDestroyOnLoad(newObj);
			}
			return instance;
		}
		
		void Awake()
		{
			assetRequests = new List<AssetRequest>();
			bIsDownloading = false;
			webRequest = new WebRequest();
		}

		void AddRequest(AssetRequest request, bool bPrioritize = false)
		{
			if (assetRequests.Count > 0)
			{
				// A prioritized request goes ahead of every waiting one, but not ahead of the one
				// in progress, because that one has already been removed from the list.
				if (bPrioritize)
					assetRequests.Insert(0, request);
				else
					assetRequests.Add(request);
			}
			else
			{
				assetRequests.Add(request);
			}
			
			if (!bIsDownloading)
			{
				StartCoroutine(AssetRequestLoop());
			}
		}
		
		IEnumerator AssetRequestLoop()
		{
			bIsDownloading = true;
			while (assetRequests.Count > 0)
			{
				AssetRequest request = assetRequests[0];
				// Removed before its download starts, so a prioritized request added during the
				// download comes next.
				assetRequests.RemoveAt(0);
				yield return DownloadAsset(request);
			}
			bIsDownloading = false;

			// Once the object is destroyed and instance is null, the next request builds a fresh
			// downloader through GetInstance.
			Destroy(instance.gameObject);
			instance = null;
		}
		
		IEnumerator DownloadAsset(AssetRequest request)
		{
			request.bIsDownloading = true;
			// SaveAsset is the only entry point that sets localURL, so this check picks the
			// matching fetch mode.
			if (request.localURL == string.Empty) {
				yield return webRequest.Get(request.downloadURL, request);
			} else {
				yield return webRequest.Download(request.downloadURL, request.localURL, request);
			}
			request.bIsDownloading = false;

			// Any non-empty error counts as failure; otherwise both success callbacks are tried,
			// though each entry point sets only one of them.
			if (webRequest.error != null && webRequest.error.Length > 0)
			{
				request.error = webRequest.error;
				if (request.failedCallback != null)
					request.failedCallback(request);
			}
			else
			{
				request.bytes = webRequest.bytes;
				if (request.receivedCallback != null)
					request.receivedCallback(request);
				
				if (request.savedCallback != null)
					request.savedCallback(request);
			}
			// Cleared so the shared helper does not keep a finished request's data.
			webRequest.bytes = null;
		}

		/** A single Asset Request structure */
		public class AssetRequest
		{
			public string downloadURL = string.Empty;
			public string localURL = string.Empty;
			public byte[] bytes = null;
			public AssetEvent receivedCallback = null;
			public AssetEvent savedCallback = null;
			public AssetEvent failedCallback = null;
			public AssetDownloadProgressEvent downloadUpdate = null;
			public string error = string.Empty;
			public bool bIsDownloading = false;
			public object customData = null;
		}

		/** Helper object for downloading assets */
		private class WebRequest
		{
			public byte[] bytes = null;
			public string error = null;
			/// <summary>
			/// Static, so a change applies to every request.
			/// </summary>
			public static float downloadTimeoutDuration = 5.0f;
			
			public IEnumerator Get(string url, AssetRequest request)
			{
				bytes = null;
				error = null;
				
				using (var www = UnityWebRequest.Get(url))
				{
					float timeout = 0;
					ulong downloadedBytes = 0;
					
					www.SendWebRequest();
					
					while (www.isDone == false)
					{
						yield return null;
						timeout += UnityEngine.Time.deltaTime;
	
						// The stall timer resets whenever more bytes arrive; for example, if bytes
						// stop at 1.0s, the request is aborted on the first frame after about
						// 6.0s.
						if (downloadedBytes < www.downloadedBytes)
						{
							downloadedBytes = www.downloadedBytes;
							timeout = 0;
			
							if (request.downloadUpdate != null)
								request.downloadUpdate(request, www.downloadProgress);
						}
						else if (timeout >= downloadTimeoutDuration)
						{
							www.Abort();
						}
					}
					
					if (www.error != null && www.error.Length > 0)
					{
						error = www.error;
					}
					else
					{
						bytes = www.downloadHandler.data;
					}
				}
			}
			
			
			
			public IEnumerator Download(string url, string localURL, AssetRequest request)
			{
				bytes = null;
				error = null;
	
				using (var www = new UnityWebRequest(url))
				{
					float timeout = 0;
					ulong downloadedBytes = 0;
					
					/** Configure our web request */
					www.method = "GET";
					DownloadHandlerFile downloadHandler = new DownloadHandlerFile (localURL);
					// If the transfer is aborted, the partial file is deleted rather than left at
					// localURL.
					downloadHandler.removeFileOnAbort = true;
					www.downloadHandler = downloadHandler;
					
					www.SendWebRequest();
					
					while (www.isDone == false)
					{
						yield return null;
						timeout += UnityEngine.Time.deltaTime;
	
						if (downloadedBytes < www.downloadedBytes)
						{
							downloadedBytes = www.downloadedBytes;
							timeout = 0;
			
							if (request.downloadUpdate != null)
								request.downloadUpdate(request, www.downloadProgress);
						}
						else if (timeout >= downloadTimeoutDuration)
						{
							www.Abort();
						}
					}
					
					// Only error is set here; bytes stays null for file downloads.
					if (www.error != null && www.error.Length > 0)
					{
						error = www.error;
					}
				}
			}
		}
		
		public delegate void AssetEvent(AssetRequest request);
		public delegate void AssetDownloadProgressEvent(AssetRequest request, float progress);
	}
}
