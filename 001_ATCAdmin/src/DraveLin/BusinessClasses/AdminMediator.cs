using System.ComponentModel;

namespace ATC_Admin.BusinessClasses
{
    public partial class AdminMediator : INotifyPropertyChanged
    {
    }
}
