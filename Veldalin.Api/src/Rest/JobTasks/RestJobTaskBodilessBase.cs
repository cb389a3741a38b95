using System;
using System.Collections.Generic;
using System.Net;
using Veldalin.Utilities.Miscellaneous;

namespace Veldalin.Api.Rest.JobTasks
{
	/// <summary>
	/// Makes a synchronous request to an API URI.
	/// </summary>
	public abstract class RestJobTaskBodilessBase : RestJobTaskBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RestJobTaskBodilessBase" /> class.
		/// </summary>
		/// <param name="endPoint">The API end point name.</param>
		/// <param name="parameters">The request's query parameters.</param>
		public RestJobTaskBodilessBase(string endPoint, Dictionary<string, string> parameters)
			: base(endPoint, parameters)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RestJobTaskBodilessBase" /> class.
		/// </summary>
		/// <param name="endPoint">The API end point name.</param>
		/// <param name="id">The resource URI ID.</param>
		/// <param name="parameters">The request's query parameters.</param>
		public RestJobTaskBodilessBase(string endPoint, long id, Dictionary<string, string> parameters)
			: base(endPoint, id, parameters)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RestJobTaskBodilessBase" /> class.
		/// </summary>
		/// <param name="endPoint">The API end point name.</param>
		/// <param name="id">The resource URI ID.</param>
		/// <param name="action">The action to perform on the resource.</param>
		/// <param name="parameters">The request's query parameters.</param>
		public RestJobTaskBodilessBase(string endPoint, long id, string action, Dictionary<string, string> parameters)
			: base(endPoint, id, action, parameters)
		{
		}

		/// <summary>
		/// Each subclass sets this in its constructor; if it is left null, BuildRequest throws.
		/// </summary>
		protected Func<Uri, Dictionary<string, string>, HttpWebRequest> CreateRequest { get; set; }

		protected override HttpWebRequest BuildRequest(Action<HttpWebRequest> authenticationCallback)
		{
			// Bodiless requests pass the parameters to the factory together with the URI, and the
			// factory receives them for the query string.
			HttpWebRequest ret = CreateRequest.Invoke(Uri, Parameters);

			authenticationCallback.Invoke(ret);
			// This runs after authentication and sets the company id header from the parameters
			// when the mapper finds a match.
			ProjectAndCompanyIdsMapper.Singleton.TrySetCompanyIdHeader(ret, Parameters);
			return ret;
		}
	}
}
