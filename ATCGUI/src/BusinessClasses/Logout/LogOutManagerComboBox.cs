/*
 * Declares an empty class with no fields, methods or behavior.
 */
namespace ATCGUI.BusinessClasses.Logout
{
    public class LogOutManagerComboBox
    {
    }
}
