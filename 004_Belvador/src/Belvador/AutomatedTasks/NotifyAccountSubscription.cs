/*
 * Sends subscription emails for base subscriptions once the scheduled task is ready. It works
 * through four sets in turn: those from LoadLastMonth, LoadLastWeek, LoadExpired and
 * LoadAutoDowngrade. Each pass skips accounts whose theme turns off subscription notifications and
 * picks the best template for that event flag. It builds a fallback template when none exists. The
 * auto-downgrade pass cuts the account back before mailing: non-primary users are deactivated and
 * sensor and gateway settings are clamped. Each subscription's mail work sits in its own try, so a
 * failure is logged and the next one is processed.
 */
using System;
using System.Collections.Generic;
using EllaTix.Interfaces;
using EllaTix;

namespace Belvador.AutomatedTasks
{
    public class NotifyAccountSubscription
    {
        public void Run()
        {
            bool notReady = true;
            // Uses the first matching ready task, marked as run before any email goes out; with no
            // ready match nothing is sent.
            foreach (ScheduledTasks scheduledTask in ScheduledTasks.LoadAll())
            {
                if (scheduledTask.ClassName.EndsWith("NotifyAccountSubscription") && scheduledTask.Ready())
                {
                    notReady = false;
                    scheduledTask.MarkAsRan();
                    break;
                }
            }
            if (notReady) return;


            //**** Notify Expiring
            var subscriptionsExpiringAll = AccountSubscription.LoadLastMonth(eAccountSubscriptionType.BaseSubscription);

            foreach (var subscription in subscriptionsExpiringAll)
            {
                AccountSubscription sub = subscription;
                // AccountTheme.Find runs outside the try, so an exception from it ends the whole
                // run instead of only this subscription. The same holds in the three passes below.
                AccountTheme accountTheme = AccountTheme.Find(sub.AccountID);
                if (!accountTheme.SendSubscriptionNotification)
                {
                    continue;
                }
                try
                {
                    // When LoadBest finds no template for this flag, a fallback with a fixed
                    // subject and a {Content} placeholder is built in its place.
                    EmailTemplate et = EmailTemplate.LoadBest(Account.Load(sub.AccountID), eEmailTemplateFlag.SubscriptionExpireMonth);
                    if (et == null)
                    {
                        et = new EmailTemplate();
                        et.Subject = "Belvador Subscription Expiring";
                        et.Template = "<p>This notification is from Belvador</p><p>{Content}</p><p>Regards,<br />garvaBex Sensor Cloud</p>";
                    }
                    sub.SendMail(et);
                }
                catch (Exception ex)
                {
                    ExceptionLog.Log(ex);
                }
            }

            // Same steps with the week template flag; a subscription returned by both loads gets
            // both emails, as nothing here removes duplicates.
            subscriptionsExpiringAll = AccountSubscription.LoadLastWeek(eAccountSubscriptionType.BaseSubscription);
            foreach (var subscription in subscriptionsExpiringAll)
            {
                AccountSubscription sub = subscription;
                AccountTheme accountTheme = AccountTheme.Find(sub.AccountID);
                if (!accountTheme.SendSubscriptionNotification)
                {
                    continue;
                }
                try
                {
                    EmailTemplate et = EmailTemplate.LoadBest(Account.Load(sub.AccountID), eEmailTemplateFlag.SubscriptionExpireWeek);
                    if (et == null)
                    {
                        et = new EmailTemplate();
                        et.Subject = "Belvador Subscription Expiring";
                        et.Template = "<p>This notification is from Belvador</p><p>{Content}</p><p>Regards,<br />garvaBex Sensor Cloud</p>";
                    }
                    sub.SendMail(et);
                }
                catch (Exception ex)
                {
                    ExceptionLog.Log(ex);
                }
            }

            // Same steps again, with the expired flag and an Expired subject in the fallback.
            subscriptionsExpiringAll = AccountSubscription.LoadExpired(eAccountSubscriptionType.BaseSubscription);
            foreach (var subscription in subscriptionsExpiringAll)
            {
                
                AccountSubscription sub = subscription;
                AccountTheme accountTheme = AccountTheme.Find(sub.AccountID);
                if (!accountTheme.SendSubscriptionNotification)
                {
                    continue;
                }
                try
                {
                    EmailTemplate et = EmailTemplate.LoadBest(Account.Load(sub.AccountID), eEmailTemplateFlag.SubscriptionExpireExpired);
                    if (et == null)
                    {
                        et = new EmailTemplate();
                        et.Subject = "Belvador Subscription Expired";
                        et.Template = "<p>This notification is from Belvador</p><p>{Content}</p><p>Regards,<br />garvaBex Sensor Cloud</p>";
                    }
                    sub.SendMail(et);
                }
                catch (Exception ex)
                {
                    ExceptionLog.Log(ex);
                }
            }
            // In this pass the account changes below are saved before the email goes out. If a
            // save throws, no email is sent, but the saves already made stay.
            subscriptionsExpiringAll = AccountSubscription.LoadAutoDowngrade(eAccountSubscriptionType.BaseSubscription);
            foreach (var subscription in subscriptionsExpiringAll)
            {

                AccountSubscription sub = subscription;
                AccountTheme accountTheme = AccountTheme.Find(sub.AccountID);
                if (!accountTheme.SendSubscriptionNotification)
                {
                    continue;
                }
                try
                {
                    EmailTemplate et = EmailTemplate.LoadBest(Account.Load(sub.AccountID), eEmailTemplateFlag.SubscriptionExpireAutoDowngrade);
                    if (et == null)
                    {
                        et = new EmailTemplate();
                        et.Subject = "Belvador Subscription Expired";
                        et.Template = "<p>This notification is from Belvador</p><p>{Content}</p><p>Regards,<br />garvaBex Sensor Cloud</p>";
                    }
                    /**** set account to only have primary contact
                     * set all sensors reporting to free values
                     * 
                     * */
                    Account accToDwn = Account.Load(sub.AccountID);
                    //set disable users
                    List<Customer> custList = Customer.LoadAllByAccount(accToDwn.AccountID);
                    foreach (var customer in custList)
                    {
                        // Only users of this account who are not its primary contact are
                        // deactivated, so the primary contact keeps access.
                        if (customer.AccountID == accToDwn.AccountID)
                        {
                            if (accToDwn.PrimaryContactID != customer.CustomerID)
                            {
                                customer.IsActive = false;
                                customer.Save();
                            }

                        }
                    }

                    //Update Sensors
                    List<Sensor> sensorList = Sensor.LoadByAccountID(accToDwn.AccountID);
                    
                    // Each limit only moves a setting toward the reduced level. For example,
                    // ReportInterval 60 becomes 120 while 300 is left alone, and
                    // MeasurementsPerTransmission 10 becomes 6. IsDirty then decides whether a
                    // save is needed.
                    foreach (var sensor in sensorList)
                    {
                        //report intervals
                        if (sensor.ReportInterval < 120) sensor.ReportInterval = 120;
                        if (sensor.ActiveStateInterval < 120) sensor.ActiveStateInterval = 120;
                        if (sensor.MinimumCommunicationFrequency < 250) sensor.MinimumCommunicationFrequency = 250;
                        //messages per report
                        if (sensor.MeasurementsPerTransmission > 6) sensor.MeasurementsPerTransmission = 6;
                        
                        //save sensor if dirty
                        if(sensor.IsDirty) sensor.Save();
                        //save gatway if dirty
                        if (sensor.SensorTypeID == (long)eSensorTypeID.Gateway)
                        {
                            // For gateway-type sensors, the linked gateway's ReportInterval is
                            // copied from the already clamped sensor value and saved only if the
                            // gateway reports IsDirty.
                            var gateway = Gateway.LoadBySensorID(sensor.SensorID);
                            if (gateway != null)
                            {
                                //set gateway to the matching values.
                                gateway.ReportInterval = sensor.ReportInterval;

                                if (gateway.IsDirty) gateway.Save();
                            }
                        }
                    }
                    // The downgrade email goes out last, after every user and sensor change for
                    // the account has been applied.
                    sub.SendMail(et);
                }
                catch (Exception ex)
                {
                    ExceptionLog.Log(ex);
                }
            }
        }
    }
}
