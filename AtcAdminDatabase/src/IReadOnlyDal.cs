using System;

namespace AtcAdminDatabase
{
    /// <summary>
    /// The general read-only contract: everything the admin client and the service read, nothing
    /// that writes. SimpleAdminDalFactory.GetReadOnlyDataAdapterLibrary hands it out; IReadWriteDal
    /// builds on it.
    /// </summary>
    public interface IReadOnlyDal : IAdminClientDal, IServiceReadOnlyDal, IDisposable
    {
    }
}
