// Stand-in for the game's score web service, the server behind Global.PostScoreUrl and
// Global.HighScoreUrl, which cannot be had here: a small HttpListener on 127.0.0.1 and a port that
// its caller picks, keeping the scores in memory. "post/" stores a form's name, score and platform
// with a creation time and answers {"success":"OK","rankId":N}; "highscore/" answers the stored
// scores of the form's platform as a JSON array of {name, score, platform, created_on}, best first.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;

public sealed class ScoreServer : IDisposable
{
    private readonly HttpListener _listener = new HttpListener();
    private readonly List<Dictionary<string, object>> _scores = new List<Dictionary<string, object>>();

    public ScoreServer(int port)
    {
        Url = "http://127.0.0.1:" + port + "/";
        _listener.Prefixes.Add(Url);
        _listener.Start();
        Task.Run(Serve);
    }

    /// <summary>The address to point Global's score URLs at.</summary>
    public string Url { get; private set; }

    /// <summary>Every form the service was sent, in order.</summary>
    public List<NameValueCollection> Received { get; } = new List<NameValueCollection>();

    private async Task Serve()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await _listener.GetContextAsync(); }
            catch (Exception) { return; }
            try { Answer(context); }
            finally { context.Response.Close(); }
        }
    }

    private void Answer(HttpListenerContext context)
    {
        NameValueCollection form;
        using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) form = HttpUtility.ParseQueryString(reader.ReadToEnd());
        object answer;
        lock (_scores)
        {
            Received.Add(form);
            var path = context.Request.Url.AbsolutePath.Trim('/');
            if (path == "post" && int.TryParse(form["score"], out var score))
            {
                _scores.Add(new Dictionary<string, object>
                {
                    { "name", form["name"] }, { "score", score }, { "platform", form["platform"] },
                    { "created_on", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss") }
                });
                answer = new Dictionary<string, object> { { "success", "OK" }, { "rankId", _scores.Count } };
            }
            else if (path == "highscore")
            {
                answer = _scores.Where(s => (string)s["platform"] == form["platform"]).OrderByDescending(s => (int)s["score"]).ToList();
            }
            else
            {
                context.Response.StatusCode = 400;
                answer = new Dictionary<string, object> { { "success", "KO" } };
            }
        }
        var body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(answer));
        context.Response.ContentType = "application/json";
        context.Response.OutputStream.Write(body, 0, body.Length);
    }

    public void Dispose() { _listener.Close(); }
}
