/*
 * Holds a switch for HTTPS certificate checks, plus two event-argument types that carry a data
 * message or a gateway message to handlers.
 */
using System;
using System.Configuration;
using System.Net;
using System.Security.Cryptography.X509Certificates;

namespace ZalleDex
{
    public static class Util
    {
        public static void SetCertificatePolicy()
        {
            // The callback is added only when the IgnoreSSLError app setting reads as true or a
            // debugger is attached, and a missing setting converts to false. Each call adds the
            // handler again, because += appends to the delegate.
            if (Convert.ToBoolean(ConfigurationManager.AppSettings["IgnoreSSLError"]) || System.Diagnostics.Debugger.IsAttached)
                ServicePointManager.ServerCertificateValidationCallback += RemoteCertificateValidate;
        }

        private static bool RemoteCertificateValidate(
           object sender, X509Certificate cert,
            System.Security.Cryptography.X509Certificates.X509Chain chain,
            System.Net.Security.SslPolicyErrors error)
        {
            // accept only certificates that pass the platform's validation
            if (error == System.Net.Security.SslPolicyErrors.None)
                return true;

            // Any failure is written to the console, and returning false rejects the connection.
            System.Console.WriteLine("Warning, certificate validation failed: " + error);
            return false;
        }
    }

    public class DataMessageDBEventArgs : EventArgs
    {
        /// <summary>
        /// This is read-only: the message is set once in the constructor.
        /// </summary>
        public Belvador.DataMessage Message { get { return _Message; } }

        private Belvador.DataMessage _Message;
        public DataMessageDBEventArgs(Belvador.DataMessage message)
        {
            this._Message = message;
        }
    }

    public class GatewayMessageDBEventArgs : EventArgs
    {
        public Belvador.GatewayMessage Message { get { return _Message; } }

        private Belvador.GatewayMessage _Message;
        public GatewayMessageDBEventArgs(Belvador.GatewayMessage dm)
        {
            _Message = dm;
        }
    }
}
