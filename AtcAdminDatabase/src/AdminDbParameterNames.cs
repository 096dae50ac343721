namespace AtcAdminDatabase
{
    /// <summary>
    /// Rows of the Parameters table. A row's Name is the member's name (LoadXParameter and
    /// UpdateXParameter use ToString()), so a member must never be renamed once rows exist; the
    /// comment after each member tells which Value column it uses.
    /// </summary>
    public enum AdminDbParameterNames
    {
        // device banner
        DeviceBannerUseCompanyText,      // ValueBoolean
        DeviceBannerCompanyText,         // ValueText

        // e-mail
        SmtpFromAddress,                 // ValueText
        SmtpFromName,                    // ValueText
        SmtpHost,                        // ValueText
        SmtpPort,                        // ValueLong
        SmtpSsl,                         // ValueBoolean
        SmtpUserName,                    // ValueText
        SmtpKey,                         // ValueText (DES)

        // device service menu access
        DeviceAccessEnableLockOut,       // ValueBoolean
        DeviceAccessLockOutAttempts,     // ValueLong
        DeviceAccessLockOutDurationMinutes, // ValueLong
        ServiceAccess,                   // ValueText (DES)

        // user-defined tool field titles
        UserDefinedName01,               // ValueText
        UserDefinedName02,               // ValueText

        // sign-in
        UserAuthenticationMode,          // ValueLong
        AuthenticateType,                // ValueLong

        // devices
        CardScannerConfiguration,        // ValueLong
        DeviceChargerDelay,              // ValueLong

        // issued tools past due
        IssuedToolPastDueLength,         // ValueLong

        // maintenance
        AllowAtcMaintenanceDateEdit,     // ValueBoolean
        IsToolMaintenanceEditableThroughWebService, // ValueBoolean

        // system
        SystemFileUpdateDate,            // ValueDateTime
    }
}
