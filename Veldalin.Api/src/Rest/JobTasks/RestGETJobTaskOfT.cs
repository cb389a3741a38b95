using System.Collections.Generic;
using Veldalin.Utilities.Web;

namespace Veldalin.Api.Rest.JobTasks
{
	/// <summary>
	/// Makes a synchronous request to an API URI using the HTTP GET method.
	/// </summary>
	/// <typeparam name="T">The POCO result type.</typeparam>
	public class RestGETJobTask<T> : RestJobTaskBodilessBase<T>
		where T : new()
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RestGETJobTask{T}" /> class.
		/// </summary>
		/// <param name="endPoint">The API end point name.</param>
		/// <param name="parameters">The query string parameter name/value pairs.</param>
		public RestGETJobTask(string endPoint, Dictionary<string, string> parameters)
			: base(endPoint, parameters)
		{
			CreateRequest = HttpRequest.GET;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RestGETJobTask{T}" /> class.
		/// </summary>
		/// <param name="endPoint">The API end point name.</param>
		/// <param name="id">The resource URI ID.</param>
		/// <param name="parameters">The query string parameter name/value pairs.</param>
		public RestGETJobTask(string endPoint, long id, Dictionary<string, string> parameters)
			: base(endPoint, id, parameters)
		{
			CreateRequest = HttpRequest.GET;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RestGETJobTask{T}" /> class.
		/// </summary>
		/// <param name="endPoint">The API end point name.</param>
		/// <param name="id">The resource URI ID.</param>
		/// <param name="action">The action to perform on the resource.</param>
		/// <param name="parameters">The query string parameter name/value pairs.</param>
		public RestGETJobTask(string endPoint, long id, string action, Dictionary<string, string> parameters)
			: base(endPoint, id, action, parameters)
		{
			CreateRequest = HttpRequest.GET;
		}
	}
}
