/*
 * Holds one access token string under the OAuth response field name access_token.
 */
namespace socialMedia.Class
{
	public class oAuthToken
	{
		public string access_token { get; set; }
	}
}
