// Part of the stand-in for the report engine (GrapeCity ActiveReports): lets the report and viewer stand-ins (GrapeCity.ActiveReports.v7,
// .Viewer.Win.v7) write and show the rendered pages, and the Excel export stand-in (GrapeCity.SpreadBuilder project) read them.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("GrapeCity.ActiveReports.v7")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("GrapeCity.ActiveReports.Viewer.Win.v7")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("GrapeCity.ActiveReports.Export.Excel.v7")]
