// Stand-in for the Tweetinvi library: accounts from users.json, the user stream from standard input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Tweetinvi
{
	public static class Auth
	{
		internal static string[] credentials;

		public static void SetUserCredentials(string consumerKey, string consumerSecret, string token, string tokenSecret)
		{
			credentials = new[] { consumerKey, consumerSecret, token, tokenSecret };
		}
	}

	public class User
	{
		public string Name { get; private set; }

		public static User GetUserFromId(long userId)
		{
			if(Auth.credentials == null)
			{
				throw new InvalidOperationException("No user credentials set.");
			}
			// Looks the id up in a local users.json instead of asking Twitter as Tweetinvi does.
			var users = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "users.json")));
			return users.TryGetValue(userId.ToString(), out string name) ? new User { Name = name } : null;
		}
	}

	public class Tweet
	{
		public string FullText { get; set; }
		public DateTime CreatedAt { get; set; }
	}

	public class TweetEventArgs : EventArgs
	{
		public Tweet Tweet { get; set; }
	}

	public class UserStream
	{
		public event EventHandler<TweetEventArgs> TweetCreatedByMe;

		public void StartStream()
		{
			string line;
			// Tweets come from standard-input lines, not from Twitter, until input ends.
			while((line = Console.ReadLine()) != null)
			{
				TweetCreatedByMe?.Invoke(this, new TweetEventArgs { Tweet = new Tweet { FullText = line, CreatedAt = DateTime.Now } });
			}
		}
	}

	public static class Stream
	{
		public static UserStream CreateUserStream()
		{
			return new UserStream();
		}
	}
}
