// Stand-in for the report engine's chart control (GrapeCity.ActiveReports.Chart.v7). The code uses none of its types; the admin
// checks that the file is installed beside it before it opens the Reports page (001 mReportDlls), so the stand-in is that
// assembly, empty.
