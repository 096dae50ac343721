// Stand-in for the query library's WinForms controls (Korzh.EasyQuery.WinControls.NET40: query, columns and entities
// panels). The code uses none of them; the service's report scheduler and the admin check that the file is installed
// beside them (007 ReportScheduler.VerifyReportDlls, 001 mReportDlls), so the stand-in is that assembly, empty.
