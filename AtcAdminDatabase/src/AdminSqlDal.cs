namespace AtcAdminDatabase
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;

    using AtcDataContracts;
    using DranoRio;
    using AlriTra.Common;

    public partial class AdminSqlDal : IReadWriteDal, IReadOnlyDal, IAdminClientDal, IDisposable, IServiceReadOnlyDal
    {
        private readonly AtcAdminDatabaseEntities mAtcAdminContext;
        private readonly string sqlConnectionString;

        private const string BOX_VISIBILITY_QUERY =
            " b.SerialNumber IN \r\n" +
            "            (\r\n" +
            "                SELECT zone_access.SerialNumber FROM \r\n" +
            "                (SELECT b.SerialNumber \r\n" +
            "                FROM  Boxes b\r\n" +
            "                INNER JOIN Employees e ON b.ZoneId = e.ZoneId\r\n" +
            "                INNER JOIN AdminProfiles ap ON e.ProfileId = ap.ProfileId\r\n" +
            "                WHERE \r\n" +
            "                    e.EmployeeId=@schedulerId\r\n" +
            "                    AND e.ZoneId IS NOT NULL\r\n" +
            "                    AND ap.ZoneAdmin = '1'\r\n" +
            "                ) zone_access\r\n" +
            "\r\n" +
            "                UNION\r\n" +
            "\r\n" +
            "                SELECT direct_access.SerialNumber FROM\r\n" +
            "                (\r\n" +
            "                SELECT b.SerialNumber\r\n" +
            "                FROM Boxes b\r\n" +
            "                INNER JOIN Employees_Boxes eb ON eb.SerialNumber = b.SerialNumber\r\n" +
            "                INNER JOIN BoxProfiles bp ON bp.ProfileId = eb.ProfileId\r\n" +
            "                WHERE eb.EmployeeId = @schedulerId\r\n" +
            "                AND bp.ViewInfo = '1'\r\n" +
            "                ) direct_access\r\n" +
            "\r\n" +
            "                UNION\r\n" +
            "\r\n" +
            "                SELECT group_access.SerialNumber FROM\r\n" +
            "                (\r\n" +
            "                SELECT b.SerialNumber\r\n" +
            "                FROM Boxes b\r\n" +
            "                INNER JOIN Boxes_Groups bg ON b.SerialNumber = bg.SerialNumber\r\n" +
            "                INNER JOIN Employees_Groups eg ON bg.GroupId = eg.GroupId\r\n" +
            "                INNER JOIN BoxProfiles bp ON eg.ProfileId = bp.ProfileId\r\n" +
            "                WHERE \r\n" +
            "                    eg.EmployeeId = @schedulerId\r\n" +
            "                    AND bp.ViewInfo = '1'\r\n" +
            "                ) group_access\r\n" +
            "            )";

        public AdminSqlDal(string databaseServer, string databaseName, string databaseUser, string databasePassword)
        {
            // A failure here is only logged, leaving the context null, so later calls on this
            // instance, including Dispose, will throw.
            try
            {
                // Used for SP calls.
                sqlConnectionString = AdminConnectionStringFactory.CreateSqlDatabaseConnection(databaseServer, databaseName, databaseUser, databasePassword);

                // EF Context.
                mAtcAdminContext = new AtcAdminDatabaseEntities(AdminConnectionStringFactory.CreateDatabaseConnection(databaseServer, databaseName, databaseUser, databasePassword, AdminConsts.AdminGuiEntity));
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "AdminSqlDal failed to open entity framework connection to database. {0}", ex);
            }
        }

        public void Dispose()
        {
            mAtcAdminContext.Dispose();
        }

        public int VerifyDatabaseFields()
        {
            // If the database tables exist, they need to be migrated to the latest version on launch
            Log.Write("Verifying database fields exist using AdminDbUpdater.");
            AdminDbUpdater dbUpdater = new AdminDbUpdater();
            // The updater result is returned as its integer value.
            return (int)dbUpdater.UpdateAdminDatabase(mAtcAdminContext);
        }

        #region ToolOriginalPartNumbers

        /// <summary>
        /// Internal database validation
        /// </summary>
        /// <param name="data">string</param>
        /// <returns>bool</returns>
        private static bool VerifyLength(string data)
        {
            // Null counts as valid; only strings longer than 50 characters fail.
            return (data == null) || data.Length <= 50;
        }

        /// <summary>
        /// Returns a list of ToolOriginalPartNumber objects defined by Part number
        /// </summary>
        /// <param name="partNumber"><see cref="string"/>partNumber</param>
        /// <returns><see cref="List{T}"/></returns>
        public List<ToolOriginalPartNumber> GetToolOriginalPartNumbersByPartNumber(string partNumber)
        {
            var toolOriginalParts = from d in mAtcAdminContext.ToolOriginalPartNumbers
                                    where d.PartNumber == partNumber
                                    select d;

            return toolOriginalParts.ToList();
        }

        /// <summary>
        /// Get a list of all the original part numbers from the LaunchPoint
        /// </summary>
        /// <returns><see cref="List{T}"/></returns>
        public List<ToolOriginalPartNumber> GetToolOriginalPartNumbers()
        {
            var result = from d in mAtcAdminContext.ToolOriginalPartNumbers.Include("ApplyToAllPart")
                         select d;

            return result.ToList();
        }

        /// <summary>
        /// This function gets the WCF list of all the original part numbers from the LaunchPoint
        /// </summary>
        /// <returns><see cref="List{T}" />of <see cref="WcfToolOriginalPartNumbers"/></returns>
        public List<WcfToolOriginalPartNumbers> GetWcfOriginalPartNumbers()
        {
            // ToList runs the query first so the projection into the WCF type happens in memory
            // rather than in the store query.
            var results = from d in mAtcAdminContext.ToolOriginalPartNumbers.ToList() select new WcfToolOriginalPartNumbers { PartNumber = d.PartNumber, OriginalPartNumber = d.OriginalPartNumber };

            return results.ToList();
        }

        /// <summary>
        /// Adds a tool original part number for association to a specific part
        /// </summary>
        /// <param name="part">
        /// The part.
        /// </param>
        public bool AddToolOriginalPartNumber(ToolOriginalPartNumber part)
        {
            try
            {
                // The duplicate check is on OriginalPartNumber only, so one original part number
                // can map to a single alias; a second add with the same original number returns
                // false whatever its PartNumber is.
                if (mAtcAdminContext.ToolOriginalPartNumbers.Where(d => d.OriginalPartNumber == part.OriginalPartNumber).FirstOrDefault() == null)
                {
                    mAtcAdminContext.ToolOriginalPartNumbers.AddObject(part);
                }
                else
                {
                    Log.Write(Log.Type.ERROR, "Cannot add ToolOriginalPartNumber entry because it already exists: {0} / {1}", part.OriginalPartNumber, part.PartNumber);
                    return false;
                }

                // SaveChanges sits inside the try, so a database failure is logged and reported as
                // false rather than thrown to the caller.
                mAtcAdminContext.SaveChanges();
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "AtcAdminDatabase: Failed to add part to the ToolOriginalPartNumber table. {0}", ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Delete the orignal part number.
        /// </summary>
        /// <param name="part">
        /// The <see cref="ToolOriginalPartNumber"/>.
        /// </param>
        public void RemoveToolOriginalPartNumber(ToolOriginalPartNumber part)
        {
            mAtcAdminContext.ToolOriginalPartNumbers.DeleteObject(part);
            mAtcAdminContext.SaveChanges();
        }

        /// <summary>
        /// Removes part numbers from appropriate tables.
        /// </summary>
        /// <param name="defaultPartNumbersToRemove">
        /// The default part numbers to remove.
        /// </param>
        public void ToolAliasRemoveAssociations(List<string> defaultPartNumbersToRemove)
        {
            // The whole table is loaded before filtering so the list Contains runs in memory; an
            // empty list deletes nothing but SaveChanges still runs.
            var toolOriginalParts = mAtcAdminContext.ToolOriginalPartNumbers.ToList().Where(d => defaultPartNumbersToRemove.Contains(d.OriginalPartNumber)).ToList();
            foreach (var part in toolOriginalParts)
            {
                mAtcAdminContext.ToolOriginalPartNumbers.DeleteObject(part);
            }

            mAtcAdminContext.SaveChanges();
        }

        /// <summary>
        /// Adds part numbers to appropriate tables.
        /// </summary>
        /// <param name="defaultPartNumbersToAdd">
        /// The default part numbers to add.
        /// </param>
        /// <param name="partNumber">
        /// The part number
        /// </param>
        public void ToolAliasAddAssociations(List<string> defaultPartNumbersToAdd, string partNumber)
        {
            // No duplicate check is done here, unlike AddToolOriginalPartNumber; all rows are
            // added and saved in one SaveChanges, so one failing row leaves none of the list
            // saved.
            foreach (var defaultPartNumberToAdd in defaultPartNumbersToAdd)
            {
                mAtcAdminContext.ToolOriginalPartNumbers.AddObject(new ToolOriginalPartNumber() { OriginalPartNumber = defaultPartNumberToAdd, PartNumber = partNumber });
            }

            mAtcAdminContext.SaveChanges();
        }

        /// <summary>
        /// Gets the WCF alias defined by the original part number.  If this original part number is not defined, a null may be returned.
        /// </summary>
        /// <param name="originalPartNumber">
        /// The original part number.
        /// </param>
        /// <returns>
        /// A <see>
        ///         <cref>WcfToolAlias</cref>
        ///     </see>
        ///     .
        /// </returns>
        public WcfToolAlias GetAliasFromOriginalPartNumber(string originalPartNumber)
        {
            WcfToolAlias result = null;

            // Include loads the alias row with the part so ApplyToAllPart and its original part
            // numbers can be read below.
            var part = mAtcAdminContext.ToolOriginalPartNumbers.Include("ApplyToAllPart").Where(d => d.OriginalPartNumber == originalPartNumber).FirstOrDefault();

            if (part != null) 
            {
                result = part.ApplyToAllPart.CopyToWcfToolAlias();

                // DefaultPartNumbers lists every original part number mapped to the same alias,
                // including the one passed in.
                result.DefaultPartNumbers = (from t in part.ApplyToAllPart.ToolOriginalPartNumbers
                                                 select (t.OriginalPartNumber))
                                                 .ToArray();
            }

            // Null when no original part number matches.
            return result;
        }

        /// <summary>
        /// Gets the ToolOriginalPartNumber associated to the specific part number
        /// </summary>
        /// <param name="originalPartNumber">
        /// The original part number.
        /// </param>
        /// <returns>
        /// A <see>
        ///         <cref>ToolOriginalPartNumber</cref>
        ///     </see>
        /// </returns>
        public ToolOriginalPartNumber GetToolOriginalPartNumberByOriginalPartNumber(string originalPartNumber)
        {
            var toolOriginalPartNumber = from d in mAtcAdminContext.ToolOriginalPartNumbers 
                                         where d.OriginalPartNumber.Equals(originalPartNumber, StringComparison.OrdinalIgnoreCase) 
                                         select d;

            return toolOriginalPartNumber.FirstOrDefault();
        }
        #endregion // ToolOriginalPartNumbers

        #region ApplyToAllParts
        /// <summary>
        /// Gets the <see cref="ApplyToAllPart"/> defined by the specific part number
        /// </summary>
        /// <param name="partNumber"><see cref="string"/></param>
        /// <returns><see cref="ApplyToAllPart"/></returns>
        public ApplyToAllPart GetApplyToAllPartByPartNumber(string partNumber)
        {
            var applyToAllPart = from d in mAtcAdminContext.ApplyToAllParts
                               where d.PartNumber == partNumber
                               select d;

            return applyToAllPart.FirstOrDefault();
        }

        /// <summary>
        /// Get a list of the full <see cref="ApplyToAllPart"/> objects
        /// </summary>
        /// <returns>
        /// <see cref="List{ApplyToAllPart}"/>
        /// </returns>
        public List<ApplyToAllPart> GetApplyToAllParts()
        {
            var part = from d in mAtcAdminContext.ApplyToAllParts
                       select d;

            return part.ToList();
        }

        /// <summary>
        /// Get a list of all the Wcf Tool Aliases
        /// </summary>
        /// <returns>
        /// A <see cref="List{WcfToolAlias}"/>
        /// </returns>
        public List<WcfToolAlias> GetToolAliases()
        {
            var result = from d in GetApplyToAllParts()
                         select d.CopyToWcfToolAlias();

            return result.ToList();
        }

        /// <summary>
        /// Adds a part to the <see cref="ApplyToAllPart"/> table if it does not already exist.
        /// </summary>
        /// <param name="part">The <see cref="ApplyToAllPart"/></param>
        /// <returns>An integer -1 for error, the id of the item that was added it success</returns>
        public int AddApplyToAllPart(ApplyToAllPart part)
        {
            try
            {
                // A PartNumber that already exists returns -1 without touching the context;
                // callers must treat -1 as failure and not as an Id.
                if (mAtcAdminContext.ApplyToAllParts.Where(d => d.PartNumber == part.PartNumber).FirstOrDefault() == null)
                {
                    mAtcAdminContext.ApplyToAllParts.AddObject(part);
                }
                else
                {
                    Log.Write(Log.Type.ERROR, "Cannot add ApplyToAllPart entry because it already exists: {0}", part.PartNumber);
                    return -1;
                }

                mAtcAdminContext.SaveChanges();
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "AtcAdminDatabase: Failed to add part to the ApplyToAllPart table. {0}", ex);
                return -1;
            }

            // part.Id is read after SaveChanges so it holds the key assigned by the database for
            // the new row.
            return part.Id;
        }

        /// <summary>
        /// Will update the tool name, the verificationRequired, and imageUpdated columns based on its part number.
        /// </summary>
        /// <param name="update">
        /// The update <see cref="WcfToolAlias"/>.
        /// </param>
        public void UpdateApplyToAllPart(WcfToolAlias update)
        {
            try
            {
                var part = mAtcAdminContext.ApplyToAllParts.Where(d => d.Id == update.Id).FirstOrDefault();

                if (part == null)
                {
                    Log.Write(Log.Type.ERROR, "Cannot update the applyToAllPart entry because it does not exist: {0}", update.LogInfo());
                    // The missing-row case is thrown, then logged again by the catch below and
                    // rethrown, so callers always see an exception and the log gets two entries.
                    throw new Exception("Cannot update the applyToAllPart entry because it does not exist");
                }

                // Only ToolName, VerificationRequired and ImageUpdated are copied; other fields on
                // the incoming alias, including its part number, are ignored and the row is
                // matched by Id alone.
                part.ToolName = update.ToolName;
                part.VerificationRequired = update.VerificationRequired;
                part.ImageUpdated = update.ImageUpdated;

                mAtcAdminContext.SaveChanges();
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "Failed to update the part for {0}. {1}", update.LogInfo(), ex);
                throw;
            }
        }

        /// <summary>
        /// Will Delete the Part number in the <see cref="ApplyToAllPart"/> table that has the id value of the argument
        /// </summary>
        /// <param name="aliasId">The Id of the <see cref="ApplyToAllPart"/> to delete</param>
        public void RemoveApplyToAllPart(int aliasId)
        {

            var part = mAtcAdminContext.ApplyToAllParts.Where(d => d.Id == aliasId).FirstOrDefault();

            // Deleting an Id that does not exist is logged and ignored, so removing the same alias
            // twice does not throw.
            if (part == null)
            {
                Log.Write(Log.Type.ERROR, "Cannot delete the applyToAllPart entry because it does not exist: {0}", aliasId);
                return;
            }

            mAtcAdminContext.ApplyToAllParts.DeleteObject(part);
            mAtcAdminContext.SaveChanges();
        }
        #endregion // ApplyToAllParts

        /// <summary>
        /// Reads the admin parameters database table and assembles a central object with the parameters.
        /// </summary>
        /// <returns>
        /// The <see cref="WcfAdminParameters"/>.
        /// </returns>
        public WcfAdminParameters GetAdminParameters()
        {
            // Each setting missing from the Parameters table falls back to false, an empty string
            // or 0, except SmtpPort which stays null when absent.
            WcfAdminParameters adminParams = new WcfAdminParameters
            {
                DeviceBannerParams = new WcfBannerData()
                {
                    UseToolboxBanner = LoadBooleanParameter(AdminDbParameterNames.DeviceBannerUseCompanyText) ?? false,
                    ToolboxBannerText = LoadTextParameter(AdminDbParameterNames.DeviceBannerCompanyText) ?? string.Empty
                }
                ,
                SmtpParams = new WcfSmtpParameters()
                {
                    SmtpFromAddress = LoadTextParameter(AdminDbParameterNames.SmtpFromAddress) ?? string.Empty,
                    SmtpFromName = LoadTextParameter(AdminDbParameterNames.SmtpFromName) ?? string.Empty,
                    SmtpHost = LoadTextParameter(AdminDbParameterNames.SmtpHost) ?? string.Empty,
                    SmtpPort = LoadLongParameter(AdminDbParameterNames.SmtpPort),
                    SmtpSsl = LoadBooleanParameter(AdminDbParameterNames.SmtpSsl) ?? false,
                    SmtpUserName = LoadTextParameter(AdminDbParameterNames.SmtpUserName) ?? string.Empty
                }
                ,
                DeviceServiceAccessParams = new WcfDeviceServiceAccess()
                {
                    EnableLockOut = LoadBooleanParameter(AdminDbParameterNames.DeviceAccessEnableLockOut) ?? false,
                    LockOutAttempts = LoadLongParameter(AdminDbParameterNames.DeviceAccessLockOutAttempts) ?? 0,
                    LockOutDurationMinutes = LoadLongParameter(AdminDbParameterNames.DeviceAccessLockOutDurationMinutes) ?? 0
                }
                ,
                UserDefinedFields = new WcfUserDefinedTitles()
                {
                    Tool = new[]
                            {
                                LoadTextParameter(AdminDbParameterNames.UserDefinedName01) ?? string.Empty,
                                LoadTextParameter(AdminDbParameterNames.UserDefinedName02) ?? string.Empty
                            }
                }
                ,
                UserAuthenticationParams = new WcfUserAuthenticationUpdate
                {
                    AuthenticationMode = LoadLongParameter(AdminDbParameterNames.UserAuthenticationMode) ?? 0,
                    UserDomains = GetDomainsInSystem().ToArray()
                },
            };

            // The stored integer is cast to the enum only when Enum.IsDefined accepts it; any
            // other value, including a missing row read as 0, is logged and mapped to
            // CardScannerConfiguration.None instead of producing an undefined enum value.
            int cardScannerConfigurationValue = LoadLongParameter(AdminDbParameterNames.CardScannerConfiguration) ?? 0;
            CardScannerConfiguration cardScannerConfigurationMode;
            if (Enum.IsDefined(typeof(CardScannerConfiguration), cardScannerConfigurationValue))
            {
                cardScannerConfigurationMode = (CardScannerConfiguration)cardScannerConfigurationValue;
            }
            else
            {
                Log.Write(Log.Type.WARN, "CardScannerConfiguration {0} not defined, default to {1}", cardScannerConfigurationValue, CardScannerConfiguration.None);
                cardScannerConfigurationMode = CardScannerConfiguration.None;
            }

            adminParams.CardScannerParams = new WcfCardScannerSettings
            {
                ScannerConfig = cardScannerConfigurationMode
            };

            // A missing row or a null ValueLong both fall back to 30, and a stored value that
            // IsChargerShutdownDelayValid rejects is also replaced by 30, so the device always
            // receives a delay that passes that check.
            int chargerShutdownDelay = LoadLongParameter(AdminDbParameterNames.DeviceChargerDelay) ?? 30;
            if (!EEConsts.IsChargerShutdownDelayValid(chargerShutdownDelay))
            {
                Log.Write(Log.Type.ERROR, "Invalid device charger shutdown delay parameter of {0}", chargerShutdownDelay);
                chargerShutdownDelay = 30;
            }

            adminParams.DeviceGlobalParams = new WcfDeviceGlobalConfigParams(chargerShutdownDelay);
            // A missing past-due length reads as 0.
            adminParams.IssuedToolPastDueTimeLength = LoadLongParameter(AdminDbParameterNames.IssuedToolPastDueLength) ?? 0;

            return adminParams;
        }

        /// <summary>
        /// Reads the admin parameters database table and assembles a central object with the parameters.
        /// </summary>
        /// <returns>
        /// The <see cref="UserDefinedFieldTitles"/>.
        /// </returns>
        public UserDefinedFieldTitles GetUserDefinedFieldTitles()
        {
            // Unlike GetAdminParameters, missing titles stay null here instead of becoming empty
            // strings.
            return new UserDefinedFieldTitles
            {
                Tool01 = LoadTextParameter(AdminDbParameterNames.UserDefinedName01),
                Tool02 = LoadTextParameter(AdminDbParameterNames.UserDefinedName02)
            };
        }

        /// <summary>
        /// Load a parameter from the database as a <see cref="System.String"/>
        /// </summary>
        /// <param name="adminParam"></param>
        /// <returns></returns>
        public string LoadTextParameter(AdminDbParameterNames adminParam)
        {
            // Parameters are keyed by the enum member name, so renaming an AdminDbParameterNames
            // member makes its stored row unreachable.
            string paramName = adminParam.ToString();

            var param = mAtcAdminContext.Parameters.Where(p => p.Name == paramName).FirstOrDefault();

            if (param == null)
            {
                // Null means no row exists; a row whose ValueText is null also returns null, so
                // callers cannot tell the two apart.
                return null;
            }

            return param.ValueText;
        }

        /// <summary>
        /// Load a parameter from the database as a <see cref="System.Nullable{int}"/>
        /// </summary>
        /// <param name="adminParam"></param>
        /// <returns></returns>
        public int? LoadLongParameter(AdminDbParameterNames adminParam)
        {
            string paramName = adminParam.ToString();

            var param = mAtcAdminContext.Parameters.Where(p => p.Name == paramName).FirstOrDefault();

            if (param == null)
            {
                return null;
            }

            // Null either when the row is missing or when its ValueLong is null.
            return param.ValueLong;
        }

        /// <summary>
        /// Load a parameter from the database as a <see cref="System.Boolean"/>
        /// </summary>
        /// <param name="adminParam"></param>
        /// <returns></returns>
        public bool? LoadBooleanParameter(AdminDbParameterNames adminParam)
        {
            string paramName = adminParam.ToString();

            var param = mAtcAdminContext.Parameters.Where(p => p.Name == paramName).FirstOrDefault();

            if (param == null)
            {
                return null;
            }

            return param.ValueBoolean;
        }

        /// <summary>
        /// Get a parameter based date time value from the database.
        /// </summary>
        /// <param name="paramName">the parameter specification</param>
        /// <returns>The nullable date time value</returns>
        public DateTime? LoadDateTimeParameter(AdminDbParameterNames paramName)
        {
            string name = paramName.ToString();

            Parameter param = mAtcAdminContext.Parameters.Where(p => p.Name == name).FirstOrDefault();

            if (param == null)
            {
                return null;
            }

            return param.ValueDateTime;
        }

        /// <summary>
        /// Updates a <see cref="Parameter"/> with the new value based on the <see cref="Parameter"/>'s name
        /// </summary>
        /// <param name="adminParam"><see cref="AdminDbParameterNames"/></param>
        /// <param name="value"><see cref="string"/> value of parameter</param>
        public void UpdateTextParameter(AdminDbParameterNames adminParam, string value)
        {
            string name = adminParam.ToString();

            var result = mAtcAdminContext.Parameters.Where(d => d.Name == name).FirstOrDefault();
            // Updating a parameter that has no row is silently ignored; rows are never created
            // here.
            if (result != null)
            {
                result.ValueText = value;
                mAtcAdminContext.SaveChanges();
            }
         }

        /// <summary>
        /// Updates a <see cref="Parameter"/> with the new value based on the <see cref="Parameter"/>'s name
        /// </summary>
        /// <param name="adminParam"><see cref="AdminDbParameterNames"/></param>
        /// <param name="value"><see cref="int"/> value of parameter</param>
        public void UpdateIntParameter(AdminDbParameterNames adminParam, int value)
        {
            string name = adminParam.ToString();

            var result = mAtcAdminContext.Parameters.Where(d => d.Name == name).FirstOrDefault();
            if (result != null)
            {
                // The value is stored in the ValueLong column, the same column LoadLongParameter
                // reads.
                result.ValueLong = value;
                mAtcAdminContext.SaveChanges();
            }
        }

        /// <summary>
        /// Updates a <see cref="Parameter"/> with the new value based on the <see cref="Parameter"/>'s name
        /// </summary>
        /// <param name="adminParam"><see cref="AdminDbParameterNames"/></param>
        /// <param name="value"><see cref="bool"/> value of parameter</param>
        public void UpdateBoolParameter(AdminDbParameterNames adminParam, bool value)
        {
            string name = adminParam.ToString();

            var result = mAtcAdminContext.Parameters.Where(d => d.Name == name).FirstOrDefault();
            if (result != null)
            {
                result.ValueBoolean = value;
                mAtcAdminContext.SaveChanges();
            }
        }

        public bool DoesBoxesTableExist()
        {
            // The query returns 1 or 0 so the result can be read as a single integer.
            const string existQuery = "\r\n                    IF EXISTS\r\n                        (SELECT * FROM sys.tables WHERE name = 'Boxes')\r\n                    SELECT 1 ELSE SELECT 0\r\n                " ;
            
            // Get the value.  If equal to zero, it is unsuccessful.  
            int exists = mAtcAdminContext.ExecuteStoreQuery<int>(existQuery).SingleOrDefault();

            // Zero, or no row from SingleOrDefault, means the Boxes table is absent.
            if (exists == 0)
            {
                return false;
            }

            return true;
        }

        public IQueryable<Box> GetBoxesInSystem()
        {
            var boxes = from d in mAtcAdminContext.Boxes.Include("Employees_Boxes").Include("Groups").Include("ParentLocations")
                        select d;

            // Returned unexecuted, so the query runs only when the caller enumerates it and needs
            // this context to still be alive.
            return boxes;
        }

        public List<Box> GetBoxesInSystemNoLinks()
        {
            var boxes = from d in mAtcAdminContext.Boxes
                        select d;

            return boxes.ToList();
        }

        public List<Box> GetBoxesInSystemWithIssuedTools()
        {
            // Distinct keeps a box once even when several issued tools point at it; deactivated
            // boxes are left out.
            var boxes = (from d in mAtcAdminContext.IssuedTools.Include("Boxes")
                         where d.Box.Deactivated == false
                         select d.Box).Distinct();

            return boxes.ToList();
        }

        public WcfDevice DeviceGet(string serialNumber)
        {
            var box = mAtcAdminContext.Boxes.Where(d => d.SerialNumber == serialNumber).FirstOrDefault();

            if (box == null)
            {
                return null;
            }

            return box.CopyToWcfDevice();
        }

        public List<WcfDevice> GetDevices()
        {
            var devices = from d in mAtcAdminContext.Boxes
                          select d;

            // Boxes are materialized before CopyToWcfDevice because that conversion runs in
            // memory.
            var result = from x in devices.ToList()
                         select x.CopyToWcfDevice();

            return result.ToList();
        }

        /// <summary>
        /// Detects if any Z5 or Z6 boxes exist in the current database
        /// </summary>
        /// <returns>
        /// A <see cref="bool"/>
        /// </returns>
        public bool GetAreAnyDevicesVersion3b()
        {
            // Only active boxes count; ToUpper makes the Z5 and Z6 prefix check case-insensitive.
            return mAtcAdminContext.Boxes.Any(u => u.Deactivated == false && (u.SerialNumber.ToUpper().StartsWith("Z5") || u.SerialNumber.ToUpper().StartsWith("Z6")));
        }

        /// <summary>
        /// This is for managerai or managerno to get information about a manager
        /// </summary>
        /// <param name="serialNumber"></param>
        /// <returns>The box, joined with all the groups and all the profiles that have viewAccess</returns>
        public Box DeviceWithGroupsLocationsConfig(string serialNumber)
        {
            // This chain loads groups, their employees, each employee's issued tools with the tool
            // and box, plus locations, file server and whitelist group, all in one query.
            var pboxes = from d in mAtcAdminContext.Boxes
                         .Include("Groups")
                         .Include("Groups.Employees_Groups")
                         .Include("Groups.Employees_Groups.Employee")
                         .Include("Groups.Employees_Groups.Employee.IssuedTools")
                         .Include("Groups.Employees_Groups.Employee.IssuedTools.Tool")
                         .Include("Groups.Employees_Groups.Employee.IssuedTools.Box")
                         .Include("ParentLocations")
                         .Include("LocalFileServer")
                         .Include("Group") // Whitelist
                         where d.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase)
                         select d;

            return pboxes.FirstOrDefault();
        }

        public Box GetBoxBySerialNumber(string serialNumber)
        {
            var pboxes = from d in mAtcAdminContext.Boxes
                        .Include("Employees_Boxes")
                        .Include("Groups")
                        .Include("ParentLocations")
                        .Include("LocalFileServer")
                        .Include("Group") // Whitelist
                        where d.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase)
                        select d;

            return pboxes.FirstOrDefault();
        }

        /// <summary>
        /// Required for the communication manager that does not need relational aspects of box or other db objects
        /// </summary>
        /// <param name="serialNumber"></param>
        /// <returns>Just the box</returns>
        public Box GetBoxBySerialNumberNoRelationships(string serialNumber)
        {
            var pboxes = from d in mAtcAdminContext.Boxes
                        where d.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase)
                        select d;

            return pboxes.FirstOrDefault();
        }

        /// <summary>
        /// Get a box without its relational database objects
        /// </summary>
        /// <param name="boxId">Windows user name of the box located in the box table of the admin database</param>
        /// <returns>A box object of the required box</returns>
        public Box GetBoxByBoxIdNoRelationships(string boxId)
        {
            // BoxId is matched without regard to case; null when no box matches.
            var pboxes = from d in mAtcAdminContext.Boxes
                         where d.BoxId.Equals(boxId, StringComparison.OrdinalIgnoreCase)
                         select d;

            return pboxes.FirstOrDefault();
        }

        public string GetSerialNumberForBoxId(string boxId)
        {
            var pboxes = from d in mAtcAdminContext.Boxes
                         where d.BoxId.Equals(boxId, StringComparison.OrdinalIgnoreCase)
                         select d.SerialNumber;

            return pboxes.FirstOrDefault();
        }

        /// <summary>
        /// Gets the computer name from a specificed serial number
        /// </summary>
        /// <param name="serialNumber">
        /// The serial number string.
        /// </param>
        /// <returns>
        /// The computer name.
        /// </returns>
        public string GetBoxComputerNameFromSerialNumber(string serialNumber)
        {
            var pboxes = from d in mAtcAdminContext.Boxes
                         where d.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase)
                         select d.ComputerName;

            return pboxes.FirstOrDefault();
        }
    }
}
