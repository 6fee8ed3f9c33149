/*
 * Reads credentials and a user entry from a JSON properties file, builds a MessageHandler and sets
 * Twitter credentials, then opens a user stream. Each tweet the authenticated account creates is
 * sent as a message to every listed phone number and echoed to the console.
 */
using System;
using System.IO;
using Tweetinvi;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using socialMedia.Class;

namespace socialMedia
{
	class MainClass
	{
		public static void Main(string[] args)
		{
			JObject config = JObject.Parse(File.ReadAllText("../../Resources/properties.json"));
			MessageHandler messageHandler = new MessageHandler(config.GetValue("llkAppKey").ToString(), config.GetValue("llkAppSecret").ToString(), config.GetValue("defaultOrigin").ToString());
			JToken user = config.GetValue("user");
			// The user id is used only to look up the account name printed with each tweet.
			Int64 userId = (Int64)user["userId"];
			JArray phoneNumbers = (JArray)user["phoneNumbers"];
			Auth.SetUserCredentials(config.GetValue("consumerKey").ToString(), config.GetValue("consumerSecret").ToString(), config.GetValue("token").ToString(), config.GetValue("tokenSecret").ToString());
			var twitterUser = User.GetUserFromId(userId);

			var userStream = Tweetinvi.Stream.CreateUserStream();
			userStream.TweetCreatedByMe += (sender, tweetArgs) => 
			{
				string tweet = tweetArgs.Tweet.FullText;
				for(int i = 0; i < phoneNumbers.Count; i++)
				{
					messageHandler.sendMessage(tweet, phoneNumbers[i].ToString());
				}

				// The "f" format prints the full date with a short time.
				Console.WriteLine($"{twitterUser.Name}: {tweet} @ {tweetArgs.Tweet.CreatedAt.ToString("f")}");
			};
			userStream.StartStream();
		}
	}
}
