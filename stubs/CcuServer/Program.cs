// Stand-in for the player-count (CCU) server that NetStatistic reports to and reads from.
// Listens on http://127.0.0.1:{port}/ (port from the first argument) until stopped:
//   GET /api/Connect/{game}/{device}  records the device's report time for that game, answers "OK"
//   GET /api/ConnectCount/{game}      answers, as plain text, how many distinct devices of that game
//                                     reported in the last 200 seconds
//   anything else                     404
// Usage: dotnet run --project stubs/CcuServer -- 5055
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

class Program
{
    static readonly TimeSpan Window = TimeSpan.FromSeconds(200);

    // game -> device -> last report time
    static readonly Dictionary<string, Dictionary<string, DateTime>> reports = new Dictionary<string, Dictionary<string, DateTime>>();

    static int Main(string[] args)
    {
        int port;
        if (args.Length < 1 || !int.TryParse(args[0], out port))
        {
            Console.Error.WriteLine("usage: CcuServer <port>");
            return 2;
        }

        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("CCU server listening on http://127.0.0.1:" + port + "/");

        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            int status = 200;
            string body = Handle(context.Request, ref status);
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }

    static string Handle(HttpListenerRequest request, ref int status)
    {
        string[] parts = request.Url.AbsolutePath.Trim('/').Split('/');
        for (int i = 0; i < parts.Length; i++)
            parts[i] = Uri.UnescapeDataString(parts[i]);

        if (request.HttpMethod == "GET" && parts.Length >= 3 && parts[0] == "api")
        {
            if (parts.Length == 4 && parts[1] == "Connect")
            {
                Dictionary<string, DateTime> devices;
                if (!reports.TryGetValue(parts[2], out devices))
                    reports[parts[2]] = devices = new Dictionary<string, DateTime>();
                devices[parts[3]] = DateTime.UtcNow;
                return "OK";
            }
            if (parts.Length == 3 && parts[1] == "ConnectCount")
            {
                int count = 0;
                Dictionary<string, DateTime> devices;
                if (reports.TryGetValue(parts[2], out devices))
                {
                    foreach (DateTime time in devices.Values)
                    {
                        if (DateTime.UtcNow - time <= Window)
                            count++;
                    }
                }
                return count.ToString();
            }
        }
        status = 404;
        return "Not Found";
    }
}
