// Stand-in for the internet time server (a NIST daytime server) the game asks for trusted time: serves 127.0.0.1 only, started and stopped by a run or a test.
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// On connect it sends one daytime line in the NIST format and closes, e.g.
/// "\n60000 23-02-25 12:34:56 00 0 0  50.0 UTC(NIST) * \n". A client that sends an HTTP request
/// instead gets a small page marked "schema.org/WebPage", which the connectivity check looks for.
/// </summary>
public static class TimeServer
{
    private static readonly DateTime MjdZero = new DateTime(1858, 11, 17);
    private static TcpListener listener;

    /// <summary>
    /// The UTC time it answers with; tests may set a fixed time.
    /// </summary>
    public static Func<DateTime> Clock = () => DateTime.UtcNow;

    /// <summary>
    /// Starts listening on 127.0.0.1 and returns the port (port 0 picks a free one).
    /// </summary>
    public static int Start(int port)
    {
        Stop();
        TcpListener l = new TcpListener(IPAddress.Loopback, port);
        l.Start();
        listener = l;
        Thread thread = new Thread(() => Accept(l));
        thread.IsBackground = true;
        thread.Start();
        return ((IPEndPoint)l.LocalEndpoint).Port;
    }

    public static void Stop()
    {
        TcpListener l = listener;
        listener = null;
        if (l != null)
        {
            l.Stop();
        }
    }

    private static string DaytimeLine(DateTime utc)
    {
        int mjd = (int)(utc.Date - MjdZero).TotalDays;
        return string.Format(CultureInfo.InvariantCulture, "\n{0:00000} {1:yy-MM-dd HH:mm:ss} 00 0 0  50.0 UTC(NIST) * \n", mjd, utc);
    }

    private static void Accept(TcpListener l)
    {
        while (true)
        {
            TcpClient client;
            try
            {
                client = l.AcceptTcpClient();
            }
            catch (Exception)
            {
                return;
            }
            ThreadPool.QueueUserWorkItem(_ => Serve(client));
        }
    }

    private static void Serve(TcpClient client)
    {
        try
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                string reply;
                // A daytime client sends nothing; an HTTP client sends its request at once.
                if (client.Client.Poll(200000, SelectMode.SelectRead) && client.Available > 0)
                {
                    byte[] buffer = new byte[4096];
                    string request = string.Empty;
                    stream.ReadTimeout = 1000;
                    while (!request.Contains("\r\n\r\n") && request.Length < buffer.Length)
                    {
                        int n = stream.Read(buffer, 0, buffer.Length);
                        if (n <= 0)
                        {
                            break;
                        }
                        request += Encoding.ASCII.GetString(buffer, 0, n);
                    }
                    string body = "<html itemscope itemtype=\"http://schema.org/WebPage\"><body>time server</body></html>";
                    reply = "HTTP/1.1 200 OK\r\nContent-Type: text/html\r\nContent-Length: " + body.Length
                        + "\r\nConnection: close\r\n\r\n" + body;
                }
                else
                {
                    reply = DaytimeLine(Clock());
                }
                byte[] bytes = Encoding.ASCII.GetBytes(reply);
                stream.Write(bytes, 0, bytes.Length);
            }
        }
        catch (Exception)
        {
        }
    }
}
