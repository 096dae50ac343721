// Stands in for resources of System.Data.Entity that Mono's build of that assembly does not embed:
// the EDM schema files EF validates csdl/ssdl/msl against and the SqlClient provider manifest (the
// SQL Server store types). Without them EF cannot load any model under Mono. On .NET Framework the
// assembly carries its own resources, the lookup never fails and this handler is never asked.
using System;
using System.Linq;
using System.Reflection;

namespace AtcAdminDatabase
{
    internal static class MonoEntityFrameworkResources
    {
        private static readonly object sync = new object();
        private static bool registered;

        /// <summary>
        /// Answers failed resource lookups on System.Data.Entity with the copies embedded here (under
        /// the same names, from src/MonoEf). Safe to call more than once.
        /// </summary>
        public static void Register()
        {
            lock (sync)
            {
                if (registered)
                {
                    return;
                }

                registered = true;
                AppDomain.CurrentDomain.ResourceResolve += OnResourceResolve;
            }
        }

        private static Assembly OnResourceResolve(object sender, ResolveEventArgs args)
        {
            Assembly own = typeof(MonoEntityFrameworkResources).Assembly;
            if (args.RequestingAssembly != null && args.RequestingAssembly != typeof(System.Data.Objects.ObjectContext).Assembly)
            {
                return null;
            }

            return own.GetManifestResourceNames().Contains(args.Name) ? own : null;
        }
    }
}
