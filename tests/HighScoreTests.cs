/*
 * Posts two scores to a local ScoreServer through HighScore coroutines, reads them back with
 * GetScores, and checks both the form fields the server received and the ranked lines written to
 * the console. Each step can only be seen as a logged line, so console output goes into a
 * StringWriter and RunUntilLogged pumps frames until the expected text appears.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

public class HighScoreTests
{
    /// <summary>
    /// Port 0 lets the OS pick a free loopback port, which is read back and released.
    /// </summary>
    private static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>Runs frames until the log holds the text, as the engine would while the request is out.</summary>
    private static string RunUntilLogged(StringWriter log, string text)
    {
        // Stops after 500 frames of about 10 ms each, about five seconds, so a request that never
        // logs can't hang the test; the later asserts then fail on the returned text.
        for (int i = 0; i < 500 && !log.ToString().Contains(text); i++)
        {
            Host.Frame(1f / 60f);
            Thread.Sleep(10);
        }
        return log.ToString();
    }

    [Fact]
    public void ScoresArePostedAndReadBackBestFirst()
    {
        var runner = new GameObject("Score Runner").AddComponent<MonoBehaviour>();
        var log = new StringWriter();
        var console = Console.Out;
        Console.SetOut(log);
        try
        {
            using (var server = new ScoreServer(FreePort()))
            {
                Global.PostScoreUrl = server.Url + "post/";
                Global.HighScoreUrl = server.Url + "highscore/";

                // Each post is awaited before the next, so the server gives ids 1 and 2 in order
                // and Received[0] is Ann's request.
                runner.StartCoroutine(HighScore.PostScore("Ann", 12));
                RunUntilLogged(log, "Rank saved with id 1");
                runner.StartCoroutine(HighScore.PostScore("Bob", 30));
                RunUntilLogged(log, "Rank saved with id 2");
                // The key is set only around GetScores. The posts carry no token, and the read
                // request, Received[2], carries the SHA-1 of its timestamp plus the key.
                HttpUtils.PrivateKey = "key";
                runner.StartCoroutine(HighScore.GetScores());
                var output = RunUntilLogged(log, "2. Ann : 12");
                HttpUtils.PrivateKey = null;

                Assert.Equal("Ann", server.Received[0]["name"]);
                Assert.Equal("12", server.Received[0]["score"]);
                Assert.Equal("editor", server.Received[0]["platform"]);
                Assert.Equal("editor", server.Received[2]["platform"]);
                Assert.Null(server.Received[0]["token"]);
                Assert.Equal(HashUtils.Sha1Sum(server.Received[2]["timestamp"] + "key"), server.Received[2]["token"]);
                Assert.Contains("1. Bob : 30 (", output);
                Assert.True(output.IndexOf("1. Bob") < output.IndexOf("2. Ann"));
            }

            // The server is disposed and this fresh port has no listener, so the post fails and
            // logs the error.
            Global.PostScoreUrl = "http://127.0.0.1:" + FreePort() + "/post/";
            runner.StartCoroutine(HighScore.PostScore("Cid", 5));
            Assert.Contains("There was an error posting the high score: ", RunUntilLogged(log, "There was an error"));
        }
        finally
        {
            Console.SetOut(console);
            UnityEngine.Object.Destroy(runner.gameObject);
        }
    }
}
