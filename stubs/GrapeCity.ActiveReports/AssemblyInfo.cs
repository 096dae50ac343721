// Part of the stand-in for the report engine (GrapeCity ActiveReports): lets the designer stand-in (GrapeCity.ActiveReports.Design.Win.v7)
// add, remove and list the report's sections and controls.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("GrapeCity.ActiveReports.Design.Win.v7")]
