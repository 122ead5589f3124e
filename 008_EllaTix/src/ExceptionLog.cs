/*
 * Turns an exception into a record that is saved to a database table, or passed to
 * RIEventLog.WriteEntry as text when no connection string is configured or the database save
 * throws. The DBClass and DBProp attributes map the class and its properties to the table and its
 * columns for BaseDBObject; ExceptionLogID is the primary key. Log builds a record from an
 * exception and saves it in one call, and Load reads one back by ID. A failure in the fallback
 * path surfaces as UnableToLogExeption, so callers get one exception type for "logging itself
 * failed".
 */
using System;
using System.Diagnostics;
using System.Security.Principal;
using System.Configuration;

namespace EllaTix
{
    [DBClass("ExceptionLog")]
    public class ExceptionLog : BaseDBObject
    {
        [DBProp("ExceptionDate")]
        public System.DateTime ExceptionDate
        {
            get { return _ExceptionDate; }
            set { _ExceptionDate = value; }
        }
        [DBProp("InnerException", MaxLength = 8000)]
        public string InnerException
        {
            get { return _InnerException; }
            set { _InnerException = value; }
        }
        [DBProp("StackTrace", MaxLength = 2000)]
        public string StackTrace
        {
            get { return _StackTrace; }
            set { _StackTrace = value; }
        }
        [DBProp("Message", MaxLength = 2000)]
        public string Message
        {
            get { return _Message; }
            set { _Message = value; }
        }
        [DBProp("Source", MaxLength = 200)]
        public string Source
        {
            get { return _Source; }
            set { _Source = value; }
        }
        [DBProp("ExceptionLogID", IsPrimaryKey = true)]
        public long ExceptionLogID
        {
            get { return _ExceptionLogID; }
            set { _ExceptionLogID = value; }
        }

        /// <summary>
        /// long.MinValue marks a record that has no ID assigned.
        /// </summary>
        long _ExceptionLogID = long.MinValue;
        string _Source = string.Empty;
        string _Message = string.Empty;
        string _StackTrace = string.Empty;
        string _InnerException = string.Empty;
        DateTime _ExceptionDate = DateTime.MinValue;
        Exception _OriginalException = null;

        /// <summary>
        /// With a null exception every field keeps its default: date DateTime.MinValue, strings
        /// empty, ID long.MinValue.
        /// </summary>
        public ExceptionLog(Exception ex)
        {
            if (ex != null)
            {
                ExceptionDate = DateTime.Now;
                Source = ex.Source;
                Message = ex.Message;
                // Exception.StackTrace is null for an exception that was never thrown, so this can
                // store null over the empty default.
                StackTrace = ex.StackTrace;
                if(ex.InnerException != null)
                {
                    // Stores the inner exception's full ToString text, which includes its own
                    // type, message, stack trace and any deeper inner exceptions.
                    InnerException = ex.InnerException.ToString();
                }
            }
        }
        public static ExceptionLog Log(Exception ex)
        {
            ExceptionLog el = new ExceptionLog(ex);
            el.Save();
            return el;
        }


        public static ExceptionLog Load(long ID)
        {
            return BaseDBObject.Load<ExceptionLog>(ID);
        }

        public override string ToString()
        {
            if (_OriginalException != null)
                return _OriginalException.ToString();
            // Fallback text when no original exception is held; it is also what
            // RIEventLog.WriteEntry receives in Save.
            return string.Format("Date: {0}\r\nSource: {1}\r\nMessage: {2}\r\nStackTrace: {3}\r\nInnerException: {4}", _ExceptionDate, _Source, _Message, _StackTrace, _InnerException);
        }

        public override void Save()
        {
            // The inner catch turns any database or configuration failure into an event-log write.
            // The outer catch only sees a failure of those event-log writes and wraps it. If the
            // write in the else branch throws, the inner catch tries WriteEntry a second time
            // before the outer catch wraps the error.
            try
            {
                try
                {
                    if (ConfigurationManager.ConnectionStrings.Count > 0)
                    {
                        base.Save();
                    }
                    else
                    {
                        RIEventLog.WriteEntry(ToString());
                    }
                }
                catch
                {
                    RIEventLog.WriteEntry(ToString());
                }
            }
            catch(Exception ex)
            {
                throw new UnableToLogExeption(ex);
            }
        }
    }

    public class UnableToLogExeption : Exception
    {
        public UnableToLogExeption(Exception innerException)
            : base("Unable to log Exception", innerException)
        { }
    }
}
