/*
 * Fetches a URL and returns at most the first 80 characters of the response body. It returns an
 * empty string on any exception or on a status outside the accepted range. The connect and read
 * timeouts share one value, 2000 ms unless another is given. Disposal only drops the reference to
 * the last request.
 */
using System;
using System.IO;
using System.Net;
using WelbeVel.Services.Api;
using WelbeVel.Services.Impl;

namespace WelbeVel.Services.Impl
{
	public class HTMLFromUrl : IHTML, IDisposable
	{
		private const int TimeOut = 2000;
		private const int StatusCodeUpperLimit = 299;
		private const int StatusCodeLowerLimit = 200;
		private const int CharsLimit = 80;

		private readonly int _timeOut;

		private HttpWebRequest _request;
		private bool disposedValue = false;

		public HTMLFromUrl()
		    : this(TimeOut)
		{
		}

		public HTMLFromUrl(int timeout)
		{
			this._timeOut = timeout;
		}

		/// <summary>
		/// The finalizer passes false, and Dispose(bool) does the same work either way.
		/// </summary>
		~HTMLFromUrl()
		{
			this.Dispose(false);
		}

		/// <summary>
		/// Each call creates a new request and overwrites _request.
		/// </summary>
		public String GetHTML(String resource)
		{
			String result = String.Empty;

			try
			{
				this._request = (HttpWebRequest) WebRequest.Create(resource);
				this._request.Timeout = this._timeOut;
				this._request.ReadWriteTimeout = this._timeOut;

				using (HttpWebResponse response = (HttpWebResponse) this._request.GetResponse())
				{
					// Accepted statuses run from 200 up to 298, because the upper limit is
					// exclusive.
					bool isOk = (int) response.StatusCode < StatusCodeUpperLimit &&
					            (int) response.StatusCode >= StatusCodeLowerLimit;
					if (isOk)
					{
						using (Stream stream = response.GetResponseStream())
						using (StreamReader reader = new StreamReader(stream))
						{
							char[] buffer = new char[CharsLimit];
							// One Read call may return fewer than 80 chars, so reads repeat until the
							// buffer is full or the stream ends; only the chars read are appended.
							int count = 0;
							int read;
							while (count < buffer.Length &&
							       (read = reader.Read(buffer, count, buffer.Length - count)) > 0)
							{
								count += read;
							}

							for (int i = 0; i < count; i++)
							{
								result += buffer[i];
							}
						}
					}
				}
			}
			catch
			{
				// Any failure ends in an empty string, including a timeout or an error status
				// raised by GetResponse.
				return String.Empty;
			}

			return result;
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!this.disposedValue)
			{
				this._request = null;

				this.disposedValue = true;
			}
		}

		#region IDisposable Support

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
