// Stands in for Neurotec.Collections.ObjectModel: the SDK's list type, used for a subject's faces,
// the device manager's devices and a template's records.
namespace Neurotec.Collections.ObjectModel
{
    public class NCollection<T> : System.Collections.ObjectModel.Collection<T>
    {
    }
}
