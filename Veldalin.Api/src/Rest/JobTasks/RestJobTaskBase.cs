using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Veldalin.Api.Rest.Constants;
using Veldalin.Api.Rest.Jobs;
using Veldalin.Utilities.Queueing;

namespace Veldalin.Api.Rest.JobTasks
{
	/// <summary>
	/// Makes a synchronous request to an API URI.
	/// </summary>
	public abstract class RestJobTaskBase : JobTask
	{
		/// <summary>
		/// A request's body.
		/// </summary>
		private readonly Dictionary<string, string> _parameters = new Dictionary<string, string>();

		/// <summary>
		/// The API URI.
		/// </summary>
		private readonly Uri _uri;

		/// <summary>
		/// A method to add the request's body to an HTTP request.
		/// </summary>
		private Action<WebRequest, Dictionary<string, string>> _writeBody = Utilities.Web.HttpRequestContent.XWwwFormUrlEncoded;

		/// <summary>
		/// Initializes a new instance of the <see cref="RestJobTaskBase" /> class.
		/// </summary>
		/// <param name="parameters">The request's query parameters.</param>
		private RestJobTaskBase(Dictionary<string, string> parameters)
		{
			// Note: Do not add anything here
			// Else part of the Default for Body property no longer can be set to UrlEncoded.
			if (parameters == null)
			{
				// A null parameters argument keeps the empty default dictionary, so Parameters is
				// never null.
				return;
			}

			// The caller's dictionary is stored by reference and is not copied.
			_parameters = parameters;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RestJobTaskBase" /> class.
		/// </summary>
		/// <param name="endPoint">The API end point name.</param>
		/// <param name="parameters">The request's query parameters.</param>
		protected RestJobTaskBase(string endPoint, Dictionary<string, string> parameters)
			: this(parameters)
		{
			// Every public constructor first chains to the private one, so the parameters are set
			// before the URI.
			_uri = ServerInfo.ApiUri(endPoint);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RestJobTaskBase" /> class.
		/// </summary>
		/// <param name="endPoint">The API end point name.</param>
		/// <param name="id">The resource URI ID.</param>
		/// <param name="parameters">The request's query parameters.</param>
		protected RestJobTaskBase(string endPoint, long id, Dictionary<string, string> parameters)
			: this(parameters)
		{
			_uri = ServerInfo.ApiMemberUri(endPoint, id);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RestJobTaskBase" /> class.
		/// </summary>
		/// <param name="endPoint">The API end point name.</param>
		/// <param name="id">The resource URI ID.</param>
		/// <param name="action">The action to perform on the resource.</param>
		/// <param name="parameters">The request's query parameters.</param>
		protected RestJobTaskBase(string endPoint, long id, string action, Dictionary<string, string> parameters)
			: this(parameters)
		{
			_uri = ServerInfo.ApiMemberUri(endPoint, id, action);
		}

		/// <summary>
		/// Gets the API URI.
		/// </summary>
		/// <value>The URI.</value>
		public Uri Uri
		{
			get
			{
				// Set once by the constructor and never changes after that.
				return _uri;
			}
		}

		/// <summary>
		/// Gets the request's query parameters.
		/// </summary>
		/// <value>The parameters.</value>
		public Dictionary<string, string> Parameters
		{
			get
			{
				// This is the caller's own dictionary when one was given, so later changes by the
				// caller show up here; it is an empty dictionary when null was passed.
				return _parameters;
			}
		}

		/// <summary>
		/// Gets or sets the method to add the request's body to an HTTP request.
		/// </summary>
		/// <value>The write body.</value>
		public Action<WebRequest, Dictionary<string, string>> WriteBody
		{
			get
			{
				return _writeBody;
			}

			set
			{
				// A null value makes the body-writing BuildRequest throw when it calls Invoke.
				_writeBody = value;
			}
		}

		/// <summary>
		/// Dos the work asynchronous.
		/// </summary>
		/// <returns>A task.</returns>
		protected override Task DoWorkAsync()
		{
			// The base request is sent and disposed without reading the response body.
			return Send();
		}

		/// <summary>
		/// Sends the request to the API and translates the response into the .NET object.
		/// </summary>
		/// <returns>A Task.</returns>
		protected virtual async Task Send()
		{
			// The response is only disposed; errors come from GetResponseAsync as exceptions.
			using (WebResponse webResponse = await HttpWebRequestShared.SendGetResponseAsync(BuildRequest).ConfigureAwait(false))
			{
			}
		}

		/// <summary>
		/// The callback adds the Authorization header; implementations must invoke it on the
		/// request they return.
		/// </summary>
		protected abstract HttpWebRequest BuildRequest(Action<HttpWebRequest> authenticationCallback);
	}
}
