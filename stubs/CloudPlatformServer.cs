// Stand-in for the cloud platform's server: takes the steps posted to it on a free loopback port, keeps them in arrival order and prints each.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Web;

public record PostedStep(string step, string score, string description, string totalScore);

public class CloudPlatformServer
{
    private readonly HttpListener listener = new();
    public readonly ConcurrentQueue<PostedStep> Steps = new();
    public readonly string Url;

    public CloudPlatformServer()
    {
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        Url = $"http://127.0.0.1:{((IPEndPoint)free.LocalEndpoint).Port}/";
        free.Stop();
        listener.Prefixes.Add(Url);
        listener.Start();
        Serve();
    }

    private async void Serve()
    {
        while (true)
        {
            HttpListenerContext c;
            try { c = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            var form = HttpUtility.ParseQueryString(new StreamReader(c.Request.InputStream).ReadToEnd());
            var step = new PostedStep(form["step"], form["score"], form["description"], form["totalScore"]);
            Steps.Enqueue(step);
            Console.WriteLine("云平台收到: " + step);
            c.Response.Close();
        }
    }

    public void Stop() => listener.Close();
}
