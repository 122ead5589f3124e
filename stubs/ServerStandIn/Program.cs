// Stand-in for the desktop program's gateway server (ExpressServer): console host of GatewayServer.
// Usage: ServerStandIn.exe <port> [sensorId ...]
// Standard input: "down <hex>" queues a message for the gateway (command and data of an MSAPI frame, e.g. 74 + sensor id LE + command),
// "config <hex>" queues a configuration page for the gateway (as "sendconfig" prints it back), "reform" a reform network,
// "sendconfig" asks the gateway for its configuration page; each goes with the next heartbeat. "quit" ends.
using System;
using System.Globalization;
using System.Linq;

namespace ServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 3000;
            uint[] sensors = args.Skip(1).Select(uint.Parse).ToArray();

            GatewayServer server = new GatewayServer();
            server.Log = Console.Out;
            server.Start(port, sensors);
            Console.WriteLine("Gateway server stand-in on 127.0.0.1:{0}, sensors: {1}", server.Port, string.Join(", ", sensors));

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] parts = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0)
                    continue;
                try
                {
                    if (parts[0] == "quit")
                        break;
                    byte[] data = parts.Length > 1 && parts[1].Length % 2 == 0 ? Enumerable.Range(0, parts[1].Length / 2)
                        .Select(i => byte.Parse(parts[1].Substring(i * 2, 2), NumberStyles.HexNumber)).ToArray() : null;
                    if (parts[0] == "down" && data != null)
                        server.QueueDownMessage(data);
                    else if (parts[0] == "config" && data != null)
                        server.QueueCommand(GatewayServer.Gateway_Config, data);
                    else if (parts[0] == "reform")
                        server.QueueCommand(GatewayServer.Reform_Network, null);
                    else if (parts[0] == "sendconfig")
                        server.QueueCommand(GatewayServer.Send_Gateway_Configuration, null);
                    else
                    {
                        Console.WriteLine("Commands: down <hex> | config <hex> | reform | sendconfig | quit");
                        continue;
                    }
                    Console.WriteLine("Queued for the next heartbeat");
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error: " + ex.Message);
                }
            }
            if (line == null)   // stdin closed (started in the background): keep serving until killed
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            server.Stop();
            return 0;
        }
    }
}
