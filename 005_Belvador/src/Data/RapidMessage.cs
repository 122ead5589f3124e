/*
 * Holds two SQL Server queries over the RapidMessage table joined to RapidMessageType. Each is
 * wrapped as a BaseDBMethod subclass whose constructor binds the account ID and runs the query
 * straight away. One sums the messages still unused across an account's live packs. The other
 * returns those same packs as RapidMessage objects, in the order Charge spends them. Both use the
 * same filter: activated before one day past now in UTC, not yet expired, not used up and not
 * soft-deleted.
 */
using System.Collections.Generic;
using BaseApplication;
using Belvador;
using EllaTix;

namespace Belvador.Data
{
    internal class RapidMessage
    {
        /// <summary>
        /// The one-day lead in the activation test counts packs whose activation falls within the
        /// next 24 hours as already usable.
        /// </summary>
        [DBMethod("RapidMessage_LoadRemaingMessagesForAccount")]
        [DBMethodBody(DBMS.SQLServer2008, @"
SELECT
  RemainingMessages  = (SUM(nc.ActivatedMessages) - SUM(nc.UsedMessages))
FROM dbo.[RapidMessage] nc
INNER JOIN dbo.[RapidMessageType] nct ON nct.RapidMessageTypeID = nc.RapidMessageTypeID
WHERE nc.AccountID      = @AccountID
  AND nc.ActivationDate < DATEADD(DAY, 1, GETUTCDATE())
  AND nc.ExpirationDate > GETUTCDATE()
  AND nc.UsedMessages    < nc.ActivatedMessages
  AND (nc.IsDeleted IS NULL OR nc.IsDeleted = 0);
")]
        internal class LoadRemaingMessagesForAccount : BaseDBMethod
        {
            #region Public Properties

            [DBMethodParam("AccountID", typeof(long))]
            public long AccountID { get; private set; }

            public int Result { get; private set; }
            #endregion
            #region Constructors
            public LoadRemaingMessagesForAccount(long accountID)
            {
                AccountID = accountID;
                // AccountID is set first because the query reads it as @AccountID through its
                // DBMethodParam attribute.
                Result = ToScalarValue<int>();
            }
            #endregion
            #region Public Static Methods
            public static int Exec(long accountID)
            {
                return new LoadRemaingMessagesForAccount(accountID).Result;
            }
            #endregion
        }

        /// <summary>
        /// Rows come sorted by type Rank, then earliest expiry, then earliest activation, so the
        /// lowest-ranked, soonest-expiring pack is drawn down first.
        /// </summary>
        [DBMethod("RapidMessage_LoadAvailable")]
        [DBMethodBody(DBMS.SQLServer2008, @"
SELECT 
  nc.* 
FROM dbo.[RapidMessage] nc
INNER JOIN dbo.[RapidMessageType] nct ON nct.RapidMessageTypeID = nc.RapidMessageTypeID
WHERE nc.AccountID      = @AccountID 
  AND nc.ActivationDate < DATEADD(DAY,1,GETUTCDATE())
  AND nc.ExpirationDate > GETUTCDATE()
  AND nc.UsedMessages    < nc.ActivatedMessages
  AND (nc.IsDeleted IS NULL OR nc.IsDeleted = 0)
ORDER BY
  nct.Rank,
  ExpirationDate,
  ActivationDate;
")]
        internal class LoadAvailable : BaseDBMethod
        {
            #region Public Properties

            [DBMethodParam("AccountID", typeof(long))]
            public long AccountID { get; private set; }

            public List<Belvador.RapidMessage> Result { get; private set; }
            #endregion
            #region Constructors
            public LoadAvailable(long accountID)
            {
                AccountID = accountID;
                Result = BaseDBObject.Load<Belvador.RapidMessage>(ToDataTable());
            }
            #endregion
            #region Public Static Methods
            public static List<Belvador.RapidMessage> Exec(long accountID)
            {
                return new LoadAvailable(accountID).Result;
            }
            #endregion
        }
    }
}
