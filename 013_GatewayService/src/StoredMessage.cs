/*
 * Holds messages queued in the local database and the SQL that reads and trims them. Store records
 * one message with its gateway ID, uses the current UTC time as the insert date, and saves it.
 * GetMessagesForServer returns stored rows in ascending ID order, and RemoveSentMessages deletes
 * every row up to a given ID. A caller can therefore send rows in that order and then remove
 * through the last one sent. The nested data-access classes run their query as soon as they are
 * constructed, and their static Exec methods wrap that.
 */
using System;
using System.Collections.Generic;
using EllaTix;

using GatewayService.DataAccess;

namespace GatewayService
{
    [DBClass("StoredMessage")]
    public class StoredMessage : BaseDBObject
    {
        #region Variables

        long _StoredMessageID = Int64.MinValue;
        [DBProp("StoredMessageID", IsPrimaryKey = true)]
        public long StoredMessageID
        {
            get { return _StoredMessageID; }
            set { _StoredMessageID = value; }
        }

        DateTime _MessageDate = DateTime.MinValue;
        [DBProp("MessageDate")]
        public DateTime MessageDate
        {
            get { return _MessageDate; }
            set { _MessageDate = value; }
        }

        byte[] _Message = null;
        [DBProp("Message")]
        public byte[] Message
        {
            get { return _Message; }
            set { _Message = value; } 
        }


        DateTime _InsertDate = DateTime.MinValue;
        [DBProp("InsertDate")]
        public DateTime InsertDate
        {
            get { return _InsertDate; }
            set { _InsertDate = value; }
        }

        //Add these to support commands to the gateway server through the current link with the GatewayID
        //Now this should be like a queue for gateways.
        long _GatewayID = Int64.MinValue;
        [DBProp("GatewayID")]
        public long GatewayID
        {
            get { return _GatewayID; }
            set { _GatewayID = value; }
        }

        bool _DeliveryAttempt = false;
        [DBProp("DeliveryAttempt")]
        public bool DeliveryAttempt
        {
            get { return _DeliveryAttempt; }
            set { _DeliveryAttempt = value; }
        }
        #endregion


        #region DB Calls
        public static StoredMessage Load(long id)
        {
            return BaseDBObject.Load<StoredMessage>(id);
        }

        public static StoredMessage Store(DateTime messageDate, byte[] message, long gatewayID)
        {
            StoredMessage sm = new StoredMessage();
            sm.MessageDate = messageDate;
            sm.Message = message;
            sm.GatewayID = gatewayID;
            // InsertDate uses UTC, while MessageDate is kept exactly as the caller passed it.
            sm.InsertDate = DateTime.UtcNow;
            sm.Save();
            return sm;
        }

        public static List<StoredMessage> GetMessagesForServer(long gatewayID)
        {
            // Rows come back lowest ID first, which is the ordering RemoveSentMessages relies on.
            return StoredMessageDataAccess.GetMessagesForServer.Exec(gatewayID);
        }

        public static void RemoveSentMessages(long lastStoredMessageID)
        {
            StoredMessageDataAccess.RemoveSentMessages.Exec(lastStoredMessageID);
        }
        #endregion
    }
}

namespace GatewayService.DataAccess
{
    class StoredMessageDataAccess
    {
        [DBMethod("StoredMessage_GetMessagesForServer")]
        [DBMethodBody(DBMS.SQLite, @"
	-- ---------Return Messages------------
	SELECT sm.* 
    FROM StoredMessage sm
    ORDER BY sm.StoredMessageID ASC
")]
        internal class GetMessagesForServer : BaseDBMethod
        {

            #region Parameters
            
            [DBMethodParam("GatewayID", typeof(Int64))]
            public Int64 GatewayID { get; private set; }

            #endregion

            #region Results

            public List<StoredMessage> Result { get; private set; }

            #endregion

            /// <summary>
            /// Executes an instance of the GetMessagesForServer class (Auto-Generated)
            /// </summary>

            public GetMessagesForServer(Int64 gatewayID)
            {
                // The parameter property is assigned first because the query runs inside this
                // constructor, so building an instance hits the database.
                this.GatewayID = gatewayID;
                /* Execute and Transfer Output Parameters */
                this.Result = StoredMessage.Load<StoredMessage>(base.ToDataTable());
            }

            ///<summary>
            ///Executes the query defined by the GetMessagesForServer attribute
            ///</summary>
            public static List<StoredMessage> Exec(Int64 gatewayID)
            {
                return new StoredMessageDataAccess.GetMessagesForServer(gatewayID).Result;
            }
        }



        [DBMethod("StoredMessage_RemoveSentMessages")]
        [DBMethodBody(DBMS.SQLite, @"
	DELETE FROM StoredMessage
    WHERE StoredMessageID <= @LastStoredMessageID
")]
        internal class RemoveSentMessages : BaseDBMethod
        {
            #region Parameters

            [DBMethodParam("LastStoredMessageID", typeof(Int64))]
            public Int64 LastStoredMessageID { get; private set; }

            #endregion

            /// <summary>
            /// Executes an instance of the RemoveSentMessages class (Auto-Generated)
            /// </summary>
            public RemoveSentMessages(Int64 lastStoredMessageID)
            {
                // Example: with rows 5, 6, 7 and 8 stored, passing 7 deletes 5, 6 and 7, and row 8
                // stays queued.
                this.LastStoredMessageID = lastStoredMessageID;
                base.Execute();
            }

            ///<summary>
            ///Executes the query defined by the RemoveSentMessages attribute
            ///</summary>
            public static void Exec(Int64 lastStoredMessageID)
            {
                // The instance is discarded because its constructor has already run the delete.
                new StoredMessageDataAccess.RemoveSentMessages(lastStoredMessageID);
            }
        }
    }
}
