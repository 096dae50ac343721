// Part of the stand-in for the report engine (GrapeCity ActiveReports): lets the Excel export stand-in (GrapeCity.SpreadBuilder project) read the rendered pages.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("GrapeCity.ActiveReports.Export.Excel.v7")]
