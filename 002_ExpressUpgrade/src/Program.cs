/*
 * Decodes the single Base64 argument and, when its second '|' field equals this machine's name,
 * writes the argument unchanged to a ".ky" file beside the assembly.
 */
using System;
using System.Text;
using System.IO;
using System.Reflection;

namespace ExpressUpgrade {
class Program {
	static void Main (string[] args) {

		if (args.Length == 1) {
			string key = Encoding.UTF8.GetString(Convert.FromBase64String(args[0]));
			// Input without a '|' makes index 1 throw outside the try.
			string machineName = key.Split('|')[1];
			if (machineName == Environment.MachineName) {
				Assembly asm = Assembly.GetAssembly(typeof(Program));
				string currentDirectory = Path.GetDirectoryName(asm.Location);
				// The file is named from the Base64 machine name without '=' padding, so "PC"
				// gives "UEM.ky".
				string fileName = currentDirectory
				     + @"\" + Convert.ToBase64String(Encoding.UTF8.GetBytes(machineName)).TrimEnd('=') + ".ky";
				try {
					if (File.Exists(fileName)) File.Delete(fileName);
					StreamWriter writer = File.CreateText(fileName);
					writer.WriteLine(args[0]);
					writer.Close();
				} catch (Exception) {
					Console.WriteLine("Error saving key file");
				}
			}
		}
	}
}
}
