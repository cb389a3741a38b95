using System;
using System.Net;
using System.Threading.Tasks;
using Veldalin.Api.Rest.Constants;

namespace Veldalin.Api.Rest.Jobs
{
	/// <summary>
	/// Provides shared logic that is used to send requests from the REST API.
	/// </summary>
	public static class HttpWebRequestShared
	{
		/// <summary>
		/// Adds the OAuth 2.0 Authorization header to the HTTP request.
		/// </summary>
		/// <param name="request">The HTTP request.</param>
		/// <param name="accessToken">The OAuth 2.0 access token.</param>
		private static void _AddAuthorization(HttpWebRequest request, string accessToken)
		{
			// Whitespace-only tokens are rejected as well as null or empty ones, so no bare
			// "Bearer " header is ever sent.
			if (string.IsNullOrWhiteSpace(accessToken))
			{
				throw new ArgumentNullException("accessToken", "access token cannot be empty");
			}

			// Set replaces any Authorization header that is already on the request.
			request.Headers.Set(HttpRequestHeader.Authorization, "Bearer " + accessToken);
		}

		/// <summary>
		/// The session is fetched before the request is built, so the builder's callback always has
		/// a token to add.
		/// </summary>
		public static async Task<WebResponse> SendGetResponseAsync(Func<Action<HttpWebRequest>, HttpWebRequest> builder)
		{
			// The true argument is passed on every request; its meaning depends on GetSession.
			Api.Rest.OAuth.OAuthSession session = await Api.OAuth.OAuthInfo.SessionService.GetSession(true)
				.ConfigureAwait(false);

			// The builder must invoke the callback itself, otherwise the request goes out without
			// authorization.
			return await builder.Invoke(req => _AddAuthorization(req, session.AccessToken))
				.GetResponseAsync().
				ConfigureAwait(false);
		}

		/// <summary>
		/// Sends the HTTP request and gets the response.
		/// </summary>
		/// <param name="requestBuilder">A delegate that builds the HTTP request.</param>
		/// <returns>A HTTP response object.</returns>
		public static WebResponse SendGetResponse(Func<Action<HttpWebRequest>, HttpWebRequest> requestBuilder)
		{
			// Get session.
			return SendGetResponseAsync(requestBuilder).Result;
		}
	}
}
