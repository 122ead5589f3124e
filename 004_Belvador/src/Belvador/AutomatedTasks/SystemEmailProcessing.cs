/*
 * Sends queued system emails. After claiming its schedule, it loads up to SystemEmailProcessCount
 * ready emails and caches each distinct content record by ID. It sends every email from the
 * account configured as AdminAccountID. SendEmail wraps the body in the account's best email
 * template, cached per account in _Templates, adds the semicolon-separated recipients and a JSON
 * metadata header, and sends through Util.SendMail.
 */
using System.Collections.Generic;
using System;
using System.Net.Mail;
using Belvador;
using EllaTix;


namespace Belvador.AutomatedTasks
{
    public class SystemEmailProcessing
    {
        /// <summary>
        /// The template cache lasts for the life of this instance, so a reused instance keeps the
        /// templates it found earlier.
        /// </summary>
        private Dictionary<long, EmailTemplate> _Templates = new Dictionary<long, EmailTemplate>();

        public void Run()
        {
            bool taskReady = true;
            foreach (ScheduledTasks schedule in ScheduledTasks.LoadAll())
            {
                if (schedule.ClassName.EndsWith("SystemEmailProcessing") == true && schedule.Ready() == true)
                {
                    taskReady = false;
                    schedule.MarkAsRan();
                    break;
                }
            }
            if (taskReady) return;

            List<SystemEmail> emailsToBeSent = SystemEmail.LoadReady(ConfigData.AppSettings("SystemEmailProcessCount").ToInt());
            if (emailsToBeSent.Count > 0)
            {
                Dictionary<long, SystemEmailContent> emailBodies = new Dictionary<long, SystemEmailContent>();

                Account systemAccount = Account.Load(ConfigData.AppSettings("AdminAccountID").ToLong());
                foreach (SystemEmail email in emailsToBeSent)
                {
                    try
                    {
                        // Each content record is loaded once per run and shared by all emails that
                        // reference it.
                        if (!emailBodies.ContainsKey(email.SystemEmailContentID)) emailBodies.Add(email.SystemEmailContentID, SystemEmailContent.Load(email.SystemEmailContentID));

                        SystemEmailContent sysEmailContent = emailBodies[email.SystemEmailContentID];

                        SendEmail(systemAccount, sysEmailContent.Subject, sysEmailContent.Body, email.ToAddress, email.SystemEmailID, email.CustomerID);
                    }
                    catch (Exception inner)
                    {
                        // A failed email is logged and the remaining ones are still sent.
                        inner.Log("SystemEmailProcessing.Run() SystemEmail toAddress:" + email.ToAddress + " SystemEmailID: " + email.SystemEmailID + " Message: ");
                    }
                }
            }
        }

        private EmailTemplate FindTemplate(Account account, String subject)
        {
            if(_Templates.ContainsKey(account.AccountID))
                return _Templates[account.AccountID];

            // When LoadBest returns null, a fallback wraps the content in a paragraph followed by
            // a signature; either result is cached, so the fallback keeps the subject of the first
            // email built for that account.
            EmailTemplate template = EmailTemplate.LoadBest(account, eEmailTemplateFlag.None);
            if (template == null)
            {
                template = new EmailTemplate();
                template.Subject = subject;
                template.Template = "<p>{Content}</p><p>Regards,<br />Sensor Monitoring Team</p>";
            }
            _Templates.Add(account.AccountID, template);

            return template;
        }
                
        public String SendEmail(Account account, String subject, String body, String toAddress, long systemEmailID, long customerID)
        {
            EmailTemplate bestTemplateFound = FindTemplate(account, subject);
            if (bestTemplateFound == null)
                return "Failed";

            //Build Email
            toAddress = toAddress.Replace(" ", "");
            // After all spaces are removed, splitting on ';' and dropping empty entries turns "a;
            // ;b;" into two addresses; input with no address leaves the array empty, and
            // toAddressList[0] then throws.
            String[] toAddressList = toAddress.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            using (MailMessage mail = new MailMessage())
            {
                mail.Subject = subject;
                // The first address is the one written into the CheckAddress metadata.
                String emailCheckedAddress = toAddressList[0].Replace(';', ' ').Trim();
                foreach (String emailAddress in toAddressList)
                {
                    if (!string.IsNullOrEmpty(emailAddress))
                    {
                        mail.To.SafeAdd(emailAddress.Trim());
                    }                        
                }

                mail.IsBodyHtml = true;
                mail.Body = bestTemplateFound.MailMergeOld(body);
                string headerStatmentStart = "{\"metadata\":{ \"SystemEmailID\": \"";
                string headerStatmentEnd = "\", \"CustomerID\": \"";
                string headerStatmentLast = "\", \"CheckAddress\": \"";
                string headerStatmentClose = "\"}}";
                // This builds one JSON object, for example {"metadata":{ "SystemEmailID": "12",
                // "CustomerID": "7", "CheckAddress": "<first address>"}}.
                string headStatement = headerStatmentStart + systemEmailID.ToString() + headerStatmentEnd + customerID + headerStatmentLast + emailCheckedAddress + headerStatmentClose; //We need the reciever email also so rather then storing it once more to just look it up
                mail.Headers.Add("X-MSYS-API", headStatement);

                try
                {
                    Util.SendMail(mail, account);
                    return "Sent";
                }
                catch (Exception exception)
                {
                    // Any send failure is rethrown as a new Exception that carries only the
                    // original message, and Run logs it per email.
                    throw new Exception("SystemEmail.SendEmail Error sending email " + exception.Message);
                }
            }
        }
    }
}
