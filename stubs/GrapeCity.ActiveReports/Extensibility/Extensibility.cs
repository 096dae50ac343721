// Stand-in for the report engine's extensibility library (GrapeCity.ActiveReports.Extensibility.v7: rendering and data
// extension points). The code uses none of its types; the service's report scheduler and the admin check that the file
// is installed beside them (007 ReportScheduler.VerifyReportDlls, 001 mReportDlls), so the stand-in is that assembly, empty.
