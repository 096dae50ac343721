namespace ATC_Admin
{
    public partial class MainWindow
    {
    }
}
