/*
 * Maps one row of the AccountTheme table to an object through the DBClass and DBProp attributes,
 * with each property naming its column and AccountThemeID as the primary key. Reading goes through
 * BaseDBObject: Load fetches one row by its key and LoadAll fetches every row, with no filtering
 * by account. The numeric columns start at the MinValue of their type, so a new object holds that
 * value rather than 0 until it is set or loaded.
 */
using System;
using System.Collections.Generic;
using EllaTix;

namespace Belvador
{
    /// <summary>
    /// An account's theme on the Enterprise server: its domain and theme, the mail server its mails go through and its
    /// sign-in rules. The setup wizard (006) writes the first one.
    /// </summary>
    [DBClass("AccountTheme")]
    public class AccountTheme : BaseDBObject
    {
        /// <summary>
        /// Backing field for the key; a new object carries Int64.MinValue as its id until one is
        /// assigned or loaded.
        /// </summary>
        long _AccountThemeID = Int64.MinValue;
        [DBProp("AccountThemeID", IsPrimaryKey = true)]
        public long AccountThemeID
        {
            get { return _AccountThemeID; }
            set { _AccountThemeID = value; }
        }

        [DBProp("AccountID")]
        public long AccountID { get; set; } = Int64.MinValue;

        /// <summary>
        /// String columns allow null and are capped at 255 characters, except SMTPPassword (1000)
        /// and CurrentEULA (50).
        /// </summary>
        [DBProp("Domain", MaxLength = 255, AllowNull = true)]
        public string Domain { get; set; }

        [DBProp("Theme", MaxLength = 255, AllowNull = true)]
        public string Theme { get; set; }

        [DBProp("SMTP", MaxLength = 255, AllowNull = true)]
        public string SMTP { get; set; }

        /// <summary>
        /// Starts at Int32.MinValue, which is not a usable port, until set or loaded.
        /// </summary>
        [DBProp("SMTPPort")]
        public int SMTPPort { get; set; } = Int32.MinValue;

        [DBProp("SMTPUser", MaxLength = 255, AllowNull = true)]
        public string SMTPUser { get; set; }

        /// <summary>Encrypted with EllaTix.Cryptography.</summary>
        [DBProp("SMTPPassword", MaxLength = 1000, AllowNull = true)]
        public string SMTPPassword { get; set; }

        /// <summary>
        /// Has no initializer, so it defaults to false.
        /// </summary>
        [DBProp("SMTPUseSSL")]
        public bool SMTPUseSSL { get; set; }

        [DBProp("SMTPFriendlyName", MaxLength = 255, AllowNull = true)]
        public string SMTPFriendlyName { get; set; }

        [DBProp("SMTPDefaultFrom", MaxLength = 255, AllowNull = true)]
        public string SMTPDefaultFrom { get; set; }

        /// <summary>
        /// MaxFailedLogins, PasswordLifetime and MinPasswordLength all start at Int32.MinValue;
        /// their units are not defined in this class.
        /// </summary>
        [DBProp("MaxFailedLogins")]
        public int MaxFailedLogins { get; set; } = Int32.MinValue;

        [DBProp("CurrentEULA", MaxLength = 50, AllowNull = true)]
        public string CurrentEULA { get; set; }

        [DBProp("PasswordLifetime")]
        public int PasswordLifetime { get; set; } = Int32.MinValue;

        [DBProp("MinPasswordLength")]
        public int MinPasswordLength { get; set; } = Int32.MinValue;

        public static AccountTheme Load(long id)
        {
            return BaseDBObject.Load<AccountTheme>(id);
        }

        /// <summary>
        /// Queries every row on each call, with no cache in this class.
        /// </summary>
        public static List<AccountTheme> LoadAll()
        {
            return BaseDBObject.LoadAll<AccountTheme>();
        }
    }
}
