using AtcDataContracts;
using System;
using System.Collections.Generic;
using System.Data.Entity;

namespace ATCGUI.BusinessClasses
{
  /// <summary>
  /// Commands used during server sync for configuration, staff, inventory and file timestamps.
  /// </summary>
  public interface IAssimilatorCommands
  {
    void UpdateBoxConfigurationData(AtcBoxEntities context, UpdateBoxData boxData);
    void UpdateEmployeesAndProfilesToDb(WcfDeviceEmployee[] employees);
    /// <summary>
    /// Each tuple maps one inventory id to another within the given drawer.
    /// </summary>
    void RemapInventoryIds(List<Tuple<int, int>> remaps, int drawer);
    WcfTool[] GetInventoryListForDrawer(int drawer);
    void TriggerUpdateRestart();
    void UpdateFileSyncTimeStamp(DateTime newTimeStamp, List<FileTransferRequest> filesToSync);
    string DbConnection { get; }
    void ToolsStatusPrepareForServiceSync();
    /// <summary>
    /// The tag is negated so the tool behind it picks up the in-sync status again.
    /// </summary>
    void NegateColorTag(int originalId); // invalidate a color tag because we want the tool behind it to update itself with insync status
  }
}
