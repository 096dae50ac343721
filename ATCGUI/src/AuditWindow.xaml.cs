/*
 * Runs a tool box audit as a state machine and shows two filtered lists of the mediator's tools
 * while it runs. The user picks a single or dual audit, scans badges to start, lets a
 * hardware-specific auditor run, and scans badges again to finish, then chooses to log out or stay
 * logged in. The state machine is built on first access; entry handlers subscribe to badge scans,
 * create and start the auditor, and write log events, and leaving a badge state unsubscribes
 * again. The auditor's Updated messages and the badge, login and button handlers feed events back
 * into the machine, and the auto-logoff timer is stopped for the length of an audit.
 */
using System;
using System.Windows.Interop;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Win32;
using Microsoft.Practices.Composite.Presentation.Events;
using AlriTra.Common;
using Common.Resources;
using ATCGUI.BusinessClasses;
using ATCGUI.BusinessClasses.Tools;
using ATCGUI.BusinessClasses.Audit;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using DranoRio;
using System.Windows.Data;

namespace ATCGUI
{
  /// <summary>
  /// Interaction logic for AuditWindow.xaml
  /// </summary>
  public partial class AuditWindow : Window, INotifyPropertyChanged
  {
    //===============================================================
    // Supporting Classes, Enums, etc
    public enum AuditEvents
    {
      StartAudit,     // Audit Button pressed
      CancelAudit,    // Close Window Pressed
      AdvanceState,   // A satisfactory means of advancing from one state to the next.
      ReturnToAudit   // Logout is not imminent
    }

    /// <summary>
    /// Transitions are registered in the StateMachine property. CancelAudit leads to Unlocking from
    /// every state except Idle and Unlocking, and Unlocking always goes on to Idle.
    /// </summary>
    public enum AuditStates
    {
      Idle,        // Audit button not pressed, no audit in progress 
      StartUserId, // Badges for starting audit must be validated
      DeviceAudit, // Audit the device
      EndUserId,   // Badges for stopping audit must be validated
      Completed,   // Completed audit
      RedoAudit,   // From EndUserId back through DeviceAudit again
      Unlocking    // Officially end the audit, out back to Idle
    }


    //===============================================================
    // Public Variables

    public MediatorGUI Mediator
    {
      get { return mMediator; }
    }

    /// <summary>
    /// Set true on entering Completed, and false by BeginAudit and on entering Idle; the setter
    /// raises PropertyChanged so bindings update.
    /// </summary>
    public bool AuditCompleted
    {
      get { return mAuditCompleted; }
      set
      {
        mAuditCompleted = value;
        OnPropertyChanged("AuditCompleted");
      }
    }

    /// <summary>
    /// True only while the closing badge round (EndUserId) is running; EndUserIdCollection clears
    /// it when either badge state is left.
    /// </summary>
    public bool FinalUserId
    {
      get { return mFinalUserId; }
      set
      {
        mFinalUserId = value;
        OnPropertyChanged("FinalUserId");
      }
    }


    //===============================================================
    // Private Variables
    private MediatorGUI mMediator;
    /// <summary>
    /// Built lazily by the StateMachine property, starting in Idle; use that property rather than
    /// this field.
    /// </summary>
    private AlriTra.Common.StateMachine<AuditStates, AuditEvents, AuditWindow> mStateMachine = null;
    /// <summary>
    /// Non-null only from entering DeviceAudit until the auditor reports Cancelled or Complete;
    /// OnCloseClick uses this to decide how to cancel.
    /// </summary>
    private IAuditor mAuditor = null;
    private AuditType mAuditType;
    private bool mAuditCompleted = false;
    private bool mFinalUserId = false;
    /// <summary>
    /// Set when the audit is cancelled by the Close button or by the auditor; read on entering Idle
    /// to choose the message and cancellation log event, and reset by BeginAudit.
    /// </summary>
    private bool mAuditCancelled = false;
    /// <summary>
    /// In a dual audit, whether the current employee's badge has been accepted in this badge round;
    /// reset at the start of each round.
    /// </summary>
    private bool mFirstBadgeReceived = false;
    /// <summary>
    /// Second employee of a dual audit, captured in the opening badge round and kept for the
    /// closing round, where the same person must scan again; stays null in a single audit.
    /// </summary>
    private BusinessClasses.Employee mNumberTwo = null;
    private string mInstructions = null;

    /// <summary>
    /// Two views over the same mediator list, each with its own filter, so one list can feed both
    /// tabs.
    /// </summary>
    private ICollectionView mIssuedToolView;
    private ICollectionView mStatusToolView;

    private bool mShowIssuedTools = false;
    private bool mShowStatusTools = false;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="mediator"></param>
    public AuditWindow(MediatorGUI mediator)
    {
      // save the mediator
      mMediator = mediator;

      // build a filtered view of the issued tools
      mIssuedToolView = new CollectionViewSource()
      {
        Source = mMediator.ToolDisplayList
      }.View;
      mIssuedToolView.Filter = IssuedToolViewFilter;
      mIssuedToolView.Refresh();      

      // build a filtered view of the issued tool statuses
      mStatusToolView = new CollectionViewSource()
      {
        Source = mMediator.ToolDisplayList
      }.View;
      mStatusToolView.Filter = StatusToolViewFilter;
      mStatusToolView.Refresh();
      // Issued tools is the tab shown first; ShowIssuedTools and ShowStatusTools are kept mutually
      // exclusive by the tab handlers.
      ShowIssuedTools= true;

      InitializeComponent();
      // XAML bindings resolve against this window's own properties.
      DataContext = this;
      Instructions = GUIStrings.SelectAuditType;

      // The final true keeps a strong reference to each handler, so these subscriptions must be
      // removed explicitly in OnClosing.
      mMediator.BoxEventAggregator.GetEvent<MediatorReportToolStatusSummary>().Subscribe(OnMediatorReportToolStatusSummary, ThreadOption.UIThread, true);
      mMediator.BoxEventAggregator.GetEvent<SessionStatusSummary>().Subscribe(OnSessionStatusSummary, ThreadOption.UIThread, true);
      mMediator.BoxEventAggregator.GetEvent<ToolUpdateCompleted>().Subscribe(OnToolUpdated, ThreadOption.UIThread, true);  
      mMediator.BoxEventAggregator.GetEvent<RefreshToolList>().Subscribe(OnRefreshToolList, ThreadOption.UIThread, true);
    }

    /// <summary>
    /// unsubscribe events
    /// </summary>
    /// <param name="e"></param>
    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
      mMediator.BoxEventAggregator.GetEvent<MediatorReportToolStatusSummary>().Unsubscribe(OnMediatorReportToolStatusSummary);
      mMediator.BoxEventAggregator.GetEvent<SessionStatusSummary>().Unsubscribe(OnSessionStatusSummary);
      mMediator.BoxEventAggregator.GetEvent<ToolUpdateCompleted>().Unsubscribe(OnToolUpdated);
      mMediator.BoxEventAggregator.GetEvent<RefreshToolList>().Unsubscribe(OnRefreshToolList);
      base.OnClosing(e);
    }

    /// <summary>
    /// Refresh views when session status is sent
    /// </summary>
    /// <param name="summary"></param>
    private void OnSessionStatusSummary(object summary)
    {
      RefreshViews();
    }

    /// <summary>
    /// Refresh views when a tool is added or removed
    /// </summary>
    /// <param name="update"></param>
    private void OnToolUpdated(object update)
    {
      RefreshViews();
    }

    /// <summary>
    /// Refresh views when requested to refreh tool list
    /// </summary>
    /// <param name="drawerOneIndexed"></param>
    private void OnRefreshToolList(int drawerOneIndexed)
    {
      RefreshViews();
    }

    /// <summary>
    /// Refresh views when any tools tools changes status
    /// </summary>
    /// <param name="summary"></param>
    private void OnMediatorReportToolStatusSummary(object summary)
    {
      RefreshViews();
    }

    /// <summary>
    /// Refresh the tool views
    /// </summary>
    private void RefreshViews()
    {
      // A collection view re-runs its filter only when refreshed or when the collection itself
      // changes, not when an item's properties change, so each tool event forces a refresh of both
      // views.
      mIssuedToolView.Refresh();
      mStatusToolView.Refresh();
    }

    public string Instructions
    {
      get { return mInstructions; }
      set
      {
        mInstructions = value;
        OnPropertyChanged("Instructions");
      }
    }

    public bool AuditIdle
    {
      // The flag lives on the mediator as AuditingBox, inverted, so the audit-in-progress state is
      // shared through it rather than held in this window.
      get { return ! mMediator.AuditingBox; }
      set
      {
        mMediator.AuditingBox = ! value;
        OnPropertyChanged("AuditIdle");
      }
    }

    public ICollectionView IssuedToolView
    {
      get { return mIssuedToolView; }
    }

    public ICollectionView StatusToolView
    {
      get { return mStatusToolView; }
    }

    public bool ShowDrawerInfo
    {
      get { return mMediator.ShowDrawerInfo; }
    }

    /// <summary>
    /// Single audits are offered only when the mediator does not force dual audits.
    /// </summary>
    public bool AllowSingleAudits
    {
      get { return ! mMediator.ForceDualAudit; }
    }

    public bool ShowIssuedTools
    {
      get { return mShowIssuedTools; }
      set
      {
        mShowIssuedTools = value;
        OnPropertyChanged("ShowIssuedTools");
      }
    }

    public bool ShowStatusTools
    {
      get { return mShowStatusTools; }
      set
      {
        mShowStatusTools = value;
        OnPropertyChanged("ShowStatusTools");
      }
    }

    private bool IssuedToolViewFilter(object item)
    {
      // Items that are not BoxToolDisplay are hidden as well.
      BoxToolDisplay t = item as BoxToolDisplay;
      // don't display a tool in our locked drawer
      if ((null == t) || (t.EmployeeId == mMediator.LockedEmployee.EmployeeId))
      {
        return false;
      }
      return true;
    }

    private bool StatusToolViewFilter(object item)
    {
      // Tools with a null or empty status list are left out of the status tab.
      BoxToolDisplay t = item as BoxToolDisplay;
      // only display a tool if it has a status
      if ((null == t) || (null == t.Statuses) || (t.Statuses.Count == 0))
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Clears all per-audit state before processing StartAudit; entering StartUserId then
    /// subscribes to badge scans.
    /// </summary>
    private void BeginAudit(AuditType type)
    {
      mAuditType = type;
      mFirstBadgeReceived = false;
      AuditCompleted = false;
      mAuditCancelled = false;
      mNumberTwo = null;

      AuditIdle = false;
      // The timer is keyed by the window title, which EndAudit uses again to restart it.
      LogoutMonitor.StopAutoLogoffTimer(this.Title);
      StateMachine.Process(AuditEvents.StartAudit);
    }

    private void EndAudit()
    {
      // Pairs with StopAutoLogoffTimer in BeginAudit; called on every entry into Idle, cancelled
      // or not.
      LogoutMonitor.StartAutoLogoffTimer(this.Title);
      AuditIdle = true;
    }

    private void OnSingleClick(object sender, RoutedEventArgs e)
    {
      // Ignored while an audit is already running.
      if (AuditIdle)
      {
        BeginAudit(AuditType.Single);
      }
    }

    private void OnDualClick(object sender, RoutedEventArgs e)
    {
      if (AuditIdle)
      {
        BeginAudit(AuditType.Dual);
      }
    }

    private void OnCloseClick(object sender, RoutedEventArgs e)
    {
      Log.Write("Button press: Close");
      // While auditing with a live auditor, Cancel only asks it to stop; its later Cancelled
      // message sets the flag and processes CancelAudit. With no auditor, the window cancels
      // directly. When idle, the button closes the window.
      if (!AuditIdle)
      {
        if (mAuditor != null)
        {
          CancelDeviceSpecificAudit();
        }
        else
        {
          mAuditCancelled = true;
          StateMachine.Process(AuditEvents.CancelAudit);
        }
      }
      else
      {
        Close();
      }
    }

    private void InitUserIdCollection()
    {
      mFirstBadgeReceived = false;
      mMediator.BoxEventAggregator.GetEvent<ValidBadgeScanned>().Subscribe(OnValidBadgeReported, ThreadOption.UIThread, true);
      mMediator.PlaySound(SoundFiles.ScanBadge);
    }

    private void EndUserIdCollection()
    {
      FinalUserId = false;
      mMediator.BoxEventAggregator.GetEvent<ValidBadgeScanned>().Unsubscribe(OnValidBadgeReported);
    }

    /// <summary>
    /// Single audit: only the current employee's badge advances. Dual audit, e.g. current employee
    /// A: B first gives InvalidBadge; A gives ScanSecondBadge; A again is invalid; B is stored and
    /// advances. In the closing round A must scan first and then B must match the stored employee.
    /// A null or rejected badge leaves the state unchanged and shows InvalidBadge.
    /// </summary>
    private void OnValidBadgeReported(BusinessClasses.Employee badgedEmployee)
    {
      bool validBadge = false;
      if (null != badgedEmployee)
      {
        if (mAuditType == AuditType.Single)
        {
          if (badgedEmployee.EmployeeId == mMediator.CurrentEmployee.EmployeeId)
          {
            validBadge = true;
            StateMachine.Process(AuditEvents.AdvanceState);
          }
        }
        else if (!mFirstBadgeReceived)
        {
          if (badgedEmployee.EmployeeId == mMediator.CurrentEmployee.EmployeeId)
          {
            mFirstBadgeReceived = true;
            validBadge = true;
            Instructions = GUIStrings.ScanSecondBadge;
            mMediator.PlaySound(SoundFiles.ScanBadge2);
          }
        }
        else if (mNumberTwo == null)
        {
          if (badgedEmployee.EmployeeId != mMediator.CurrentEmployee.EmployeeId)
          {
            mNumberTwo = badgedEmployee;
            validBadge = true;
            StateMachine.Process(AuditEvents.AdvanceState);
          }
        }
        else if (badgedEmployee.EmployeeId == mNumberTwo.EmployeeId)
        {
          validBadge = true;
          StateMachine.Process(AuditEvents.AdvanceState);
        }
      }
      if (!validBadge)
      {
        Instructions = GUIStrings.InvalidBadge;
      }
    }

    #region StateMachine
    //===============================================================
    // State Machine Functions
    /// <summary>
    /// State machine accessor
    /// </summary>
    private AlriTra.Common.StateMachine<AuditStates, AuditEvents, AuditWindow> StateMachine
    {
      get
      {
        if (null == mStateMachine)
        {
          mStateMachine = new AlriTra.Common.StateMachine<AuditStates, AuditEvents, AuditWindow>(AuditStates.Idle, this);
          mStateMachine.PostRedundantStateEvents = false;
          // Each state's entry handler is registered here.
          mStateMachine.SetStateEntryHandler(AuditStates.Idle, OnEnterIdleState);
          mStateMachine.SetStateEntryHandler(AuditStates.StartUserId, OnEnterStartUserIdState);
          mStateMachine.SetStateEntryHandler(AuditStates.DeviceAudit, OnEnterDeviceAuditState);
          mStateMachine.SetStateEntryHandler(AuditStates.EndUserId, OnEnterEndUserIdState);
          mStateMachine.SetStateEntryHandler(AuditStates.RedoAudit, OnEnterRedoAuditState);
          mStateMachine.SetStateEntryHandler(AuditStates.Completed, OnEnterCompletedState);
          mStateMachine.SetStateEntryHandler(AuditStates.Unlocking, OnEnterUnlockingState);

          // Normal path: Idle, StartUserId, DeviceAudit, EndUserId, Completed, then Idle.
          // ReturnToAudit from EndUserId goes through RedoAudit back into DeviceAudit.
          mStateMachine.AddTransition(AuditStates.Idle, AuditStates.StartUserId, AuditEvents.StartAudit);

          mStateMachine.AddTransition(AuditStates.StartUserId, AuditStates.DeviceAudit, AuditEvents.AdvanceState);
          mStateMachine.AddTransition(AuditStates.StartUserId, AuditStates.Unlocking, AuditEvents.CancelAudit);

          mStateMachine.AddTransition(AuditStates.DeviceAudit, AuditStates.EndUserId, AuditEvents.AdvanceState);
          mStateMachine.AddTransition(AuditStates.DeviceAudit, AuditStates.Unlocking, AuditEvents.CancelAudit);

          mStateMachine.AddTransition(AuditStates.EndUserId, AuditStates.Completed, AuditEvents.AdvanceState);
          mStateMachine.AddTransition(AuditStates.EndUserId, AuditStates.RedoAudit, AuditEvents.ReturnToAudit);
          mStateMachine.AddTransition(AuditStates.EndUserId, AuditStates.Unlocking, AuditEvents.CancelAudit);

          mStateMachine.AddTransition(AuditStates.RedoAudit, AuditStates.DeviceAudit, AuditEvents.AdvanceState);
          mStateMachine.AddTransition(AuditStates.RedoAudit, AuditStates.Unlocking, AuditEvents.CancelAudit);

          mStateMachine.AddTransition(AuditStates.Completed, AuditStates.Idle, AuditEvents.AdvanceState);
          mStateMachine.AddTransition(AuditStates.Completed, AuditStates.Unlocking, AuditEvents.CancelAudit);

          mStateMachine.AddTransition(AuditStates.Unlocking, AuditStates.Idle, AuditEvents.AdvanceState);
          mStateMachine.StateChange += new AlriTra.Common.MachineEvent<AuditStates, AuditEvents, AuditWindow>(OnStateChange);
        }
        return mStateMachine;
      }
    }

    private void OnStateChange(AlriTra.Common.StateMachine<AuditStates, AuditEvents,
                               AuditWindow> source, AuditStates oldState,
                               AuditStates newState)
    {
      // Only real state changes are logged.
      if (oldState != newState)
      {
        Log.Write(string.Format("Audit state machine changing from {0} to {1}", oldState, newState));
      }
      // Leaving either badge state drops the badge subscription; no transition goes straight from
      // one badge state to the other, so this never removes a subscription just made.
      if ((oldState == AuditStates.StartUserId) || (oldState == AuditStates.EndUserId))
      {
        EndUserIdCollection();
      }
    }

    private void OnEnterIdleState(AlriTra.Common.StateMachine<AuditStates, AuditEvents, AuditWindow> source,
        AuditStates oldState, AuditStates newState)
    {
      AuditCompleted = false;
      EndAudit();
      // The cancellation log event is written here, once the machine has come back to Idle.
      if (mAuditCancelled)
      {
        Instructions = GUIStrings.AuditCancelled;
        mMediator.CreateLogEvent(LogActions.AuditCancelled, GUIStrings.AuditCancelled);
      }
      else
      {
        Instructions = GUIStrings.SelectAuditType;
      }
    }

    private void OnEnterStartUserIdState(AlriTra.Common.StateMachine<AuditStates, AuditEvents, AuditWindow> source,
        AuditStates oldState, AuditStates newState)
    {
      InitUserIdCollection();
      Instructions = GUIStrings.ScanAuditorBadge;
    }

    private void OnEnterDeviceAuditState(AlriTra.Common.StateMachine<AuditStates, AuditEvents, AuditWindow> source,
        AuditStates oldState, AuditStates newState)
    {
      // Start log events are written only when arriving from the opening badge round, so a
      // RedoAudit pass does not log a second start.
      if (oldState == AuditStates.StartUserId)
      {
        mMediator.CreateLogEvent(LogActions.BoxAuditStart, null);
        if (mNumberTwo != null)
        {
          mMediator.CreateLogEvent(LogActions.BoxAuditUserTwo, DateTime.UtcNow, mNumberTwo.EmployeeId, null);
        }
      }
      StartDeviceSpecificAudit();
    }

    private void OnEnterRedoAuditState(AlriTra.Common.StateMachine<AuditStates, AuditEvents, AuditWindow> source,
        AuditStates oldState, AuditStates newState)
    {
      UndoLoggingOutState();
    }

    private void OnEnterEndUserIdState(AlriTra.Common.StateMachine<AuditStates, AuditEvents, AuditWindow> source,
        AuditStates oldState, AuditStates newState)
    {
      // Set before badge collection starts so bindings already show the closing round.
      FinalUserId = true;
      InitUserIdCollection();
      Instructions = GUIStrings.ScanAuditorBadgeFinalize;
    }

    private void OnEnterCompletedState(AlriTra.Common.StateMachine<AuditStates, AuditEvents, AuditWindow> source,
        AuditStates oldState, AuditStates newState)
    {
      mMediator.CreateLogEvent(LogActions.BoxAuditcomplete, null);
      AuditCompleted = true;
      Instructions = GUIStrings.AuditCompleteMessage;
    }

    private void OnEnterUnlockingState(AlriTra.Common.StateMachine<AuditStates, AuditEvents, AuditWindow> source,
        AuditStates oldState, AuditStates newState)
    {
      // If a logout was in progress, the box is unlocked again and Idle is reached later through
      // OnMediatorLogInComplete; otherwise the machine moves on to Idle at once from inside this
      // entry handler.
      if (mMediator.UserLoggingOut)
      {
        UndoLoggingOutState();
      }
      else
      {
        StateMachine.Process(AuditEvents.AdvanceState);
      }
    }

    #endregion StateMachine

    #region DeviceAudit
    /// <summary>
    /// Initialize the audit and switch context (e.g. from StartUseId to DeviceAudit)
    /// </summary>
    private void StartDeviceSpecificAudit()
    {
      // A new auditor is created only when none exists, which after StopDeviceSpecificAudit is
      // every entry into DeviceAudit.
      if (null == mAuditor)
      {
        switch (mMediator.HardwareType)
        {
          case DeviceHardwareTypes.Locker:
            mAuditor = new AuditLocker(mMediator);
            break;

          case DeviceHardwareTypes.Tool_Crib:
            mAuditor = new AuditEmulator(mMediator);
            break;

          // Only Locker and Tool_Crib (emulated) hardware can be audited; any other type throws on
          // entering DeviceAudit.
          default:
            // Only Locker and Tool_Crib (emulated) hardware can be audited; any other type throws
            // on entering DeviceAudit.
            throw (new Exception("Not implemented for device yet"));
        }
        mAuditor.Updated += OnDeviceAuditUpdated;
      }
      // Start runs on every entry into DeviceAudit, including after RedoAudit.
      mAuditor.Start();
    }

    private void CancelDeviceSpecificAudit()
    {
      if (null != mAuditor)
      {
        // Only requests cancellation; cleanup happens when the auditor reports Cancelled.
        mAuditor.Cancel();
      }
    }

    private void StopDeviceSpecificAudit()
    {
      if (null != mAuditor)
      {
        // The handler is detached before Dispose, and the field is nulled so the next DeviceAudit
        // entry builds a fresh auditor.
        mAuditor.Updated -= OnDeviceAuditUpdated;
        mAuditor.Dispose();
        mAuditor = null;
      }
    }

    /// <summary>
    /// Active messages only update the instructions. Cancelled and Complete release the auditor
    /// before processing the event, so mAuditor is already null once the state changes. Complete
    /// moves DeviceAudit on to EndUserId; other message states are ignored.
    /// </summary>
    private void OnDeviceAuditUpdated(AuditMessage update)
    {
      switch (update.State)
      {
        case AuditMessageState.Active:
          Instructions = update.UserMessage;
          break;
        case AuditMessageState.Cancelled:
          mAuditCancelled = true;
          StopDeviceSpecificAudit();
          StateMachine.Process(AuditEvents.CancelAudit);
          break;
        case AuditMessageState.Complete:
          StopDeviceSpecificAudit();
          StateMachine.Process(AuditEvents.AdvanceState);
          break;
        default:
          break;
      }
    }
  
    #endregion DeviceAudit

  
    #region UI Handler
    /// <summary>
    /// shows the issued tool tab
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnIssuedToolsClick(object sender, MouseButtonEventArgs e)
    {
      // Showing one tab always hides the other.
      ShowStatusTools = false;
      ShowIssuedTools = true;
    }

    /// <summary>
    /// shows the status tool tab
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnStatusToolsClick(object sender, MouseButtonEventArgs e)
    {
      ShowIssuedTools = false;
      ShowStatusTools = true;
    }

    #endregion UI Handler

    #region Logout Handler

    private void UndoLoggingOutState()
    {
      // The login-complete handler is subscribed before the unlock is published, so the reply
      // cannot arrive before a handler exists.
      mMediator.UserLoggingOut = false;
      mMediator.BoxEventAggregator.GetEvent<MediatorLogInComplete>().Subscribe(OnMediatorLogInComplete, ThreadOption.UIThread, true);
      mMediator.BoxEventAggregator.GetEvent<MediatorUnlockToolBox>().Publish(true); // Just like logging in
    }

    private void OnMediatorLogInComplete(MsgResponse result)
    {
      // One-shot handler: it removes itself, then advances either RedoAudit to DeviceAudit or
      // Unlocking to Idle.
      mMediator.BoxEventAggregator.GetEvent<MediatorLogInComplete>().Unsubscribe(OnMediatorLogInComplete);
      StateMachine.Process(AuditEvents.AdvanceState);
    }

    private void OnStayLoggedInClick(object sender, RoutedEventArgs e)
    {
      Log.Write("User selected to stay logged in after audit");
      // CancelAudit leads through Unlocking to Idle without setting mAuditCancelled, so Idle shows
      // the normal select-audit prompt.
      StateMachine.Process(AuditEvents.CancelAudit);
    }

    private void OnLogOutClick(object sender, RoutedEventArgs e)
    {
      Log.Write("User selected to log out after audit");
      mMediator.PlaySound(SoundFiles.Goodbye);
      // Allow logout rules to respond to this event, e.g. reassign employee if there is a log book
      mMediator.BoxEventAggregator.GetEvent<MediatorUserLoggingOut>().Publish(new object());
      // Logout completion is published before the state advances; the target state follows from
      // the transition table for the current state.
      mMediator.BoxEventAggregator.GetEvent<MediatorLogoutComplete>().Publish(new MsgResponse { Value = ReturnValue.OK, Description = "Logout" });
      StateMachine.Process(AuditEvents.AdvanceState);
    }

    private void OnReturnToAuditClick(object sender, RoutedEventArgs e)
    {
      Log.Write("User selected to return to audit");
      // Only EndUserId has a ReturnToAudit transition.
      StateMachine.Process(AuditEvents.ReturnToAudit);
    }

    #endregion Logout Handler

    /// <summary>
    /// Resetd the logoff timer
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void WindowMouseDown(object sender, MouseButtonEventArgs e)
    {
      // Any mouse press in the window resets the auto-logoff countdown.
      LogoutMonitor.ResetAutoLogoffTimer();
    }

    #region INotifyPropertyChanged Members
    public event PropertyChangedEventHandler PropertyChanged;
    protected virtual void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }
    #endregion
  }
}
