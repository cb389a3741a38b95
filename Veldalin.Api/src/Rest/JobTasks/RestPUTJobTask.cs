using System.Collections.Generic;
using Veldalin.Utilities.Web;

namespace Veldalin.Api.Rest.JobTasks
{
	/// <summary>
	/// Makes a synchronous request to an API URI using the HTTP PUT method.
	/// </summary>
	public class RestPUTJobTask : RestJobTaskBodyBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RestPUTJobTask" /> class.
		/// </summary>
		/// <param name="endPoint">The API end point name.</param>
		/// <param name="parameters">The request's query parameters.</param>
		public RestPUTJobTask(string endPoint, Dictionary<string, string> parameters)
			: base(endPoint, parameters)
		{
			// The parameters go into the body and the URI has no query string.
			CreateRequest = HttpRequest.PUT;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RestPUTJobTask" /> class.
		/// </summary>
		/// <param name="endPoint">The API end point name.</param>
		/// <param name="id">The task and resource URI ID.</param>
		/// <param name="parameters">The request's query parameters.</param>
		public RestPUTJobTask(string endPoint, long id, Dictionary<string, string> parameters)
			: base(endPoint, id, parameters)
		{
			// This is the member URI for the id; the parameters still go into the body.
			CreateRequest = HttpRequest.PUT;
		}
	}
}
