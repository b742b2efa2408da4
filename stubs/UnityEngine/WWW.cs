// Stand-in for UnityEngine.WWW: a real HTTP request through HttpClient, run in the background.
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : System.IDisposable
	{
		static HttpClient sClient = new HttpClient();
		// Requests not yet done; the host's frame loop waits for them so runs repeat exactly.
		static int sPending;

		CancellationTokenSource mCancel = new CancellationTokenSource();
		byte[] mBytes;
		string mError;
		volatile bool mIsDone;

		public WWW(string url)
		{
			Start(url, null);
		}

		public WWW(string url, WWWForm form)
		{
			Start(url, form);
		}

		void Start(string url, WWWForm form)
		{
			HttpRequestMessage request;
			if (form == null)
			{
				request = new HttpRequestMessage(HttpMethod.Get, url);
			}
			else
			{
				request = new HttpRequestMessage(HttpMethod.Post, url);
				request.Content = new FormUrlEncodedContent(form.fields);
			}
			Interlocked.Increment(ref sPending);
			Task.Run(() => Send(request));
		}

		async Task Send(HttpRequestMessage request)
		{
			try
			{
				using (HttpResponseMessage response = await sClient.SendAsync(request, mCancel.Token))
				{
					mBytes = await response.Content.ReadAsByteArrayAsync(mCancel.Token);
					if (!response.IsSuccessStatusCode)
					{
						mError = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (System.Exception e)
			{
				mBytes = new byte[0];
				mError = e.Message;
			}
			mIsDone = true;
			Interlocked.Decrement(ref sPending);
		}

		// Waits until every request is done, or timeoutMs have passed.
		internal static void WaitForPending(int timeoutMs)
		{
			System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
			while (Volatile.Read(ref sPending) > 0 && watch.ElapsedMilliseconds < timeoutMs)
			{
				Thread.Sleep(1);
			}
		}

		public bool isDone
		{
			get { return mIsDone; }
		}

		// Only the end is known: 0 until the request completes, then 1.
		public float progress
		{
			get { return mIsDone ? 1f : 0f; }
		}

		// As in Unity, null until done and on success.
		public string error
		{
			get { return mIsDone ? mError : null; }
		}

		public byte[] bytes
		{
			get { return mIsDone ? mBytes : new byte[0]; }
		}

		public string text
		{
			get { return mIsDone ? System.Text.Encoding.UTF8.GetString(mBytes) : string.Empty; }
		}

		public void Dispose()
		{
			mCancel.Cancel();
		}
	}
}
