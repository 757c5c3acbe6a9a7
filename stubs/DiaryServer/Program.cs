// Stand-in for the diary web server (see README): an HTTP server on 127.0.0.1 that serves the
// files of a folder by the request's path, and 404 for what is not there. The program reaches it
// through the http_proxy setting, so the request line may carry the whole address
// (GET http://diary-server.example/cgi-bin/dalylog.dat), whose host is then left aside.
// Usage: mono DiaryServer.exe <port> <folder>
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace DiaryServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                try
                {
                    NetworkStream stream = client.GetStream();
                    StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                    string[] request = (reader.ReadLine() ?? "").Split(' ');
                    while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                    string path = request.Length > 1 ? request[1] : "/";
                    if (path.StartsWith("http://"))
                    {
                        int slash = path.IndexOf('/', "http://".Length);
                        path = slash < 0 ? "/" : path.Substring(slash);
                    }
                    string file = Path.Combine(args[1], Uri.UnescapeDataString(path.Split('?')[0]).TrimStart('/'));
                    bool found = File.Exists(file);
                    byte[] body = found ? File.ReadAllBytes(file) : Encoding.ASCII.GetBytes("Not Found");
                    byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + (found ? "200 OK" : "404 Not Found")
                        + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    stream.Write(body, 0, body.Length);
                }
                catch (IOException)
                {
                    // The client hung up; the server goes on with the next one.
                }
            }
        }
    }
}
