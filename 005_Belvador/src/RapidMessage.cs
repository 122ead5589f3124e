/*
 * Maps one row of the RapidMessage table, a block of messages for an account that still holds
 * ActivatedMessages minus UsedMessages. The static methods load packs by ID, by account, or as the
 * filtered, ordered list from the Data queries. Charge spends messages across that list and saves
 * the packs it changed. Delete only flags the row, which the Data queries then skip.
 */
using System;
using System.Collections.Generic;
using BaseApplication;
using Belvador.Data;
using EllaTix;

namespace Belvador
{
    [DBClass("RapidMessage")]
    public class RapidMessage : BaseDBObject
    {
        #region Private Fields

        private long _RapidMessageID = long.MinValue;
        private long _AccountID = long.MinValue;
        private long _RapidMessageTypeID = long.MinValue;
        private long _ActivatedByCustomerID = long.MinValue;
        private DateTime _ActivationDate = DateTime.MinValue;
        private DateTime _ExpirationDate = DateTime.MinValue;
        private string _ActivationCode = string.Empty;
        private int _ActivatedMessages = 0;
        private int _UsedMessages = 0;
        private DateTime _ExhaustedDate = DateTime.MinValue;
        private bool _IsDeleted = false;

        #endregion

        #region Public Properties

        [DBProp("RapidMessageID", IsPrimaryKey = true)]
        public long RapidMessageID
        {
            get { return _RapidMessageID; }
            set { _RapidMessageID = value; }
        }

        [DBProp("AccountID"), DBForeignKey("Account", "AccountID")]
        public long AccountID
        {
            get { return _AccountID; }
            set { _AccountID = value; }
        }

        [DBProp("RapidMessageTypeID"), DBForeignKey("RapidMessageType", "RapidMessageTypeID")]
        public long RapidMessageTypeID
        {
            get { return _RapidMessageTypeID; }
            set { _RapidMessageTypeID = value; }
        }

        /// <summary>
        /// Looked up on every access through RapidMessageType.Load, which serves from a cached list
        /// before going to the database.
        /// </summary>
        public RapidMessageType RapidMessageType
        {
            get
            {
                return RapidMessageType.Load(RapidMessageTypeID);
            }
        }

        [DBProp("ActivatedByCustomerID"), DBForeignKey("Customer", "CustomerID")]
        public long ActivatedByCustomerID
        {
            get { return _ActivatedByCustomerID; }
            set { _ActivatedByCustomerID = value; }
        }

        [DBProp("ActivationDate")]
        public DateTime ActivationDate
        {
            get { return _ActivationDate; }
            set { _ActivationDate = value; }
        }

        [DBProp("ExpirationDate")]
        public DateTime ExpirationDate
        {
            get { return _ExpirationDate; }
            set { _ExpirationDate = value; }
        }

        [DBProp("ActivationCode", MaxLength = 255, AllowNull = true)]
        public string ActivationCode
        {
            get { return _ActivationCode; }
            set { _ActivationCode = value; }
        }

        [DBProp("ActivatedMessages")]
        public int ActivatedMessages
        {
            get { return _ActivatedMessages; }
            set { _ActivatedMessages = value; }
        }

        [DBProp("UsedMessages")]
        public int UsedMessages
        {
            get { return _UsedMessages; }
            set { _UsedMessages = value; }
        }

        /// <summary>
        /// Not stored but computed from the two counters, so it changes as soon as Charge raises
        /// UsedMessages.
        /// </summary>
        public int RemainingMessages
        {
            get { return ActivatedMessages - UsedMessages; }
        }

        /// <summary>
        /// Stays at DateTime.MinValue until Charge leaves the pack with no remaining messages.
        /// </summary>
        [DBProp("ExhaustedDate")]
        public DateTime ExhaustedDate
        {
            get { return _ExhaustedDate; }
            set { _ExhaustedDate = value; }
        }

        [DBProp("IsDeleted")]
        public bool IsDeleted
        {
            get { return _IsDeleted; }
            set { _IsDeleted = value; }
        }

        #endregion

        #region Constructors

        public RapidMessage() { }

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Loads an RapidMessage from the database. If no RapidMessage with the specified ID exists then it returns null.
        /// </summary>
        /// <param name="id">RapidMessageID of the RapidMessage.</param>
        /// <returns>An RapidMessage</returns>
        public static RapidMessage Load(long id)
        {
            return Load<RapidMessage>(id);
        }

        /// <summary>
        /// Soft delete: the row is kept with IsDeleted set, and the available and remaining-count
        /// queries exclude it.
        /// </summary>
        public override void Delete()
        {
            IsDeleted = true;
            Save();
        }

        /// <summary>
        /// Applies no date, usage or IsDeleted filter of its own, unlike LoadAvailable.
        /// </summary>
        public static List<RapidMessage> LoadByAccount(long accountID)
        {
            return LoadByForeignKey<RapidMessage>("AccountID", accountID);
        }

        public static List<RapidMessage> LoadAvailable(long accountID)
        {
            return Belvador.Data.RapidMessage.LoadAvailable.Exec(accountID);
        }

        /// <summary>
        /// Spends MessagesToCharge across the account's available packs in LoadAvailable order,
        /// emptying each pack that is too small and finishing in the first one that covers what is
        /// left. Example: with packs holding 3 and 10 and a charge of 5, it takes 3 from the first
        /// and 2 from the second, and the first reaches 0 and gets an ExhaustedDate. With no packs,
        /// or too few messages in total, it returns false and saves nothing.
        /// </summary>
        public static bool Charge(long accountID, int MessagesToCharge)
        {
            bool charged = false;

            List<RapidMessage> recList = new List<RapidMessage>();

            foreach (RapidMessage rec in LoadAvailable(accountID))
            {
                // A zero charge succeeds on the first available pack without changing its count.
                if (rec.RemainingMessages >= MessagesToCharge)
                {
                    recList.Add(rec);
                    rec.UsedMessages += MessagesToCharge;
                    charged = true;

                    break;
                }
                else
                {
                    // The pack is listed before it is emptied so that it is saved with the rest
                    // once the charge completes.
                    recList.Add(rec);
                    int usedMessages = rec.RemainingMessages;

                    rec.UsedMessages += usedMessages;
                    MessagesToCharge -= usedMessages;
                }
            }

            // Saving only after the full amount is covered keeps a partial charge from being
            // written.
            if (charged)
            {
                foreach (RapidMessage rec in recList)
                {
                    // ExhaustedDate is set in UTC, matching the GETUTCDATE comparisons in the
                    // queries.
                    if (rec.RemainingMessages <= 0) rec.ExhaustedDate = DateTime.UtcNow;

                    rec.Save();
                }
            }

            return charged;
        }

        public static int LoadRemainingMessagesForAccount(long accountID)
        {
            return Belvador.Data.RapidMessage.LoadRemaingMessagesForAccount.Exec(accountID);
        }

        #endregion
    }
}
