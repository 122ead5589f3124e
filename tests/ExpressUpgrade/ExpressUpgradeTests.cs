/*
 * Runs the ExpressUpgrade program in-process with a key whose middle field is this machine's name
 * plus "-other". It then checks that the set of .ky files under the folder above the program's own
 * is unchanged.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using Xunit;

namespace Tests.ExpressUpgrade
{
    public class ExpressUpgradeTests
    {
        [Fact]
        public void KeyNamingAnotherMachineWritesNoKeyFile()
        {
            Assembly asm = Assembly.Load("ExpressUpgrade");
            // Without MONO_IOMAP the program's "\\" joins the file name onto the parent folder: watch both.
            string folder = Path.GetDirectoryName(Path.GetDirectoryName(asm.Location));
            // The file list is joined into one string before and after the run, so any added or
            // removed .ky file changes it.
            string before = string.Join("|", Directory.GetFiles(folder, "*.ky", SearchOption.AllDirectories));
            string key = Convert.ToBase64String(Encoding.UTF8.GetBytes("ABCD-1234|" + Environment.MachineName + "-other|Enterprise"));

            // Main is static and non-public, so it is found through reflection and called with the
            // key as its only argument.
            asm.GetType("ExpressUpgrade.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic)
               .Invoke(null, new object[] { new string[] { key } });

            Assert.Equal(before, string.Join("|", Directory.GetFiles(folder, "*.ky", SearchOption.AllDirectories)));
        }
    }
}
