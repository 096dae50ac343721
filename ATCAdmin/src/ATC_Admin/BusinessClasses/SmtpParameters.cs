/*
 * Holds editable SMTP settings for the admin client, built from and converted back to the
 * WcfSmtpParameters contract. Property setters raise change notifications only when a value
 * actually changes. Update merges incoming values into both this object and any pending edit copy,
 * while keeping fields the user has already changed on that copy. Validation reports only an
 * out-of-range port.
 */
using DranoRio;
using Common.Resources;
using System.ComponentModel;
using AtcDataContracts;
using DranoRio.DisplayClasses;

namespace ATC_Admin.BusinessClasses
{
    public class SmtpParameters : EditableCopy, IDataErrorInfo 
    {
        private string mSmtpHost;
        /// <summary>
        /// Port and SSL are nullable so that unset contract values can be held, although the
        /// constructors always store SSL as a non-null value.
        /// </summary>
        private int? mSmtpPort;
        private bool? mSmtpSsl;
        private string mSmtpUserName;
        private string mSmtpFromAddress;
        private string mSmtpFromName;

        public string SmtpHost
        {
            get { return mSmtpHost; }
            set
            {
                // Because of this comparison, assigning an equal value raises no
                // OnPropertyChanged. Strings compare by value, and nullable fields compare with
                // lifted equality, so null and 25 count as different.
                if (value != mSmtpHost)
                {
                    mSmtpHost = value;
                    OnPropertyChanged("SmtpHost");
                }
            }
        }

        public int? SmtpPort
        {
            get { return mSmtpPort; }
            set
            {
                if (value != mSmtpPort)
                {
                    mSmtpPort = value;
                    OnPropertyChanged("SmtpPort");
                }
            }
        }

        public bool? SmtpSsl
        {
            get { return mSmtpSsl; }
            set
            {
                if (value != mSmtpSsl)
                {
                    mSmtpSsl = value;
                    OnPropertyChanged("SmtpSsl");
                }
            }
        }

        public string SmtpUserName
        {
            get { return mSmtpUserName; }
            set
            {
                if (value != mSmtpUserName)
                {
                    mSmtpUserName = value;
                    OnPropertyChanged("SmtpUserName");
                }
            }
        }

        public string SmtpFromAddress
        {
            get { return mSmtpFromAddress; }
            set
            {
                if (value != mSmtpFromAddress)
                {
                    mSmtpFromAddress = value;
                    OnPropertyChanged("SmtpFromAddress");
                }
            }
        }

        public string SmtpFromName
        {
            get { return mSmtpFromName; }
            set
            {
                if (value != mSmtpFromName)
                {
                    mSmtpFromName = value;
                    OnPropertyChanged("SmtpFromName");
                }
            }
        }

        /// <summary>
        /// Fields are written directly, so constructing an instance raises no change notifications.
        /// Since useSsl is a plain bool, a freshly built instance never has a null SmtpSsl.
        /// </summary>
        public SmtpParameters(string fromAddress, string fromName, string host, int? port, bool useSsl, string userName)
        {
            mSmtpFromAddress = fromAddress;
            mSmtpFromName = fromName;
            mSmtpHost = host;
            mSmtpPort = port;
            mSmtpSsl = useSsl;
            mSmtpUserName = userName;
        }

        /// <summary>
        /// A null SmtpSsl from the contract becomes false, so an unset flag reads as SSL off.
        /// </summary>
        public SmtpParameters(WcfSmtpParameters wcfParams) : this(wcfParams.SmtpFromAddress, wcfParams.SmtpFromName, wcfParams.SmtpHost, wcfParams.SmtpPort, wcfParams.SmtpSsl ?? false, wcfParams.SmtpUserName)
        {
        }

        protected override object MakeEditCopy()
        {
            // The copy maps a null SmtpSsl to false as well, so an edit copy never starts with a
            // null SSL value.
            return new SmtpParameters(SmtpFromAddress, SmtpFromName, SmtpHost, SmtpPort, SmtpSsl ?? false, SmtpUserName);
        }

        /// <summary>
        /// Assigns the fields directly without notifications; Update calls Refresh afterwards
        /// instead.
        /// </summary>
        protected override void ShallowCopyFrom(object copy)
        {
            var smtp = (SmtpParameters) copy;

            mSmtpFromAddress = smtp.SmtpFromAddress;
            mSmtpFromName = smtp.SmtpFromName;
            mSmtpHost = smtp.mSmtpHost;
            mSmtpPort = smtp.mSmtpPort;
            mSmtpSsl = smtp.mSmtpSsl;
            mSmtpUserName = smtp.mSmtpUserName;
        }

        public void Update(SmtpParameters update)
        {
            // Must run before ShallowCopyFrom, because it decides which fields to overwrite by
            // comparing the edit copy with the current, not yet updated, values.
            PostUpdatesToEditCopy(update);
            ShallowCopyFrom(update);
            Refresh();
        }

        private void PostUpdatesToEditCopy(SmtpParameters update)
        {
            var editCopy = (SmtpParameters)EditCopy;

            // The edit copy is adjusted only when one exists. For example, if the host is "a" and
            // the edit copy still says "a", an update to "b" moves the copy to "b". If the user
            // had already typed "c" on the copy, "c" is kept.
            if (editCopy != null)
            {
                if (editCopy.mSmtpFromAddress == mSmtpFromAddress) { editCopy.mSmtpFromAddress = update.mSmtpFromAddress; }
                if (editCopy.mSmtpFromName == mSmtpFromName) { editCopy.mSmtpFromName = update.mSmtpFromName; }
                if (editCopy.mSmtpHost == mSmtpHost) { editCopy.mSmtpHost = update.mSmtpHost; }
                if (editCopy.mSmtpPort == mSmtpPort) { editCopy.mSmtpPort = update.mSmtpPort; }
                if (editCopy.mSmtpSsl == mSmtpSsl) { editCopy.mSmtpSsl = update.mSmtpSsl; }
                if (editCopy.mSmtpUserName == mSmtpUserName) { editCopy.mSmtpUserName = update.mSmtpUserName; }
                editCopy.Refresh();
            }
        }

        public WcfSmtpParameters ToWcf()
        {
            return new WcfSmtpParameters()
            {
                SmtpFromAddress = mSmtpFromAddress,
                SmtpFromName = mSmtpFromName,
                SmtpHost = mSmtpHost,
                SmtpKey = null,
                SmtpPort = mSmtpPort,
                SmtpSsl = mSmtpSsl,
                SmtpUserName = mSmtpUserName,
            };
        }

        #region IDataErrorInfo Members

        public string Error
        {
            // Always empty, so errors surface only through the per-property indexer.
            get { return string.Empty; }
        }

        public string this[string propertyName]
        {
            get
            {
                string result = null;

                // Lifted comparisons with null are false, so an unset port counts as valid. Ports
                // 0 and 65536 fail, while 1 through 65535 pass.
                if (propertyName == "SmtpPort" && (mSmtpPort < 1 || mSmtpPort > 0xFFFF)) result = GUIStrings.InvalidPortNumber;

                return result;
            }
        }

        #endregion
    }
}
