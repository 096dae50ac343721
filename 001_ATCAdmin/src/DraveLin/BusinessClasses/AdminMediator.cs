using System.ComponentModel;

namespace DraveLin.BusinessClasses
{
    public partial class AdminMediator : INotifyPropertyChanged
    {
    }
}
