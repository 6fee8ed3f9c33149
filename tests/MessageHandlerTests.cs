/*
 * Runs MessageHandler against the SmsApi stub, which is started once per test class, and checks
 * both the SMS lines the stub prints and the handler's own console output. SmsGateway launches the
 * stub with the key and secret from properties.json, queues each stdout line and blocks until the
 * server reports it is listening. Dispose stops the stub. Each test instance redirects Console
 * output to its own writer. The end-to-end test calls the program's entry point and feeds it
 * tweets through standard input.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json.Linq;
using socialMedia.Class;
using Xunit;

namespace socialMedia.Tests
{
	public class SmsGateway : IDisposable
	{
		public static string Repo = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
		public static JObject Config = JObject.Parse(File.ReadAllText(Path.Combine(Repo, "src/Resources/properties.json")));
		private BlockingCollection<string> lines = new BlockingCollection<string>();
		private Process process;

		public SmsGateway()
		{
			process = Process.Start(new ProcessStartInfo("dotnet", $"run --project {Repo}/stubs/SmsApi -- {Config["llkAppKey"]} {Config["llkAppSecret"]}") { RedirectStandardOutput = true });
			// A null line at the end of the output is stored as empty, so a null from Read only
			// means a 60-second timeout.
			process.OutputDataReceived += (sender, e) => lines.Add(e.Data ?? "");
			process.BeginOutputReadLine();
			while(!Read().Contains("Now listening")) {}
		}

		private string Read()
		{
			return lines.TryTake(out string line, 60000) ? line : null;
		}

		public string ReadSms()
		{
			string line;
			// Skips server log lines. On a timeout, ?. yields null, and null == false is false, so
			// the loop ends and null is returned.
			while((line = Read())?.StartsWith("SMS") == false) {}
			return line;
		}

		public void Dispose()
		{
			// Kills the whole process tree, so the server that dotnet run starts as a child stops
			// too.
			process.Kill(true);
		}
	}

	public class MessageHandlerTests : IClassFixture<SmsGateway>
	{
		private SmsGateway gateway;
		private StringWriter output = new StringWriter();
		private MessageHandler messageHandler = new MessageHandler(SmsGateway.Config["llkAppKey"].ToString(), SmsGateway.Config["llkAppSecret"].ToString(), "default");

		public MessageHandlerTests(SmsGateway gateway)
		{
			this.gateway = gateway;
			Console.SetOut(output);
		}

		[Fact]
		public void MainForwardsEachTweetToEachNumber()
		{
			Console.SetIn(new StringReader("one\ntwo\n"));
			Directory.SetCurrentDirectory(Path.Combine(SmsGateway.Repo, "src/bin/Debug"));
			typeof(MessageHandler).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
			foreach(string tweet in new[] { "one", "two" })
			{
				foreach(var number in SmsGateway.Config["user"]["phoneNumbers"])
				{
					// Expects one SMS per configured number, in config order, sent from
					// defaultOrigin.
					Assert.Equal($"SMS from {SmsGateway.Config["defaultOrigin"]} to {number}: {tweet}", gateway.ReadSms());
				}
				Assert.Contains($"Back end: {tweet} @ ", output.ToString());
			}
		}

		[Fact]
		public void GetAccessTokenWithWrongSecretReturnsEmpty()
		{
			Assert.Equal("", new MessageHandler(SmsGateway.Config["llkAppKey"].ToString(), "wrong").GetAccessToken());
			Assert.Contains("..... Error: Unauthorized", output.ToString());
		}

		[Fact]
		public void SendMessageUsesGivenOrigin()
		{
			messageHandler.sendMessage("hello", "+15550199", "origin");
			Assert.Equal("SMS from origin to +15550199: hello", gateway.ReadSms());
		}

		[Fact]
		public void SendMessageReportsRejection()
		{
			// The stub answers an empty destination with 400 Bad Request.
			messageHandler.sendMessage("hello", "");
			Assert.Contains("..... failed to send message.", output.ToString());
		}
	}
}
