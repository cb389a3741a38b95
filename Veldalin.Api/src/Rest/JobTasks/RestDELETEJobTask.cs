using System.Collections.Generic;
using Veldalin.Utilities.Web;

namespace Veldalin.Api.Rest.JobTasks
{
	/// <summary>
	/// Makes a synchronous request to an API URI using the HTTP DELETE method.
	/// </summary>
	public class RestDELETEJobTask : RestJobTaskBodyBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RestDELETEJobTask" /> class.
		/// </summary>
		/// <param name="endPoint">The API end point name.</param>
		/// <param name="id">The resource URI ID.</param>
		/// <param name="parameters">The query string parameter name/value pairs.</param>
		public RestDELETEJobTask(string endPoint, long id, Dictionary<string, string> parameters)
			: base(endPoint, id, parameters)
		{
			// The factory takes only the URI; the parameters are written into the body later in
			// BuildRequest.
			CreateRequest = HttpRequest.DELETE;
		}
	}
}
