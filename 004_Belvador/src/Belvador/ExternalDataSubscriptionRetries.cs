/*
 * Retries ready external data subscription deliveries by spreading them over new threads. Run
 * loads up to thread count times per-thread count attempts, read from config with defaults of 20
 * and 5. It cuts the attempts into slices of the per-thread size and starts one thread per
 * non-empty slice. Each thread then sends its attempts one by one.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using EllaTix;

namespace Belvador
{
    public class ExternalDataSubscriptionRetries
    {
        private int ExternalSubscriptionTheadCount { get { return ConfigData.AppSettings("ExternalSubscriptionTheadCount", "20").ToInt(); } }
        private int ExternalSubscriptionCountPerThread { get { return ConfigData.AppSettings("ExternalSubscriptionCountPerThread", "5").ToInt(); } }
        private bool LogExternalSubscriptionAsException { get { return ConfigData.AppSettings("LogExternalSubscriptionAsException", "False").ToBool(); } }

        public void Run()
        {
            try
            {
                int threadCount = ExternalSubscriptionTheadCount;
                int countPerThread = ExternalSubscriptionCountPerThread;

                // With the defaults, this asks for at most 20 × 5 = 100 attempts.
                List<ExternalDataSubscriptionAttempt> attempts = ExternalDataSubscriptionAttempt.LoadReady(threadCount * countPerThread);
                if (attempts.Count == 0) return;

                // Slices are countPerThread long. With 12 attempts and 5 per thread, a=0 takes
                // 0–4, a=1 takes 5–9 and a=2 takes 10–11. When the count divides exactly, for
                // example 10, the <= condition allows a pass a=2 that takes nothing, and the
                // empty-list check below skips it.
                for (int a = 0; (a * countPerThread) <= attempts.Count; a++)
                {
                    List<ExternalDataSubscriptionAttempt> maxAttemptsThread = new List<ExternalDataSubscriptionAttempt>();

                    for (int i = 0; i < countPerThread; i++)
                    {
                        if (attempts.Count <= i + (a * countPerThread)) break;

                        maxAttemptsThread.Add(attempts[i + (a * countPerThread)]);
                    }

                    if (maxAttemptsThread.Count > 0)
                    {
                        // Threads are started but not joined, so Run can return while sends are
                        // still running. Each thread runs under the en-US culture.
                        new Thread(RunAttempts) { CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("en-US") }.Start(maxAttemptsThread);
                    }
                }
            }
            catch (Exception e)
            {
                e.Log("ExternalDataSubscriptionRetries.Run - ");
            }
        }

        private void RunAttempts(object attempts)
        {
            List<ExternalDataSubscriptionAttempt> threadedAttempts = (List<ExternalDataSubscriptionAttempt>)attempts;
            foreach (ExternalDataSubscriptionAttempt attempt in threadedAttempts)
            {
                try
                {
                    ExternalDataSubscription subscription = ExternalDataSubscription.Load(attempt.ExternalDataSubscriptionID);
                    subscription.Send(attempt);
                }
                catch (Exception ex)
                {
                    // Send failures are logged only when LogExternalSubscriptionAsException is
                    // true; otherwise they are dropped and the next attempt proceeds.
                    if (this.LogExternalSubscriptionAsException)
                        ex.Log("ExternalDataSubscription.Send: str:" + attempt.Url);
                }
            }
        }
    }
}
