// Stand-in for the SMS gateway's REST API: issues tokens for one key and secret, prints each message.
using System.Collections.Concurrent;
using System.Text;

string basicAuth = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes($"{args[0]}:{args[1]}"));
var tokens = new ConcurrentDictionary<string, bool>();
var app = WebApplication.Create();

app.MapPost("/api/oauth/token", (HttpRequest request) =>
{
	if(request.Headers.Authorization != basicAuth) { return Results.Unauthorized(); }
	string token = Guid.NewGuid().ToString("N");
	tokens["Bearer " + token] = true;
	return Results.Json(new { access_token = token });
});

app.MapPost("/api/messages", (HttpRequest request, Sms sms) =>
{
	if(!tokens.ContainsKey($"{request.Headers.Authorization}")) { return Results.Unauthorized(); }
	if(String.IsNullOrEmpty(sms.destination)) { return Results.BadRequest(); }
	Console.WriteLine($"SMS from {sms.origin} to {sms.destination}: {sms.message}");
	return Results.Ok();
});

app.Run("https://localhost:8080");

record Sms(string message, string origin, string destination);
