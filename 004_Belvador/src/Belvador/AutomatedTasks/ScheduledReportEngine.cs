/*
 * Emails scheduled reports. Run first checks that its own scheduled-task entry is ready and marks
 * it as ran. It then filters the ready report schedules by account-local date and schedule type,
 * hands the survivors to RunReports, and purges stored report files older than a configured number
 * of days. For each schedule, RunReports runs the report's SQL and turns the tables into CSV text,
 * or into files from a plugin class loaded by reflection when a ReportBuilder is named. Output is
 * uploaded to storage and linked, or attached, depending on whether a storage connection string is
 * configured.
 */
using Belvador.AutomatedTasks.ReportProcessing;
using Newtonsoft.Json;
using EllaTix;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace Belvador.AutomatedTasks
{
	public class ScheduledReportEngine
	{

		public void Run()
		{
			//--------------------------------------------------------------------
			#region Check Schedule

			bool shouldRun = true;
			// The flag only becomes false when an entry whose ClassName ends with this class's
			// name is Ready. That entry is marked as ran before any report work starts, so a later
			// failure does not stop it being marked.
			foreach (var task in ScheduledTasks.LoadAll())
			{
				if (task.ClassName.EndsWith("ScheduledReportEngine") && task.Ready())
				{
					shouldRun = false;
					task.MarkAsRan();
					break;
				}
			}

			// The method continues only when the loop above found and marked a ready entry; with
			// no such entry it returns here.
			if (shouldRun == true) { // lets take a quick breather. we shouldnt be here
				return;
			}
			#endregion

			//--------------------------------------------------------------------
			#region Get Reports Ready To Run

			DateTime utcNow = DateTime.UtcNow;
			List<ReportSchedule> toRun = new List<ReportSchedule>();

			foreach (ReportSchedule reportSchedule in ReportSchedule.LoadReady())
			{
				// Every date test below uses the account's local date, not UTC, so "day 1" and
				// "Monday" follow the account's time zone.
				DateTime accountLocalTime = TimeZone.GetLocalTimeById(utcNow, reportSchedule.Account.TimeZoneID);
				// The window is inclusive: a local date equal to StartDate or EndDate still runs.
				if (accountLocalTime.Date < reportSchedule.StartDate || accountLocalTime.Date > reportSchedule.EndDate)
				{
					// report is expired
					continue;
				}

				switch (reportSchedule.ScheduleType)
				{
					case EllaTix.eReportScheduleType.Monthly:
						// A monthly schedule runs only on the first day of the month whose number
						// matches Schedule. For example, Schedule "3" runs on March 1 only.
						if (accountLocalTime.Date.Month.ToString() != reportSchedule.Schedule || accountLocalTime.Date.Day != 1)
						{
							continue;
						}
						break;
					case EllaTix.eReportScheduleType.Daily:
						// Schedule is compared with the day of the month, not the weekday. For
						// example, Schedule "15" runs on the 15th.
						if (accountLocalTime.Date.Day.ToString() != reportSchedule.Schedule)
						{
							continue;
						}
						break;
					case EllaTix.eReportScheduleType.Weekly:
						// DayOfWeek counts from Sunday = 0, so adding 1 maps Sunday to "1" and
						// Saturday to "7". That 1..7 value must equal Schedule.
						if (((int)accountLocalTime.Date.DayOfWeek + 1).ToString() != reportSchedule.Schedule)
						{
							continue;
						}
						break;
					case EllaTix.eReportScheduleType.Once:
						// dont do any filtering here as it is sent in already
						break;
					case EllaTix.eReportScheduleType.Yearly:
						// The schedule is added to the run list and deactivated. The change
						// persists because RunReports saves each schedule in its finally block.
						reportSchedule.IsActive = false;
						break;
					default:
						// Any other schedule type is never run.
						continue;
				}
				toRun.Add(reportSchedule);
			}
			#endregion

			//--------------------------------------------------------------------
			#region Run Reports

			RunReports(toRun);

			#endregion

			//--------------------------------------------------------------------
			#region Purge the old reports
			try
			{
				int daysToKeepReports = ConfigData.AppSettings("DeleteReportAfter").ToInt();
				if (daysToKeepReports > 0)
				{
					DateTime lessThisDate = DateTime.UtcNow.AddDays((daysToKeepReports * -1));
					DeleteReportsOldReports(lessThisDate);
				}
			}
			catch (Exception)
			{
				ExceptionLog.Log(new Exception("ScheduledReportEngine.Run() -> DeleteReportsOldReports() -> the datetime param is null"));
			}
			#endregion

		}


		/// <summary>
		/// Each schedule is processed independently. An exception in one is caught inside the loop,
		/// so the remaining schedules still run.
		/// </summary>
		public static void RunReports(List<ReportSchedule> Reports)
		{
			foreach (ReportSchedule reportSchedule in Reports)
			{

				DateTime ranAt = DateTime.UtcNow;
				var result = new ReportScheduleResult();
				result.ReportScheduleID = reportSchedule.ReportScheduleID;
				result.RunDate = ranAt;
				result.ResultType = EllaTix.eReportScheduleResultType.Pending;
				// Saved at Pending before any work. The later ResultType changes are written only
				// by the finally block. A failure therefore records the last stage reached, such
				// as QueryRunning or QueryFinished.
				result.Save();

				using (var message = new System.Net.Mail.MailMessage())
				{
					try
					{
						#region gather email message


						// Only the template's Template text is used for the body below. The
						// subject always comes from the schedule name.
						var emailTemplate = EmailTemplate.LoadBest(reportSchedule.Account, EllaTix.eEmailTemplateFlag.Report);

						if (emailTemplate == null)
						{
							// use default template
							emailTemplate = new EmailTemplate();
							emailTemplate.Subject = System.Net.WebUtility.HtmlDecode(reportSchedule.Name);
							emailTemplate.Template = "<p>{Content}</p><p>Regards,<br />garvaBex Sensor Monitoring</p>";
						}

						StringBuilder content = new StringBuilder();

						content.AppendFormat("ReportName: {0}<br/>", System.Net.WebUtility.HtmlDecode(reportSchedule.Name));
						content.AppendFormat("Scheduled from: {0} to {1}<br/>", reportSchedule.StartDate.ToShortDateString(), reportSchedule.EndDate.ToShortDateString());
						content.AppendFormat("Frequency: {0} {1}<br/>", reportSchedule.ScheduleType, (reportSchedule.ScheduleType == eReportScheduleType.Once) ? "" : reportSchedule.Schedule);

						message.Subject = System.Net.WebUtility.HtmlDecode(reportSchedule.Name);
						message.IsBodyHtml = true;

						#endregion gather email message
						#region Run Query

						result.ResultType = EllaTix.eReportScheduleResultType.QueryRunning;
						var cmd = EllaTix.Database.GetDBCommand(reportSchedule.Report.SQL);
						// These two default parameters are added to every query, so report SQL can
						// reference them without declaring them as report parameters.
						cmd.Parameters.Add(EllaTix.Database.GetParameter("@Default_OwnerAccountID", reportSchedule.AccountID));
						cmd.Parameters.Add(EllaTix.Database.GetParameter("@Default_ReportScheduleID", reportSchedule.ReportScheduleID));
						foreach (var param in reportSchedule.Report.Parameters)
							cmd.Parameters.Add(EllaTix.Database.GetParameter(param.ParamName, param.GetValue(reportSchedule)));
						// MaxRunTime is passed through as the ADO.NET CommandTimeout, which is in
						// seconds.
						cmd.CommandTimeout = reportSchedule.Report.MaxRunTime;

						DataSet ds = EllaTix.Database.ExecuteQuery(cmd);
						result.QueryRuntime = DateTime.UtcNow.Subtract(ranAt);

						if (ds.Tables.Count == 0)
						{
							// This exact message text is matched in the catch block to send a "no
							// data" notice instead of only logging. Changing one string without
							// the other breaks that path.
							throw new Exception("There is no data for this report.");
						}

						result.ResultType = EllaTix.eReportScheduleResultType.QueryFinished;


						#endregion

						#region Process Report

						List<System.Net.Mail.Attachment> attachments = null;
						// An empty ReportBuilder selects the built-in CSV output. Otherwise
						// ReportBuilder names a plugin assembly and class.
						if (string.IsNullOrWhiteSpace(reportSchedule.Report.ReportBuilder))
						{
							#region DefaultCSV
							var acctTheme =AccountTheme.BaseURL( Account.Load(reportSchedule.AccountID));
							attachments = new List<System.Net.Mail.Attachment>();
							int reportFileIndex = 0;
							foreach (DataTable dt in ds.Tables)
							{
								string CSVString = BuildCSVString(reportSchedule, dt);
								// With a storage connection string configured, files are uploaded
								// and linked in the body. attachments then stays an empty list
								// here and null on the custom path below.
								if (!string.IsNullOrWhiteSpace(ConfigData.Find("StorageConnectionString").Value))
								{
									// The file name is the HTML-decoded schedule name with spaces
									// removed, plus a suffix for later tables. For example,
									// "Monthly Sales" gives MonthlySales.csv, then
									// MonthlySales_1.csv for the second table, whose link reads
									// "Download Report 1".
									var reportToStorage = DataTableToFile(CSVString, result.ReportScheduleResultID, System.Net.WebUtility.HtmlDecode(reportSchedule.Name).Replace(" ", "") + (reportFileIndex > 0 ? "_" + reportFileIndex : "") + ".csv");
									string link = acctTheme + "/reportfile/" + reportToStorage.GUID + "/" + reportToStorage.ScheduledReportsToStorageID;
									content.AppendFormat("<br />link: <a href=\"{0}\">Download Report{1}</a>", link, (reportFileIndex > 0 ? " " + reportFileIndex : ""));
								}
								else
								{
									attachments.Add(DataTableToCsvAttachment(CSVString, System.Net.WebUtility.HtmlDecode(reportSchedule.Name).Replace(" ", "") + (reportFileIndex > 0 ? "_" + reportFileIndex : "") + ".csv"));
								}
								reportFileIndex++;
							}
							#endregion

						}
						else
						{
							#region process custom report
							var tempFilesList = RunReportProcessor(reportSchedule, message, ds);
							if (!string.IsNullOrWhiteSpace(ConfigData.Find("StorageConnectionString").Value))
							{
								int reportFileIndex = 0;
								var acctTheme = AccountTheme.BaseURL(Account.Load(reportSchedule.AccountID));
								foreach (var tempFile in tempFilesList)
								{
									TempFile file = tempFile;
									// The ".csv" name is only a base: the TempFile overload keeps
									// the part before the first dot and appends the file's own
									// extension.
									var reportToStorage = DataTableToFile(file, result.ReportScheduleResultID, System.Net.WebUtility.HtmlDecode(reportSchedule.Name).Replace(" ", "") + (reportFileIndex > 0 ? "_" + reportFileIndex : "") + ".csv");
									string link = acctTheme + "/reportfile/" + reportToStorage.GUID + "/" + reportToStorage.ScheduledReportsToStorageID;
									content.AppendFormat("<br />link: <a href=\"{0}\">Download Report{1}</a>", link, (reportFileIndex > 0 ? " " + reportFileIndex : ""));
									reportFileIndex++;
								}
							}
							else
							{
								attachments = new List<System.Net.Mail.Attachment>();
								foreach (var tempFile in tempFilesList)
								{
									TempFile file = tempFile;
									attachments.Add(file.ToAttachmentFile());
								}
							}
							#endregion
						}

						#endregion
						#region assemble email message stuff again

						// merge
						message.Body = emailTemplate.Template.Replace("{Content}", System.Net.WebUtility.HtmlDecode( content.ToString()));

						if (attachments != null)
						{
							foreach (var attachment in attachments)
							{
								message.Attachments.Add(attachment);
							}
						}
						// Measured from ranAt, so this includes the query time already held in
						// QueryRuntime.
						result.ProcessingRuntime = DateTime.UtcNow.Subtract(ranAt);

						#endregion

						#region Send Message

						result.ResultType = EllaTix.eReportScheduleResultType.SendingMessage;

						foreach (var distribution in reportSchedule.DistributionList)
						{
							ReportDistribution emailDistribution = distribution;
							Customer recpt = Customer.Load(emailDistribution.CustomerID);
							if (recpt.IsActive && !recpt.IsDeleted)
							{
								message.To.Add(new System.Net.Mail.MailAddress(recpt.NotificationEmail));
								result.Recipients += (recpt.NotificationEmail + ",");
							}
						}

						Util.SendMail(message, reportSchedule.Account);

						result.Result = "Success";

						result.ResultType = EllaTix.eReportScheduleResultType.Success;

						#endregion
					}

					catch (Exception ex)
					{
						// Errors other than the no-data case are only logged here. ResultType
						// keeps the stage reached before the throw and never becomes Success.
						result.Result = ex.Message;
						EllaTix.ExceptionLog.Log(ex);
						// The no-data exception is thrown before any recipients are added to
						// message.To. That is why the distribution loop below can rebuild the
						// recipient list for this notice.
						if (ex.Message == "There is no data for this report.")
						{
							var emailTemplate = EmailTemplate.LoadBest(reportSchedule.Account, EllaTix.eEmailTemplateFlag.Report);
							if (emailTemplate == null)
							{
								// use default template
								emailTemplate = new EmailTemplate();
								emailTemplate.Subject = reportSchedule.Name;
								emailTemplate.Template = "<p>{Content}</p><p>Regards,<br />garvaBex Sensor Monitoring</p>";
							}

							StringBuilder content = new StringBuilder();

							content.AppendFormat("ReportName: {0}<br/>", System.Net.WebUtility.HtmlDecode(reportSchedule.Name));
							content.AppendFormat("Scheduled from: {0} to {1}<br/>", reportSchedule.StartDate.ToShortDateString(), reportSchedule.EndDate.ToShortDateString());
							content.AppendFormat("Frequency: {0} {1}<br/>", reportSchedule.ScheduleType, (reportSchedule.ScheduleType == eReportScheduleType.Once) ? "" : reportSchedule.Schedule);
							content.AppendFormat("Report Error: Report was unable to be sent at this time.", ex.Message);


							// Unlike the success path, the content here is inserted without
							// HTML-decoding.
							message.Body = emailTemplate.Template.Replace("{Content}", content.ToString());
							message.Subject = System.Net.WebUtility.HtmlDecode(reportSchedule.Name);
							message.IsBodyHtml = true;

							foreach (var distribution in reportSchedule.DistributionList)
							{
								ReportDistribution emailDistribution = distribution;
								Customer recpt = Customer.Load(emailDistribution.CustomerID);
								if (recpt.IsActive && !recpt.IsDeleted)
								{
									message.To.Add(new System.Net.Mail.MailAddress(recpt.NotificationEmail));
									result.Recipients += (recpt.NotificationEmail + ",");
								}
							}

							Util.SendMail(message, reportSchedule.Account);
						}
					}
					finally
					{
						// This runs whether sending succeeded or failed. It links the schedule to
						// this result and sets LastRunDate to the start time of this run.
						result.Save();
						reportSchedule.LastRunDate = ranAt;
						reportSchedule.LastReportScheduleResultID = result.ReportScheduleResultID;
						reportSchedule.Save();
					}


				}

			}
		}

		/// <summary>
		/// The output starts with a "Report:" line, two line breaks, one "name: value" line per
		/// report parameter and a blank line. The quoted column header row and one quoted row per
		/// data row follow.
		/// </summary>
		private static string BuildCSVString(ReportSchedule rpt, System.Data.DataTable dt)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("Report: {0}", rpt.Name);
			sb.AppendLine(); sb.AppendLine();
			foreach (ReportParameter param in rpt.Report.Parameters)
			{
				switch (param.Type.ValueType.ToLower())
				{
					case "datetime":
						// Only the datetime type gets special formatting, as a short date. Every
						// other type, listed or not, falls through to the default case and uses
						// the value's ToString.
						sb.AppendFormat("{0}: {1} \r\n", param.ParamName, ((DateTime)param.GetValue(rpt)).ToShortDateString());
						break;

					case "int":
					case "long":
					case "double":
					case "bool":
					case "boolean":
					case "bit":
					case "string":
					default:
						sb.AppendFormat("{0}: {1} \r\n", param.ParamName, param.GetValue(rpt));
						break;
				}
			}

			sb.AppendLine();


			// print cols in one big chunk
			string[] columnNames = dt.Columns.Cast<DataColumn>().Select(column => "\"" + column.ColumnName.Replace("\"", "\"\"") + "\"").ToArray<string>();
			sb.AppendLine(string.Join(",", columnNames));

			// now print all values of each row that was returned (only if there is at least one row)
			foreach (DataRow row in dt.Rows)
			{
				// Fields are quoted the same way. A DBNull value's ToString is empty, so nulls
				// appear as "".
				string[] fields = row.ItemArray.Select(field => "\"" + field.ToString().Replace("\"", "\"\"") + "\"").ToArray<string>();
				sb.AppendLine(string.Join(",", fields));
			}

			string buildData = sb.ToString(); // finished string

			return buildData;
		}

		private static System.Net.Mail.Attachment DataTableToCsvAttachment(string CSVString, string name)
		{

			return System.Net.Mail.Attachment.CreateAttachmentFromString(CSVString, name);
		}

		private static System.IO.MemoryStream DataTableToCSVString(string CSVString, DataTable dt, string name)
		{
			using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
			{
				using (System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(ms, Encoding.UTF8))
				{
					streamWriter.Write(CSVString);
					streamWriter.Flush();
					return ms;
				}
			}
		}

		/// <summary>
		/// Creates the storage record with a fresh GUID, then uploads the bytes under the folder
		/// reportfile/{GUID}. DeleteReportsOldReports rebuilds the same path from GUID and
		/// ReportFileName.
		/// </summary>
		private static ScheduledReportsToStorage DataTableToFile(TempFile file, long reportScheduleResultID, string name)
		{

			Guid id = Guid.NewGuid();
			// For example, "MonthlySales_1.csv" with a file extension of ".xlsx" is stored as
			// "MonthlySales_1.xlsx". A dot inside the name would cut it at that first dot.
			string[] names = name.Split(new[] { '.' });
			var reportToStorage = new ScheduledReportsToStorage();
			reportToStorage.GUID = id.ToString();
			reportToStorage.ReportFileName = names[0] + file.Extenstion;
			reportToStorage.ReportScheduleResultID = reportScheduleResultID;
			reportToStorage.DateFileCreated = DateTime.UtcNow;
			// The record is saved before the upload, so a failed upload still leaves a record.
			reportToStorage.Save();

			string strLocation = "reportfile/" + id.ToString();
			using (System.IO.MemoryStream ms = new System.IO.MemoryStream(file.DocData))
			{
				ms.Position = 0;
				AzureTempFile.UploadFile(ms.ToArray(), reportToStorage.ReportFileName, strLocation);
				return reportToStorage;
			}
		}

		private static ScheduledReportsToStorage DataTableToFile(string cSVString, long reportScheduleResultID, string name)
		{
			Guid id = Guid.NewGuid();
			var reportToStorage = new ScheduledReportsToStorage();
			reportToStorage.GUID = id.ToString();
			reportToStorage.ReportFileName = name;
			reportToStorage.ReportScheduleResultID = reportScheduleResultID;
			reportToStorage.Save();

			string strLocation = "reportfile/" + id.ToString();
			using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
			{
				// A StreamWriter with Encoding.UTF8 writes a byte-order mark before the text.
				System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(ms, Encoding.UTF8);
				streamWriter.Write(cSVString);
				streamWriter.Flush();
				ms.Position = 0;
				AzureTempFile.UploadFile(ms.ToArray(), name, strLocation);
				return reportToStorage;
			}
		}


		/// <summary>
		/// ReportBuilder is expected as "AssemblyFile|ClassName". The assembly is read from the
		/// configured plugin folder. Its type whose simple name matches ClassName, ignoring case,
		/// is created and its Process(ReportSchedule, DataSet) method is invoked.
		/// </summary>
		private static List<TempFile> RunReportProcessor(ReportSchedule Report, System.Net.Mail.MailMessage message, DataSet ds)
		{
			try
			{
				// Hooked for the duration of the load so the plugin's dependencies resolve from
				// the plugin folder. It is always removed in finally, so handlers do not pile up
				// across reports.
				AppDomain.CurrentDomain.AssemblyResolve += Plugin_AssemblyResolve;
				var plug = Report.Report.ReportBuilder.Split('|');
				List<TempFile> list = null;

				string pluginPath = System.IO.Path.Combine(ConfigData.AppSettings("ReportProcessingPluginPath"), plug[0]);
				if (System.IO.File.Exists(pluginPath))
				{

					// Loading from bytes rather than from the path means the file is not held open
					// after the read.
					var asm = System.Reflection.Assembly.Load(System.IO.File.ReadAllBytes(pluginPath));

					foreach (var type in asm.GetTypes())
					{
						// If several types share the name, the last match's result is the one
						// kept.
						if (type.Name.ToLower() == plug[1].ToLower())
						{
							// create instance of class

							object o = Activator.CreateInstance(type);

							// execute method of class with reflection
							list = type.InvokeMember("Process", System.Reflection.BindingFlags.InvokeMethod, null, o, new object[] { Report, ds }) as List<TempFile>;
						}
					}
				}
				// A missing file, no matching type, or a return value that is not a List<TempFile>
				// all leave list null. Each of these ends in the wrapped "was not found" exception
				// below.
				if (list == null)
					throw new Exception("ReportBuilder returned no files");
				return list;

			}
			catch (Exception ex)
			{
				// Every failure, including a ReportBuilder with no '|' part, is rethrown with the
				// original as InnerException. RunReports then records this message as the result.
				throw new Exception(string.Format("ReportBuilder class: {0} was not found", Report.Report.ReportBuilder), ex);
			}
			finally
			{
				AppDomain.CurrentDomain.AssemblyResolve -= Plugin_AssemblyResolve;
			}


		}

		private static void DeleteReportsOldReports(DateTime lessThanThisDate)
		{
			// The cutoff is UtcNow minus DeleteReportAfter days. For example, 30 deletes files
			// from records before a date 30 days ago.
			List<ScheduledReportsToStorage> list = ScheduledReportsToStorage.SafeToDeleteList(lessThanThisDate);
			foreach (ScheduledReportsToStorage item in list)
			{
				AzureTempFile.DeleteFile("/reportfile/" + item.GUID + "/" + item.ReportFileName);
			}
		}

		private static System.Reflection.Assembly Plugin_AssemblyResolve(object sender, ResolveEventArgs args)
		{
			var filename = args.Name;
			if (filename.IndexOf(',') > 0)
				filename = filename.Substring(0, filename.IndexOf(','));

			if (!filename.EndsWith(".dll"))
				filename = filename + ".dll";

			var path = System.IO.Path.Combine(ConfigData.AppSettings("ReportProcessingPluginPath"), filename);

			if (System.IO.File.Exists(path))
				return System.Reflection.Assembly.Load(System.IO.File.ReadAllBytes(path));

			// Returning null lets normal resolution fail as it would without this handler.
			return null;
		}
	}
}
