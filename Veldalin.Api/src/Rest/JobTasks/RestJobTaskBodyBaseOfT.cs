using System;
using System.Collections.Generic;
using System.Net;
using Veldalin.Utilities.Miscellaneous;

namespace Veldalin.Api.Rest.JobTasks
{
	/// <summary>
	/// Makes a synchronous request to an API URI.
	/// </summary>
	/// <typeparam name="T">The POCO result type.</typeparam>
	public abstract class RestJobTaskBodyBase<T> : RestJobTaskBase<T>
		where T : new()
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RestJobTaskBodyBase{T}" /> class.
		/// </summary>
		/// <param name="endPoint">The API end point name.</param>
		/// <param name="parameters">The request's query parameters.</param>
		public RestJobTaskBodyBase(string endPoint, Dictionary<string, string> parameters)
			: base(endPoint, parameters)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RestJobTaskBodyBase{T}" /> class.
		/// </summary>
		/// <param name="endPoint">The API end point name.</param>
		/// <param name="id">The task and resource URI ID.</param>
		/// <param name="parameters">The request's query parameters.</param>
		public RestJobTaskBodyBase(string endPoint, long id, Dictionary<string, string> parameters)
			: base(endPoint, id, parameters)
		{
		}

		protected Func<Uri, HttpWebRequest> CreateRequest { get; set; }

		protected override HttpWebRequest BuildRequest(Action<HttpWebRequest> authenticationCallback)
		{
			// The headers are set before the body is written, because writing the body opens the
			// request stream.
			HttpWebRequest ret = CreateRequest.Invoke(Uri);

			authenticationCallback.Invoke(ret);
			ProjectAndCompanyIdsMapper.Singleton.TrySetCompanyIdHeader(ret, Parameters);

			WriteBody.Invoke(ret, Parameters);
			// Cleared after one use, so this task can build only one request.
			WriteBody = null;

			return ret;
		}
	}
}
