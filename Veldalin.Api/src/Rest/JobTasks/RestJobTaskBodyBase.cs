using System;
using System.Collections.Generic;
using System.Net;
using Veldalin.Utilities.Miscellaneous;

namespace Veldalin.Api.Rest.JobTasks
{
	/// <summary>
	/// Makes a synchronous request to an API URI.
	/// </summary>
	public abstract class RestJobTaskBodyBase : RestJobTaskBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RestJobTaskBodyBase" /> class.
		/// </summary>
		/// <param name="endPoint">The API end point name.</param>
		/// <param name="parameters">The request's query parameters.</param>
		public RestJobTaskBodyBase(string endPoint, Dictionary<string, string> parameters)
			: base(endPoint, parameters)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RestJobTaskBodyBase" /> class.
		/// </summary>
		/// <param name="endPoint">The API end point name.</param>
		/// <param name="id">The task and resource URI ID.</param>
		/// <param name="parameters">The request's query parameters.</param>
		public RestJobTaskBodyBase(string endPoint, long id, Dictionary<string, string> parameters)
			: base(endPoint, id, parameters)
		{
		}

		/// <summary>
		/// Body requests build from the URI alone, because the parameters are written into the
		/// body.
		/// </summary>
		protected Func<Uri, HttpWebRequest> CreateRequest { get; set; }

		protected override HttpWebRequest BuildRequest(Action<HttpWebRequest> authenticationCallback)
		{
			// The headers must be set before WriteBody, because writing the body opens the request
			// stream and headers cannot change after that.
			HttpWebRequest ret = CreateRequest.Invoke(Uri);

			authenticationCallback.Invoke(ret);
			ProjectAndCompanyIdsMapper.Singleton.TrySetCompanyIdHeader(ret, Parameters);

			WriteBody.Invoke(ret, Parameters);
			// Cleared after one use, so calling BuildRequest a second time on this task throws on
			// a null WriteBody.
			WriteBody = null;

			return ret;
		}
	}
}
