using System.Collections.Generic;
using Veldalin.Utilities.Web;

namespace Veldalin.Api.Rest.JobTasks
{
	/// <summary>
	/// Makes a synchronous request to an API URI using the HTTP POST method.
	/// </summary>
	public class RestPOSTJobTask : RestJobTaskBodyBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RestPOSTJobTask" /> class.
		/// </summary>
		/// <param name="endPoint">The API end point name.</param>
		/// <param name="parameters">The request's query parameters.</param>
		public RestPOSTJobTask(string endPoint, Dictionary<string, string> parameters)
			: base(endPoint, parameters)
		{
			// The parameters are sent as a form-encoded body, which is the default WriteBody.
			CreateRequest = HttpRequest.POST;
		}
	}
}
