// Stand-in for the ad-config server that AdControl reads: a plain stand-in serving HTTP/1.1 GET
// on 127.0.0.1 over TcpListener, one request at a time on a background thread, Connection: close.
//   /app/unity_url.json   Config as JSON: "<pkg>1" (comment open "1"/"0"), "param.<pkg>1" (online
//                         param), "child.<pkg>1", "show.<pkg>1", "<pkg>" (URL of the next document)
//   /app/<pkg>.txt        AdParams as JSON (param6..9, rewardid, rewardrate), in the form
//                         AdControl.decrypt reads: each character's code + 27, then '%'
// Both documents are built from the dictionaries on each request, so a test can change or remove
// a key. Anything else is 404.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using UnityEngine;

public class AdServer : IDisposable
{
    public readonly string PackageName;
    public readonly Dictionary<string, string> Config = new Dictionary<string, string>();
    public readonly Dictionary<string, string> AdParams = new Dictionary<string, string>();

    private readonly TcpListener listener;
    private Thread thread;
    private volatile bool running;

    // Binds 127.0.0.1:port at once (0 = any free port) so that Port and the URLs are known;
    // requests are answered once Start is called.
    public AdServer(string packageName, int port = 0)
    {
        PackageName = packageName;
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;

        Config[packageName + "1"] = "1";
        Config["param." + packageName + "1"] = "";
        Config["child." + packageName + "1"] = "0";
        Config["show." + packageName + "1"] = "0";
        Config[packageName] = AdParamsUrl;

        AdParams["param6"] = "ca-app-pub-0000000000000000/1111111111";
        AdParams["param8"] = "0.5";
        AdParams["param7"] = "ca-app-pub-0000000000000000/2222222222";
        AdParams["param9"] = "0.5";
        AdParams["rewardid"] = "ca-app-pub-0000000000000000/3333333333";
        AdParams["rewardrate"] = "1";
    }

    public int Port { get; private set; }

    public string ConfigPath
    {
        get { return "/app/unity_url.json"; }
    }

    public string AdParamsPath
    {
        get { return "/app/" + PackageName + ".txt"; }
    }

    public string ConfigUrl
    {
        get { return "http://127.0.0.1:" + Port + ConfigPath; }
    }

    public string AdParamsUrl
    {
        get { return "http://127.0.0.1:" + Port + AdParamsPath; }
    }

    public void Start()
    {
        if (running)
        {
            return;
        }
        listener.Start();
        running = true;
        thread = new Thread(Serve);
        thread.IsBackground = true;
        thread.Name = "AdServer";
        thread.Start();
        Debug.Log("AdServer: serving " + ConfigUrl);
    }

    public void Stop()
    {
        if (!running)
        {
            listener.Stop();
            return;
        }
        running = false;
        listener.Stop();
        thread.Join();
        Debug.Log("AdServer: stopped");
    }

    public void Dispose()
    {
        Stop();
    }

    // AdControl.decrypt's form: each character's code + 27 in decimal, each followed by '%'.
    public static string Encode(string text)
    {
        StringBuilder encoded = new StringBuilder();
        foreach (char c in text)
        {
            encoded.Append((int)c + 27).Append('%');
        }
        return encoded.ToString();
    }

    private void Serve()
    {
        while (running)
        {
            TcpClient client;
            try
            {
                client = listener.AcceptTcpClient();
            }
            catch (SocketException)
            {
                break;
            }
            catch (ObjectDisposedException)
            {
                break;
            }
            catch (InvalidOperationException)
            {
                break;
            }
            try
            {
                using (client)
                {
                    Answer(client);
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("AdServer: request failed: " + e.Message);
            }
        }
    }

    private void Answer(TcpClient client)
    {
        client.ReceiveTimeout = 5000;
        client.SendTimeout = 5000;
        NetworkStream stream = client.GetStream();
        string head = ReadHead(stream);
        string[] requestLine = head.Split("\r\n")[0].Split(' ');
        if (requestLine.Length < 3)
        {
            Respond(stream, 400, "Bad Request", "text/plain", "bad request\n");
            return;
        }
        string method = requestLine[0];
        string path = requestLine[1];
        int query = path.IndexOf('?');
        if (query >= 0)
        {
            path = path.Substring(0, query);
        }

        int status;
        if (method != "GET")
        {
            status = Respond(stream, 405, "Method Not Allowed", "text/plain", "only GET\n");
        }
        else if (path == ConfigPath)
        {
            status = Respond(stream, 200, "OK", "application/json", ToJson(Config));
        }
        else if (path == AdParamsPath)
        {
            status = Respond(stream, 200, "OK", "text/plain", Encode(ToJson(AdParams)));
        }
        else
        {
            status = Respond(stream, 404, "Not Found", "text/plain", "not found\n");
        }
        Debug.Log("AdServer: " + method + " " + requestLine[1] + " -> " + status);
    }

    private static string ToJson(Dictionary<string, string> values)
    {
        return JsonSerializer.Serialize(values);
    }

    // The request line and headers, up to the blank line (a GET has no body).
    private static string ReadHead(NetworkStream stream)
    {
        StringBuilder head = new StringBuilder();
        byte[] one = new byte[1];
        while (head.Length < 16384)
        {
            if (stream.Read(one, 0, 1) == 0)
            {
                break;
            }
            head.Append((char)one[0]);
            if (head.Length >= 4 && head[head.Length - 1] == '\n' && head.ToString(head.Length - 4, 4) == "\r\n\r\n")
            {
                break;
            }
        }
        return head.ToString();
    }

    private static int Respond(NetworkStream stream, int status, string reason, string contentType, string body)
    {
        byte[] content = Encoding.UTF8.GetBytes(body);
        string header = "HTTP/1.1 " + status + " " + reason + "\r\n"
            + "Content-Type: " + contentType + "; charset=utf-8\r\n"
            + "Content-Length: " + content.Length + "\r\n"
            + "Connection: close\r\n\r\n";
        byte[] headerBytes = Encoding.ASCII.GetBytes(header);
        stream.Write(headerBytes, 0, headerBytes.Length);
        stream.Write(content, 0, content.Length);
        stream.Flush();
        return status;
    }
}
