/*
 * Sends text messages through a REST messaging API that uses OAuth client-credentials tokens. The
 * constructor stores the key, secret, default origin and optional proxy. sendMessage builds a JSON
 * body, calls GetAccessToken for a fresh bearer token, then posts the message with that token.
 * Both requests use the same proxy when one is set. Failures are written to the console instead of
 * being thrown.
 */
using System;
using System.Text;
using System.Net;
using RestSharp;
using Newtonsoft.Json;

namespace socialMedia.Class
{
	public class MessageHandler
	{
		private string appKey;
		private string appSecret;
		private string baseUrl = "https://localhost:8080/api";
		private string defaultOrigin;
		private WebProxy globalProxy;

		public MessageHandler()
		{
		}

		public MessageHandler(string appKey, string appSecret, string defaultOrigin = "", WebProxy proxy = null)
		{
			this.appKey = appKey;
			this.appSecret = appSecret;
			this.defaultOrigin = defaultOrigin;
			this.globalProxy = proxy;
		}

		public string GetAccessToken()
		{
			string url = baseUrl + "/oauth/token";
			// The key and secret are joined with a colon and Base64-encoded as HTTP Basic
			// credentials; for example, key "a" and secret "b" become "YTpi".
			string basicAuth = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{appKey}:{appSecret}"));

			var client = new RestClient(url);
			if(globalProxy != null)
			{
				client.Proxy = globalProxy;
				client.Proxy.Credentials = CredentialCache.DefaultCredentials;
			}

			var request = new RestRequest(Method.POST);
			request.AddHeader("content-type", "application/x-www-form-urlencoded");
			request.AddHeader("authorization", $"Basic {basicAuth}");
			request.AddParameter("application/x-www-form-urlencoded", "grant_type=client_credentials", ParameterType.RequestBody);

			IRestResponse<oAuthToken> response = client.Execute<oAuthToken>(request);
			if(response.StatusCode != HttpStatusCode.OK)
			{
				Console.WriteLine($"..... Error: {response.StatusDescription}");
				// An empty string means failure, and sendMessage checks for it to skip sending.
				return "";
			}

			return response.Data.access_token;
		}

		public void sendMessage(string message, string destination, string origin = "")
		{
			string url = baseUrl + "/messages";
			// An empty origin argument falls back to the defaultOrigin given to the constructor.
			var messageObject = new { message = message, origin = origin == "" ? defaultOrigin : origin, destination = destination };
			string serializedRequestBody = JsonConvert.SerializeObject(messageObject);

			// A new token is requested for every message, so each send makes two HTTP calls.
			string accessToken = GetAccessToken();
			if (String.IsNullOrEmpty(accessToken)){ return; }

			var client = new RestClient(url);
			if(globalProxy != null)
			{
				client.Proxy = globalProxy;
				client.Proxy.Credentials = CredentialCache.DefaultCredentials;
			}

			var request = new RestRequest(Method.POST);
			request.AddHeader("authorization", $"Bearer {accessToken}");
			request.AddHeader("content-type", "application/json");
			request.AddParameter("application/json", serializedRequestBody, ParameterType.RequestBody);

			IRestResponse response = client.Execute(request);
			// A non-OK response is only logged, and the caller gets no sign that sending failed.
			if(response.StatusCode != HttpStatusCode.OK)
			{
				Console.WriteLine("..... failed to send message.");
				Console.WriteLine($"..... Error: {response.ErrorMessage}");
			}
		}
	}
}
