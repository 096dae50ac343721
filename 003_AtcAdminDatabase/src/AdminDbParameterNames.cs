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
        HasBanner,                       // ValueBoolean
        ToolboxBannerMessage,            // ValueText
        OverrideBannerText,              // ValueBoolean / ValueText

        // e-mail
        SmtpFromAddress,                 // ValueText
        SmtpFromName,                    // ValueText
        SmtpHost,                        // ValueText
        SmtpPort,                        // ValueLong
        SmtpSsl,                         // ValueBoolean
        SmtpSslActive,                   // ValueBoolean
        SmtpUserName,                    // ValueText
        SmtpKey,                         // ValueText (DES)

        // device service menu access
        DeviceAccessEnableLockOut,       // ValueBoolean
        DeviceAccessLockOutAttempts,     // ValueLong
        DeviceAccessLockOutDurationMinutes, // ValueLong
        ServiceAccessLockoutEnabled,     // ValueBoolean
        ServiceAccessAllowedAttempts,    // ValueLong
        ServiceAccessLockoutDuration,    // ValueLong
        ServiceLockoutEnabled,           // ValueBoolean
        ServiceFailedAttemptsAllowed,    // ValueLong
        ServiceLockoutDurationMinutes,   // ValueLong
        ServiceAccess,                   // ValueText (DES)
        DeviceServicePassword,           // ValueText (DES)

        // user-defined tool field titles
        UserDefinedName01,               // ValueText
        UserDefinedName02,               // ValueText
        UserDefinedField1,               // ValueText
        UserDefinedField2,               // ValueText
        UDF01Label,                      // ValueText
        UDF02Label,                      // ValueText
        ToolUserDefined01Label,          // ValueText
        ToolUserDefined02Label,          // ValueText

        // sign-in
        UserAuthenticationMode,          // ValueLong
        AuthenticationMode,              // ValueLong
        AuthenticateType,                // ValueLong

        // devices
        CardScannerConfiguration,        // ValueLong
        DeviceChargerDelay,              // ValueLong
        ChargerShutdownDelay,            // ValueLong
        ChargerShutdownDelaySeconds,     // ValueLong

        // issued tools past due
        IssuedToolPastDueLength,         // ValueLong
        IssuedToolsPastDueTimeLength,    // ValueLong
        EmailSentMinutesUntilIssuedToolPastDueIsMet, // ValueLong

        // maintenance
        AllowAtcMaintenanceDateEdit,     // ValueBoolean
        IsToolMaintenanceEditableThroughWebService, // ValueBoolean

        // system
        SystemFileUpdateDate,            // ValueDateTime
    }
}
