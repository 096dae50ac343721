/*
 * Turns drawer tool-detection reports into tool issue and return records, and keeps per-drawer
 * caches of pockets and pallets for that work. Each report arrives on the UI thread and goes into
 * a queue. A single flush loop takes reports off the queue one at a time. For each report it runs
 * pallet and pocket detection through ToolMonitorColorado, then settles unclear returns with modal
 * dialogs, then writes swaps, issues, returns and bad-detect statuses to the database and
 * publishes summaries and log events. The three per-drawer caches hold the same
 * PocketTransactionData objects, are guarded by mToolCacheLockObject, and are rebuilt when a
 * refresh event arrives. When a lock response comes in during logout, the loop waits until the
 * queue is empty, then forces a return for every ghost tool and promotes pending status
 * notifications.
 */
using DranoRio;
using ATCGUI.BusinessClasses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Media;

namespace ATCGUI.BusinessClasses
{
    /// <summary>
    /// Create one instance per mediator and call Close when done with it, because the constructor's
    /// subscriptions keep strong references to this object.
    /// </summary>
    class ToolMonitor
    {
        /// <summary>
        /// The shared mediator gives access to the event aggregator, the database connection, the
        /// current session, the alert list and the main window used as dialog owner.
        /// </summary>
        readonly MediatorGUI mMediator;

        /// <summary>
        /// Guards swapping of the three cache arrays' slots. Code that reads a slot takes the list
        /// reference under this lock and then works on that list outside it.
        /// </summary>
        object mToolCacheLockObject = new object();
        /// <summary>
        /// Pallet cache for each drawer, indexed by drawer number minus one. Each pallet wraps the
        /// same PocketTransactionData object that the pocket cache holds for its parent pocket.
        /// </summary>
        List<PalletAndListOfChildren>[] mPalletCacheByDrawer;
        /// <summary>
        /// Pocket cache for each drawer, indexed by drawer number minus one. It holds one
        /// PocketTransactionData for each tool in that drawer that has a pocket, and its Issued,
        /// Confirmed and other flags carry state from detection to the database write and on to
        /// ghost-tool handling.
        /// </summary>
        List<PocketTransactionData>[] mPocketCacheByDrawer;
        /// <summary>
        /// Groups each drawer's pocket-cache objects by PartNumberCached, so every list here holds
        /// references into mPocketCacheByDrawer rather than copies.
        /// </summary>
        Dictionary<string, List<PocketTransactionData>>[] mPocketsByPartNumberCacheByDrawer;

        /// <summary>
        /// Detection reports waiting to be processed, in arrival order. Only the running flush loop
        /// removes entries.
        /// </summary>
        Queue<DrawerToolDetectionStates> mDetectionQueue = new Queue<DrawerToolDetectionStates>();
        /// <summary>
        /// Guards mDetectionQueue and the check-and-set of mDetectionBusy, so at most one flush
        /// loop is started.
        /// </summary>
        object mDetectionQueueLock = new object();

        /// <summary>
        /// True while a flush loop owns the queue. Handlers that find it set only enqueue, and the
        /// running loop picks up their data.
        /// </summary>
        volatile bool mDetectionBusy;
        /// <summary>
        /// Set when a lock response arrives during logout. The flush loop reads and clears it once
        /// the queue is empty.
        /// </summary>
        volatile bool mUserLoggingOutFlag;

        /// <summary>
        /// Highlight colours for the summary popup. Categories take them in order, and
        /// warning-status sets wrap back to the first after the fourth.
        /// </summary>
        List<SolidColorBrush> mBrushList = new List<SolidColorBrush>()
        {
            Brushes.Red,
            Brushes.Green,
            Brushes.Cyan,
            Brushes.Purple
        };

        /// <summary>
        /// Subscribes on the UI thread with keepSubscriberReferenceAlive set to true, then builds
        /// all caches. This requires mediator.ToolDisplayList to be filled and the database to be
        /// reachable at construction time.
        /// </summary>
        public ToolMonitor(MediatorGUI mediator)
        {
            mMediator = mediator;
            mMediator.BoxEventAggregator.GetEvent<MediatorToolDetectionStates>().Subscribe(OnToolDetectionStates, Microsoft.Practices.Composite.Presentation.Events.ThreadOption.UIThread, true);
            mMediator.BoxEventAggregator.GetEvent<MediatorLockCmdResponse>().Subscribe(OnLockBoxCmdResponse, Microsoft.Practices.Composite.Presentation.Events.ThreadOption.UIThread, true);
            mMediator.BoxEventAggregator.GetEvent<ToolUpdateCompleted>().Subscribe(OnToolUpdated, Microsoft.Practices.Composite.Presentation.Events.ThreadOption.UIThread, true);
            mMediator.BoxEventAggregator.GetEvent<RefreshToolList>().Subscribe(OnRefreshToolList, Microsoft.Practices.Composite.Presentation.Events.ThreadOption.UIThread, true);

            InitCacheAll();
        }

        /// <summary>
        /// Removes the four subscriptions added in the constructor. Without this call the
        /// aggregator keeps the instance alive and it keeps reacting to events.
        /// </summary>
        public void Close()
        {
            mMediator.BoxEventAggregator.GetEvent<MediatorToolDetectionStates>().Unsubscribe(OnToolDetectionStates);
            mMediator.BoxEventAggregator.GetEvent<MediatorLockCmdResponse>().Unsubscribe(OnLockBoxCmdResponse);
            mMediator.BoxEventAggregator.GetEvent<ToolUpdateCompleted>().Unsubscribe(OnToolUpdated);
            mMediator.BoxEventAggregator.GetEvent<RefreshToolList>().Unsubscribe(OnRefreshToolList);
        }

        /// <summary>
        /// Runs on the UI thread. The flush loop opens modal dialogs, and ShowDialog pumps
        /// messages, so this handler can run again while a flush is still in progress. The busy
        /// flag makes such a nested call only enqueue its report instead of starting a second loop.
        /// </summary>
        void OnToolDetectionStates(DrawerToolDetectionStates summary)
        {
            AlriTra.Common.Log.Write("GUI: got drawer tool detection states event: {0} tools in drawer {1}", summary.toolStates.Count(), summary.drawer);

            // The flush is started outside the lock so that long processing does not block other
            // enqueuers.
            bool flush = false;
            lock (mDetectionQueueLock)
            {
                mDetectionQueue.Enqueue(summary);
                if (!mDetectionBusy)
                {
                    mDetectionBusy = true;
                    flush = true;
                }
            }
            if (flush)
            {
                FlushStoredToolStatesQueue();
            }

        }

        /// <summary>
        /// Ignores the response content and only acts when the mediator reports a logout in
        /// progress. The flag is set before the busy check, so a loop that is already running will
        /// see it when the queue empties.
        /// </summary>
        void OnLockBoxCmdResponse(MsgResponse message)
        {
            if (mMediator.UserLoggingOut)
            {
                bool flush = false;
                mUserLoggingOutFlag = true;
                lock (mDetectionQueueLock)
                {
                    // proceed with processing tool states inside flush routine, which will check to see
                    // if we are logging out
                    if (!mDetectionBusy)
                    {
                        mDetectionBusy = true;
                        flush = true;
                    }
                }
                if (flush)
                {
                    FlushStoredToolStatesQueue();
                }
            }
        }

        /// <summary>
        /// Drains the queue one report at a time until it is empty, then clears the busy flag. If
        /// an exception escapes, the loop logs it, reports a box controller error, clears the busy
        /// flag and stops. Any reports still queued wait until the next detection or logout event
        /// starts a new flush.
        /// </summary>
        void FlushStoredToolStatesQueue()
        {
            try
            {
                while (true)
                {
                    DrawerToolDetectionStates reportedData;
                    // Only the dequeue is done under the lock, so handlers can keep adding reports
                    // while one is processed.
                    lock (mDetectionQueueLock)
                    {
                        if (mDetectionQueue.Count == 0)
                        {
                            AlriTra.Common.Log.Write("Tool states queue flushed");

                            // Ghost-tool turn-in runs only after every queued report is processed,
                            // so returns detected during logout are recorded first. It runs inside
                            // the queue lock, before busy is cleared.
                            if (mUserLoggingOutFlag)
                            {
                                mUserLoggingOutFlag = false;
                                TurnInGhostTools();
                                UpdateStatusPendingNotifications();
                            }

                            mDetectionBusy = false;
                            return;
                        }
                        reportedData = mDetectionQueue.Dequeue();
                    }

                    // Processing happens outside the lock because it can open modal dialogs and
                    // access the database.
                    ProcessDrawerToolDetectionStates(reportedData);
                }
            }
            catch (Exception e)
            {
                AlriTra.Common.Log.Write(e);
                mMediator.BoxEventAggregator.GetEvent<MediatorReportBoxError>().Publish(new MsgResponse() { Value = AlriTra.Common.ReturnValue.BoxControllerError, Description = Common.Resources.GUIStrings.ToolDetectorException });
                mDetectionBusy = false;
            }
        }

        /// <summary>
        /// Runs one drawer report in a fixed order: pallet preprocessing, then pocket detection,
        /// then user resolution, then the database write and display. Each step reads flags on the
        /// shared pocket objects that the step before it set.
        /// </summary>
        void ProcessDrawerToolDetectionStates(DrawerToolDetectionStates reportedData)
        {
            // extract vars from reported data
            int drawerOneIndexed = reportedData.drawer;
            // The report's drawer number is one-based while the cache arrays are zero-based.
            // Drawer 3 uses slot 2, and an out-of-range value throws, which ends the flush loop.
            int drawerZeroIndexed = drawerOneIndexed - 1;
            Dictionary<int, AlriTra.Common.PocketDetectionData> toolStates = reportedData.toolStates;

            AlriTra.Common.Log.Write("About to process drawer {0}", drawerOneIndexed);

            List<PalletAndListOfChildren> palletList;
            Dictionary<string, List<PocketTransactionData>> pocketsByPartNumber;
            List<PocketTransactionData> pocketList;

            // cache pallets and pockets related to given drawer number
            lock (mToolCacheLockObject)
            {
                // Only the references are taken under the lock. If a refresh runs during
                // processing, it puts new lists into the slots, and this run keeps working on the
                // lists it already took.
                palletList = mPalletCacheByDrawer[drawerZeroIndexed];
                pocketsByPartNumber = mPocketsByPartNumberCacheByDrawer[drawerZeroIndexed];
                pocketList = mPocketCacheByDrawer[drawerZeroIndexed];
            }

            // first, compute pallet level detections
            ToolMonitorColorado.PreProcessPalletInfo(palletList, toolStates);

            // next, for non-palletized tools and pallets, compute tool/pocket level detections
            ToolMonitorColorado.Detect(pocketList, toolStates, pocketsByPartNumber);

            // Update the GUI and DB to reflect the tool detect states
            HandleUserInteraction(drawerOneIndexed, pocketList, pocketsByPartNumber, mMediator.CurrentEmployee.EmployeeId);
            CompleteProcessedCache(drawerOneIndexed, pocketList);

            AlriTra.Common.Log.Write("Drawer processing done");
        }

        /// <summary>
        /// Settles ambiguous returns one part number at a time: automatically when the open pockets
        /// make it clear, otherwise through a pocket-picker dialog. It then asks about returns of
        /// tools recorded to other users and asks for verification of tools that need it.
        /// cancelFlag starts true during logout, so then no dialog is shown. Once any dialog is
        /// declined or goes unanswered, every later prompt in this call is skipped. errorFlag leads
        /// to a single failure sound at the end.
        /// </summary>
        void HandleUserInteraction(int drawerNum, List<PocketTransactionData> pocketList, Dictionary<string, List<PocketTransactionData>> pocketsByPartNumber, int employeeId)
        {
            // Tool issued/returned, manually confirm
            bool cancelFlag = mMediator.UserLoggingOut;
            // Set by any declined or unanswered prompt.
            bool errorFlag = false;
            // Ensures the pocket-prompt sound plays at most once per call, even when several
            // dialogs follow.
            bool prompted = false;

            // for each set of pockets with same part number
            foreach (var partNumberSet in pocketList
                .Where(pocket => (!pocket.Confirmed && !pocket.Issued))
                .GroupBy(pocket => pocket.PartNumberCached))
            {
                // get list of all pockets with this specific part number, withpocket detection state "present" or "missing"
                List<PocketTransactionData> pocketCandidates = partNumberSet.ToList();
                string key = partNumberSet.Key;
                // Open pockets for this part number are taken from the part-number cache, which
                // covers the whole drawer. A pocket is open if it is issued or unconfirmed and its
                // tool has no color tag. The key is present because the cache was built from the
                // same pocket objects.
                List<PocketTransactionData> availablePockets = pocketsByPartNumber[key]
                    .Where(pocket => ((pocket.Issued || !pocket.Confirmed) && !pocket.ToolInPocket.ColorTag.HasValue))    // doesn't have a tag, so could be the pocket
                    .ToList();

                // Every branch below either removes the target candidate or clears both lists, so
                // each pass moves the loop forward until the candidates for this part number are
                // settled.
                while (pocketCandidates.Count > 0)
                {
                    PocketTransactionData targetPocket = pocketCandidates[0];

                    // if no confusion about target pocket/tool combo, automatically confirm pocket
                    if (availablePockets.Count == 1)
                    {
                        targetPocket.Issued = false;
                        targetPocket.Confirmed = true;
                        pocketCandidates.Remove(targetPocket);
                        availablePockets.Remove(targetPocket);
                        continue;
                    }

                    // get candidates previously issued to current user, either by the specific user or to anonymous
                    List<PocketTransactionData> userIssuedCandidates = availablePockets
                        .Where(pc => (pc.ToolInPocket.EmployeeId == employeeId || (pc.ToolInPocket.EmployeeId == BoxTool.AnonymousEmployee && pc.Issued)))
                        .ToList();

                    AlriTra.Common.Log.Write("{0} userIssuedCandidates {1} in partNumberSet {2} pocketCandidates", userIssuedCandidates.Count(), pocketCandidates.Count(), availablePockets.Count());

                    // Builds a one-line-per-pocket dump of the open pockets for the log.
                    string s = "";
                    foreach (var pocket in availablePockets)
                    {
                        s += string.Format("pocketid {0} tip.empid {1} issued {2} confirmed {3}\n", pocket.PocketId, pocket.ToolInPocket.EmployeeId, pocket.Issued, pocket.Confirmed);
                    }
                    AlriTra.Common.Log.Write(s);

                    // if the number of pocket candidates are less than or equal to the number of user issued candidates, then no problems we can
                    // resolve the confusion automatically
                    if (pocketCandidates.Count() <= userIssuedCandidates.Count())
                    {
                        // ArePocketsUnique returns true when any tool has a calibration date, an
                        // inspection date or a status other than the two bad-detect ones. Negating
                        // it means the user's tools cannot be told apart.
                        bool userCandidatesAreIdentical = !ArePocketsUnique(userIssuedCandidates);
                        AlriTra.Common.Log.Write("userCandidatesAreIdentical = {0}", userCandidatesAreIdentical);
                        // If the user-issued candidates are all matching (e.g., all for the same tool), assign that user's pockets to the same tool, and mark the pockets as returned
                        if (userCandidatesAreIdentical)
                        {
                            // mark the "issued" pockets as "returned", removing from lists to indicate resolution
                            foreach (var pocket in pocketCandidates.Where(pocket => pocket.ToolInPocket.EmployeeId == employeeId || pocket.ToolInPocket.EmployeeId == BoxTool.AnonymousEmployee).ToList())
                            {
                                pocket.Issued = false;
                                pocket.Confirmed = true;
                                availablePockets.Remove(pocket);
                            }

                            // mark issued tools as returned, swapping pocket assignments to match
                            foreach (var userIssuedPocket in pocketCandidates.Where(pocket => pocket.ToolInPocket.EmployeeId != employeeId && pocket.ToolInPocket.EmployeeId != BoxTool.AnonymousEmployee).ToList())
                            {
                                PocketTransactionData lentOutPocket = availablePockets.First(pocket => pocket.ToolInPocket.EmployeeId == employeeId || pocket.ToolInPocket.EmployeeId == BoxTool.AnonymousEmployee);
                                userIssuedPocket.SwapToolsInPocket(lentOutPocket);
                                availablePockets.Remove(userIssuedPocket);
                                userIssuedPocket.Issued = false;
                                userIssuedPocket.Confirmed = true;
                            }

                            // Empty both lists to signify guaranteed match between these two sets
                            pocketCandidates.Clear();
                            availablePockets.Clear();
                        }
                        else
                        {
                            // The user's tools differ in dates or statuses, so the exact pocket
                            // has to be chosen by the user.
                            AlriTra.Common.Log.Write("Target pocket {0} tool in pocket id {1} tool thinks pocket id is {2}", targetPocket.PocketId, targetPocket.ToolInPocket.ToolId, targetPocket.ToolInPocket.PocketId);

                            // Skipped during logout or after an earlier prompt was refused. The
                            // cancel block below then clears the lists and leaves these pockets
                            // unconfirmed.
                            if (!cancelFlag)
                            {
                                // prompt user for true position of ambiguous tool
                                if (!prompted)
                                {
                                    prompted = true;
                                    mMediator.PlaySound(AlriTra.Common.SoundFiles.Wav_into_a_pocket);
                                }

                                // The picker shows the target's tool and every tool in the open
                                // pockets. The main window owns the dialog so that it is modal
                                // over it.
                                PocketChooserWindow pocketPicker = new PocketChooserWindow(
                                    targetPocket.ToolInPocket, availablePockets.Select(pc => pc.ToolInPocket).ToList(), mMediator)
                                    {
                                        Owner = mMediator.MainWindow
                                    };
                                // ShowDialog returns bool?. Only an explicit true together with a
                                // selected tool counts as an answer.
                                var dResult = pocketPicker.ShowDialog();
                                if (dResult == true && pocketPicker.SelectedTool != null)
                                {
                                    // The chosen tool is mapped back to its pocket by ToolId. The
                                    // tools are swapped only when the user picked a different
                                    // pocket than the target.
                                    PocketTransactionData selectedPocket = availablePockets.First(pocket => pocket.ToolInPocket.ToolId == pocketPicker.SelectedTool.ToolId);
                                    if (selectedPocket.PocketId != targetPocket.PocketId)
                                    {
                                        targetPocket.SwapToolsInPocket(selectedPocket);
                                    }
                                    // ManuallyConfirmed keeps this pocket out of the later
                                    // other-user prompt, and CompleteProcessedCache uses it to log
                                    // an accepted return of another user's tool.
                                    targetPocket.ManuallyConfirmed = true;
                                    targetPocket.Issued = false;
                                    targetPocket.Confirmed = true;

                                    pocketCandidates.Remove(targetPocket);
                                    availablePockets.Remove(targetPocket);
                                }
                                else
                                {
                                    // A refusal also sets cancelFlag, so the remaining part
                                    // numbers, the other-user prompt and the verify prompt are all
                                    // skipped in this call.
                                    errorFlag = true;
                                    cancelFlag = true;
                                }
                            }

                            // Clearing both lists ends this part number's loop. The pockets left
                            // unconfirmed become ghost tools that TurnInGhostTools handles at
                            // logout.
                            if (cancelFlag)
                            {
                                AlriTra.Common.Log.Write("Pending pocket selections cancelled A");
                                availablePockets.Clear();
                                pocketCandidates.Clear();
                            }
                        }
                    }
                    // if the number of pocket candidates are more than the number of user issued candidates => ask which of the candidate pockets
                    // the user previously issued the tool
                    else
                    {
                        // Here the interchangeability check covers all open pockets, not only the
                        // user's, because the user's own tools cannot cover every candidate.
                        bool pocketCandidatesAreIdentical = !ArePocketsUnique(availablePockets);
                        AlriTra.Common.Log.Write("pocketCandidatesAreIdentical = {0}", pocketCandidatesAreIdentical);
                        // If pocket candidates are the same tool, match that tool to user, and mark the other pockets as returned
                        if (pocketCandidatesAreIdentical)
                        {
                            // If all the tools are identical, no disambiguation needs to occur
                            if (availablePockets.Count() == pocketCandidates.Count())
                            {
                                // Mark all pockets as returned, erase pocket candidates and available pockets to indicate succesful detection
                                foreach (var pocketCandidate in pocketCandidates)
                                {
                                    pocketCandidate.Issued = false;
                                    pocketCandidate.Confirmed = true;
                                }
                                pocketCandidates.Clear();
                                availablePockets.Clear();
                            }
                            else
                            {
                                // The open pockets outnumber the candidates. If all of them are
                                // recorded to one employee, which one came back does not matter
                                // for the records.
                                int firstUserId = availablePockets.First().ToolInPocket.EmployeeId;

                                // repeated tools have all been issued to same user, consider these confirmed as returns
                                if (availablePockets.All(pc => pc.ToolInPocket.EmployeeId == firstUserId))
                                {
                                    foreach (var pocketCandidate in pocketCandidates)
                                    {
                                        pocketCandidate.Issued = false;
                                        pocketCandidate.Confirmed = true;
                                    }
                                    pocketCandidates.Clear();
                                    availablePockets.Clear();
                                }
                                else
                                {
                                    // Same prompt flow as the branch above, used when open pockets
                                    // belong to several employees.
                                    if (!cancelFlag)
                                    {
                                        // prompt user for true position of ambiguous tool
                                        if (!prompted)
                                        {
                                            prompted = true;
                                            mMediator.PlaySound(AlriTra.Common.SoundFiles.Wav_into_a_pocket);
                                        }

                                        PocketChooserWindow pocketPicker = new PocketChooserWindow(
                                            targetPocket.ToolInPocket, availablePockets.Select(pc => pc.ToolInPocket).ToList(), mMediator)
                                        {
                                            Owner = mMediator.MainWindow
                                        };
                                        var dResult = pocketPicker.ShowDialog();
                                        if (dResult == true && pocketPicker.SelectedTool != null)
                                        {
                                            PocketTransactionData selectedPocket = availablePockets.First(pocket => pocket.ToolInPocket.ToolId == pocketPicker.SelectedTool.ToolId);
                                            if (selectedPocket.PocketId != targetPocket.PocketId)
                                            {
                                                targetPocket.SwapToolsInPocket(selectedPocket);
                                            }
                                            targetPocket.ManuallyConfirmed = true;
                                            targetPocket.Issued = false;
                                            targetPocket.Confirmed = true;

                                            pocketCandidates.Remove(targetPocket);
                                            availablePockets.Remove(targetPocket);
                                        }
                                        else
                                        {
                                            errorFlag = true;
                                            cancelFlag = true;
                                        }
                                    }

                                    if (cancelFlag)
                                    {
                                        AlriTra.Common.Log.Write("Pending pocket selections cancelled B");
                                        availablePockets.Clear();
                                        pocketCandidates.Clear();
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The tools can be told apart, so the user picks the pocket, following
                            // the same flow as the other prompts.
                            if (!cancelFlag)
                            {
                                // prompt user for true position of ambiguous tool
                                if (!prompted)
                                {
                                    prompted = true;
                                    mMediator.PlaySound(AlriTra.Common.SoundFiles.Wav_into_a_pocket);
                                }

                                PocketChooserWindow pocketPicker = new PocketChooserWindow(
                                    targetPocket.ToolInPocket, availablePockets.Select(pc => pc.ToolInPocket).ToList(), mMediator)
                                {
                                    Owner = mMediator.MainWindow
                                };
                                var dResult = pocketPicker.ShowDialog();
                                if (dResult == true && pocketPicker.SelectedTool != null)
                                {
                                    PocketTransactionData selectedPocket = availablePockets.First(pocket => pocket.ToolInPocket.ToolId == pocketPicker.SelectedTool.ToolId);
                                    if (selectedPocket.PocketId != targetPocket.PocketId)
                                    {
                                        targetPocket.SwapToolsInPocket(selectedPocket);
                                    }
                                    targetPocket.ManuallyConfirmed = true;
                                    targetPocket.Issued = false;
                                    targetPocket.Confirmed = true;

                                    pocketCandidates.Remove(targetPocket);
                                    availablePockets.Remove(targetPocket);
                                }
                                else
                                {
                                    errorFlag = true;
                                    cancelFlag = true;
                                }
                            }

                            if (cancelFlag)
                            {
                                AlriTra.Common.Log.Write("Pending pocket selections cancelled C");
                                availablePockets.Clear();
                                pocketCandidates.Clear();
                            }
                        }
                    }
                }
            }

            // Logged once for the whole call, whatever caused the cancellation.
            if (cancelFlag)
            {
                AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.DEBUG, "Any pending user pocket selections may have been cancelled");
            }

            // Prompt for any tool issued to another user, prompt for confirm for returning others tool, 
            if (mMediator.PromptToReturnOthersTool)
            {
                AlriTra.Common.Log.Write("dev - checking if we need to prompt to return others tools"); 
                // Selects confirmed returns whose tool is recorded to a real employee other than
                // the current one. Pockets already settled through the picker and tools with a
                // color tag are excluded.
                List<PocketTransactionData> unconfirmedTools = pocketList.Where(p => (!p.Issued && p.ToolInPocket.EmployeeId != BoxTool.AnonymousEmployee && p.ToolInPocket.EmployeeId != employeeId && p.Confirmed && !p.ManuallyConfirmed && !p.ToolInPocket.ColorTag.HasValue)).ToList();
                if (unconfirmedTools.Count > 0)
                {
                    AlriTra.Common.Log.Write("{0} tools require confirm for returning other users tool", unconfirmedTools.Count);

                    bool userConfirmed = false;
                    if (!cancelFlag)
                    {
                        string userName;
                        // The dialog shows one employee's name, or the multiple-users text when
                        // more than one distinct name is involved.
                        if (unconfirmedTools.Select(t => t.ToolInPocket.EmployeeName).Distinct().Count() > 1)
                        {
                            userName = Common.Resources.GUIStrings.MultipleUsers;
                        }
                        else
                        {
                            userName = unconfirmedTools[0].ToolInPocket.EmployeeName;
                        }

                        // Passes the pockets' ROI coordinates so the dialog can highlight them in
                        // the drawer picture.
                        ConfirmOtherUserToolWindow prompt = new ConfirmOtherUserToolWindow(mMediator, drawerNum, userName, unconfirmedTools.Select(t => t.ToolInPocket.RoiCoordinates))
                        {
                            Owner = mMediator.MainWindow
                        };
                        mMediator.PlaySound(AlriTra.Common.SoundFiles.ReturnToolOfOtherEmployee);
                        var response = prompt.ShowDialog();
                        // WasCancelled marks a dialog that got no answer, as opposed to an
                        // explicit yes or no. It also cancels the verify prompt that follows.
                        if (prompt.WasCancelled)
                        {
                            AlriTra.Common.Log.Write("User confirm did not respond, cancelling any further prompts");
                            cancelFlag = true;
                        }
                        else
                        {
                            userConfirmed = response.Value;
                            AlriTra.Common.Log.Write("User confirm response {0}", userConfirmed);
                        }
                    }
                    else
                    {
                        AlriTra.Common.Log.Write("Skipping return other user tool prompt because user cancelled previously");
                    }

                    // A decline, a timeout or a skipped prompt all leave the flag set.
                    // CompleteProcessedCache then does not record these returns, and
                    // TurnInGhostTools later forces them with a declined-return log.
                    if (!userConfirmed)
                    {
                        errorFlag = true;
                        foreach (PocketTransactionData pocket in unconfirmedTools)
                        {
                            pocket.NotConfirmedForOtherUser = true;
                        }
                    }
                }
            }

            // check if returned tools need user verification
            List<PocketTransactionData> unverifiedTools = pocketList.Where(p => (!p.Issued && p.ToolInPocket.EmployeeId != BoxTool.AnonymousEmployee && p.Confirmed && p.ToolInPocket.VerificationRequired)).ToList();
            if (unverifiedTools.Count > 0)
            {
                AlriTra.Common.Log.Write("{0} tools require verify before return", unverifiedTools.Count);

                bool userConfirmed = false;
                if (!cancelFlag)
                {
                    VerifyToolsWindow prompt = new VerifyToolsWindow(mMediator, drawerNum, unverifiedTools.Select(t => t.ToolInPocket.RoiCoordinates))
                    {
                        Owner = mMediator.MainWindow
                    };
                    mMediator.PlaySound(AlriTra.Common.SoundFiles.ReturnToolOfOtherEmployee);
                    var response = prompt.ShowDialog();

                    if (prompt.WasCancelled)
                    {
                        AlriTra.Common.Log.Write("User verify did not respond, cancelling any further prompts");
                        cancelFlag = true;
                    }
                    else
                    {
                        userConfirmed = response.Value;
                        AlriTra.Common.Log.Write("User verify response {0}", userConfirmed);

                        if (userConfirmed)
                        {
                            // Verified-return events are attributed to the employee who verified
                            // in the dialog, not to the logged-in user, and all of them share one
                            // timestamp.
                            SessionValues sessionInfo = new SessionValues(prompt.VerifyingEmployee, mMediator.CurrentParentLocation, mMediator.CurrentChildLocation, mMediator.CurrentWorkOrder);
                            DateTime timeStamp = DateTime.UtcNow;
                            mMediator.BoxEventAggregator.GetEvent<ReportLogEventList>().Publish(unverifiedTools.Select(t=>t.ToolInPocket.LogEvent(LogActions.ToolReturnVerified, sessionInfo, null, timeStamp)).ToList());
                        }
                    }
                }
                else
                {
                    AlriTra.Common.Log.Write("Skipping verify prompt because user cancelled previously");
                }

                // NotVerified keeps the return out of CompleteProcessedCache, leaving it for
                // TurnInGhostTools.
                if (!userConfirmed)
                {
                    errorFlag = true;
                    foreach (PocketTransactionData pocket in unverifiedTools)
                    {
                        pocket.NotVerified = true;
                    }
                }
            }

            // One failure sound covers any refused or skipped prompt in this call.
            if (errorFlag)
            {
                AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.DEBUG, "User did not confirm something");
                mMediator.PlaySound(AlriTra.Common.SoundFiles.Wav_failure);
            }
        }

        /// <summary>
        /// Returns true if at least one tool has a calibration date, an inspection date or a status
        /// other than WrongPocket or IncorrectPocketVerification. An empty list gives false.
        /// Example: two tools with no dates and only a WrongPocket status give false, so callers
        /// treat them as identical.
        /// </summary>
        static bool ArePocketsUnique(List<PocketTransactionData> pockets)
        {
            return pockets.Any(p =>
                (p.ToolInPocket.CalibrationDate != null) ||
                (p.ToolInPocket.InspectionDate != null) ||
                p.ToolInPocket.Statuses.Any(st => st.Status.Id != (int)AlriTra.Common.ToolState.WrongPocket && st.Status.Id != (int)AlriTra.Common.ToolState.IncorrectPocketVerification));
        }

        /// <summary>
        /// Writes one drawer's outcome in a single database context under the mediator's status
        /// lock. For each pocket it settles pocket swaps, issues, returns and bad-detect statuses
        /// in that order, collecting log events as it goes. It saves once, then publishes the
        /// summary, a search-screen refresh and the log events, and finally shows the status popup.
        /// </summary>
        void CompleteProcessedCache(int drawerNum, List<PocketTransactionData> pocketList)
        {
            List<BoxToolDisplay> issuedTools = new List<BoxToolDisplay>();
            List<BoxToolDisplay> wrongTools = new List<BoxToolDisplay>();
            List<BoxToolDisplay> wrongTags = new List<BoxToolDisplay>();
            List<BoxToolDisplay> missingTags = new List<BoxToolDisplay>();

            DateTime timeStamp = DateTime.UtcNow;
            SessionValues sessionInfo = new SessionValues(mMediator.CurrentEmployee, mMediator.CurrentParentLocation, mMediator.CurrentChildLocation, mMediator.CurrentWorkOrder);
            List<EventLog> logs = new List<EventLog>();

            int issuedToolCount = 0;
            int returnedToolCount = 0;

            // Build debugging string
            string logHeader = PocketTransactionData.LogInfoHeader();
            // The StringBuilder capacity is an estimate: header length plus 2, times pockets plus
            // 1. A 60-character header with 10 pockets reserves 62 × 11 = 682 characters.
            StringBuilder sb = new StringBuilder((logHeader.Length + 2) * (pocketList.Count + 1));
            sb.AppendLine(logHeader);

            // This lock is shared through the mediator with other status writers, so database
            // status changes from different places do not interleave.
            lock (mMediator.mStatusSyncLocker)
            {
                using (AtcBoxEntities atcBoxContext = new AtcBoxEntities(mMediator.DbConnection))
                {
                    foreach (PocketTransactionData pocket in pocketList)
                    {
                        // handle pocket swaps
                        if (pocket.PocketId != pocket.ToolInPocket.PocketId)
                        {
                            // Example: pocket A holds tool X, which records B, and pocket B holds
                            // Y, which records A. At A, Y is found and the ids are swapped so that
                            // X records A and Y records B. When the loop reaches B nothing differs
                            // any more, so each pair is swapped only once.
                            BoxToolDisplay otherTool = pocketList.First(p => p.ToolInPocket.PocketId == pocket.PocketId).ToolInPocket;
                            // The helper calls SaveChanges on this same context and takes the
                            // status lock again on the same thread, which Monitor allows. A
                            // failure there is only logged, and the in-memory swap below still
                            // happens.
                            SwapIssuedToolEntitiesDb(atcBoxContext, pocket.ToolInPocket, otherTool);

                            var tempCoords = otherTool.RoiCoordinates;
                            otherTool.RoiCoordinates = pocket.ToolInPocket.RoiCoordinates;
                            pocket.ToolInPocket.RoiCoordinates = tempCoords;

                            int? tempPocketId = otherTool.PocketId;
                            otherTool.PocketId = pocket.ToolInPocket.PocketId;
                            pocket.ToolInPocket.PocketId = tempPocketId;

                            logs.Add(pocket.ToolInPocket.LogEvent(LogActions.ToolPocketSwap, sessionInfo, otherTool.ToolId.ToString(), timeStamp));
                            logs.Add(otherTool.LogEvent(LogActions.ToolPocketSwapPair, sessionInfo, pocket.ToolInPocket.ToolId.ToString(), timeStamp));
                        }

                        // Manage issuing and return of tools
                        if (pocket.Issued)
                        {
                            // Only a tool recorded to the anonymous employee is treated as newly
                            // issued. That adds an IssuedTools row and an issue log event. Tools
                            // that carry an issued-warning status are also collected for the
                            // popup.
                            if (pocket.ToolInPocket.EmployeeId == BoxTool.AnonymousEmployee)
                            {
                                issuedToolCount++;
                                logs.Add(pocket.ToolInPocket.LogEvent(LogActions.ToolIssued, sessionInfo, null, timeStamp));
                                atcBoxContext.IssuedTools.AddObject(pocket.ToolInPocket.IssueToolToEmployee(sessionInfo, timeStamp));

                                if (pocket.ToolInPocket.Statuses.Any(st => st.Status.IssuedWarning))
                                {
                                    issuedTools.Add(pocket.ToolInPocket);
                                }
                            }
                        }
                        else if (pocket.ToolInPocket.EmployeeId != BoxTool.AnonymousEmployee && pocket.Confirmed
                            && !pocket.NotVerified && !pocket.NotConfirmedForOtherUser)
                        {
                            returnedToolCount++;
                            // The IssuedTools row is removed only if one exists, so a return
                            // without a matching issue record still goes through.
                            IssuedTool issued = atcBoxContext.IssuedTools.FirstOrDefault(t => t.ToolID == pocket.ToolInPocket.ToolId);
                            if (issued != null)
                            {
                                atcBoxContext.IssuedTools.DeleteObject(issued);
                            }
                            // A return of another employee's tool is logged as accepted when the
                            // setting required acceptance or the user chose the pocket in the
                            // picker.
                            if (mMediator.PromptToReturnOthersTool || pocket.ManuallyConfirmed)
                            {
                                if (pocket.ToolInPocket.EmployeeId != sessionInfo.EmployeeId)
                                {
                                    logs.Add(pocket.ToolInPocket.LogEvent(LogActions.OtherUserToolReturnAccepted, sessionInfo, pocket.ToolInPocket.EmployeeId.ToString(), timeStamp));
                                }
                            }

                            logs.Add(pocket.ToolInPocket.LogEvent(LogActions.ToolReturned, sessionInfo, null, timeStamp));
                            pocket.ToolInPocket.ReturnTool();

                            // return bad detect flags?
                            if (pocket.ToolInPocket.Statuses.Any(st => st.Status.Id == (int)AlriTra.Common.ToolState.IncorrectPocketVerification))
                            {
                                ClearBadDetectStatusFromToolDb(pocket.ToolInPocket, AlriTra.Common.ToolState.IncorrectPocketVerification, atcBoxContext, timeStamp, sessionInfo);
                                ClearBadDetectStatusAlert(pocket.ToolInPocket, AlriTra.Common.ToolState.IncorrectPocketVerification);
                                pocket.ToolInPocket.UpdateToolStatusDisplay(atcBoxContext.Tools.First(t => t.ToolID == pocket.ToolInPocket.ToolId).ToolStatuses, mMediator.StatusTypeArray);
                            }
                        }

                        // Manage bad detect handling

                        if (pocket.Wrong)
                        {
                            // Wrong pockets are sorted by detection result. A present tool is a
                            // wrong tool. Otherwise a color tag that was read means a wrong tag,
                            // and no tag at all means a missing tag. Tag values are logged in hex.
                            if (pocket.DetectionData.State == AlriTra.Common.DetectedState.Present)
                            {
                                wrongTools.Add(pocket.ToolInPocket);
                            }
                            else if (pocket.DetectionData.ColorTag != null)
                            {
                                AlriTra.Common.Log.Write("Pocketid {0} toolid {1} has wrong tag value {2:X}, expected {3:X}", pocket.PocketId, pocket.ToolInPocket.ToolId, pocket.DetectionData.ColorTag.Value, pocket.ToolInPocket.ColorTag.GetValueOrDefault());
                                wrongTags.Add(pocket.ToolInPocket);
                            }
                            else
                            {
                                AlriTra.Common.Log.Write("Pocketid {0} toolid {1} has missing tag, expected {2:X}", pocket.PocketId, pocket.ToolInPocket.ToolId, pocket.ToolInPocket.ColorTag.GetValueOrDefault());
                                missingTags.Add(pocket.ToolInPocket);
                            }

                            // The WrongPocket status, log event and alert are added only when the
                            // tool does not already carry that status. Repeated detections only
                            // add the tool to the popup lists.
                            if (!pocket.ToolInPocket.Statuses.Any(st => st.Status.Id == (int)AlriTra.Common.ToolState.WrongPocket))
                            {
                                AddBadDetectStatusToToolDb(pocket.ToolInPocket, AlriTra.Common.ToolState.WrongPocket, atcBoxContext, timeStamp, sessionInfo);
                                LogActions logAction = pocket.DetectionData.State == AlriTra.Common.DetectedState.Present ? LogActions.WrongTool : (pocket.DetectionData.ColorTag != null ? LogActions.IncorrectTag : LogActions.MissingTag);
                                logs.Add(pocket.ToolInPocket.LogEvent(logAction, sessionInfo, null, timeStamp));
                                AddBadDetectStatusAlert(pocket.ToolInPocket, AlriTra.Common.ToolState.WrongPocket, timeStamp, sessionInfo);
                                pocket.ToolInPocket.UpdateToolStatusDisplay(atcBoxContext.Tools.First(t => t.ToolID == pocket.ToolInPocket.ToolId).ToolStatuses, mMediator.StatusTypeArray);
                            }
                        }
                        else if (pocket.ToolInPocket.Statuses.Any(st => st.Status.Id == (int)AlriTra.Common.ToolState.WrongPocket))
                        {
                            ClearBadDetectStatusFromToolDb(pocket.ToolInPocket, AlriTra.Common.ToolState.WrongPocket, atcBoxContext, timeStamp, sessionInfo);
                            logs.Add(pocket.ToolInPocket.LogEvent(LogActions.WrongToolCleared, sessionInfo, null, timeStamp));
                            ClearBadDetectStatusAlert(pocket.ToolInPocket, AlriTra.Common.ToolState.WrongPocket);
                            pocket.ToolInPocket.UpdateToolStatusDisplay(atcBoxContext.Tools.First(t => t.ToolID == pocket.ToolInPocket.ToolId).ToolStatuses, mMediator.StatusTypeArray);
                        }

                        sb.AppendLine(pocket.LogInfo());
                    }

                    // One SaveChanges for all pockets, so the drawer's changes are stored
                    // together. A failure reaches the flush loop's catch.
                    atcBoxContext.SaveChanges();
                }
            }
            AlriTra.Common.Log.Write(sb.ToString());

            AlriTra.Common.Log.Write("GUI: publishing tool detection results for drawer {0} {1} issued {2} returned, pendingConfirm = {3}",
                drawerNum, issuedToolCount, returnedToolCount, false);

            // FinalNotification is set on every summary sent from here.
            mMediator.BoxEventAggregator.GetEvent<MediatorReportToolStatusSummary>().Publish(new ToolStatusSummary()
            {
                Drawer = drawerNum,
                IssuedTools = issuedToolCount,
                ReturnedTools = returnedToolCount,
                FinalNotification = true
            });
            mMediator.BoxEventAggregator.GetEvent<MediatorUpdateToolSearchScreen>().Publish(new object());
            mMediator.BoxEventAggregator.GetEvent<ReportLogEventList>().Publish(logs);

            // The popup comes last, after the database and events are updated.
            DisplayToolStatusSummaryPicture(drawerNum, wrongTools, wrongTags, missingTags, issuedTools);
        }

        /// <summary>
        /// Builds at most one highlight set for each bad-detect category, each with its own brush,
        /// plus one set for each distinct issued-warning status. Sounds are played as sets are
        /// added. A non-modal window opens if any set was built. Exceptions are logged as warnings
        /// and not passed on.
        /// </summary>
        void DisplayToolStatusSummaryPicture(int drawerNum, List<BoxToolDisplay> wrongTools, List<BoxToolDisplay> wrongTags, List<BoxToolDisplay> missingTags, List<BoxToolDisplay> badStatusTools)
        {
            try
            {
                bool doPopup = false;
                // build wrongtool / wrongtag info
                List<ToolIdDisplaySet> displaySets = new List<ToolIdDisplaySet>();
                int brushIndex = 0;

                if (wrongTools.Count > 0)
                {
                    // Sounds are chosen per drawer by enum offset: drawer 3 plays the value two
                    // above Wav_alarm_01.
                    mMediator.PlaySound(AlriTra.Common.SoundFiles.Wav_alarm_01 + drawerNum-1);
                    doPopup = true;
                    displaySets.Add(new ToolIdDisplaySet()
                    {
                        rois = wrongTools.Select(wt => wt.RoiCoordinates).ToList(),
                        colorBrush = mBrushList[brushIndex++],
                        offset = 0.0,
                        caption = string.Format("{0} - {1} {2}", Common.Resources.GUIStrings.ToolState_WrongTool, Common.Resources.GUIStrings.Drawer, drawerNum)
                    });
                }
                if (wrongTags.Count > 0)
                {
                    mMediator.PlaySound(AlriTra.Common.SoundFiles.WrongTagOrMissingTool01 + drawerNum-1);
                    doPopup = true;
                    displaySets.Add(new ToolIdDisplaySet()
                    {
                        rois = wrongTags.Select(wt => wt.RoiCoordinates).ToList(),
                        colorBrush = mBrushList[brushIndex++],
                        offset = 0.0,
                        caption = string.Format("{0} - {1} {2}", Common.Resources.GUIStrings.IncorrectTag, Common.Resources.GUIStrings.Drawer, drawerNum)
                    });
                }
                if (missingTags.Count > 0)
                {
                    mMediator.PlaySound(AlriTra.Common.SoundFiles.NoColorMarkerFound01 + drawerNum-1);
                    doPopup = true;
                    displaySets.Add(new ToolIdDisplaySet()
                    {
                        rois = missingTags.Select(wt => wt.RoiCoordinates).ToList(),
                        colorBrush = mBrushList[brushIndex++],
                        offset = 0.0,
                        caption = string.Format("{0} - {1} {2}", Common.Resources.GUIStrings.MissingTag, Common.Resources.GUIStrings.Drawer, drawerNum)
                    });
                }

                // create sets for Checkout warning / badstatus tools
                // to avoid confusion, only create sound for checkout warning statuses... all warning statuses use this ROI table

                if (badStatusTools.Count > 0)
                {
                    doPopup = true;
                    // One set for each distinct issued-warning status id found on the collected
                    // tools.
                    foreach (int badStatusId in badStatusTools.SelectMany(t => t.Statuses).Where(s => s.Status.IssuedWarning).Select(s => s.Status.Id).Distinct())
                    {
                        // The index wraps only here. The three categories above use at most
                        // indexes 0 to 2.
                        if (brushIndex == mBrushList.Count()) { brushIndex = 0; }

                        // The sound is looked up by enum name, so id 5 becomes
                        // CheckOutWarningStatus5. A missing name only logs a warning, and the set
                        // is still shown.
                        if (Enum.TryParse(string.Format("CheckOutWarningStatus{0}", badStatusId), out AlriTra.Common.SoundFiles sf))
                        {
                            mMediator.PlaySound(sf);
                        }
                        else
                        {
                            AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.WARNING, "Could not parse {0} into soundfile", string.Format("CheckOutWarningStatus{0}", badStatusId));
                        }
                        
                        // StatusTypeArray is indexed by status id minus one, so id 1 is element 0.
                        string badStatusCommonName = mMediator.StatusTypeArray[badStatusId - 1].NameCommon.ToString();
                        displaySets.Add(new ToolIdDisplaySet()
                        {
                            rois = badStatusTools.Where(t => t.Statuses.Any(s => s.Status.Id == badStatusId)).Select(t => t.RoiCoordinates).ToList(),
                            colorBrush = mBrushList[brushIndex++],
                            offset = 0.0,
                            caption = string.Format("{0} - {1} {2}", badStatusCommonName, Common.Resources.GUIStrings.Drawer, drawerNum)
                        });
                    }
                }

                if (doPopup)
                {
                    // The flag is set before a non-modal Show, so the flush loop continues while
                    // the popup is open.
                    mMediator.ShowingBadToolStatus = true;
                    ToolIdWindow bx = new ToolIdWindow(mMediator, drawerNum, displaySets)
                    {
                        Owner = mMediator.MainWindow
                    };
                    bx.Show();
                }
            }
            catch (Exception x)
            {
                AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.WARNING, "DEV DEBUG: {0}", x);
            }
        }

        /// <summary>
        /// Keeps a single ToolStatus row for each tool and status. It creates the row as Present
        /// with a pending notification, or reactivates a Returned row. A row that is already
        /// present is only logged as out of sync. Nothing is saved here; the caller saves the
        /// context.
        /// </summary>
        void AddBadDetectStatusToToolDb(BoxToolDisplay tool, AlriTra.Common.ToolState badState, AtcBoxEntities context, DateTime timeStamp, SessionValues sessionInfo)
        {
            ToolStatus toolStatus = context.ToolStatuses.Where(ts => (ts.ToolId == tool.ToolId) && (ts.StatusId == (int)badState)).FirstOrDefault();
            if (toolStatus == null)
            {
                toolStatus = new ToolStatus
                    {
                        DateApplied = timeStamp,
                        EmployeeId = sessionInfo.EmployeeId,
                        State = (int)AlriTra.Common.ToolStatusStates.Present,
                        StatusId = (int)badState,
                        Notify = (int)AlriTra.Common.ToolStatusNotificationStates.NotifyPending,
                        ToolId = tool.ToolId
                    };
                context.ToolStatuses.AddObject(toolStatus);
            }
            else
            {
                if (toolStatus.State == (int)AlriTra.Common.ToolStatusStates.Returned)
                {
                    toolStatus.DateApplied = timeStamp;
                    toolStatus.EmployeeId = sessionInfo.EmployeeId;
                    toolStatus.State = (int)AlriTra.Common.ToolStatusStates.Present;
                    toolStatus.Notify = (int)AlriTra.Common.ToolStatusNotificationStates.NotifyPending;
                }
                else
                {
                    AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.WARNING, "Statuses out of sync for tool id {0}, {1}", tool.ToolId, badState);
                }
            }
        }
        /// <summary>
        /// Marks the row Returned with the current employee and timestamp. A still-pending
        /// notification becomes acknowledged, so UpdateStatusPendingNotifications will not promote
        /// it. A missing row is only logged.
        /// </summary>
        void ClearBadDetectStatusFromToolDb(BoxToolDisplay tool, AlriTra.Common.ToolState badState, AtcBoxEntities context, DateTime timeStamp, SessionValues sessionInfo)
        {
            ToolStatus toolStatus = context.ToolStatuses.Where(ts => ts.ToolId == tool.ToolId && ts.StatusId == (int)badState).FirstOrDefault();
            if (toolStatus != null)
            {
                toolStatus.EmployeeId = sessionInfo.EmployeeId;
                toolStatus.State = (int)AlriTra.Common.ToolStatusStates.Returned;
                toolStatus.DateApplied = timeStamp;
                if (toolStatus.Notify == (int)AlriTra.Common.ToolStatusNotificationStates.NotifyPending)
                {
                    toolStatus.Notify = (int)AlriTra.Common.ToolStatusNotificationStates.NotifyAcknowledged;
                }
            }
            else
            {
                AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.WARNING, "Database out of sync with tool display for clearing wrong tool status, toolid {0}", tool.ToolId);
            }
        }
        /// <summary>
        /// Adds an alert only when no ToolStateError alert exists for the same tool and status. The
        /// alert is attributed to the mediator's current employee.
        /// </summary>
        void AddBadDetectStatusAlert(BoxToolDisplay tool, AlriTra.Common.ToolState badState, DateTime timeStamp, SessionValues sessionInfo)
        {
            if (!mMediator.SystemAlerts.Any(a => (a.AlertType == AlriTra.Common.ReturnValue.ToolStateError) && (a.ToolID == tool.ToolId) && (a.Status.Id == (int)badState)))
            {
                mMediator.SystemAlertsAdd(new AlertItem(mMediator.GetStatusType((int)badState), tool.Drawer, mMediator.CurrentEmployee.EmployeeId, mMediator.CurrentEmployee.EmployeeName,
                    tool.PartNumber, tool.ToolId, timeStamp));
            }
        }
        /// <summary>
        /// Removes only the first matching alert.
        /// </summary>
        void ClearBadDetectStatusAlert(BoxToolDisplay tool, AlriTra.Common.ToolState badState)
        {
            AlertItem alert = mMediator.SystemAlerts.FirstOrDefault(u => (u.AlertType == AlriTra.Common.ReturnValue.ToolStateError) && (u.ToolID == tool.ToolId) && (u.Status.Id == (int)badState));
            if (alert != null)
            {
                mMediator.SystemAlertsRemove(alert);
            }
        }

        /// <summary>
        /// The pocket cache must be built first, because the pallet and part-number caches are
        /// built from its objects. All three are built under the cache lock.
        /// </summary>
        void InitCacheAll()
        {
            lock (mToolCacheLockObject)
            {
                InitPocketCacheAll();
                InitPalletCacheAll();
                InitPartNumberCacheAll();
            }
        }

        /// <summary>
        /// Rebuilds the three caches of one drawer when its number is between 1 and the number of
        /// drawers, and logs a warning otherwise. Drawer 2 uses slot 1.
        /// </summary>
        void InitCacheSingleDrawer(int drawerOneIndexed)
        {
            lock (mToolCacheLockObject)
            {
                if (drawerOneIndexed > 0 && drawerOneIndexed <= mPocketCacheByDrawer.Length)
                {
                    int drawerZeroIndexed = drawerOneIndexed - 1;
                    mPocketCacheByDrawer[drawerZeroIndexed] = InitPocketCacheForDrawer(drawerZeroIndexed + 1);
                    mPalletCacheByDrawer[drawerZeroIndexed] = InitPalletCacheForDrawer(drawerZeroIndexed + 1, mPocketCacheByDrawer[drawerZeroIndexed]);
                    mPocketsByPartNumberCacheByDrawer[drawerZeroIndexed] = InitPartNumberCacheForDrawer(mPocketCacheByDrawer[drawerZeroIndexed]);
                }
                else
                {
                    AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.WARNING, "Ignoring invalid drawerOneIndexed value of {0}", drawerOneIndexed);
                }
            }
        }

        /// <summary>
        /// Same rebuild as InitCacheSingleDrawer but without the range check, so an invalid drawer
        /// number throws.
        /// </summary>
        void RefreshCacheForDrawer(int drawerNum)
        {
            lock (mToolCacheLockObject)
            {
                int drawerZeroIndexed = drawerNum - 1;
                mPocketCacheByDrawer[drawerZeroIndexed] = InitPocketCacheForDrawer(drawerNum);
                mPalletCacheByDrawer[drawerZeroIndexed] = InitPalletCacheForDrawer(drawerNum, mPocketCacheByDrawer[drawerZeroIndexed]);
                mPocketsByPartNumberCacheByDrawer[drawerZeroIndexed] = InitPartNumberCacheForDrawer(mPocketCacheByDrawer[drawerZeroIndexed]);
            }
        }

        /// <summary>
        /// Only part-number changes affect the caches. Exceptions from the update are logged and
        /// not passed on.
        /// </summary>
        public void OnToolUpdated(ToolUpdateNotice update)
        {
            // if part number changed we need to update the part number cache for this drawer
            if (update.PartNumberChanged)
            {
                try
                {
                    UpdateCacheForToolPartNumberUpdate(update.UpdatedTool, update.PrevPartNumber);
                }
                catch (Exception e)
                {
                    AlriTra.Common.Log.Write(e);
                }
            }
        }

        /// <summary>
        /// Moves a tool's cached pocket from its old part-number list to the new one. An old list
        /// that becomes empty is removed, so its key disappears. Tools with a drawer of 0 or less
        /// are skipped.
        /// </summary>
        public void UpdateCacheForToolPartNumberUpdate(BoxToolDisplay updatedTool, string oldPartNumber)
        {
            if (updatedTool.Drawer > 0) // can't update if -1...
            {
                lock (mToolCacheLockObject)
                {
                    // find tool in cache for this drawer
                    var toolsByPartNumber = mPocketsByPartNumberCacheByDrawer[updatedTool.Drawer - 1];

                    PocketTransactionData cachedTool = null;

                    // find cached pocket for tool
                    if (oldPartNumber != null && !string.IsNullOrEmpty(oldPartNumber))
                    {
                        List<PocketTransactionData> cachedOldPnTools;
                        if (toolsByPartNumber.TryGetValue(oldPartNumber, out cachedOldPnTools))
                        {
                            cachedTool = cachedOldPnTools.FirstOrDefault(p=>p.ToolInPocket.ToolId == updatedTool.ToolId);
                            if (cachedTool != null)
                            {
                                cachedOldPnTools.Remove(cachedTool);
                                if (cachedOldPnTools.Count == 0)
                                {
                                    toolsByPartNumber.Remove(oldPartNumber);
                                }
                            }
                            else
                            {
                                AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.WARNING, "Target pocket containing tool id {0} not found in part number cache", updatedTool.ToolId);
                            }
                        }
                        else
                        {
                            AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.WARNING, "Old part number {0} not found in part number cache", oldPartNumber);
                        }
                    }

                    // we are going to assume that some information in cached tool is the same as before
                    // so just update the part number to new part number, and add it to new part number list
                    // maybe we shouldn't assume that...
                    cachedTool.PartNumberCached = updatedTool.PartNumber;
                    List<PocketTransactionData> cachedNewPnTools;
                    // A list is created for the new part number the first time it appears in this
                    // drawer.
                    if (!toolsByPartNumber.TryGetValue(updatedTool.PartNumber, out cachedNewPnTools))
                    {
                        cachedNewPnTools = new List<PocketTransactionData>();
                        toolsByPartNumber.Add(updatedTool.PartNumber, cachedNewPnTools);
                    }
                    cachedNewPnTools.Add(cachedTool);
                }
            }
        }

        /// <summary>
        /// Allocates NUMBER_OF_DRAWERS slots and fills each one with drawer number slot + 1.
        /// </summary>
        void InitPocketCacheAll()
        {
            mPocketCacheByDrawer = new List<PocketTransactionData>[AlriTra.Common.MachineInfo.NUMBER_OF_DRAWERS];
            for (int drawerZeroIndexed = 0; drawerZeroIndexed < mPocketCacheByDrawer.Length; drawerZeroIndexed++)
            {
                mPocketCacheByDrawer[drawerZeroIndexed] = InitPocketCacheForDrawer(drawerZeroIndexed + 1);
            }
        }
        /// <summary>
        /// Creates fresh PocketTransactionData objects for every tool in the drawer that has a
        /// pocket. Flags stored on the previous objects do not carry over to the rebuilt cache.
        /// </summary>
        List<PocketTransactionData> InitPocketCacheForDrawer(int drawerNum)
        {
            return mMediator.ToolDisplayList.Where(t => (t.Drawer == drawerNum && t.PocketId != null))
                .Select(t => new PocketTransactionData(t))
                .ToList();
        }

        /// <summary>
        /// A failure is logged and not passed on, which leaves the pallet slots of the remaining
        /// drawers unset.
        /// </summary>
        void InitPalletCacheAll()
        {
            try
            {
                mPalletCacheByDrawer = new List<PalletAndListOfChildren>[AlriTra.Common.MachineInfo.NUMBER_OF_DRAWERS];
                for (int drawerZeroIndexed = 0; drawerZeroIndexed < mPalletCacheByDrawer.Length; drawerZeroIndexed++)
                {
                    mPalletCacheByDrawer[drawerZeroIndexed] = InitPalletCacheForDrawer(drawerZeroIndexed + 1, mPocketCacheByDrawer[drawerZeroIndexed]);
                }
            }
            catch (Exception e)
            {
                AlriTra.Common.Log.Write(e);
            }
        }
        /// <summary>
        /// Example: pockets 11 and 12 with parent pocket 10 give one pallet for pocket 10 with
        /// children 11 and 12. The parent pocket must have an entry in the pocket cache, since
        /// First throws otherwise.
        /// </summary>
        List<PalletAndListOfChildren> InitPalletCacheForDrawer(int drawerNum, List<PocketTransactionData> pocketCacheForDrawer)
        {
            List<PalletAndListOfChildren> palletCache = new List<PalletAndListOfChildren>();

            using (AtcBoxEntities atcBoxContext = new AtcBoxEntities(mMediator.DbConnection))
            {
                foreach (var group in atcBoxContext.Pockets.Where(p => p.ParentPocket != null && p.Drawer == drawerNum).Select(p => new { ParentPocket = p.ParentPocket, PocketId = p.PocketId }))
                {
                    int palletPocketId = group.ParentPocket.PocketId;
                    PalletAndListOfChildren pallet = palletCache.FirstOrDefault(p => p.ParentPocketData.PocketId == palletPocketId);
                    if (pallet == null)
                    {
                        pallet = new PalletAndListOfChildren(pocketCacheForDrawer.First(p => p.PocketId == palletPocketId));
                        palletCache.Add(pallet);
                    }
                    pallet.ChildrenPocketIds.Add(group.PocketId);
                }
            }

            return palletCache;
        }

        void InitPartNumberCacheAll()
        {
            mPocketsByPartNumberCacheByDrawer = new Dictionary<string, List<PocketTransactionData>>[AlriTra.Common.MachineInfo.NUMBER_OF_DRAWERS];
            for (int drawerZeroIndexed = 0; drawerZeroIndexed < mPocketsByPartNumberCacheByDrawer.Length; drawerZeroIndexed++)
            {
                mPocketsByPartNumberCacheByDrawer[drawerZeroIndexed] = InitPartNumberCacheForDrawer(mPocketCacheByDrawer[drawerZeroIndexed]);
            }
        }
        /// <summary>
        /// Keys are PartNumberCached values. The lists hold the pocket-cache objects themselves, so
        /// a flag set through one cache is visible in the others.
        /// </summary>
        Dictionary<string, List<PocketTransactionData>> InitPartNumberCacheForDrawer(List<PocketTransactionData> pocketCacheForDrawer)
        {
            Dictionary<string, List<PocketTransactionData>> partNumberCache = new Dictionary<string, List<PocketTransactionData>>();
            foreach (PocketTransactionData pocket in pocketCacheForDrawer)
            {
                List<PocketTransactionData> pocketsWithSamePartNumber;
                if (!partNumberCache.TryGetValue(pocket.PartNumberCached, out pocketsWithSamePartNumber))
                {
                    pocketsWithSamePartNumber = new List<PocketTransactionData>();
                    partNumberCache.Add(pocket.PartNumberCached, pocketsWithSamePartNumber);
                }
                pocketsWithSamePartNumber.Add(pocket);
            }
            return partNumberCache;
        }
        public void OnRefreshToolList(int drawerOneIndexed)
        {
            // -1 asks for all drawers. Any other value goes through the single-drawer range check.
            if (drawerOneIndexed == -1)
            {
                InitCacheAll();
                return;
            }
            InitCacheSingleDrawer(drawerOneIndexed);
        }

        /// <summary>
        /// Swaps the PocketId of two Tool entities and saves at once, separately from the caller's
        /// final save. Failures are logged as warnings and not passed on.
        /// </summary>
        void SwapIssuedToolEntitiesDb(AtcBoxEntities atcBoxContext, BoxToolDisplay toolA, BoxToolDisplay toolB)
        {
            AlriTra.Common.Log.Write("Swapping issued tool entities {0} & {1}", toolA.ToolId, toolB.ToolId);
            try
            {
                lock (mMediator.mStatusSyncLocker)
                {
                    Tool toolOneEntity = atcBoxContext.Tools.Where(tool => tool.ToolID == toolA.ToolId).FirstOrDefault();
                    Tool toolTwoEntity = atcBoxContext.Tools.Where(tool => tool.ToolID == toolB.ToolId).FirstOrDefault();

                    int? temp = toolOneEntity.PocketId;
                    toolOneEntity.PocketId = toolTwoEntity.PocketId;
                    toolTwoEntity.PocketId = temp;

                    atcBoxContext.SaveChanges();
                }
            }
            catch (Exception e)
            {
                AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.WARNING, "Failed to swap issued tool entites {0} & {1} : {2}", toolA.ToolId, toolB.ToolId, e);
            }
        }

        /// <summary>
        /// Runs at logout once the queue is empty. It forces a return for every cached pocket in
        /// any drawer that is unconfirmed, unverified or declined for another user. Each such tool
        /// is returned, logged with the reason and flagged IncorrectPocketVerification, and its
        /// flags are reset. Per-drawer counts and a search refresh are published even when there
        /// were no ghost tools.
        /// </summary>
        void TurnInGhostTools()
        {
            List<PocketTransactionData> ghostTools = mPocketCacheByDrawer.SelectMany(cache => cache.Where(p => (!p.Confirmed || p.NotVerified || p.NotConfirmedForOtherUser))).ToList();
            AlriTra.Common.Log.Write("Checking in {0} ghost tools", ghostTools.Count);

            if (ghostTools.Count > 0)
            {
                string ghostToolLog = "\npId   conf n_ver n_conf issd empid wrong mancn\n";
                foreach (PocketTransactionData ghostTool in ghostTools)
                {
                    ghostToolLog += string.Format("{0}  {1} {2} {3} {4} {5} {6} {7}\n", ghostTool.PocketId, ghostTool.Confirmed, ghostTool.NotVerified, ghostTool.NotConfirmedForOtherUser, ghostTool.Issued, ghostTool.ToolInPocket.EmployeeId, ghostTool.Wrong, ghostTool.ManuallyConfirmed);
                }
                AlriTra.Common.Log.Write(ghostToolLog);
            }

            int[] numCheckedInPerDrawer = new int[AlriTra.Common.MachineInfo.NUMBER_OF_DRAWERS];
            if (ghostTools.Count > 0)
            {
                SessionValues sessionInfo = new SessionValues(mMediator.CurrentEmployee, mMediator.CurrentParentLocation, mMediator.CurrentChildLocation, mMediator.CurrentWorkOrder);
                List<EventLog> logs = new List<EventLog>();
                DateTime timeStamp = DateTime.UtcNow;

                lock (mMediator.mStatusSyncLocker)
                {
                    using (AtcBoxEntities atcBoxContext = new AtcBoxEntities(mMediator.DbConnection))
                    {
                        foreach (PocketTransactionData pocket in ghostTools)
                        {
                            // Counts are indexed by drawer minus one, matching the array published
                            // at the end.
                            numCheckedInPerDrawer[pocket.ToolInPocket.Drawer - 1]++;
                            IssuedTool issued = atcBoxContext.IssuedTools.FirstOrDefault(t => t.ToolID == pocket.ToolInPocket.ToolId);
                            if (issued != null)
                            {
                                atcBoxContext.IssuedTools.DeleteObject(issued);
                            }

                            logs.Add(pocket.ToolInPocket.LogEvent(LogActions.ToolReturned, sessionInfo, null, timeStamp));
                            if (pocket.NotConfirmedForOtherUser)
                            {
                                logs.Add(pocket.ToolInPocket.LogEvent(LogActions.OtherUserToolReturnDeclined, sessionInfo, null, timeStamp));
                            }
                            if (pocket.NotVerified)
                            {
                                logs.Add(pocket.ToolInPocket.LogEvent(LogActions.ToolReturnNotVerified, sessionInfo, null, timeStamp));
                            }

                            // A pocket still unconfirmed gets a ToolReturnNotVerified event, the
                            // same action used for a refused verification.
                            if (!pocket.Confirmed)
                            {
                                logs.Add(pocket.ToolInPocket.LogEvent(LogActions.ToolReturnNotVerified, sessionInfo, null, timeStamp));
                            }

                            pocket.ToolInPocket.ReturnTool();
                            // The IncorrectPocketVerification status is added once.
                            // CompleteProcessedCache clears it when the tool is later returned
                            // properly.
                            if (!pocket.ToolInPocket.Statuses.Any(st => st.Status.Id == (int)AlriTra.Common.ToolState.IncorrectPocketVerification))
                            {
                                AddBadDetectStatusToToolDb(pocket.ToolInPocket, AlriTra.Common.ToolState.IncorrectPocketVerification, atcBoxContext, timeStamp, sessionInfo);
                                logs.Add(pocket.ToolInPocket.LogEvent(LogActions.WrongTool, sessionInfo, AlriTra.Common.ToolState.IncorrectPocketVerification.ToString(), timeStamp));
                                AddBadDetectStatusAlert(pocket.ToolInPocket, AlriTra.Common.ToolState.IncorrectPocketVerification, timeStamp, sessionInfo);
                                pocket.ToolInPocket.UpdateToolStatusDisplay(atcBoxContext.Tools.First(t => t.ToolID == pocket.ToolInPocket.ToolId).ToolStatuses, mMediator.StatusTypeArray);
                            }

                            // Resetting the flags and setting Confirmed keeps these pockets from
                            // being counted again at the next logout.
                            pocket.NotVerified = false;
                            pocket.NotConfirmedForOtherUser = false;
                            pocket.Confirmed = true;
                        }

                        atcBoxContext.SaveChanges();
                    }
                }
                mMediator.BoxEventAggregator.GetEvent<ReportLogEventList>().Publish(logs);
            }

            mMediator.BoxEventAggregator.GetEvent<GhostToolCheckInSummary>().Publish(numCheckedInPerDrawer);
            mMediator.BoxEventAggregator.GetEvent<MediatorUpdateToolSearchScreen>().Publish(new object());
        }

        /// <summary>
        /// Promotes every pending status notification in the database, for all tools, to
        /// unacknowledged and sets the status Present. A single UpdateStatusNotifications event is
        /// published only if at least one row changed.
        /// </summary>
        void UpdateStatusPendingNotifications()
        {
            bool logEntryUpdated = false;

            lock (mMediator.mStatusSyncLocker)
            {
                using (AtcBoxEntities atcBoxContext = new AtcBoxEntities(mMediator.DbConnection))
                {
                    foreach (var tstatus in atcBoxContext.ToolStatuses.Where(ts => ts.Notify == (int)AlriTra.Common.ToolStatusNotificationStates.NotifyPending).ToList())
                    {
                        logEntryUpdated = true;
                        tstatus.Notify = (int)AlriTra.Common.ToolStatusNotificationStates.NotifyUnacknowledged;
                        tstatus.State = (int)AlriTra.Common.ToolStatusStates.Present;
                    }

                    atcBoxContext.SaveChanges();
                }
            }

            if (logEntryUpdated)
            {
                mMediator.BoxEventAggregator.GetEvent<ReportLogEvent>().Publish(new EventLog() { EventTime = DateTime.UtcNow, ActionId = (int)LogActions.UpdateStatusNotifications });
            }
        }
    }
}
