using System;
using System.Text;

namespace Belvador
{
    public static class BelvadorUtil
    {
        /// <summary>
        /// Writes the bytes as one string of two hex digits per byte ("0A1BFF").
        /// </summary>
        public static string FormatBytesToStringArray(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
                sb.Append(b.ToString("X2"));
            return sb.ToString();
        }

        /// <summary>
        /// Reads a string of two hex digits per byte back into the bytes.
        /// </summary>
        public static byte[] FormatStringToByteArray(string hex)
        {
            hex = hex.Trim();
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            return bytes;
        }

        /// <summary>
        /// Fills the field of the configuration page at startIndex, length bytes long, with value and zeros after it
        /// (value is cut at length).
        /// </summary>
        public static void FillVariableLengthConfig(ref byte[] config, int startIndex, int length, byte[] value)
        {
            int count = value.Length > length ? length : value.Length;
            Array.Copy(value, 0, config, startIndex, count);
            for (int i = startIndex + count; i < startIndex + length; i++)
                config[i] = 0;
        }

        /// <summary>
        /// The folder the desktop program logs to: App.config "logfilePath" ([SpecialFolder] names replaced),
        /// else the program's folder; ends with a separator.
        /// </summary>
        public static string LogFileDirectory
        {
            get
            {
                System.Reflection.Assembly program = System.Reflection.Assembly.GetEntryAssembly();
                string dir = program != null ? System.IO.Path.GetDirectoryName(program.Location) : AppDomain.CurrentDomain.BaseDirectory;
                string configured = System.Configuration.ConfigurationManager.AppSettings["logfilePath"];
                if (!string.IsNullOrEmpty(configured))
                {
                    dir = configured;
                    foreach (Environment.SpecialFolder folder in Enum.GetValues(typeof(Environment.SpecialFolder)))
                        dir = dir.Replace(string.Format("[{0}]", Enum.GetName(typeof(Environment.SpecialFolder), folder)), Environment.GetFolderPath(folder));
                }
                if (!dir.EndsWith("/") && !dir.EndsWith(@"\")) dir += System.IO.Path.DirectorySeparatorChar;
                return dir;
            }
        }

        /// <summary>
        /// Sends the mail; false when the server refused a recipient (other failures are thrown).
        /// </summary>
        public static bool SendMail(System.Net.Mail.MailMessage message, System.Net.Mail.SmtpClient smtp)
        {
            try
            {
                smtp.Send(message);
                return true;
            }
            catch (System.Net.Mail.SmtpFailedRecipientException)
            {
                return false;
            }
        }

        /// <summary>
        /// Whether the code on a device's label belongs to its id: the Luhn check digit of the id's decimal digits.
        /// </summary>
        public static bool ValidateCheckDigit(long id, string code)
        {
            if (id < 0 || string.IsNullOrEmpty(code)) return false;
            string digits = id.ToString();
            int sum = 0;
            for (int i = 0; i < digits.Length; i++)
            {
                int d = digits[digits.Length - 1 - i] - '0';
                if (i % 2 == 0) { d *= 2; if (d > 9) d -= 9; }
                sum += d;
            }
            return code.Trim() == ((10 - sum % 10) % 10).ToString();
        }
    }
}
