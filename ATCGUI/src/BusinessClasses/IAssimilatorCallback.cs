/*
 * Callback contract for applying box configuration and employee data to the database, and for
 * reporting when a box update starts and how it ends.
 */
using AtcDataContracts;
using System.Collections.Concurrent;

namespace ATCGUI.BusinessClasses
{
  public interface IAssimilatorCallback
  {
    void UpdateBoxConfigurationData(AtcBoxEntities context, UpdateBoxData boxData);
    void UpdateEmployeesAndProfilesToDb(WcfDeviceEmployee[] employees);
    void BoxUpdateStarted(int responsibleEmployeeId);
    void BoxUpdateComplete(bool success, string error);
    string DbConnectionString { get; }
  }
}
