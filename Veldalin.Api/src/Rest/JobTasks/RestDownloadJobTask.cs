using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;
using System.Web;
using Veldalin.Api.Rest.Constants;
using Veldalin.Utilities.Miscellaneous;
using Veldalin.Utilities.Queueing;
using Veldalin.Utilities.Web;

namespace Veldalin.Api.Rest.JobTasks
{
	/// <summary>
	/// A job task that makes an API request to download files.
	/// </summary>
	public class RestDownloadJobTask : ProgressJobTask
	{
		/// <summary>
		/// The HTTP Web Client.
		/// </summary>
		private HttpWebClient _client;
		/// <summary>
		/// The query param dictionary.
		/// </summary>
		private readonly IDictionary<string, string> _parameters = null;

		/// <summary>
		/// Initializes a new instance of the <see cref="RestDownloadJobTask"/> class.
		/// </summary>
		/// <param name="endpoint">The server relative API endpoint of the resource to download.</param>
		/// <param name="parameters">The query parameters for the request.</param>
		/// <param name="filePath">The local file path to save the downloaded resource.</param>
		/// <exception cref="ArgumentNullException">
		/// Thrown when a String is null.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// Thrown when an argument does not meet the parameter.
		/// </exception>
		public RestDownloadJobTask(string endpoint, Dictionary<string, string> parameters, string filePath)
		{
			// The URI and its query are fixed at construction, so later changes to the dictionary
			// do not change the address.
			Uri = _CreateUri(endpoint, parameters);
			FilePath = filePath;
			// The same dictionary is kept so DoWorkAsync can pass it to the company id header
			// mapper.
			_parameters = parameters;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RestDownloadJobTask"/> class.
		/// </summary>
		/// <param name="endpoint">The server relative API endpoint of the resource to download.</param>
		/// <param name="id">The ID of the entity request.</param>
		/// <param name="parameters">The query parameters for the request.</param>
		/// <param name="filePath">The local file path to save the downloaded resource.</param>
		/// <exception cref="ArgumentNullException">
		/// Thrown when a String is null.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// Thrown when an argument does not meet the parameter.
		/// </exception>
		public RestDownloadJobTask(string endpoint, int id, Dictionary<string, string> parameters, string filePath)
		{
			// The int id is widened to long for ApiMemberUri, so ids above int.MaxValue cannot be
			// passed through this constructor.
			Uri = _CreateUri(endpoint, id, parameters);
			FilePath = filePath;
			_parameters = parameters;
		}

		/// <summary>
		/// Gets or sets the URI of the resource to download.
		/// </summary>
		public Uri Uri { get; set; }

		/// <summary>
		/// Gets or sets the local file path.
		/// </summary>
		public string FilePath { get; set; }

		/// <summary>
		/// Creates the URI.
		/// </summary>
		/// <param name="endpoint">The server relative API endpoint of the resource to download.</param>
		/// <param name="parameters">The query parameters for the request.</param>
		/// <returns>A URI for making requests to API endpoints.</returns>
		private static Uri _CreateUri(string endpoint, Dictionary<string, string> parameters)
		{
			// Setting Query replaces any query that the endpoint URI already has.
			var uriBldr = new UriBuilder(ServerInfo.ApiUri(endpoint)) { Query = _BuildQueryString(parameters) };

			return uriBldr.Uri;
		}

		/// <summary>
		/// Creates the URI.
		/// </summary>
		/// <param name="endpoint">The server relative API endpoint of the resource to download.</param>
		/// <param name="id">The ID of the entity request.</param>
		/// <param name="parameters">The query parameters for the request.</param>
		/// <returns>A URI for making requests to entity API endpoints.</returns>
		private static Uri _CreateUri(string endpoint, int id, Dictionary<string, string> parameters)
		{
			// Same as above, but built on the member URI for this id.
			var uriBldr = new UriBuilder(ServerInfo.ApiMemberUri(endpoint, (long)id)) { Query = _BuildQueryString(parameters) };

			return uriBldr.Uri;
		}

		/// <summary>
		/// Builds the query string from the parameter collection.
		/// </summary>
		/// <param name="parameters">The query parameters for the request.</param>
		/// <returns>A query string.</returns>
		private static string _BuildQueryString(Dictionary<string, string> parameters)
		{
			// This is just an easy way to URL-encode everything
			NameValueCollection query = HttpUtility.ParseQueryString(string.Empty);

			// A null parameters dictionary throws here, so callers must pass an empty dictionary
			// and not null.
			foreach (KeyValuePair<string, string> parameter in parameters)
			{
				// Add keeps duplicate names; for example "a","1" then "a","2" gives a=1,2 in the
				// query string.
				query.Add(parameter.Key, parameter.Value);
			}

			// ToString encodes the keys and values, for example "a b" becomes "a+b".
			return query.ToString();  // Already URL-encoded
		}

		/// <inheritdoc />
		protected override async Task DoWorkAsync()
		{
			// The using block disposes the client once the download has finished.
			using (_client = new HttpWebClient())
			{
				// Required for FileStream requests
				ProjectAndCompanyIdsMapper.Singleton.TrySetCompanyIdHeader(_client, _parameters);

				// Handle progress
				_client.DownloadProgressChanged += (s, e) =>
				{
					// Progress goes from 0 to 100 and is set on the client's event thread.
					Progress = e.ProgressPercentage;
				};

				// Do async.
				await _client.DownloadFileTaskAsync(Uri, FilePath);
			}
		}

		/// <inheritdoc />
		public override void Cancel()
		{
			// Async.
			_client?.CancelAsync();
		}
	}
}
