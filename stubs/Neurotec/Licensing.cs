// Stands in for Neurotec.Licensing (the SDK's licence-server client). There is no licence server
// here and no licence is ever granted: every request is refused.
namespace Neurotec.Licensing
{
    public static class NLicense
    {
        /// <summary>
        /// Asks the licence server at address:port for the components; always refused.
        /// </summary>
        public static bool ObtainComponents(string address, int port, string components)
        {
            return false;
        }

        /// <summary>
        /// No component is ever activated.
        /// </summary>
        public static bool IsComponentActivated(string component)
        {
            return false;
        }
    }
}
