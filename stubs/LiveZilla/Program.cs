// Stand-in for the LiveZilla support server, which can't be had here: it answers the two calls of the
// hand-off page. docs/ChatStatus.php gives the chat status that it was started with; server.php?request=track
// records the visit as a line in the track file. Anything else is 404.
// Usage: mono LiveZilla.exe <listener prefix, such as http://127.0.0.1:8091/> <chat status> <track file>
using System;
using System.IO;
using System.Net;
using System.Text;

class Program
{
    static void Main(string[] args)
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(args[0]);
        listener.Start();
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            string strPath = context.Request.Url.AbsolutePath;
            string strAnswer = string.Empty;
            if (strPath.EndsWith("/docs/ChatStatus.php"))
            {
                strAnswer = args[1];
            }
            else if (strPath.EndsWith("/server.php") && context.Request.QueryString["request"] == "track")
            {
                File.AppendAllText(args[2], DateTime.Now.ToString("s") + " " + context.Request.Url.Query + Environment.NewLine);
            }
            else
            {
                context.Response.StatusCode = 404;
            }
            byte[] arrAnswer = Encoding.UTF8.GetBytes(strAnswer);
            context.Response.OutputStream.Write(arrAnswer, 0, arrAnswer.Length);
            context.Response.Close();
        }
    }
}
