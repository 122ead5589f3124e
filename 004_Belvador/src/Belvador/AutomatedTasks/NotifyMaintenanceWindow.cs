/*
 * Sends the active maintenance-window notice to its recipients by email and SMS in repeated
 * batches. Batches stop when no recipients remain or when only a minute is left before the task's
 * LastRun plus Frequency. Run records a MaintenanceWindowCustomer for every recipient it handles,
 * whether skipped by theme, sent or failed. If any message went out, it then mails a summary to a
 * configured address. CurrentWindow is set by Run and read by the send helpers and
 * addToSystemEmail, so they need a window loaded first. SMS goes either through a credit-charged
 * HTTP SMS API or through a carrier email-to-SMS address.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using System.Threading;

namespace Belvador.AutomatedTasks
{
    public class NotifyMaintenanceWindow
    {
        /// <summary>
        /// Window being processed; it stays null until Run loads one, and Run does nothing further
        /// when none is active.
        /// </summary>
        private MaintenanceWindow CurrentWindow = null;
        /// <summary>
        /// Per-AccountID template cache filled by FindTemplate, so each account's template is
        /// looked up once per instance.
        /// </summary>
        private Dictionary<long, EmailTemplate> _Templates = new Dictionary<long, EmailTemplate>();

        public void Run()
        {
            bool notReady = true;
            DateTime lastRun = DateTime.MinValue;
            foreach (var scheduledTask in ScheduledTasks.LoadAll())
            {
                if (scheduledTask.ClassName.EndsWith("NotifyMaintenanceWindow") && scheduledTask.Ready())
                {
                    notReady = false;
                    scheduledTask.MarkAsRan();
                    // lastRun is the task's LastRun plus its Frequency, read after MarkAsRan. The
                    // batch loop below runs only while the current time is more than a minute
                    // before it.
                    lastRun = scheduledTask.LastRun.Add(scheduledTask.Frequency);
                    break;
                }
            }
            if (notReady) return;

            CurrentWindow = MaintenanceWindow.LoadActive();
            if (CurrentWindow != null)
            {
                // Counts messages per channel, so a recipient who gets both email and SMS adds 2.
                int countMsg = 0;
                DateTime start = DateTime.UtcNow;
                while (DateTime.UtcNow < lastRun.AddMinutes(-1))
                {
                    // Recipients are reloaded at the start of every batch. The loop ends only when
                    // this list comes back empty or the time limit passes.
                    List<MaintenanceRecipient> recipients = MaintenanceRecipient.LoadRecipients(CurrentWindow.MaintenanceWindowID);
                    if (recipients.Count == 0)
                    {
                        //No more people to sent to
                        break;
                    }

                    foreach (MaintenanceRecipient cust in recipients)
                    {
                        AccountTheme theme = AccountTheme.Find(cust.Account);
                        // Recipients whose theme turns maintenance notices off are still recorded
                        // for the window, though no message is sent.
                        if (!theme.SendMaintenanceNotification)
                        {
                            // skipping for this theme
                            new MaintenanceWindowCustomer { MaintenanceWindowID = CurrentWindow.MaintenanceWindowID, CustomerID = cust.CustomerID }.Save();
                            continue;
                        }
                        try
                        {
                            if (cust.SendMaintenanceNotificationToEmail)
                            {
                                SendEmail(cust, null);
                                countMsg++;
                            }
                            if (cust.SendMaintenanceNotificationToPhone)
                            {
                                SendSMS(cust);
                                countMsg++;
                            }


                        }
                        catch (Exception ex)
                        {
                            ex.Log(String.Format("NotifyMaintenanceWindow.Run CustomerID:{0}", cust.CustomerID));
                        }
                        finally
                        {
                            // Recorded in finally, so a recipient whose send threw is still saved
                            // as handled for this window.
                            new MaintenanceWindowCustomer { MaintenanceWindowID = CurrentWindow.MaintenanceWindowID, CustomerID = cust.CustomerID }.Save();
                        }
                    }
                    Thread.Sleep(120000); //wait two minutes
                }
                // The summary goes out only when at least one message was sent. Its duration
                // covers all batches, including the two-minute waits.
                if (countMsg > 0)
                    SendMonitor(DateTime.UtcNow.Subtract(start), countMsg);
            }
        }

        private void SendMonitor(TimeSpan Duration, Int32 messagesSent)
        {
            using (MailMessage message = new MailMessage())
            {
                message.Subject = "Maintenance Window Notification Processing";
                // The summary recipient is the address stored under the
                // NewAccountNotificationEmail config key.
                message.To.Add(new MailAddress(ConfigData.FindValue("NewAccountNotificationEmail")));
                message.IsBodyHtml = true;
                message.Body = String.Format("Maintenance Notifications <br/><br/>Current UTC Date: {0}  <br/><br/>DisplayDate: {1}<br/><br/>Messages Sent: {2}<br/><br/>Duration in Seconds: {3}", DateTime.UtcNow, CurrentWindow.DisplayDate, messagesSent, Duration.TotalSeconds);

                try
                {
                    Util.SendMail(message, (AccountTheme)null);
                }
                catch (Exception ex)
                {
                    // The failure is rethrown with only the original message text, and Run does
                    // not catch this call.
                    throw new Exception("NotifyMaintenanceWindow.SendEmail Error sending email " + ex.Message);
                }
            }
        }

        private EmailTemplate FindTemplate(Account account)
        {
            // A cached template is returned at once. The fallback is cached as well, so LoadBest
            // is not retried for that account on this instance.
            if (_Templates.ContainsKey(account.AccountID)) return _Templates[account.AccountID];

            EmailTemplate template = EmailTemplate.LoadBest(account, 0);
            if (template == null)
            {
                template = new EmailTemplate();
                template.Subject = "Scheduled Maintenance";
                template.Template = "<p>{Content}</p><p>Regards,<br />Sensor Monitoring Team</p>";
            }
            _Templates.Add(account.AccountID, template);
            return template;
        }

        public void SendEmail(MaintenanceRecipient cust, string reason)
        {
            EmailTemplate template = FindTemplate(cust.Account);
            if (template == null)
                return;

            AccountTheme theme = AccountTheme.Find(cust.Account);

            // The window's email body is the default. A theme link with this recipient's
            // AccountThemeID and a non-blank OverriddenEmail replaces it, and when several links
            // match, the last one wins.
            String theBody = CurrentWindow.EmailBody;

            foreach(var attr in CurrentWindow.AcctThemeLink ){
                if(attr.AccountThemeID == theme.AccountThemeID)
                {
                    if (!String.IsNullOrWhiteSpace(attr.OverriddenEmail)) theBody = attr.OverriddenEmail;
                }
            }

            // A reason, passed when an SMS could not be delivered, is appended after a line break.
            if (!String.IsNullOrEmpty(reason)) theBody = theBody + "<br/>" + reason;

            using (MailMessage message = new MailMessage())
            {
                message.Subject = template.Subject;
                message.To.SafeAdd(cust.NotificationEmail, cust.FirstName + " " + cust.LastName);
                message.IsBodyHtml = true;
                // The chosen body is merged into the account's template together with the
                // recipient's email address.
                message.Body = template.MailMerge(theBody, cust.NotificationEmail);
                try
                {
                    Util.SendMail(message, cust.Account);
                }
                catch (Exception ex)
                {
                    // Wrapped and rethrown. Run logs it per recipient, and a call from SendSMS's
                    // final catch passes it on to Run as well.
                    throw new Exception("NotifyMaintenanceWindow.SendEmail Error sending email " + ex.Message);
                }
            }
        }

        public void addToSystemEmail(MaintenanceRecipient cust, MaintenanceWindow window)
        {
            try
            {
                // Queues the notice instead of sending it. The content row is saved first so its
                // SystemEmailContentID exists before the SystemEmail row is saved. That row points
                // to the content and is saved with status New and retries enabled. The subject
                // comes from the window argument but the body comes from CurrentWindow. Failures
                // are logged, not thrown.
                SystemEmail email = new SystemEmail();
                SystemEmailContent cont = new SystemEmailContent();
                cont.ModifiedDate = DateTime.UtcNow;
                cont.Subject = window.Description;
                cont.Body = CurrentWindow.EmailBody;
                cont.TemplateFlag = "Generic";
                cont.Save();

                email.CustomerID = cust.CustomerID;
                email.ToAddress = cust.NotificationEmail;
                email.CreateDate = DateTime.UtcNow;
                email.Status = "New";
                email.DoRetry = true;
                email.RetryCount = 0;
                email.SystemEmailContentID = cont.SystemEmailContentID;
                email.Save();

            }
            catch (Exception ex)
            {
                ex.Log("NotifyMaintenanceWindow.addToSystemEmail Failed");
            }
        }

        
        private void SendSMS(MaintenanceRecipient cust)
        {
            try
            {
                AccountTheme theme = AccountTheme.Find(cust.Account);

                // The SMS text starts from the window's SMSDescription and is replaced by a
                // non-blank OverriddenSMS from a matching theme link; the last match wins.
                String theBody = CurrentWindow.SMSDescription;

                foreach (var attr in CurrentWindow.AcctThemeLink)
                {
                    if (attr.AccountThemeID == theme.AccountThemeID)
                    {
                        if (!String.IsNullOrWhiteSpace(attr.OverriddenSMS)) theBody = attr.OverriddenSMS;
                    }
                }


                // Run calls this only when SendMaintenanceNotificationToPhone is set, so from Run
                // the else branch means the phone number is empty. The recipient then gets an
                // email with that reason.
                if (!string.IsNullOrEmpty(cust.NotificationPhone) && cust.SendMaintenanceNotificationToPhone)
                {
                    // The HTTP API path is taken only when the recipient uses direct SMS and an
                    // account SID is configured; otherwise the carrier email path below is used.
                    if (cust.DirectSMS && !string.IsNullOrEmpty(ConfigData.AppSettings("TwilioAccountSid")))
                    {
                        CreditSetting creditSetting = CreditSetting.LoadByAccountID(cust.AccountID);

                        Country country = Country.LoadBestByPhone(cust.NotificationPhone);
                        // Cost is the SMSCost of the country matched from the number, or 10 when
                        // no country matches. If Charge refuses it, nothing is posted and an email
                        // with the insufficient-credits reason goes out instead.
                        int cost = country != null ? country.SMSCost : 10;
                        if (NotificationCredit.Charge(cust.AccountID, cost))
                        {
                            // Send Message
                            string TWILIO_ACCOUNT_SID = ConfigData.AppSettings("TwilioAccountSid");
                            string TWILIO_AUTHENTICATION_TOKEN = ConfigData.AppSettings("TwilioAuthToken");
                            string from = Util.GetFromNumber(cust.Account);
                            string to = cust.NotificationPhone;
                            // The URL is the base API address plus the message resource, with
                            // {AccountSid} replaced by the configured SID. The SID and token are
                            // sent as network credentials.
                            string url = string.Format("{0}{1}", ConfigData.AppSettings("TwilioBaseAPI"), ConfigData.AppSettings("TwilioMessageResource")).Replace("{AccountSid}", TWILIO_ACCOUNT_SID);
                            System.Collections.Specialized.NameValueCollection options = new System.Collections.Specialized.NameValueCollection();
                            options.Add("From", from);
                            options.Add("To", to);
                            options.Add("Body", theBody);
                            string sResult = Util.HttpPost(url, options, new NetworkCredential(TWILIO_ACCOUNT_SID, TWILIO_AUTHENTICATION_TOKEN));

                            //Check for low credit
                            int remainingBalance = NotificationCredit.LoadRemainingCreditsForAccount(cust.AccountID);
                            if (creditSetting.CreditCompareValue > remainingBalance)
                            {
                                if (creditSetting.LastEmailDate < DateTime.UtcNow.AddDays(-1))
                                    CreditSetting.SendCreditNotification(creditSetting);
                            }
                        }
                        else
                        {
                            SendEmail(cust, "Insufficient credits to send SMS");
                        }
                    }
                    else
                    {
                        // On the carrier path the text is cut to its first 160 characters before
                        // any template is applied.
                        if (theBody.Length > 160)
                            theBody = theBody.Substring(0, 160);

                        // The recipient's email is used when there is no carrier or when the
                        // carrier gives an empty SMS address.
                        string address = cust.NotificationEmail;
                        SMSCarrier carrier = SMSCarrier.Load(cust.SMSCarrierID);
                        if (carrier != null)
                        {
                            string sms = carrier.SMSAddress(cust.NotificationPhone);
                            if (sms != string.Empty)
                            {
                                address = sms;
                                // Carriers that need authentication in the body get the account's
                                // Sms template, with {Content} and the phone number's digits
                                // filled in. The template can make the text longer than 160
                                // characters again.
                                if (carrier.AuthenticationInTemplateBody)
                                {
                                    var template = EmailTemplate.LoadBest(cust.Account, eEmailTemplateFlag.Sms);
                                    if (template != null && template.ContainsFlag(eEmailTemplateFlag.Sms))
                                    {
                                        theBody = template.Template
                                            .Replace("{Content}", theBody)
                                            .Replace("{Number}", cust.NotificationPhone.RemoveNonNumeric())
                                            .Replace("/r/n", "/n");
                                    }
                                }
                            }
                        }

                        using (MailMessage message = new MailMessage())
                        {
                            message.Subject = "Maintenance";
                            message.To.Add(new MailAddress(address, cust.FirstName + " " + cust.LastName));
                            message.IsBodyHtml = false;
                            message.Body = theBody;
                            try
                            {
                                Util.SendMail(message, cust.Account);
                            }
                            catch (Exception ex)
                            {
                                throw new Exception("NotifyMaintenanceWindow.SendTXT Error sending email " + ex.Message);
                            }
                        }
                    }
                }
                else
                {
                    SendEmail(cust, "No notification phone to send SMS");
                }
            }
            catch (Exception ex)
            {
                // Any failure in this method falls back to an email with an error reason,
                // including one thrown by the insufficient-credits or no-phone emails above. If
                // that email also fails, the exception reaches Run.
                SendEmail(cust, "Error sending SMS check mobile number"); // Something wrong with the number or email, send them one via email anyway, best attempt
            }
        }
    }
}
