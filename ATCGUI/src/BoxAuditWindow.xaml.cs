/*
 * Runs a box audit from a WPF window. The user picks a single or dual audit, and the logged-in
 * user scans a badge; a dual audit also needs a second, different employee. The drawers are then
 * marked, and the window waits until every drawer's scan and tool-summary events balance and no
 * drawer scan is pending in the database. After that it asks for the badges again, locks the box,
 * waits for the image transfer, unlocks the box and writes the audit log. A lazily built state
 * machine holds the sequence: clicks and mediator events only call Process, and the state entry
 * handlers do the work, often raising the next event themselves. The audit's mediator
 * subscriptions are added in BeginBoxAudit and in entry handlers, and EndBoxAudit removes all of
 * them whenever Idle is entered. When the mediator enables it, a shared ToolIdWindow asks the user
 * to confirm tools and drawers, and ReportingAudit logs the answers.
 */
namespace ATCGUI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Xml.Serialization;
    using ATCGUI.BusinessClasses;
    using DranoRio;
    using Microsoft.Practices.Composite.Presentation.Events;
    

    public partial class BoxAuditWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// States of the audit state machine. The StateMachine property registers the transitions
        /// between them, and most states have an entry handler further down.
        /// </summary>
        public enum AuditStates
        {
            Idle,
            CollectingBadge,
            CollectingSecondBadge,
            MarkDrawers,
            MonitorDrawers,
            ReenteringMonitorDrawers,
            RemarkingDrawer,
            RescanBadge,
            RescanSecondBadge,
            LockingBox,
            UnlockingBox,
            ReportingAudit,
            Error,
            Complete
        }

        /// <summary>
        /// Events fed into StateMachine.Process. Some come from clicks and mediator callbacks, and
        /// others are raised by entry handlers to chain one state into the next.
        /// </summary>
        public enum AuditEvents
        {
            AuditRequested,
            AuditTypeSelected,
            LastBadgeScanned,
            FirstBadgeScanned,
            DrawersMarked,
            DrawerGoodScan,
            DrawerBadScan,
            DrawerOpen,
            ReenterMonitorDrawers,
            ToolSummaryReceived,
            ToolIssued,
            DrawersCleared,
            BoxLocked,
            BoxUnlocked,
            AuditSent,
            Done,
            Error,
        }

        /// <summary>
        /// Shared mediator that supplies the event aggregator, box, tool list, database connection,
        /// settings and logging used throughout the audit.
        /// </summary>
        private ATCGUI.BusinessClasses.MediatorGUI mMediator;
        /// <summary>
        /// Backing field for the StateMachine property. It stays null until that property is first
        /// read, and the property then builds and wires the machine once.
        /// </summary>
        private AlriTra.Common.StateMachine<AuditStates, AuditEvents, BoxAuditWindow> mStateMachine;
        /// <summary>
        /// Set by the Single or Dual click before the audit starts. OnAuditBadgeScanned reads it to
        /// choose the badge rules, and OnEnterMarkDrawersState reads it to decide whether to log
        /// the second user.
        /// </summary>
        private AuditType mAuditType;
        /// <summary>
        /// The second auditor in a dual audit. It is stored when a badge different from the
        /// logged-in user's is accepted in CollectingSecondBadge, logged on MarkDrawers entry and
        /// required again in RescanSecondBadge.
        /// </summary>
        private BusinessClasses.Employee mSecondEmployee;
        /// <summary>
        /// Dual audits only. It becomes true once the logged-in user's badge is accepted and false
        /// again when the second badge is accepted. BeginBoxAudit and RescanBadge entry also reset
        /// it so that each badge round starts with the first badge.
        /// </summary>
        private bool mFirstBadgeScanned;
        /// <summary>
        /// Tools in the currently open drawer whose EmployeeId differs from the locked employee's.
        /// OnBoxStateChanged rebuilds the list each time a drawer opens, and OnAreYouSureResponse
        /// walks through it one item per answer.
        /// </summary>
        private List<BusinessClasses.BoxToolDisplay> mToolsToConfirm = new List<BoxToolDisplay>();
        /// <summary>
        /// Position in mToolsToConfirm of the tool currently being asked about. It is reset to 0
        /// when the list is rebuilt and advanced after each answer.
        /// </summary>
        private int mToolsToConfirmIndex = 0;
        /// <summary>
        /// One ToolIdWindow is created on first use and reused for both tool and drawer questions.
        /// Its AreYouSureImageResponse event is switched between OnAreYouSureResponse and
        /// OnConfirmDrawerResponse, so only one of them records each answer.
        /// </summary>
        private ToolIdWindow mToolIdWindow = null;
        /// <summary>
        /// Drawer confirmation answers, where drawer N is at index N-1. The array is cleared at
        /// audit start, set false when a drawer reopens and set by OnConfirmDrawerResponse.
        /// ReportingAudit reads it for drawers 1..NumDrawers.
        /// </summary>
        private bool[] mConfirmedDrawers = new bool[AlriTra.Common.MachineInfo.NUMBER_OF_DRAWERS];
        /// <summary>
        /// 1-based number of the drawer most recently reported open, and 0 before any drawer opens
        /// in this window. Tool and drawer confirmation write to index mOpenDrawer-1.
        /// </summary>
        private int mOpenDrawer = 0;

        /// <summary>
        /// Per-drawer count of outstanding events. Each counted tool status summary adds 1 and each
        /// good scan subtracts 1. While the count is non-zero, OnEnterMonitorDrawersState keeps the
        /// drawer in the open-and-close list.
        /// </summary>
        private int[] mEventBalance = new int[AlriTra.Common.MachineInfo.NUMBER_OF_DRAWERS];
        /// <summary>
        /// True for a drawer after a non-final tool summary and until a final one arrives. The
        /// final summary clears the flag instead of adding to the balance, so one non-final plus
        /// final pair counts once.
        /// </summary>
        private bool[] mFinalPending = new bool[AlriTra.Common.MachineInfo.NUMBER_OF_DRAWERS];
        /// <summary>
        /// Drawer from the latest summary that reported issued tools. OnEnterRemarkingDrawerState
        /// publishes it so that only that drawer is marked again.
        /// </summary>
        private int mActiveDrawer = 0;

        /// <summary>
        /// Filtered view over the mediator's tool list. ToolView_Filter keeps only tools whose
        /// EmployeeId differs from the locked employee's. The view is refreshed when the window
        /// becomes visible and when the mediator asks for a tool search screen update.
        /// </summary>
        private System.ComponentModel.ICollectionView mToolView;
        public System.ComponentModel.ICollectionView ToolView
        {
            get { return this.mToolView; }
        }

        private bool mCancelButtonEnabled = true;
        /// <summary>
        /// Bound through the window's own DataContext, so the setter raises PropertyChanged. It is
        /// turned off while the box is locked for image download and turned back on by
        /// UnlockingBox, MonitorDrawers and EndBoxAudit.
        /// </summary>
        public bool CancelButtonEnabled
        {
            get { return mCancelButtonEnabled; }
            set 
            { 
                mCancelButtonEnabled = value;
                OnPropertyChanged("CancelButtonEnabled");
            }
        }

        private string mCancelButtonText = Common.Resources.GUIStrings.Back;
        /// <summary>
        /// Shows Back while idle or choosing an audit type and Cancel while an audit runs.
        /// OnBackClick uses the current state, not this text, to decide what the button does.
        /// </summary>
        public string CancelButtonText
        {
            get { return mCancelButtonText; }
            set
            {
                mCancelButtonText = value;
                OnPropertyChanged("CancelButtonText");
            }
        }

        /// <summary>
        /// Builds the window around the shared mediator. The logout subscription is made here
        /// rather than per audit, so a logout is handled whether or not an audit is running.
        /// Audit-specific subscriptions are made later in BeginBoxAudit and the entry handlers.
        /// </summary>
        public BoxAuditWindow(ATCGUI.BusinessClasses.MediatorGUI mediator)
        {
            this.InitializeComponent();

            this.mMediator = mediator;
            this.mMediator.BoxEventAggregator.GetEvent<ATCGUI.BusinessClasses.MediatorUserLoggingOut>().Subscribe(OnUserLoggingOut, ThreadOption.UIThread, true);

            // The window's own properties, such as CancelButtonText, ToolView and
            // CancelButtonEnabled, are the binding source for the XAML.
            this.DataContext = this;

            // The Drawers control binds to the box's drawer display collection rather than to the
            // window.
            this.Drawers.DataContext = this.mMediator.Box.DrawerDisplayCollection;

            // A CollectionViewSource wraps the mediator's tool list, so filtering this view leaves
            // the shared list itself as it is.
            this.mToolView = new System.Windows.Data.CollectionViewSource { Source = mMediator.ToolDisplayList }.View;
            this.mToolView.Filter = ToolView_Filter;
            this.mToolView.Refresh();
        }

        /// <summary>
        /// Raises PropertyChanged for the bound properties; nothing happens if no handler is
        /// attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region GUI EVENT HANDLERS
        /// <summary>
        /// Ties the tool-search update subscription to the window being shown. Becoming Visible
        /// subscribes, resets the UI to idle, clears the prompt and refreshes the view. Becoming
        /// Collapsed unsubscribes. A change to Hidden does neither.
        /// </summary>
        private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.Visibility == System.Windows.Visibility.Visible)
            {
                this.mMediator.BoxEventAggregator.GetEvent<ATCGUI.BusinessClasses.MediatorUpdateToolSearchScreen>().Subscribe(OnUpdateToolSearchScreen, ThreadOption.UIThread, true);
                
                this.DisplayAuditIdle();
                this.UserPromptText.Text = String.Empty;
                this.mToolView.Refresh();
            }
            else if (this.Visibility == System.Windows.Visibility.Collapsed)
            {
                this.mMediator.BoxEventAggregator.GetEvent<ATCGUI.BusinessClasses.MediatorUpdateToolSearchScreen>().Unsubscribe(OnUpdateToolSearchScreen);
            }
        }

        /// <summary>
        /// During an audit, the prompt is set before Error is raised because OnEnterErrorState logs
        /// the prompt text as the failure reason. The machine then goes Error → Idle, which ends
        /// the audit and leaves the window open. Only when already Idle does the button close the
        /// window.
        /// </summary>
        private void OnBackClick(object sender, RoutedEventArgs e)
        {
            if (this.StateMachine.CurrentState != AuditStates.Idle)
            {
                this.UserPromptText.Text = Common.Resources.GUIStrings.AuditCancelled;
                this.StateMachine.Process(AuditEvents.Error);
            }
            else
            {
                this.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// A new audit may start only when every drawer's cameras are trained. Otherwise the idle
        /// buttons stay and the prompt explains why.
        /// </summary>
        private void OnNewAuditClick(object sender, RoutedEventArgs e)
        {
            if (CheckIfAuditCanStart())
            {
                this.DisplayAuditOptionSelection();
            }
            else
            {
                this.DisplayAuditIdle();
                this.UserPromptText.Text = Common.Resources.GUIStrings.DrawerNotTrained;
            }
        }

        /// <summary>
        /// The type is stored before BeginBoxAudit and before the event because the badge handler
        /// reads mAuditType once CollectingBadge is entered. BeginBoxAudit has to reset the
        /// counters and subscribe before AuditTypeSelected moves the machine from Idle to
        /// CollectingBadge.
        /// </summary>
        private void OnSingleClick(object sender, RoutedEventArgs e)
        {
            mAuditType = AuditType.Single;
            BeginBoxAudit();
            this.StateMachine.Process(AuditEvents.AuditTypeSelected);
        }

        /// <summary>
        /// Same sequence as OnSingleClick, but badge handling then requires a second, different
        /// employee.
        /// </summary>
        private void OnDualClick(object sender, RoutedEventArgs e)
        {
            mAuditType =  AuditType.Dual;
            BeginBoxAudit();
            this.StateMachine.Process(AuditEvents.AuditTypeSelected);
        }

        /// <summary>
        /// The scroll has to wait until the grid has laid out its re-sorted rows, so the work is
        /// deferred to the next LayoutUpdated.
        /// </summary>
        private void OnTableSort(object sender, EventArgs e)
        {
            this.MainGrid.LayoutUpdated += OnTableSorted;
        }
        /// <summary>
        /// Brings the selected row into view after a sort, then detaches itself so that it runs
        /// once per sort and not on every later layout pass.
        /// </summary>
        private void OnTableSorted(object sender, EventArgs e)
        {
            if (this.MainGrid.SelectedIndex >= 0)
            {
                this.MainGrid.ScrollIntoView(this.MainGrid.Items[this.MainGrid.SelectedIndex]);
            }
            this.MainGrid.LayoutUpdated -= OnTableSorted;
        }

        /// <summary>
        /// Records the answer for the current tool and then either asks about the next tool in the
        /// same window or, after the last one, detaches and stops the window. For example, with 3
        /// tools the first two answers each show the next tool, and after the third the index is 3,
        /// which equals Count, so the window closes. Exceptions are logged and not rethrown.
        /// </summary>
        private void OnAreYouSureResponse(bool response)
        {
            try
            {
                AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.MESSAGE, "Received the Are You sure response");
                // The tool is looked up by ToolId in the mediator's list, and the Confirmed flag
                // is set on the entry found there.
                ATCGUI.BusinessClasses.BoxToolDisplay confirmedTool = mMediator.ToolDisplayList.FirstOrDefault(t => (t.ToolId == mToolsToConfirm[mToolsToConfirmIndex].ToolId));
                mToolsToConfirmIndex++;
                if (confirmedTool != null)
                {
                    confirmedTool.Confirmed = response;
                }

                // The handler stays attached while tools remain, so the next answer returns here
                // for the next tool.
                if (mToolsToConfirmIndex < mToolsToConfirm.Count())
                {
                    ShowToolIdWindowForItem(mToolsToConfirm[mToolsToConfirmIndex]);
                    mToolIdWindow.AskToolQuestion(mToolsToConfirm[mToolsToConfirmIndex], 
                        Common.Resources.GUIStrings.Confirm,
                        Common.Resources.GUIStrings.Exception,
                        false);
                }
                else
                {
                    mToolIdWindow.AreYouSureImageResponse -= OnAreYouSureResponse;
                    mToolIdWindow.Stop();
                }

            }

            catch (Exception ex)
            {
                AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.ERROR, "We blew up check the Are You Sure response: {0}", ex);
            }
        }

        /// <summary>
        /// Stores the drawer confirmation for the drawer that is open now and detaches itself so
        /// that a later answer is not recorded twice. When mOpenDrawer is still 0 the index is -1,
        /// the write throws, and the catch logs it.
        /// </summary>
        private void OnConfirmDrawerResponse(bool response)
        {
            try
            {
                AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.MESSAGE, "Received the Confirm Drawer response");

                if (mToolIdWindow != null)
                {
                    mToolIdWindow.Stop();
                    mToolIdWindow.AreYouSureImageResponse -= OnConfirmDrawerResponse;
                }
                mConfirmedDrawers[mOpenDrawer - 1] = response;
            }
            catch (Exception ex)
            {
                AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.ERROR, "We blew up in the Confirm Drawer response: {0}", ex);
            }
        }
        #endregion

        #region MEDIATOR EVENT HANDLERS

        /// <summary>
        /// The BoxLocked event is raised when the audit image transfer completes, not when the lock
        /// result arrives. It moves LockingBox on to UnlockingBox.
        /// </summary>
        private void OnAuditImageTransferComplete(object obj)
        {
            this.StateMachine.Process(AuditEvents.BoxLocked);
        }

        /// <summary>
        /// Handles drawer open and close reports during monitoring. A close returns at once and
        /// raises no event. An open records the drawer number and, if issued-tool confirmation is
        /// on, resets that drawer's confirmations and starts asking about each tool in it that the
        /// locked employee does not hold. DrawerOpen is then raised; its only registered transition
        /// leads from LockingBox back to MonitorDrawers.
        /// </summary>
        private void OnBoxStateChanged(BoxStateMsg msg)
        {
            AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.MESSAGE, "Box Audit detected box state changed.");
           
            if (msg.State == AlriTra.Common.BoxState.Closed)
            {
                AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.MESSAGE, "Box Audit detected drawer closed.");
                return;
            }
            else
            {
                // Any state other than Closed is taken as a 1-based drawer number through its enum
                // value.
                mOpenDrawer = (int)msg.State;
                AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.MESSAGE, "Box Audit detected drawer {0} opened.", mOpenDrawer);

                // If issued tool confirmation is disabled, don't bother showing these windows
                if (mMediator.BoxAuditIssuedToolConfirmEnabled == true)
                {
                    if (mToolIdWindow != null)
                    {
                        // Detaches drawer confirmation so that an answer still pending for the
                        // previous drawer is not stored against this newly opened drawer.
                        mToolIdWindow.AreYouSureImageResponse -= OnConfirmDrawerResponse;
                    }

                    // Reopening a drawer cancels its earlier drawer confirmation; it must be
                    // confirmed again after the next final summary.
                    mConfirmedDrawers[mOpenDrawer - 1] = false;
                    // Before updating the tools List, set tools already confirmed for this drawer to false
                    foreach (var tool in mMediator.ToolDisplayList.Where(t => (t.Confirmed == true) && (t.Drawer == mOpenDrawer)).ToList())
                    {
                        // The foreach works on a ToList snapshot, so changing Confirmed on the
                        // matching entries does not disturb the query being iterated.
                        ATCGUI.BusinessClasses.BoxToolDisplay confirmedTool = mMediator.ToolDisplayList.FirstOrDefault(t => (t.ToolId == tool.ToolId));
                        if (confirmedTool != null)
                        {
                            confirmedTool.Confirmed = false;
                        }
                    }

                    try
                    {
                        // Now build the list of tools this technican did not check out.
                        mToolsToConfirm = mMediator.ToolDisplayList.Where(t => (t.EmployeeId != mMediator.LockedEmployee.EmployeeId) && (t.Drawer == mOpenDrawer)).ToList();
                        // Questions always start from the first tool of the freshly built list.
                        mToolsToConfirmIndex = 0;

                        if (mToolsToConfirm.Count > 0)
                        {
                            AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.MESSAGE, "About to show image for tool {0}/{1} in drawer {2}", mToolsToConfirm[mToolsToConfirmIndex].ToolId, mToolsToConfirm[mToolsToConfirmIndex].ToolName, mToolsToConfirm[mToolsToConfirmIndex].Drawer);
                            ShowToolIdWindowForItem(mToolsToConfirm[mToolsToConfirmIndex]);
                            // Remove-then-add keeps exactly one OnAreYouSureResponse subscription,
                            // even when the window is reused across several drawer openings.
                            mToolIdWindow.AreYouSureImageResponse -= OnAreYouSureResponse;
                            mToolIdWindow.AreYouSureImageResponse += OnAreYouSureResponse;
                            mToolIdWindow.AskToolQuestion(mToolsToConfirm[mToolsToConfirmIndex], 
                                Common.Resources.GUIStrings.Confirm, 
                                Common.Resources.GUIStrings.Exception,
                                false);
                        }
                        else
                        {
                            AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.MESSAGE, "No tools to confirm for drawer {0}", mOpenDrawer);
                            // No tools need confirming in this drawer, so any question window left
                            // over from another drawer is closed.
                            if (mToolIdWindow != null) 
                            {
                                mToolIdWindow.Stop();
                                mToolIdWindow.AreYouSureImageResponse -= OnAreYouSureResponse;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.ERROR, "Blew up trying to launch confirm window: {0}", ex);
                    }
                }
            }
            this.StateMachine.Process(AuditEvents.DrawerOpen);
        }

        /// <summary>
        /// The unlock result decides the last step. Anything other than Success shows the
        /// unexpected-unlock message and fails the audit. Success moves UnlockingBox on to
        /// ReportingAudit.
        /// </summary>
        private void OnBoxUnlockedDuringAudit(MsgResponse response)
        {
            if (response.Value != AlriTra.Common.ReturnValue.Success)
            {
                this.UserPromptText.Text = Common.Resources.GUIStrings.UnexpectedlyUnlocked;
                this.StateMachine.Process(AuditEvents.Error);
                AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.ERROR, "GUI: Box Audit failed to unlock the box!");
            }
            else
            {
                this.StateMachine.Process(AuditEvents.BoxUnlocked);
            }
        }

        /// <summary>
        /// Only a failed lock is acted on here. After a successful lock the audit waits for the
        /// image transfer event to continue.
        /// </summary>
        private void OnLockBoxResult(bool result)
        {
            if (!result)
            {
                this.UserPromptText.Text = Common.Resources.GUIStrings.LockFailure;
                this.StateMachine.Process(AuditEvents.Error);
                AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.ERROR, "GUI: Box Audit failed to lock the box!");
            }
        }

        /// <summary>
        /// A good scan settles one outstanding event for its 1-based drawer. DrawerGoodScan then
        /// routes through ReenteringMonitorDrawers back into MonitorDrawers, which recomputes the
        /// outstanding drawers.
        /// </summary>
        private void OnDrawerGoodScanDuringAudit(int drawer)
        {
            AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.MESSAGE, "Drawer Good Scan: {0}", drawer);
            this.mEventBalance[drawer-1]--;
            this.StateMachine.Process(AuditEvents.DrawerGoodScan);
        }

        /// <summary>
        /// A bad scan leaves the balances unchanged but still causes the outstanding drawers to be
        /// re-evaluated.
        /// </summary>
        private void OnDrawerBadScanDuringAudit(object obj)
        {
            AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.MESSAGE, "Drawer Bad Scan");
            this.StateMachine.Process(AuditEvents.DrawerBadScan);
        }

        /// <summary>
        /// Marking completion moves MarkDrawers or RemarkingDrawer on to MonitorDrawers.
        /// </summary>
        private void OnDrawersMarkedForAudit(object obj)
        {
            AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.MESSAGE, "Drawer Marked");
            this.StateMachine.Process(AuditEvents.DrawersMarked);
        }

        /// <summary>
        /// Checks each scanned badge against the audit type and state. A single audit accepts only
        /// the logged-in user's badge. A dual audit first needs the logged-in user's badge; in
        /// CollectingSecondBadge it then needs a different employee, and in RescanSecondBadge the
        /// same second employee as before. After the last accepted badge the handler unsubscribes,
        /// so further scans are ignored until the next badge state subscribes again.
        /// </summary>
        private void OnAuditBadgeScanned(BusinessClasses.Employee badgeScanned)
        {
            if (badgeScanned == null)
            {
                UserPromptText.Text = Common.Resources.GUIStrings.InvalidBadge;
                return;
            }

            // In CollectingBadge, LastBadgeScanned leads to MarkDrawers; in RescanBadge it leads
            // to LockingBox.
            if (mAuditType == AuditType.Single)
            {
                // make sure badge scanned is the same as the employee that logged in, if not, ignore the badge scan
                if (badgeScanned.BadgeNumber == mMediator.CurrentEmployee.BadgeNumber)
                {
                    mMediator.BoxEventAggregator.GetEvent<ATCGUI.BusinessClasses.ValidBadgeScanned>().Unsubscribe(OnAuditBadgeScanned);
                    this.StateMachine.Process(AuditEvents.LastBadgeScanned);
                }
                else
                {
                    UserPromptText.Text = Common.Resources.GUIStrings.InvalidBadge;
                }
            }
            else if (mAuditType == AuditType.Dual)
            {
                // The first badge of either dual round raises FirstBadgeScanned, which leads to
                // CollectingSecondBadge or RescanSecondBadge depending on the current state.
                if (mFirstBadgeScanned == false)
                {
                    if (badgeScanned.BadgeNumber == mMediator.CurrentEmployee.BadgeNumber)
                    {
                        mFirstBadgeScanned = true;
                        this.StateMachine.Process(AuditEvents.FirstBadgeScanned);
                    }
                    else
                    {
                        UserPromptText.Text = Common.Resources.GUIStrings.InvalidBadge;
                    }
                }
                else
                {
                    // The logged-in user scanning again here gets InvalidBadge; the second badge
                    // must belong to someone else.
                    if ((this.StateMachine.CurrentState == AuditStates.CollectingSecondBadge) && badgeScanned.BadgeNumber != mMediator.CurrentEmployee.BadgeNumber)
                    {
                        mFirstBadgeScanned = false;
                        mSecondEmployee = badgeScanned;
                        mMediator.BoxEventAggregator.GetEvent<ATCGUI.BusinessClasses.ValidBadgeScanned>().Unsubscribe(OnAuditBadgeScanned);
                        this.StateMachine.Process(AuditEvents.LastBadgeScanned);
                    }
                    else if ((this.StateMachine.CurrentState == AuditStates.RescanSecondBadge) && badgeScanned.BadgeNumber == mSecondEmployee.BadgeNumber)
                    {
                        mFirstBadgeScanned = false;
                        mMediator.BoxEventAggregator.GetEvent<ATCGUI.BusinessClasses.ValidBadgeScanned>().Unsubscribe(OnAuditBadgeScanned);
                        this.StateMachine.Process(AuditEvents.LastBadgeScanned);
                    }
                    else
                    {
                        UserPromptText.Text = Common.Resources.GUIStrings.InvalidBadge;
                    }
                }
            }
        }

        /// <summary>
        /// Counts tool status summaries into the drawer balances and reacts to issued tools.
        /// Pairing works as follows: a non-final summary adds 1 and sets pending; a final summary
        /// while pending only clears pending; a final summary with nothing pending adds 1. For
        /// example, non-final(3) gives balance 1 and pending true, good scan(3) gives balance 0,
        /// and final(3) clears pending, so drawer 3 is done. Issued tools raise ToolIssued so that
        /// the drawer is marked again; other summaries raise ToolSummaryReceived.
        /// </summary>
        private void OnMediatorReportToolStatusSummary(ToolStatusSummary summary)
        {
            if ((summary.IssuedTools > 0) || (summary.ReturnedTools > 0))
            {
                // The User is manually changing the drawer status, so if the Are You Sure window is up, close it.
                if ((mToolIdWindow != null) && (summary.Drawer == mOpenDrawer))
                {
                    // A change of drawer contents while a tool question is open makes that
                    // question stale, so the window is closed and detached.
                    mToolIdWindow.Stop();
                    mToolIdWindow.AreYouSureImageResponse -= OnAreYouSureResponse;
                }
            }

            if (summary.FinalNotification && mFinalPending[summary.Drawer-1])
            {
                mFinalPending[summary.Drawer-1] = false;
            }
            else
            {
                // A final notification with no pending non-final summary is counted as an event of
                // its own.
                this.mEventBalance[summary.Drawer-1]++;
                if(!summary.FinalNotification)
                {
                    mFinalPending[summary.Drawer-1] = true;
                }
            }

            if (summary.IssuedTools > 0)
            {
                AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.MESSAGE, "Tool Issued");
                // Remembered so that RemarkingDrawer marks only this drawer again.
                this.mActiveDrawer = summary.Drawer;
                // From MonitorDrawers this leads to RemarkingDrawer; from either rescan state it
                // returns to MonitorDrawers, so the badge round starts over once the drawers are
                // cleared again.
                this.StateMachine.Process(AuditEvents.ToolIssued);
            }
            else
            {
                AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.MESSAGE, "Tool Summary Received");

                // If drawer confirmation is disabled, don't bother showing these windows
                if ((mMediator.BoxAuditDrawerConfirmEnabled == true) && (summary.FinalNotification == true))
                {
                    // Drawer confirmation is asked only on the final summary and when the mediator
                    // enables it. It uses the drawer last reported open, not summary.Drawer.
                    try
                    {
                        AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.MESSAGE, "About to show image for drawer {0}", mOpenDrawer);
                        ShowToolIdWindowForDrawer(mOpenDrawer);
                        // Both handlers are removed first so that, whatever the window was last
                        // used for, exactly one OnConfirmDrawerResponse subscription remains.
                        mToolIdWindow.AreYouSureImageResponse -= OnAreYouSureResponse;
                        mToolIdWindow.AreYouSureImageResponse -= OnConfirmDrawerResponse;
                        mToolIdWindow.AreYouSureImageResponse += OnConfirmDrawerResponse;
                        // Number of tools in the open drawer held by someone other than the locked
                        // employee, shown to the user in the question.
                        int totalToolsIssued = (from t in mMediator.ToolDisplayList where ((t.EmployeeId != mMediator.LockedEmployee.EmployeeId) && (t.Drawer == mOpenDrawer)) select t).Count();
                        // The question reads as the prompt, then " - " and the Drawer label =
                        // drawer number, then " - " and the Issued label = tool count.
                        mToolIdWindow.AskQuestion(String.Format("{0} - {1}={2}" + " - {3}={4}", Common.Resources.GUIStrings.PleaseConfirmDrawer,
                            Common.Resources.GUIStrings.Drawer, mOpenDrawer,
                            Common.Resources.GUIStrings.Issued, totalToolsIssued),
                            Common.Resources.GUIStrings.Confirm, Common.Resources.GUIStrings.Exception, false);
                    }
                    catch (Exception ex)
                    {
                        AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.ERROR, "Blew up trying to launch drawer confirm window: {0}", ex);
                    }
                }
                this.StateMachine.Process(AuditEvents.ToolSummaryReceived);
            }
        }

        /// <summary>
        /// A logout during an audit fails it through Error, which logs whatever the prompt shows at
        /// that moment and returns to Idle. The window is then collapsed in all cases.
        /// </summary>
        private void OnUserLoggingOut(object obj)
        {
            if (this.StateMachine.CurrentState != AuditStates.Idle)
            {
                this.StateMachine.Process(AuditEvents.Error);
            }
            this.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Re-applies ToolView_Filter so that changes in the mediator's tool list show up in the
        /// grid.
        /// </summary>
        private void OnUpdateToolSearchScreen(object obj)
        {
            this.mToolView.Refresh();
        }
        #endregion

        #region UI_CONROL
        /// <summary>
        /// Keeps only BoxToolDisplay items whose EmployeeId differs from the locked employee's;
        /// null or other items are dropped.
        /// </summary>
        private bool ToolView_Filter(object item)
        {
                BoxToolDisplay tool = (item as BoxToolDisplay);
                if ((tool != null) && (tool.EmployeeId != mMediator.LockedEmployee.EmployeeId))
                {
                    return true;
                }
                return false;
        }
        /// <summary>
        /// Replaces the New Audit button with the type choices. When ForceDualAudit is set, Single
        /// stays hidden and only Dual is offered.
        /// </summary>
        private void DisplayAuditOptionSelection()
        {
            this.CancelButtonText = Common.Resources.GUIStrings.Back;
            this.NewAuditButton.Visibility = System.Windows.Visibility.Hidden;
            if (!mMediator.ForceDualAudit)
            {
                this.SingleButton.Visibility = System.Windows.Visibility.Visible;
                this.UserPromptText.Text = Common.Resources.GUIStrings.SelectAuditType;               
            }
            else
            {
                this.UserPromptText.Text = Common.Resources.GUIStrings.SelectDualAuditType;
            }
            this.DualButton.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Hides all start and type buttons while an audit runs and turns the back button into
        /// Cancel.
        /// </summary>
        private void DisplayAuditInProcess()
        {
            this.CancelButtonText = Common.Resources.GUIStrings.Cancel;
            this.NewAuditButton.Visibility = System.Windows.Visibility.Hidden;
            this.SingleButton.Visibility = System.Windows.Visibility.Hidden;
            this.DualButton.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Restores the state before an audit: only New Audit is visible and the back button reads
        /// Back.
        /// </summary>
        private void DisplayAuditIdle()
        {
            this.CancelButtonText = Common.Resources.GUIStrings.Back;
            this.NewAuditButton.Visibility = System.Windows.Visibility.Visible;
            this.SingleButton.Visibility = System.Windows.Visibility.Hidden;
            this.DualButton.Visibility = System.Windows.Visibility.Hidden;
        }
        /// <summary>
        /// Returns true only when a database connection exists and no DrawersTraineds row with
        /// DrawerID ≤ NumDrawers has CamerasTrained false. With no matching rows the result is
        /// true. For example, with NumDrawers 5 an untrained row for drawer 7 is ignored.
        /// </summary>
        private bool CheckIfAuditCanStart()
        {
            bool allDrawersTrained = false;
            int totalDrawers = mMediator.Box.NumDrawers;
            if (mMediator.DbConnection != null)
            {
                using (AtcBoxEntities context = new AtcBoxEntities(mMediator.DbConnection))
                {
                    if ((from e in context.DrawersTraineds
                         where ((e.DrawerID <= totalDrawers) && (e.CamerasTrained == false))
                         select e).Any())
                    {
                        allDrawersTrained = false;
                    }
                    else
                    {
                        allDrawersTrained = true;
                    }
                }
            }
            else
            {
                allDrawersTrained = false;
            }

            return allDrawersTrained;
        }
        /// <summary>
        /// Creates the owned ToolIdWindow on first use, then shows the drawer image with one red
        /// rectangle around the tool's region and plays the verify-tool sound. The caller attaches
        /// handlers and asks the question after this returns.
        /// </summary>
        private void ShowToolIdWindowForItem(BusinessClasses.BoxToolDisplay item)
        {
            if (mToolIdWindow == null)
            {
                mToolIdWindow = new ToolIdWindow
                {
                    Owner = this
                };
            }

            AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.MESSAGE, "About to request image display for drawer {0}", item.Drawer);
            // The drawer image is set before the rectangles are added, which are drawn over that
            // drawer's image.
            mToolIdWindow.SetToolImage(item.Drawer);

            AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.MESSAGE, "About to request drawing of rectangles for tool {0}/{1}", item.ToolId, item.ToolName);
            mToolIdWindow.AddRectangles(new List<RoiCoordinateDisplay> { item.RoiCoordinates }, Brushes.Red, String.Format("{0} - {1} {2}", Common.Resources.GUIStrings.LocateTool, Common.Resources.GUIStrings.Drawer, item.Drawer));

            AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.MESSAGE, "About to request show ToolIdWindow");
            mToolIdWindow.Show();

            mMediator.PlaySound(AlriTra.Common.SoundFiles.ATCFragmentVerifyTool);
        }

        /// <summary>
        /// Shows the drawer image with its tools held by others outlined: light green for confirmed
        /// and red for unconfirmed. The rectangles are drawn only when a database connection
        /// exists, although the tools come from the mediator's list.
        /// </summary>
        private void ShowToolIdWindowForDrawer(int drawer)
        {
            if (mToolIdWindow == null)
            {
                mToolIdWindow = new ToolIdWindow
                {
                    Owner = this
                };
            }

            AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.MESSAGE, "About to request image display for drawer {0}", drawer);
            mToolIdWindow.SetToolImage(drawer);

            AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.MESSAGE, "About to request drawing of rectangles for tools");
            if (mMediator.DbConnection != null)
            {
                AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.MESSAGE, "About to find issued tools in drawer");
                // Confirmed and unconfirmed tools are split by the Confirmed flag set through
                // OnAreYouSureResponse for this drawer.
                List<RoiCoordinateDisplay> issuedList = (from t in mMediator.ToolDisplayList where ((t.EmployeeId != mMediator.LockedEmployee.EmployeeId) && (t.Drawer == drawer) && (t.Confirmed == true)) select t.RoiCoordinates).ToList();
                List<RoiCoordinateDisplay> unconfirmedList = (from t in mMediator.ToolDisplayList where ((t.EmployeeId != mMediator.LockedEmployee.EmployeeId) && (t.Drawer == drawer) && (t.Confirmed == false)) select t.RoiCoordinates).ToList();
                AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.MESSAGE, "About to draw confirmed rectangles");
                mToolIdWindow.AddRectangles(issuedList, Brushes.LightGreen, String.Format("{0} - {1} {2}", Common.Resources.GUIStrings.Issued, Common.Resources.GUIStrings.Drawer, drawer));
                AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.MESSAGE, "About to draw unconfirmed rectangles");
                mToolIdWindow.AddRectangles(unconfirmedList, Brushes.Red, String.Format("{0} - {1} {2}", Common.Resources.GUIStrings.Issued, Common.Resources.GUIStrings.Drawer, drawer));
            }

            AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.MESSAGE, "About to request show ToolIdWindow");
            mToolIdWindow.Show();

            mMediator.PlaySound(AlriTra.Common.SoundFiles.ATCFragmentMarkedDrawer);
        }

        #endregion UI_CONTROL

        /// <summary>
        /// Starts an audit. It flags the mediator as auditing, stops auto-logoff, switches the UI
        /// to in-process and clears all per-drawer state so that nothing carries over from an
        /// earlier audit. It then subscribes to marking, lock, unlock and image transfer events.
        /// Badge, drawer state, summary and scan subscriptions are added later by the entry
        /// handlers.
        /// </summary>
        private void BeginBoxAudit()
        {
            this.mMediator.AuditingBox = true;

            BusinessClasses.LogoutMonitor.StopAutoLogoffTimer("BoxAuditWindow");

            DisplayAuditInProcess();
            for (int i = 0; i < mEventBalance.Count(); i++)
            {
                mEventBalance[i] = 0;
            }
            for (int i = 0; i < mFinalPending.Count(); i++)
            {
                mFinalPending[i] = false;
            }
            Array.Clear(mConfirmedDrawers, 0, mConfirmedDrawers.Length);
            this.mFirstBadgeScanned = false;
            this.mMediator.BoxEventAggregator.GetEvent<ATCGUI.BusinessClasses.MediatorDrawersMarkedForAudit>().Subscribe(OnDrawersMarkedForAudit, ThreadOption.UIThread, true);
            this.mMediator.BoxEventAggregator.GetEvent<ATCGUI.BusinessClasses.BoxSecuredResult>().Subscribe(this.OnLockBoxResult, ThreadOption.UIThread, true);
            this.mMediator.BoxEventAggregator.GetEvent<ATCGUI.BusinessClasses.MediatorBoxUnlockedDuringAudit>().Subscribe(this.OnBoxUnlockedDuringAudit, ThreadOption.UIThread, true);
            this.mMediator.BoxEventAggregator.GetEvent<ATCGUI.BusinessClasses.MediatorAuditImageTransferComplete>().Subscribe(this.OnAuditImageTransferComplete, ThreadOption.UIThread, true);
        }

        /// <summary>
        /// Undoes everything the audit set up: every audit subscription from BeginBoxAudit and the
        /// entry handlers, all Confirmed flags, the auditing flag, the stopped logoff timer and the
        /// UI. It runs on every entry to Idle, after a completed audit and after Error.
        /// </summary>
        private void EndBoxAudit()
        {
            this.mMediator.BoxEventAggregator.GetEvent<ATCGUI.BusinessClasses.MediatorDrawersMarkedForAudit>().Unsubscribe(OnDrawersMarkedForAudit);
            this.mMediator.BoxEventAggregator.GetEvent<ATCGUI.BusinessClasses.MediatorDrawerGoodScanDuringAudit>().Unsubscribe(OnDrawerGoodScanDuringAudit);
            this.mMediator.BoxEventAggregator.GetEvent<ATCGUI.BusinessClasses.MediatorDrawerBadScanDuringAudit>().Unsubscribe(OnDrawerBadScanDuringAudit);
            this.mMediator.BoxEventAggregator.GetEvent<ATCGUI.BusinessClasses.BoxSecuredResult>().Unsubscribe(this.OnLockBoxResult);
            this.mMediator.BoxEventAggregator.GetEvent<ATCGUI.BusinessClasses.MediatorBoxUnlockedDuringAudit>().Unsubscribe(this.OnBoxUnlockedDuringAudit);
            this.mMediator.BoxEventAggregator.GetEvent<ATCGUI.BusinessClasses.MediatorAuditImageTransferComplete>().Unsubscribe(this.OnAuditImageTransferComplete);
            this.mMediator.BoxEventAggregator.GetEvent<ATCGUI.BusinessClasses.MediatorReportToolStatusSummary>().Unsubscribe(OnMediatorReportToolStatusSummary);
            this.mMediator.BoxEventAggregator.GetEvent<ATCGUI.BusinessClasses.MediatorBoxStateChanged>().Unsubscribe(OnBoxStateChanged);
            this.mMediator.BoxEventAggregator.GetEvent<ATCGUI.BusinessClasses.ValidBadgeScanned>().Unsubscribe(OnAuditBadgeScanned);

            // Confirmed flags live on the shared tool list, so they are cleared here to keep
            // answers from one audit out of the next; ReportingAudit has already logged them by
            // this point.
            foreach (var tool in mMediator.ToolDisplayList.Where(t => t.Confirmed).ToList())
            {
                ATCGUI.BusinessClasses.BoxToolDisplay confirmedTool = mMediator.ToolDisplayList.FirstOrDefault(t => (t.ToolId == tool.ToolId));
                if (confirmedTool != null)
                {
                    confirmedTool.Confirmed = false;
                }
            }

            this.mMediator.AuditingBox = false;

            BusinessClasses.LogoutMonitor.StartAutoLogoffTimer("BoxAuditWindow");

            this.CancelButtonEnabled = true;
            this.DisplayAuditIdle();
        }
        #region STATE_MACHINE

        /// <summary>
        /// Builds the machine on first use, starting in Idle. It registers an entry handler for
        /// each active state and the allowed transitions. The main path is Idle → CollectingBadge →
        /// (CollectingSecondBadge) → MarkDrawers → MonitorDrawers → RescanBadge →
        /// (RescanSecondBadge) → LockingBox → UnlockingBox → ReportingAudit → Idle.
        /// </summary>
        private AlriTra.Common.StateMachine<AuditStates, AuditEvents, BoxAuditWindow> StateMachine
        {
            get
            {
                if (mStateMachine == null)
                {
                    mStateMachine = new AlriTra.Common.StateMachine<AuditStates, AuditEvents, BoxAuditWindow>(AuditStates.Idle, this);
                    this.mStateMachine.PostRedundantStateEvents = false;
                    mStateMachine.SetStateEntryHandler(AuditStates.Idle, this.OnEnterIdleState);
                    mStateMachine.SetStateEntryHandler(AuditStates.CollectingBadge, this.OnEnterCollectingBadgeState);
                    mStateMachine.SetStateEntryHandler(AuditStates.CollectingSecondBadge, this.OnEnterCollectingSecondBadgeState);
                    mStateMachine.SetStateEntryHandler(AuditStates.MarkDrawers, this.OnEnterMarkDrawersState);
                    mStateMachine.SetStateEntryHandler(AuditStates.MonitorDrawers, this.OnEnterMonitorDrawersState);
                    mStateMachine.SetStateEntryHandler(AuditStates.ReenteringMonitorDrawers, this.OnEnterReenteringMonitorDrawersState);
                    mStateMachine.SetStateEntryHandler(AuditStates.RemarkingDrawer, this.OnEnterRemarkingDrawerState);
                    mStateMachine.SetStateEntryHandler(AuditStates.RescanBadge, OnEnterRescanBadgeState);
                    mStateMachine.SetStateEntryHandler(AuditStates.RescanSecondBadge, OnEnterRescanSecondBadgeState);
                    mStateMachine.SetStateEntryHandler(AuditStates.LockingBox, this.OnEnterLockingBoxState);
                    mStateMachine.SetStateEntryHandler(AuditStates.UnlockingBox, this.OnEnterUnlockingBoxState);
                    mStateMachine.SetStateEntryHandler(AuditStates.ReportingAudit, this.OnEnterReportingAuditState);
                    mStateMachine.SetStateEntryHandler(AuditStates.Error, this.OnEnterErrorState);

                    // The audit type choice is the only way out of Idle.
                    mStateMachine.AddTransition(AuditStates.Idle, AuditStates.CollectingBadge, AuditEvents.AuditTypeSelected);
                    
                    // Single audits go straight to marking on the badge; dual audits pass through
                    // CollectingSecondBadge first.
                    mStateMachine.AddTransition(AuditStates.CollectingBadge, AuditStates.MarkDrawers, AuditEvents.LastBadgeScanned);
                    mStateMachine.AddTransition(AuditStates.CollectingBadge, AuditStates.CollectingSecondBadge, AuditEvents.FirstBadgeScanned);
                    mStateMachine.AddTransition(AuditStates.CollectingSecondBadge, AuditStates.MarkDrawers, AuditEvents.LastBadgeScanned);

                    mStateMachine.AddTransition(AuditStates.MarkDrawers, AuditStates.MonitorDrawers, AuditEvents.DrawersMarked);

                    // Scan and summary events leave MonitorDrawers for ReenteringMonitorDrawers,
                    // whose entry handler returns at once, so the MonitorDrawers entry handler
                    // runs again and recomputes the outstanding drawers.
                    mStateMachine.AddTransition(AuditStates.MonitorDrawers, AuditStates.ReenteringMonitorDrawers, AuditEvents.DrawerGoodScan);
                    mStateMachine.AddTransition(AuditStates.MonitorDrawers, AuditStates.ReenteringMonitorDrawers, AuditEvents.DrawerBadScan);
                    mStateMachine.AddTransition(AuditStates.MonitorDrawers, AuditStates.ReenteringMonitorDrawers, AuditEvents.ToolSummaryReceived);
                    // Issued tools send the drawer to be marked again, and DrawersCleared, raised
                    // by the MonitorDrawers entry handler when nothing is outstanding, starts the
                    // closing badge round.
                    mStateMachine.AddTransition(AuditStates.MonitorDrawers, AuditStates.RemarkingDrawer, AuditEvents.ToolIssued);
                    mStateMachine.AddTransition(AuditStates.MonitorDrawers, AuditStates.RescanBadge, AuditEvents.DrawersCleared);

                    mStateMachine.AddTransition(AuditStates.ReenteringMonitorDrawers, AuditStates.MonitorDrawers, AuditEvents.ReenterMonitorDrawers);

                    mStateMachine.AddTransition(AuditStates.RemarkingDrawer, AuditStates.MonitorDrawers, AuditEvents.DrawersMarked);

                    // Any drawer activity during the closing badge round sends the audit back to
                    // monitoring.
                    mStateMachine.AddTransition(AuditStates.RescanBadge, AuditStates.MonitorDrawers, AuditEvents.DrawerGoodScan); 
                    mStateMachine.AddTransition(AuditStates.RescanBadge, AuditStates.MonitorDrawers, AuditEvents.DrawerBadScan);
                    mStateMachine.AddTransition(AuditStates.RescanBadge, AuditStates.MonitorDrawers, AuditEvents.ToolSummaryReceived);
                    mStateMachine.AddTransition(AuditStates.RescanBadge, AuditStates.MonitorDrawers, AuditEvents.ToolIssued);
                    mStateMachine.AddTransition(AuditStates.RescanBadge, AuditStates.LockingBox, AuditEvents.LastBadgeScanned); // Only relevant for single audits
                    mStateMachine.AddTransition(AuditStates.RescanBadge, AuditStates.RescanSecondBadge, AuditEvents.FirstBadgeScanned); // Only relevant for dual audits

                    mStateMachine.AddTransition(AuditStates.RescanSecondBadge, AuditStates.MonitorDrawers, AuditEvents.DrawerGoodScan); 
                    mStateMachine.AddTransition(AuditStates.RescanSecondBadge, AuditStates.MonitorDrawers, AuditEvents.DrawerBadScan);
                    mStateMachine.AddTransition(AuditStates.RescanSecondBadge, AuditStates.MonitorDrawers, AuditEvents.ToolSummaryReceived);
                    mStateMachine.AddTransition(AuditStates.RescanSecondBadge, AuditStates.MonitorDrawers, AuditEvents.ToolIssued);
                    mStateMachine.AddTransition(AuditStates.RescanSecondBadge, AuditStates.LockingBox, AuditEvents.LastBadgeScanned);

                    // Locking continues to unlock once images are transferred, and returns to
                    // monitoring if a drawer is open or opens.
                    mStateMachine.AddTransition(AuditStates.LockingBox, AuditStates.UnlockingBox, AuditEvents.BoxLocked);
                    mStateMachine.AddTransition(AuditStates.LockingBox, AuditStates.MonitorDrawers, AuditEvents.ReenterMonitorDrawers);
                    mStateMachine.AddTransition(AuditStates.LockingBox, AuditStates.MonitorDrawers, AuditEvents.DrawerOpen);
    
                    mStateMachine.AddTransition(AuditStates.UnlockingBox, AuditStates.ReportingAudit, AuditEvents.BoxUnlocked);

                    mStateMachine.AddTransition(AuditStates.ReportingAudit, AuditStates.Idle, AuditEvents.AuditSent);

                    // Error can be raised from each audit state listed here and always leads on to
                    // Idle through Done.
                    mStateMachine.AddTransition(AuditStates.CollectingBadge, AuditStates.Error, AuditEvents.Error);
                    mStateMachine.AddTransition(AuditStates.CollectingSecondBadge, AuditStates.Error, AuditEvents.Error);
                    mStateMachine.AddTransition(AuditStates.MarkDrawers, AuditStates.Error, AuditEvents.Error);
                    mStateMachine.AddTransition(AuditStates.MonitorDrawers, AuditStates.Error, AuditEvents.Error);
                    mStateMachine.AddTransition(AuditStates.RemarkingDrawer, AuditStates.Error, AuditEvents.Error);
                    mStateMachine.AddTransition(AuditStates.RescanBadge, AuditStates.Error, AuditEvents.Error);
                    mStateMachine.AddTransition(AuditStates.RescanSecondBadge, AuditStates.Error, AuditEvents.Error);
                    mStateMachine.AddTransition(AuditStates.LockingBox, AuditStates.Error, AuditEvents.Error);
                    mStateMachine.AddTransition(AuditStates.UnlockingBox, AuditStates.Error, AuditEvents.Error);
                    mStateMachine.AddTransition(AuditStates.ReportingAudit, AuditStates.Error, AuditEvents.Error);

                    // Done is raised by OnEnterErrorState itself, so Error is passed straight
                    // through on the way back to Idle.
                    mStateMachine.AddTransition(AuditStates.Error, AuditStates.Idle, AuditEvents.Done);

                    this.mStateMachine.StateChange += mStateMachine_StateChange;
                }
                return mStateMachine;
            }
        }

        /// <summary>
        /// Logs only real state changes.
        /// </summary>
        void mStateMachine_StateChange(AlriTra.Common.StateMachine<BoxAuditWindow.AuditStates, BoxAuditWindow.AuditEvents, BoxAuditWindow> source, BoxAuditWindow.AuditStates oldState, BoxAuditWindow.AuditStates newState)
        {
            if (oldState != newState)
            {
                AlriTra.Common.Log.Write(String.Format("GUI: Box Audit state machine changing from {0} to {1}", oldState, newState));
            }
        }

        /// <summary>
        /// Entering Idle always ends the audit, whether it completed or failed.
        /// </summary>
        private void OnEnterIdleState(AlriTra.Common.StateMachine<AuditStates, AuditEvents, BoxAuditWindow> source, AuditStates oldstate, AuditStates newstate)
        {
            this.EndBoxAudit();
        }

        /// <summary>
        /// Starts listening for badges and prompts the auditor to scan.
        /// </summary>
        private void OnEnterCollectingBadgeState(AlriTra.Common.StateMachine<AuditStates, AuditEvents, BoxAuditWindow> source, AuditStates oldstate, AuditStates newstate)
        {
            this.mMediator.BoxEventAggregator.GetEvent<ATCGUI.BusinessClasses.ValidBadgeScanned>().Subscribe(OnAuditBadgeScanned, ThreadOption.UIThread, true);
            this.mMediator.PlaySound(AlriTra.Common.SoundFiles.ATCFragmentScanToInitiate);
            this.UserPromptText.Text = Common.Resources.GUIStrings.ScanAuditorBadge;
        }

        private void OnEnterCollectingSecondBadgeState(AlriTra.Common.StateMachine<AuditStates, AuditEvents, BoxAuditWindow> source, AuditStates oldstate, AuditStates newstate)
        {
            this.mMediator.PlaySound(AlriTra.Common.SoundFiles.ATCFragmentScan2ndBadgeAudit);
            this.UserPromptText.Text = Common.Resources.GUIStrings.ScanSecondBadge;
        }

        /// <summary>
        /// Logs the second user (dual audits only) and the audit start, then swaps the badge
        /// subscription for the drawer monitoring subscriptions. The subscriptions are made before
        /// the mark request is published so that replies are not missed. The request carries a null
        /// payload here, whereas RemarkingDrawer passes a single drawer number.
        /// </summary>
        private void OnEnterMarkDrawersState(AlriTra.Common.StateMachine<AuditStates, AuditEvents, BoxAuditWindow> source, AuditStates oldstate, AuditStates newstate)
        {
            if (this.mAuditType == AuditType.Dual)
            {
                this.mMediator.CreateLogEvent(LogActions.BoxAuditUserTwo, DateTime.UtcNow, this.mSecondEmployee.EmployeeId, null);
            }
            this.mMediator.CreateLogEvent(LogActions.BoxAuditStart, null);
            this.mMediator.BoxEventAggregator.GetEvent<ATCGUI.BusinessClasses.ValidBadgeScanned>().Unsubscribe(OnAuditBadgeScanned);
            this.mMediator.BoxEventAggregator.GetEvent<ATCGUI.BusinessClasses.MediatorBoxStateChanged>().Subscribe(OnBoxStateChanged, ThreadOption.UIThread, true);
            this.mMediator.BoxEventAggregator.GetEvent<ATCGUI.BusinessClasses.MediatorReportToolStatusSummary>().Subscribe(OnMediatorReportToolStatusSummary, ThreadOption.UIThread, true);
            this.mMediator.BoxEventAggregator.GetEvent<ATCGUI.BusinessClasses.MediatorDrawerGoodScanDuringAudit>().Subscribe(OnDrawerGoodScanDuringAudit, ThreadOption.UIThread, true);
            this.mMediator.BoxEventAggregator.GetEvent<ATCGUI.BusinessClasses.MediatorDrawerBadScanDuringAudit>().Subscribe(OnDrawerBadScanDuringAudit, ThreadOption.UIThread, true);
            this.mMediator.BoxEventAggregator.GetEvent<ATCGUI.BusinessClasses.MediatorMarkDrawersForAudit>().Publish(null);
        }

        /// <summary>
        /// Finds the drawers that still need opening and closing: a non-zero balance, a pending
        /// final summary, or a DrawerScans row with non-zero State for that drawer. For example,
        /// balance 1 at index 1, pending at index 3 and a scan row for drawer 5 give "2,4,5". An
        /// empty list raises DrawersCleared; otherwise the prompt lists the drawers.
        /// </summary>
        private void OnEnterMonitorDrawersState(AlriTra.Common.StateMachine<AuditStates, AuditEvents, BoxAuditWindow> source, AuditStates oldstate, AuditStates newstate)
        {
            this.CancelButtonEnabled = true;
            StringBuilder strEventBalance = new StringBuilder("Event Balances = ");
            foreach(var i in mEventBalance)
            {
                strEventBalance.Append(String.Format("{0}, ", i));
            }
            AlriTra.Common.Log.Write(strEventBalance.ToString());

            List<DrawerScan> scanList = new List<DrawerScan>();
            if (mMediator.DbConnection != null)
            {
                using (AtcBoxEntities context = new AtcBoxEntities(mMediator.DbConnection))
                {
                    // Only drawers up to the box's NumDrawers are read from the database; the loop
                    // below covers all entries of the per-drawer arrays.
                    scanList = (from d in context.DrawerScans where ((d.Drawer <= mMediator.Box.NumDrawers) && (d.State != 0)) select d).ToList();
                }
            }

            StringBuilder strDrawers = new StringBuilder();
            for (int i = 0; i < mEventBalance.Count(); i++)
            {
                if (mEventBalance[i] != 0 || mFinalPending[i] || scanList.Any(s => (s.Drawer - 1) == i))
                {
                    strDrawers.Append(String.Format("{0},", (i+1)));
                }
            }
            AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.MESSAGE, "Drawers = {0}", strDrawers);
            string drawersText = strDrawers.ToString();
            if (drawersText == String.Empty)
            {
                this.StateMachine.Process(AuditEvents.DrawersCleared);
            }
            else
            {
                // Removes the trailing comma that each appended drawer number brings.
                this.UserPromptText.Text = Common.Resources.GUIStrings.OpenAndCloseDrawers + ": " + drawersText.Substring(0, (strDrawers.Length -1));
            }
        }

        /// <summary>
        /// Passes straight back to MonitorDrawers so that its entry handler runs again.
        /// </summary>
        private void OnEnterReenteringMonitorDrawersState(AlriTra.Common.StateMachine<AuditStates, AuditEvents, BoxAuditWindow> source, AuditStates oldstate, AuditStates newstate)
        {
            this.StateMachine.Process(AuditEvents.ReenterMonitorDrawers);
        }

        /// <summary>
        /// Asks for only the drawer that reported issued tools to be marked again; the
        /// DrawersMarked reply returns to MonitorDrawers.
        /// </summary>
        private void OnEnterRemarkingDrawerState(AlriTra.Common.StateMachine<AuditStates, AuditEvents, BoxAuditWindow> source, AuditStates oldstate, AuditStates newstate)
        {
            this.mMediator.BoxEventAggregator.GetEvent<ATCGUI.BusinessClasses.MediatorMarkDrawersForAudit>().Publish(this.mActiveDrawer);
        }

        /// <summary>
        /// Starts the closing badge round. Clearing mFirstBadgeScanned makes a dual audit require
        /// the logged-in user's badge first again.
        /// </summary>
        private void OnEnterRescanBadgeState(AlriTra.Common.StateMachine<AuditStates, AuditEvents, BoxAuditWindow> source, AuditStates oldstate, AuditStates newstate)
        {
            this.mFirstBadgeScanned = false;
            this.mMediator.BoxEventAggregator.GetEvent<ATCGUI.BusinessClasses.ValidBadgeScanned>().Subscribe(OnAuditBadgeScanned, ThreadOption.UIThread, true);
            this.mMediator.PlaySound(AlriTra.Common.SoundFiles.ATCFragmentScanToInitiate);
            this.UserPromptText.Text = Common.Resources.GUIStrings.ScanAuditorBadge;
        }

        private void OnEnterRescanSecondBadgeState(AlriTra.Common.StateMachine<AuditStates, AuditEvents, BoxAuditWindow> source, AuditStates oldstate, AuditStates newstate)
        {
            this.mMediator.PlaySound(AlriTra.Common.SoundFiles.ATCFragmentScan2ndBadgeAudit);
            this.UserPromptText.Text = Common.Resources.GUIStrings.ScanSecondBadge;
        }

        /// <summary>
        /// The box is locked only with all drawers closed. Otherwise a drawers-open error is
        /// reported and the audit returns to monitoring. Once locked, progress waits on the image
        /// transfer event, or on a lock failure through OnLockBoxResult.
        /// </summary>
        private void OnEnterLockingBoxState(AlriTra.Common.StateMachine<AuditStates, AuditEvents, BoxAuditWindow> source, AuditStates oldstate, AuditStates newstate)
        {
            if (!mMediator.Box.AllDrawersClosed)
            {
                this.mMediator.BoxEventAggregator.GetEvent<ATCGUI.BusinessClasses.MediatorReportBoxError>().Publish(new MsgResponse { Value = AlriTra.Common.ReturnValue.DrawersOpen, Description = Common.Resources.GUIStrings.DrawerOpenWarning, Buttons = AlriTra.Common.ButtonOptions.Ok });
                this.StateMachine.Process(AuditEvents.ReenterMonitorDrawers);
            }
            else
            {
                // Cancel stays disabled while the box is locked and images download. UnlockingBox,
                // MonitorDrawers and the end of the audit enable it again.
                this.CancelButtonEnabled = false;
                this.UserPromptText.Text = Common.Resources.GUIStrings.DownloadingImages;
                this.mMediator.LockBox(true);
            }
        }

        /// <summary>
        /// Re-enables Cancel and unlocks the box; OnBoxUnlockedDuringAudit decides between
        /// ReportingAudit and Error.
        /// </summary>
        private void OnEnterUnlockingBoxState(AlriTra.Common.StateMachine<AuditStates, AuditEvents, BoxAuditWindow> source, AuditStates oldstate, AuditStates newstate)
        {
            this.CancelButtonEnabled = true;
            this.mMediator.UnlockBox(true);
        }

        /// <summary>
        /// Writes the audit log before returning to Idle, because EndBoxAudit then clears the
        /// Confirmed flags. Each tool held by someone other than the locked employee is logged as
        /// confirmed or not, each drawer's confirmation is logged when drawer confirmation is
        /// enabled, and the completion entry is written last.
        /// </summary>
        private void OnEnterReportingAuditState(AlriTra.Common.StateMachine<AuditStates, AuditEvents, BoxAuditWindow> source, AuditStates oldstate, AuditStates newstate)
        {
            // Log tool issuance - whether or not it's confirmed.
            if (mMediator.BoxAuditIssuedToolConfirmEnabled)
            {
                foreach (var tool in mMediator.ToolDisplayList.Where(t => t.EmployeeId != mMediator.LockedEmployee.EmployeeId))
                {
                    if (tool.Confirmed)
                    {
                        mMediator.CreateLogEvent(LogActions.BoxAuditToolConfirmed, tool, tool.EmployeeId);
                    }
                    else
                    {
                        mMediator.CreateLogEvent(LogActions.BoxAuditToolNotConfirmed, tool, tool.EmployeeId);
                    }
                }
            }

            // Log drawer tool count confirmation
            if (mMediator.BoxAuditDrawerConfirmEnabled == true)
            {
                // Drawer numbers in the log are 1-based, so index i is logged as drawer i+1.
                for (int i = 0; i < mMediator.Box.NumDrawers; i++)
                {
                    if (mConfirmedDrawers[i])
                    {
                        mMediator.CreateLogEvent(LogActions.BoxAuditDrawerConfirmed, i + 1, null);
                    }
                    else
                    {
                        mMediator.CreateLogEvent(LogActions.BoxAuditDrawerNotConfirmed, i + 1, null);
                    }
                }
            }

            mMediator.CreateLogEvent(LogActions.BoxAuditcomplete, null);
            this.UserPromptText.Text = Common.Resources.GUIStrings.AuditComplete;
            this.StateMachine.Process(AuditEvents.AuditSent);
        }

        /// <summary>
        /// Logs the failure with the prompt text the caller set before raising Error, then raises
        /// Done to return to Idle.
        /// </summary>
        private void OnEnterErrorState(AlriTra.Common.StateMachine<AuditStates, AuditEvents, BoxAuditWindow> source, AuditStates oldstate, AuditStates newstate)
        {
            this.mMediator.CreateLogEvent(LogActions.BoxAuditFailed, this.UserPromptText.Text);
            this.StateMachine.Process(AuditEvents.Done);
        }

        #endregion STATE_MACHINE

        /// <summary>
        /// Any mouse press on the window counts as activity and resets the auto-logoff timer.
        /// </summary>
        private void WindowMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            BusinessClasses.LogoutMonitor.ResetAutoLogoffTimer(); 
        }
    }
}
