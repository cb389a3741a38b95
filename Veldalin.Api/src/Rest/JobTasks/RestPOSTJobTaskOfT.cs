using System.Collections.Generic;
using Veldalin.Utilities.Web;

namespace Veldalin.Api.Rest.JobTasks
{
	/// <summary>
	/// Makes a synchronous request to an API URI using the HTTP POST method.
	/// </summary>
	/// <typeparam name="T">The POCO result type.</typeparam>
	public class RestPOSTJobTask<T> : RestJobTaskBodyBase<T>
		where T : new()
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RestPOSTJobTask{T}" /> class.
		/// </summary>
		/// <param name="endPoint">The API end point name.</param>
		/// <param name="parameters">The request's query parameters.</param>
		public RestPOSTJobTask(string endPoint, Dictionary<string, string> parameters)
			: base(endPoint, parameters)
		{
			// The parameters are sent through WriteBody, form-encoded unless it is replaced.
			CreateRequest = HttpRequest.POST;
		}
	}
}
