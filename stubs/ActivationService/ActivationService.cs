// Stand-in for the activation web service that the setup wizard asks for an activation key (EnterpriseSetup.xml, "Retrievekey").
// It always refuses: every request is answered with <Result>Activation Failed</Result>. It makes no key.
// Start: mono ActivationService.exe [port]   (default 8095, listens on 127.0.0.1 only)
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace ActivationService
{
    public static class Program
    {
        const string Refusal = "<?xml version=\"1.0\" encoding=\"utf-8\"?><Activation><Result>Activation Failed</Result></Activation>";

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8095;
            Start(port);
            Console.WriteLine("Activation service stand-in on http://127.0.0.1:{0}/ (refuses every activation)", port);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Listens on 127.0.0.1:port and answers each request with the refusal, until the listener is closed.</summary>
        public static HttpListener Start(int port)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Start();
            listener.BeginGetContext(Answer, listener);
            return listener;
        }

        static void Answer(IAsyncResult result)
        {
            HttpListener listener = (HttpListener)result.AsyncState;
            try
            {
                HttpListenerContext context = listener.EndGetContext(result);
                listener.BeginGetContext(Answer, listener);
                Console.WriteLine("Activation request refused: " + context.Request.Url.PathAndQuery);
                byte[] body = Encoding.UTF8.GetBytes(Refusal);
                context.Response.ContentType = "text/xml";
                context.Response.KeepAlive = false;
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // The listener was closed.
            }
        }
    }
}
