// Stand-in for the USB radio gateway device: console host of the gateway simulator (see Simulator.cs).
// Usage: GatewaySimulator.exe [port] [gatewayId] [channel]   (port defaults to USBRADIO_PORT, else 47001)
// Standard input: "data <sensorId> <hex> [sensorType]" sends a sensor data frame, "sensors" lists the registered sensors, "quit" ends.
using System;
using System.Globalization;

namespace GatewaySimulator
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 47001;
            string env = Environment.GetEnvironmentVariable("USBRADIO_PORT");
            if (!String.IsNullOrEmpty(env))
                port = Int32.Parse(env);
            if (args.Length > 0)
                port = Int32.Parse(args[0]);
            uint gatewayId = args.Length > 1 ? UInt32.Parse(args[1]) : 100000;
            byte channel = args.Length > 2 ? Byte.Parse(args[2]) : (byte)11;

            Simulator simulator = new Simulator();
            simulator.Log = Console.Out;
            simulator.Start(port, gatewayId, channel);
            Console.WriteLine("Gateway {0} on channel {1} listening on 127.0.0.1:{2}", gatewayId, channel, simulator.Port);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] parts = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0)
                    continue;

                try
                {
                    switch (parts[0].ToLowerInvariant())
                    {
                        case "data":
                            uint sensorId = UInt32.Parse(parts[1]);
                            byte[] data = ParseHex(parts.Length > 2 ? parts[2] : String.Empty);
                            ushort sensorType = parts.Length > 3 ? UInt16.Parse(parts[3]) : (ushort)0;
                            if (!simulator.SendData(sensorId, data, sensorType))
                                Console.WriteLine("No host connected");
                            break;
                        case "sensors":
                            Console.WriteLine("Registered: {0}", String.Join(", ", Array.ConvertAll(simulator.RegisteredSensors, s => s.ToString())));
                            break;
                        case "quit":
                            simulator.Stop();
                            return 0;
                        default:
                            Console.WriteLine("Commands: data <sensorId> <hex> [sensorType] | sensors | quit");
                            break;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error: " + ex.Message);
                }
            }

            // stdin closed (e.g. started in the background): keep serving until killed
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            return 0;
        }

        private static byte[] ParseHex(string hex)
        {
            if (hex.Length % 2 != 0)
                throw new FormatException("hex data needs an even number of digits");
            byte[] data = new byte[hex.Length / 2];
            for (int i = 0; i < data.Length; i++)
                data[i] = Byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber);
            return data;
        }
    }
}
