using System.Collections.Generic;
using Veldalin.Utilities.Web;

namespace Veldalin.Api.Rest.JobTasks
{
	/// <summary>
	/// Makes a synchronous request to an API URI using the HTTP DELETE method.
	/// </summary>
	/// <typeparam name="T">The POCO result type.</typeparam>
	public class RestDELETEJobTask<T> : RestJobTaskBodyBase<T>
		where T : new()
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RestDELETEJobTask{T}" /> class.
		/// </summary>
		/// <param name="endPoint">The API end point name.</param>
		/// <param name="id">The resource URI ID.</param>
		/// <param name="parameters">The query string parameter name/value pairs.</param>
		public RestDELETEJobTask(string endPoint, long id, Dictionary<string, string> parameters)
			: base(endPoint, id, parameters)
		{
			// As in the non-generic task, parameters go into the body and not the query string.
			CreateRequest = HttpRequest.DELETE;
		}
	}
}
