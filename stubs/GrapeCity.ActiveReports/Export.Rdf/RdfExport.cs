// Stand-in for the report engine's RDF (saved report document) exporter (GrapeCity.ActiveReports.Export.Rdf.v7). The code
// uses none of its types; the admin checks that the file is installed beside it before it opens the Reports page
// (001 mReportDlls), so the stand-in is that assembly, empty.
