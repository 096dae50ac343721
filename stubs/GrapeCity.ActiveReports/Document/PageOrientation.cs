// Stand-in for the report engine's page orientation (GrapeCity.ActiveReports.Document.v7): written from the reports'
// generated code (004).
namespace GrapeCity.ActiveReports.Document.Section
{
    public enum PageOrientation
    {
        Default,
        Portrait,
        Landscape
    }
}
