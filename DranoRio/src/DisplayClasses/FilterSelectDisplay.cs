/*
 * Holds a report's filter choices (device, group, employees, location, status, action, work order,
 * part number, drawer, zone, time bounds and interval settings) as one editable object. Property
 * setters store a new value and call OnPropertyChanged with the property's name.
 * AddFilterDataToWcf copies the choices onto a WcfScheduledReport as ids and plain values.
 * GetFilterDisplayString turns the set choices into "label = value" text. MakeEditCopy,
 * ShallowCopyFrom and Update move all sixteen fields between instances and push an update into an
 * edit copy that has not been changed.
 */
using AtcDataContracts;
using Common.Resources;
using AlriTra.Common;
using System;
using System.ComponentModel;
using System.Text;

namespace DranoRio.DisplayClasses
{
   /// <summary>
   /// Overrides MakeEditCopy and ShallowCopyFrom from EditableCopy so an instance can be duplicated
   /// and later overwritten field by field.
   /// </summary>
   public class FilterSelectDisplay : EditableCopy
   {
      private DeviceDisplay mDeviceTarget;
      private GroupDisplay mGroupTarget;
      private EmployeeDisplay mEmployeeTarget;
      private EmployeeDisplay mAffectedEmployeeTarget;
      private LocationDisplay mParentLocationTarget;
      /// <summary>
      /// Null means no action is chosen; otherwise AddFilterDataToWcf sends the enum's integer
      /// value.
      /// </summary>
      private LogActions? mActionTarget;
      private string mWorkOrderTarget;
      private string mPartNumberTarget;
      private StatusTypeDisplay mStatusTarget;
      private int? mDrawerTarget;
      /// <summary>
      /// Decides whether the interval is sent and shown: Snapshot suppresses both, while the other
      /// options pick the before/after wording.
      /// </summary>
      private ReportIntervalOptions mIntervalBehavior;
      /// <summary>
      /// Only whole total minutes reach the report; 1 day, 2 hours and 30.5 minutes becomes 1590.
      /// </summary>
      private TimeSpan? mInterval;
      /// <summary>
      /// Selects the branch in GetFilterDisplayString; values other than FixedTime and
      /// TimeSinceLastReport make that method throw.
      /// </summary>
      private TimeSpanType mIntervalType;
      private ZoneDisplay mZoneTarget;
      private DateTime? mStartTime;
      private DateTime? mEndTime;
      #region Public Properties
      public DeviceDisplay DeviceTarget
      {
         get { return mDeviceTarget; }
         set
         {
            // Setters compare with != before storing, so assigning the current value again raises
            // nothing; for the display types this is reference equality unless those types
            // overload the operator.
            if (mDeviceTarget != value)
            {
               mDeviceTarget = value;
               OnPropertyChanged("DeviceTarget");
            }
         }
      }
      public GroupDisplay GroupTarget
      {
         get { return mGroupTarget; }
         set
         {
            if (mGroupTarget != value)
            {
               mGroupTarget = value;
               OnPropertyChanged("GroupTarget");
            }
         }
      }
      public EmployeeDisplay EmployeeTarget
      {
         get { return mEmployeeTarget; }
         set
         {
            if (mEmployeeTarget != value)
            {
               mEmployeeTarget = value;
               OnPropertyChanged("EmployeeTarget");
            }
         }
      }
      public EmployeeDisplay AffectedEmployeeTarget
      {
         get { return mAffectedEmployeeTarget; }
         set
         {
            if (mAffectedEmployeeTarget != value)
            {
               mAffectedEmployeeTarget = value;
               OnPropertyChanged("AffectedEmployeeTarget");
            }
         }
      }
      public LocationDisplay ParentLocationTarget
      {
         get { return mParentLocationTarget; }
         set
         {
            if (mParentLocationTarget != value)
            {
               mParentLocationTarget = value;
               OnPropertyChanged("ParentLocationTarget");
            }
         }
      }
      public LogActions? ActionTarget
      {
         get { return mActionTarget; }
         set
         {
            if (mActionTarget != value)
            {
               mActionTarget = value;
               OnPropertyChanged("ActionTarget");
            }
         }
      }
      public string WorkOrderTarget
      {
         get { return mWorkOrderTarget; }
         set
         {
            // For strings != compares contents, so an equal string from another instance does not
            // count as a change.
            if (mWorkOrderTarget != value)
            {
               mWorkOrderTarget = value;
               OnPropertyChanged("WorkOrderTarget");
            }
         }
      }
      public string PartNumberTarget
      {
         get { return mPartNumberTarget; }
         set
         {
            if (mPartNumberTarget != value)
            {
               mPartNumberTarget = value;
               OnPropertyChanged("PartNumberTarget");
            }
         }
      }
      public StatusTypeDisplay StatusTarget
      {
         get { return mStatusTarget; }
         set
         {
            if (mStatusTarget != value)
            {
               mStatusTarget = value;
               OnPropertyChanged("StatusTarget");
            }
         }
      }
      public int? DrawerTarget
      {
         get { return mDrawerTarget; }
         set
         {
            if (mDrawerTarget != value)
            {
               mDrawerTarget = value;
               OnPropertyChanged("DrawerTarget");
            }
         }
      }
      public ReportIntervalOptions IntervalBehavior
      {
         get { return mIntervalBehavior; }
         // Unlike the other setters, this one calls OnPropertyChanged even when the value is
         // unchanged.
         set 
         { 
            mIntervalBehavior = value;
            OnPropertyChanged("IntervalBehavior");
         }
      }
      public TimeSpan? Interval
      {
         get { return mInterval; }
         set
         {
            // The lifted comparison treats null and any TimeSpan as different, so clearing a set
            // interval raises a change.
            if (mInterval != value)
            {
               mInterval = value;
               OnPropertyChanged("Interval");
            }
         }
      }
      public TimeSpanType IntervalType
      {
         get { return mIntervalType; }
         set
         {
            if (mIntervalType != value)
            {
               mIntervalType = value;
               OnPropertyChanged("IntervalType");
            }
         }
      }
      public ZoneDisplay ZoneTarget
      {
         get { return mZoneTarget; }
         set
         {
            if (mZoneTarget != value)
            {
               mZoneTarget = value;
               OnPropertyChanged("ZoneTarget");
            }
         }
      }
      public DateTime? StartTime
      {
         get { return mStartTime; }
         set
         {
            if (mStartTime != value)
            {
               mStartTime = value;
               OnPropertyChanged("StartTime");
            }
         }
      }
      public DateTime? EndTime
      {
         get { return mEndTime; }
         set
         {
            if (mEndTime != value)
            {
               mEndTime = value;
               OnPropertyChanged("EndTime");
            }
         }
      }
      #endregion
      #region Public Methods
      /// <summary>
      /// Resets the fourteen filter fields to null, leaving IntervalBehavior and IntervalType as
      /// they are.
      /// </summary>
      public void ClearAllFilters()
      {
         // Writes fields directly, so no OnPropertyChanged calls are made here.
         mDeviceTarget = null;
         mGroupTarget = null;
         mPartNumberTarget = null;
         mDrawerTarget = null;
         mEmployeeTarget = null;
         mAffectedEmployeeTarget = null;
         mInterval = null;
         mParentLocationTarget = null;
         mStatusTarget = null;
         mActionTarget = null;
         mWorkOrderTarget = null;
         mZoneTarget = null;
         mStartTime = null;
         mEndTime = null;
      }

      /// <summary>
      /// One input fully populates the object (such as when grabbing from report).
      /// </summary>
      public FilterSelectDisplay(DeviceDisplay device, GroupDisplay group, string partNumber, int? drawer, EmployeeDisplay employee,
                                    EmployeeDisplay affectedEmployee, ReportIntervalOptions intervalBehavior, TimeSpan? interval,
                                    TimeSpanType intervalType, LocationDisplay parent, StatusTypeDisplay status, LogActions? action, string workOrder, 
                                    ZoneDisplay zone, DateTime? start, DateTime? end)
      {
         // Arguments are stored as given, with no null checks; the display objects are shared by
         // reference with the caller.
         mDeviceTarget = device;
         mGroupTarget = group;
         mPartNumberTarget = partNumber;
         mDrawerTarget = drawer;
         mEmployeeTarget = employee;
         mAffectedEmployeeTarget = affectedEmployee;
         mIntervalBehavior = intervalBehavior;
         mInterval = interval;
         mIntervalType = intervalType;
         mParentLocationTarget = parent;
         mStatusTarget = status;
         mActionTarget = action;
         mWorkOrderTarget = workOrder;
         mZoneTarget = zone;
         mStartTime = start;
         mEndTime = end;
      }
      /// <summary>
      /// IntervalBehavior initialization is the only interval stuff we need to fill.
      /// </summary>
      public FilterSelectDisplay(ReportIntervalOptions intervalBehavior)
      {
         // Every other field keeps its default: null for the targets and nullable values, and the
         // zero value of TimeSpanType for IntervalType.
         mIntervalBehavior = intervalBehavior;
      }

      /// <summary>
      /// Overwrites every filter field on wcf, so a target that is not set here clears whatever wcf
      /// held before.
      /// </summary>
      public void AddFilterDataToWcf(WcfScheduledReport wcf)
      {
         // wcf filters
         wcf.SerialNumberFilter = mDeviceTarget == null? null : mDeviceTarget.SerialNumber;
         wcf.PartNumberFilter = mPartNumberTarget;
         wcf.DrawerFilter = mDrawerTarget;
         // Display objects are reduced to their Id; the (int?) cast lets the conditional yield
         // null when no object is chosen.
         wcf.EmployeeIdFilter = mEmployeeTarget == null ? null : (int?)mEmployeeTarget.Id;
         wcf.AffectedEmployeeIdFilter = mAffectedEmployeeTarget == null ? null : (int?)mAffectedEmployeeTarget.Id;
         wcf.ParentIdFilter = mParentLocationTarget == null ? null : (int?)mParentLocationTarget.Id;
         wcf.ToolStatusFilter = mStatusTarget == null ? null : (int?)mStatusTarget.Id;
         // Casting the enum gives its underlying integer, so the report carries a number, not a
         // name.
         wcf.LogActionFilter = mActionTarget.HasValue ? (int?)mActionTarget.Value : null;
         wcf.WorkOrderFilter = mWorkOrderTarget;
         wcf.GroupIdFilter = mGroupTarget == null ? null : (int?)mGroupTarget.Id;
         wcf.ZoneIdFilter = mZoneTarget == null ? null : (int?)mZoneTarget.Id;

         // special wcf filters if we include the interval options for the report
         if (IntervalBehavior == ReportIntervalOptions.Snapshot)
         {
            // Snapshot sets both time fields to null even if an Interval is stored, so earlier
            // values on wcf do not remain.
            wcf.TimeRangeMinutes = null;
            wcf.TimeRangeType = null;
         }
         else
         {
            // The double-to-int cast truncates toward zero: 90 minutes 59 seconds is sent as 90.
            wcf.TimeRangeMinutes = mInterval.HasValue ? (int?)mInterval.Value.TotalMinutes : null;
            // The type is sent in this branch even when Interval is null, giving a type with null
            // minutes.
            wcf.TimeRangeType = (int?)mIntervalType;
         }
      }

      /// <summary>
      /// Builds one "label = value" entry per set target in a fixed order, then adds an interval
      /// entry chosen by IntervalType and IntervalBehavior.
      /// </summary>
      public string GetFilterDisplayString(bool stackedLineFormat)
      {
         StringBuilder strBuilder = new StringBuilder();
         // Stacked output puts each entry on its own line; otherwise entries are comma separated.
         string delimeter = stackedLineFormat==true? "\n" : ", ";
         // Each entry ends with the delimiter; the trailing one is trimmed before returning.
         if (DeviceTarget != null)
         {
            strBuilder.Append(string.Format("{0} = {1}{2}", GUIStrings.BoxName, DeviceTarget.Name, delimeter));
         }
         if (PartNumberTarget != null)
         {
            strBuilder.Append(string.Format("{0} = {1}{2}", GUIStrings.PartNumber, PartNumberTarget, delimeter));
         }
         if (DrawerTarget.HasValue)
         {
            // The nullable int formats as its number, for example "= 3".
            strBuilder.Append(string.Format("{0} = {1}{2}", GUIStrings.DrawerAbbrev, DrawerTarget, delimeter));
         }
         if (EmployeeTarget != null)
         {
            strBuilder.Append(string.Format("{0} = {1}{2}", GUIStrings.EmployeeName, EmployeeTarget.Name, delimeter));
         }
         if (AffectedEmployeeTarget != null)
         {
            strBuilder.Append(string.Format("{0} = {1}{2}", GUIStrings.AffectedEmployee, AffectedEmployeeTarget.Name, delimeter));
         }
         if (ParentLocationTarget != null)
         {
            strBuilder.Append(string.Format("{0} = {1}{2}", GUIStrings.ParentLocationHeader, ParentLocationTarget.Name, delimeter));
         }
         if (StatusTarget != null)
         {
            // StatusTarget is shown by its NameCommon value.
            strBuilder.Append(string.Format("{0} = {1}{2}", GUIStrings.Status, StatusTarget.NameCommon.ToString(), delimeter));
         }
         if (ActionTarget != null)
         {
            // TypeDescriptor returns the converter for LogActions (an EnumConverter unless the
            // type declares another), and converting with CurrentUICulture gives the action's
            // text.
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(LogActions));

            strBuilder.Append(
               string.Format
               (
                  "{0} = {1}{2}", 
                  GUIStrings.ActionHeader,
                  converter.ConvertToString(null, System.Globalization.CultureInfo.CurrentUICulture, ActionTarget),
                  delimeter
               )
            );
         }
         if (WorkOrderTarget != null)
         {
            strBuilder.Append(string.Format("{0} = {1}{2}", GUIStrings.WorkOrder, WorkOrderTarget, delimeter));
         }
         if (GroupTarget != null)
         {
            strBuilder.Append(string.Format("{0} = {1}{2}", GUIStrings.Group, GroupTarget.Name, delimeter));
         }

         // ZoneTarget, StartTime and EndTime do not appear in this text; only the interval
         // settings follow the targets.
         switch (IntervalType)
         {                    
            case TimeSpanType.FixedTime:
            {
               // Days, Hours and Minutes are TimeSpan components, not totals: 1 day 2:30:45 shows
               // 1, 2 and 30, and the seconds are dropped.
               if (Interval != null && IntervalBehavior != ReportIntervalOptions.Snapshot)
               {
                  strBuilder.Append(
                     string.Format("{6} = {0} {1}, {2} {3}, {4} {5} {7}", Interval.Value.Days, GUIStrings.Days,
                                                                          Interval.Value.Hours, GUIStrings.Hours,
                                                                          Interval.Value.Minutes, GUIStrings.Minutes,
                                                                          GUIStrings.TimeSpan,
                                                                          IntervalBehavior == ReportIntervalOptions.BackwardLooking ? GUIStrings.TimeSpanBeforeReport : GUIStrings.TimeSpanAfterReport)
                     );
               }
               // With Snapshot or a null Interval, FixedTime adds nothing to the text.
               break;
            }
            case TimeSpanType.TimeSinceLastReport:
            {
               // TimeSinceLastReport shows fixed wording with no numbers, since the stored
               // Interval is not used here.
               switch(IntervalBehavior)
               {
                  case ReportIntervalOptions.Snapshot:
                     break;
                  case ReportIntervalOptions.BackwardLooking:
                     strBuilder.Append(string.Format("{0} = {1}", GUIStrings.TimeSpan, GUIStrings.TimeSpanSinceLastReport));
                     break;
                  case ReportIntervalOptions.ForwardLooking:
                     strBuilder.Append(string.Format("{0} = {1}", GUIStrings.TimeSpan, GUIStrings.TimeSpanUntilNextReport));
                     break;
                  default:
                     // Any ReportIntervalOptions value without a case here throws, even when no
                     // interval text is needed.
                     throw new NotImplementedException();
               }
               break;
            }
            default:
               // Reached for any other TimeSpanType, including the default value left by the
               // single-argument constructor if that value is not one of the two handled cases.
               throw new NotImplementedException();
         }  // end switch

         // Special processing
         if (stackedLineFormat == true)
         {
            // Removes the final "\n"; for example "Box = A\nDrawer = 3\n" becomes "Box = A\nDrawer
            // = 3".
            return
               strBuilder.ToString().TrimEnd(new char[] { '\r', '\n' });
         }
         else
         {
            // Removes the final ", "; for example "Box = A, Drawer = 3, " becomes "Box = A, Drawer
            // = 3". Any spaces or commas at the end of the last value are removed too.
            return
               strBuilder.ToString().TrimEnd(new char[] { ' ', ',' });
         }
      }


      #endregion
      #region EditCopy Overrides
      /// <summary>
      /// The copy gets the same references for every display target, so changing a property on one
      /// of those objects shows through both instances.
      /// </summary>
      protected override Object MakeEditCopy()
      {
         return new FilterSelectDisplay(mDeviceTarget, mGroupTarget, mPartNumberTarget, mDrawerTarget, mEmployeeTarget, mAffectedEmployeeTarget,
                                          mIntervalBehavior, mInterval, mIntervalType, mParentLocationTarget, mStatusTarget, mActionTarget, mWorkOrderTarget, mZoneTarget, mStartTime, mEndTime);
      }
      /// <summary>
      /// Assigns fields directly without OnPropertyChanged; Update calls Refresh afterwards for
      /// that reason.
      /// </summary>
      protected override void ShallowCopyFrom(Object copy)
      {
         // The cast throws InvalidCastException if copy is another type, and a null copy fails on
         // the first field read.
         FilterSelectDisplay selectCopy = (FilterSelectDisplay)copy;
         mDeviceTarget = selectCopy.mDeviceTarget;
         mGroupTarget = selectCopy.mGroupTarget;
         mPartNumberTarget = selectCopy.mPartNumberTarget;
         mDrawerTarget = selectCopy.mDrawerTarget;
         mEmployeeTarget = selectCopy.mEmployeeTarget;
         mAffectedEmployeeTarget = selectCopy.mAffectedEmployeeTarget;
         mIntervalBehavior = selectCopy.mIntervalBehavior;
         mIntervalType = selectCopy.mIntervalType;
         mInterval = selectCopy.mInterval;
         mParentLocationTarget = selectCopy.mParentLocationTarget;
         mStatusTarget = selectCopy.mStatusTarget;
         mActionTarget = selectCopy.mActionTarget;
         mWorkOrderTarget = selectCopy.mWorkOrderTarget;
         mZoneTarget = selectCopy.mZoneTarget;
         mStartTime = selectCopy.mStartTime;
         mEndTime = selectCopy.mEndTime;
      }
      /// <summary>
      /// Applies an incoming filter set to both this object and an edit copy that has not been
      /// changed, then calls Refresh.
      /// </summary>
      public void Update(FilterSelectDisplay update)
      {
         // The edit copy is handled first; one the user has already changed is left alone so those
         // edits survive the update.
         PostUpdatesToEditCopy(update);
         ShallowCopyFrom(update);
         Refresh();
      }
      private void PostUpdatesToEditCopy(FilterSelectDisplay update)
      {
         FilterSelectDisplay editCopy = (FilterSelectDisplay)EditCopy;
         // With no edit copy, or one whose IsChanged is true, only this instance takes the new
         // values.
         if (editCopy != null && editCopy.IsChanged == false)
         {
            editCopy.ShallowCopyFrom(update);
            editCopy.Refresh();
         }
      }
      #endregion
   }
}
