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
	public abstract class RestJobTaskBodilessBase<T> : RestJobTaskBase<T>
		where T : new()
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RestJobTaskBodilessBase{T}" /> class.
		/// </summary>
		/// <param name="endPoint">The API end point name.</param>
		/// <param name="parameters">The request's query parameters.</param>
		public RestJobTaskBodilessBase(string endPoint, Dictionary<string, string> parameters)
			: base(endPoint, parameters)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RestJobTaskBodilessBase{T}" /> class.
		/// </summary>
		/// <param name="endPoint">The API end point name.</param>
		/// <param name="id">The resource URI ID.</param>
		/// <param name="parameters">The request's query parameters.</param>
		public RestJobTaskBodilessBase(string endPoint, long id, Dictionary<string, string> parameters)
			: base(endPoint, id, parameters)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RestJobTaskBodilessBase{T}" /> class.
		/// </summary>
		/// <param name="endPoint">The API end point name.</param>
		/// <param name="id">The resource URI ID.</param>
		/// <param name="action">The action to perform on the resource.</param>
		/// <param name="parameters">The request's query parameters.</param>
		public RestJobTaskBodilessBase(string endPoint, long id, string action, Dictionary<string, string> parameters)
			: base(endPoint, id, action, parameters)
		{
		}

		protected Func<Uri, Dictionary<string, string>, HttpWebRequest> CreateRequest { get; set; }

		protected override HttpWebRequest BuildRequest(Action<HttpWebRequest> authenticationCallback)
		{
			// Unlike the non-generic bodiless task, no company id header is set here.
			HttpWebRequest ret = CreateRequest.Invoke(Uri, Parameters);
			authenticationCallback.Invoke(ret);

			return ret;
		}
	}
}
