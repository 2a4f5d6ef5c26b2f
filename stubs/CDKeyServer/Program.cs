// Stands in for the CD-key licence server: it reads each activation request and always refuses it.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

// The address AppConfig's cdkeyUrl names, or another one given as the first argument.
string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8090/cdkey/";
HttpListener listener = new HttpListener();
listener.Prefixes.Add(prefix);
listener.Start();
Console.WriteLine("CD-key server on " + prefix);
while (true)
{
    HttpListenerContext context = listener.GetContext();
    var form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
    Console.WriteLine("appId " + form["appId"] + ", cdKey " + form["cdKey"] + ": refused");
    // "used,allowed,success": success 0 is a refused key.
    byte[] reply = Encoding.UTF8.GetBytes("0,0,0");
    context.Response.OutputStream.Write(reply, 0, reply.Length);
    context.Response.Close();
}
