/*
 * Runs the data-statistics insert as a scheduled task. It claims the first due schedule whose
 * class name ends with DataStatisticalInvariance, marks it as ran, then calls
 * DataTableStatistics.InsertData and logs any failure instead of throwing.
 */
using System;
using Belvador;

namespace AutomatedTasks
{
    public class DataStatisticalInvariance
    {
        public void Run()
        {
            bool taskReady = true;
            DateTime nextRun = DateTime.MinValue;
            foreach (ScheduledTasks schedule in ScheduledTasks.LoadAll())
            {
                if (schedule.ClassName.EndsWith("DataStatisticalInvariance") == true && schedule.Ready() == true)
                {
                    taskReady = false;
                    schedule.MarkAsRan();
                    nextRun = schedule.LastRun.Add(schedule.Frequency);
                    break;
                }
            }
            // The flag is still true here only when no matching schedule was due.
            if (taskReady) return;
            try
            {
                /* ***********************
                    Insert Data Statistics 
                ************************ */
                DataTableStatistics.InsertData();
            }
            catch (Exception ex)
            {
                ex.Log("DataStatisticalInvariance.Run ");
            }
        }
    }

    
}
