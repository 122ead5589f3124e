/*
 * Installs or removes a Windows service by running an elevated batch file. A template batch file
 * at batFileLocation + batFileName has its placeholders filled and is saved back in place. It is
 * then started through the shell with the runas verb, and after one second it is overwritten with
 * a fresh sc template that holds the placeholders again, so the next call can find them. Both
 * methods log through Form1.Log and turn any exception into a false result.
 */
namespace pribeDor
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;
    using System.ComponentModel;
    using Microsoft.Win32;
    using System.Windows.Forms;
    using EllaTix;
    public  class CreateService
    {
       /// <summary>
       /// The location and file name are joined by plain concatenation, so the location must end
       /// with a path separator; for example C:\svc\ and install.bat give C:\svc\install.bat.
       /// </summary>
       public static bool Install(string serviceDirectoryPathAndName, string serviceName, string batFileName, string batFileLocation)
       {
           try
             {
                 // ReadAllText throws when the template is missing, which sends the call to the
                 // catch block and a false result.
                 string script = System.IO.File.ReadAllText(batFileLocation + batFileName);
                 // Quotes are stripped because the template wraps each placeholder in quotes; a
                 // name such as My "Svc" becomes My Svc, which yields sc create "My Svc".
                 script = script.Replace("[serviceName]", StripQuotes(serviceName));
                 script = script.Replace("[fileLocation]", StripQuotes(serviceDirectoryPathAndName));
                 

                 if (System.IO.File.Exists(batFileLocation + batFileName))
                 {
                     System.IO.File.Delete(batFileLocation + batFileName);
                     System.IO.File.WriteAllText(batFileLocation + batFileName, script);
                     Form1.Log("install service bat file created Successfully " + DateTime.UtcNow.ToStringSafe());
                 }
                 else
                 {
                     // The path chosen in the dialog is then written on a BackgroundWorker, so
                     // this method goes on without waiting for that write to finish.
                     SaveFileDialog savefile = new SaveFileDialog();
                     savefile.FileName = "InstallService";
                     savefile.DefaultExt = ".bat";
                     savefile.Filter = "All Files|*.*";
                     savefile.InitialDirectory = batFileLocation;
                     savefile.ShowDialog();
                     string filename = savefile.FileName;


                     BackgroundWorker verify = new BackgroundWorker();
                     verify.DoWork += delegate(object s, DoWorkEventArgs eh)
                     {
                         if (System.IO.File.Exists(filename))
                             System.IO.File.Delete(filename);
                         using (StreamWriter batFile = System.IO.File.CreateText(filename))
                         {
                             batFile.Write(script);

                             Form1.Log("install service bat file created Successfully " + DateTime.UtcNow.ToStringSafe());
                         }
                     };
                     verify.RunWorkerAsync(script);

                 }
                 #region create service
                 
                 // UseShellExecute with the runas verb asks Windows for elevation; the batch file
                 // is looked up by name in WorkingDirectory, and the Arguments string is passed to
                 // it.
                 Process prc = new Process
                 {
                     StartInfo = { UseShellExecute = true, Verb = "runas", Arguments = @"/env /user:Administrator cmd", CreateNoWindow = true, FileName = batFileName, WorkingDirectory = batFileLocation }
                 };
                 Process.Start(prc.StartInfo);
                 // The one-second pause lets the started batch file open its script before the
                 // template below replaces it on disk; the method never waits for the batch file
                 // to finish.
                 Thread.Sleep(1000);
                 // Pinging the loopback address twice works as a short delay inside the batch
                 // file, and its output is discarded.
                 script = "sc create \"[serviceName]\" start= auto binPath= \"[fileLocation]\" \r\nping -n 2 127.0.0.1  1>NUL";
           
               
                 // Writing the raw template back resets the file so the next call can fill in the
                 // placeholders again.
                 if (System.IO.File.Exists(batFileLocation + batFileName))
                 {
                     System.IO.File.Delete(batFileLocation + batFileName);
                     System.IO.File.WriteAllText(batFileLocation + batFileName, script);
                     Form1.Log("Uninstall service bat file created Successfully " + DateTime.UtcNow.ToStringSafe());
                 }
                 return true;

                 #endregion

             }
             catch (Exception e)
             {
                 Form1.Log(e.Message);

                 return false;
             }
        
       }
       /// <summary>
       /// Mirrors Install but fills only the [serviceName] placeholder, and afterwards restores an
       /// sc delete template in the batch file.
       /// </summary>
       public static bool UnInstall(string serviceName, string batFileName, string batFileLocation)
       {
           try
           {
               string script = System.IO.File.ReadAllText(batFileLocation + batFileName);
               script = script.Replace("[serviceName]", StripQuotes(serviceName));

               if (System.IO.File.Exists(batFileLocation + batFileName))
               {
                   System.IO.File.Delete(batFileLocation + batFileName);
                   System.IO.File.WriteAllText(batFileLocation + batFileName, script);
                   Form1.Log("Uninstall service bat file created Successfully " + DateTime.UtcNow.ToStringSafe());
               }
               else
               {
                   SaveFileDialog savefile = new SaveFileDialog();
                   savefile.FileName = "UnInstallService";
                   savefile.DefaultExt = ".bat";
                   savefile.Filter = "All Files|*.*";
                   savefile.InitialDirectory = batFileLocation;
                   savefile.ShowDialog();
                   string filename = savefile.FileName;


                   BackgroundWorker verify = new BackgroundWorker();
                   verify.DoWork += delegate(object s, DoWorkEventArgs eh)
                   {
                       if (System.IO.File.Exists(filename))
                           System.IO.File.Delete(filename);
                       using (StreamWriter batFile = System.IO.File.CreateText(filename))
                       {
                           batFile.Write(script);

                           Form1.Log("Uninstall service bat file created Successfully " + DateTime.UtcNow.ToStringSafe());
                       }
                   };
                   verify.RunWorkerAsync(script);

               }


               var prc = new Process
               {
                   StartInfo = { UseShellExecute = true, Verb = "runas", Arguments = @"/env /user:Administrator cmd", CreateNoWindow = true, FileName = batFileName, WorkingDirectory = batFileLocation }
               };

               Process.Start(prc.StartInfo);

               Thread.Sleep(1000);
               // Same reset as in Install, using sc delete; if the file no longer exists, it is
               // not recreated.
               script = "sc delete \"[serviceName]\"\r\nping -n 2 127.0.0.1  1>NUL";
               if (System.IO.File.Exists(batFileLocation + batFileName))
               {
                   System.IO.File.Delete(batFileLocation + batFileName);
                   System.IO.File.WriteAllText(batFileLocation + batFileName, script);
                   Form1.Log("Uninstall service bat file created Successfully " + DateTime.UtcNow.ToStringSafe());
               }
               return true;


          }
          catch (Exception e)
          {
              Form1.Log(e.Message);

              return false;
          }
        
       
       }

       /// <summary>
       /// Treats null as an empty string, so a null name fills its placeholder with nothing instead
       /// of throwing.
       /// </summary>
       private static string StripQuotes(string value)
       {
           return (value ?? string.Empty).Replace("\"", string.Empty);
       }
     }
}
