/*
 * Collects per-camera ROI and tag reports for each drawer. Once every camera has reported for a
 * drawer, it runs the signature analyzer on the combined data and passes the resulting pocket
 * states to the mediator. Construction blocks until the database opens, builds one ROI queue and
 * one tag queue per drawer and camera slot, and loads tool data. The data-event subscriptions are
 * added only when that load succeeds, and a later reinitialize request retries it. While the
 * mediator is in training mode, reports are dropped in whole-camera sets, counted separately for
 * ROI and tag data, and tolerance and drawer-trained events update the in-memory tool lists that
 * later analyses use.
 */
using AlriTra.Common;
using global::Common.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

namespace AlriTra {
    class ToolDetector: IColleague {
        private readonly IMediator mMediator;
        /// <summary>
        /// One tool list per drawer, indexed by drawer number minus one. A null entry is skipped by
        /// tolerance updates and reported as a not-trained error during analysis.
        /// </summary>
        private List<ToolPocket>[] mTools = new List<ToolPocket>[14];
        private readonly List<AlriTra.Common.Error> mErrors = new List<AlriTra.Common.Error>();
        /// <summary>
        /// Indexed [drawer - 1, camera], 14 by 6. Reports are dequeued in arrival order, so extra
        /// reports from one camera are matched with later sets rather than discarded.
        /// </summary>
        private readonly Queue<List<CameraROIData>>[,] mDrawerRegionsQueue;
        private readonly Queue<List<CameraTagData>>[,] mDrawerTagsQueue;
        private readonly IATCDAL mStockDal;
        /// <summary>
        /// ROI reports still to drop to complete the current set of NumCameras; mTrainingTagCount
        /// does the same for tag reports.
        /// </summary>
        private int mTrainingCount = 0;
        private int mTrainingTagCount = 0;
        /// <summary>
        /// Set only by a successful FinishInitialize, which keeps the data handlers from being
        /// subscribed twice.
        /// </summary>
        private bool mInitialized = false;
        private ToolSignatureAnalyzer mSignatureAnalyzer;

        /// <summary>
        /// Initialization runs synchronously. The constructor throws if WaitForSqlDb gives up,
        /// while a failure inside FinishInitialize is reported through ToolDetectorReady(false).
        /// The reinitialize handler is attached first, so a failed load can be retried later.
        /// </summary>
        public ToolDetector(IMediator mediator) {
            Log.Write("Initializing tool detector");
            mMediator = mediator;
            mediator.MediatorReinitializeSystemRequest += OnMediatorReinitializeSystemRequest;            
            mStockDal = SimpleDALFactory.GetDataAdapterLibrary();
            WaitForSqlDb();
            Log.Write("Tool detector not waiting any more");
            bool[] presentSigTrained = mediator.PresentSignaturesTrained;
            bool[] absentSigTrained = mediator.AbsentSignaturesTrained;
            bool[] camerasTrained = mediator.CamerasTrained;
            var sb = new StringBuilder("Drawer (1 indexed) - Cameras Trained / Absent Sig Trained / Present Sig Trained");
            for (int drawer = 0; drawer < 14; drawer++) {
                sb.Append(string.Format("\n  {0} - {1} / {2} / {3}", drawer + 1, camerasTrained[drawer], absentSigTrained[drawer], presentSigTrained[drawer]));
            }
            Log.Write(sb.ToString());
            mDrawerRegionsQueue = new Queue<List<CameraROIData>>[14, 6];
            mDrawerTagsQueue = new Queue<List<CameraTagData>>[14, 6];
            for (int drawer = 0; drawer < 14; drawer++) {
                for (int camera = 0; camera < 6; camera++) {
                    mDrawerRegionsQueue[drawer, camera] = new Queue<List<CameraROIData>>();
                    mDrawerTagsQueue[drawer, camera] = new Queue<List<CameraTagData>>();
                }
            }
            var success = FinishInitialize();
            mediator.ToolDetectorReady(success);
        }

        /// <summary>
        /// Retries the parameterless OpenConnection every 2 seconds; the post-increment allows 60
        /// sleeps, about 120 seconds, before it stops. It then opens the named connection once and
        /// throws if that fails, which aborts the constructor and becomes a false result inside
        /// FinishInitialize.
        /// </summary>
        private void WaitForSqlDb() {
            int count = 0;
            while (!mStockDal.OpenConnection() && count++ < 60) {
                Thread.Sleep(2000);
            }
            if (!mStockDal.OpenConnection("ToolDetector")) {
                throw new Exception("Tool Detector could not open a connection to the database.");
            }
        }

        private bool FinishInitialize() {
            // Locking this serialises initialization with the ROI and tag handlers, which lock the
            // same object.
            lock (this) {
                if (mInitialized) {
                    return true;
                }
                try {
                    // Called again here so that a retry from the reinitialize request also waits
                    // for, and requires, an open connection.
                    WaitForSqlDb();
                    mSignatureAnalyzer = new ToolSignatureAnalyzer(mStockDal);
                    // Replaces the whole 14-entry array created at construction.
                    mTools = mStockDal.GetToolsForBox();
                    // Subscriptions come after both loads, so if either load throws, no data
                    // handler is attached and mInitialized stays false.
                    mMediator.MediatorROIDataReported += OnMediatorRoiDataReported;
                    mMediator.MediatorTagDataReported += OnMediatorTagDataReported;
                    mMediator.MediatorDrawerTrained += OnMediatorDrawerTrained;
                    mMediator.MediatorUpdateToleranceRequest += OnMediatorUpdateToleranceRequest;
                    mMediator.MediatorUpdateDefaultTolerance += OnUpdateDefaultTolerance;
                    mInitialized = true;
                    Log.Write("Tool Detector successfully initialized.");
                    return true;
                }
                catch (Exception ex) {
                    Log.Write(Log.Type.CONSOLE_ONLY, "Tool Detector was unable to initialize tool signature data structures. {0}", ex);
                }
                return false;
            }
        }
        
        /// <summary>
        /// Retries initialization only when the earlier attempt failed; in either case the mediator
        /// gets a readiness answer.
        /// </summary>
        private void OnMediatorReinitializeSystemRequest(object sender, EventArgs e) {
            if (!mInitialized) {
                Log.Write("Re-initializing tool detector");
                var success = FinishInitialize();
                mMediator.ToolDetectorReady(success);
            } else {
                mMediator.ToolDetectorReady(true);
            }
        }

        /// <summary>
        /// drawer is 1-based. A null drawer list or no matching pocket changes nothing. The value
        /// is set on the ToolPocket held in mTools, so the next ProcessDrawer for that drawer uses
        /// it; type appears only in the log.
        /// </summary>
        private void OnMediatorUpdateToleranceRequest(int pocketId, int drawer, int value, bool isDefault, ToleranceType type) {
            var tool = mTools[drawer - 1]?.Where(t => t.pocketId == pocketId).FirstOrDefault();
            if (tool != null) {
                Log.Write(Log.Type.FILE, "Tool Detector updating {0} tolerance for {1} to a value of {2} default {3}", type.ToString(), tool.ToString(), value, isDefault);
                tool.IsDefaultTolerance = isDefault;
                tool.tolerance = value;
            }
        }

        /// <summary>
        /// Only pockets still flagged IsDefaultTolerance follow the new default; pockets given
        /// their own value keep it.
        /// </summary>
        private void OnUpdateDefaultTolerance(int newValue) {
            foreach (var drawerData in mTools.Where(t => t != null)) {
                foreach (var tool in drawerData.Where(t => t.IsDefaultTolerance)) {
                    tool.tolerance = newValue;
                }

            }
        }

        /// <summary>
        /// Replaces only that drawer's list; if the load throws, the previous list stays in use.
        /// </summary>
        private void OnMediatorDrawerTrained(int drawer) {
            try {
                mTools[drawer - 1] = mStockDal.GetToolsForDrawer(drawer);
            }
            catch (Exception ex) {
                Log.Write(Log.Type.CONSOLE_ONLY, "Tool Detector was unable to load new tool signature data structures for drawer{0}. {1}", drawer, ex);
            }
        }

        /// <summary>
        /// camera is a 0-based index into the queue's second dimension and drawer is 1-based, so
        /// valid calls use cameras 0 to 5 and drawers 1 to 14.
        /// </summary>
        private void OnMediatorRoiDataReported(int camera, int drawer, List<CameraROIData> regions) {
            lock (this) {
                // If this process is in training mode, just ignore all
                // new ROI regions.  The system is acquiring new ROI
                // data that will be stored into the database and then
                // used to update the tool signature data structures.
                if (mMediator.TrainingMode) {
                    // Example with NumCameras 6: the first training report sets the count to 5,
                    // the next five lower it to 0, and the seventh starts a new set at 5.
                    if (mTrainingCount == 0) {
                        mTrainingCount = mMediator.NumCameras - 1;
                    } else {
                        mTrainingCount--;
                    }
                    Log.Write("Tool Detector not processing Camera{0} signature data due to the system being in training mode.", camera);
                    return;
                } else if (mTrainingCount != 0) {
                    // This handles the situation where the system was transitioning from training mode
                    // to normal mode.  At the transition point, we want to wait for all
                    // cameras to report new data before resuming processing of the data.
                    // This ensures a complete set of new signature data.
                    mTrainingCount--;
                    // Example: if training ends with the count at 3, the next three reports are
                    // dropped here before queuing resumes.
                    Log.Write("Tool Detector not processing Camera{0} signature data due to the system having been in training mode and still needing this camera to complete a set of data.", camera);
                    return;
                }
                // The queue index uses drawer - 1, as do the trained flags and mTools below.
                mDrawerRegionsQueue[drawer - 1, camera].Enqueue(regions);
                Log.Write("Camera{0} reported data to tool detector for drawer {1} queue position {2}.", camera, drawer, mDrawerRegionsQueue[drawer - 1, camera].Count());
                    
                // Determine if each camera has reported its ROI data.
                bool allCamerasReported = true;
                // drawerIndex runs over camera slots 0 to NumCameras - 1. The set is complete when
                // each of those queues holds at least one report.
                for (int drawerIndex = 0; drawerIndex < mMediator.NumCameras; drawerIndex++) {
                    allCamerasReported &= (mDrawerRegionsQueue[drawer - 1, drawerIndex].Count > 0);
                }

                // If all cameras have reported updated ROI data, combine it
                // and let the SignatureAnalyzer process the drawer.
                if (allCamerasReported) {
                    List<CameraROIData> allRegions = new List<CameraROIData>();
                    List<CameraTagData> allTags = new List<CameraTagData>();
                    // Takes exactly one ROI report per camera. Tag data is optional: a camera's
                    // oldest queued tag list is used if one has arrived, otherwise that camera
                    // adds no tags to this set.
                    for (int drawerCount = 0; drawerCount < mMediator.NumCameras; drawerCount++) {
                        var dequeuedROIData = mDrawerRegionsQueue[drawer - 1, drawerCount].Dequeue();
                        if (dequeuedROIData != null) {
                            allRegions.AddRange(dequeuedROIData);
                        }
                        //check for Tag data
                        if (mDrawerTagsQueue[drawer - 1, drawerCount].Count > 0) {
                            //add Tag data
                            var dequeuedTagData = mDrawerTagsQueue[drawer - 1, drawerCount].Dequeue();
                            if (dequeuedTagData != null) {
                                allTags.AddRange(dequeuedTagData);
                            }
                        }
                    }
                    // Analysis needs all three trained flags for the drawer; if any is false, an
                    // empty state dictionary is reported instead.
                    if (allRegions.Count >= 0 && mMediator.CamerasTrained[drawer - 1] && mMediator.AbsentSignaturesTrained[drawer - 1] && mMediator.PresentSignaturesTrained[drawer - 1]) {
                        bool analyzerCaughtException = false;
                        // analyzerLogged stops LogInfo from being written twice when
                        // ReportDrawerToolDetectionStates throws after the analyzer output was
                        // already logged.
                        bool analyzerLogged = false;
                        var tools = mTools[drawer - 1];
                        if (tools != null) {
                            Log.Write("\nBeginning tool detection for drawer {0}.", drawer);
                            try {
                                // Passes the drawer's current ToolPocket objects, so tolerance
                                // changes made by the handlers above apply to this run.
                                var states = mSignatureAnalyzer.ProcessDrawer(tools, allRegions, allTags, mMediator.NumCameras);
                                Log.Write(mSignatureAnalyzer.LogInfo);
                                analyzerLogged = true;
                                mMediator.ReportDrawerToolDetectionStates(drawer, states);
                            }
                            catch (Exception ex) {
                                if (!analyzerLogged) {
                                    Log.Write(mSignatureAnalyzer.LogInfo);
                                }
                                analyzerCaughtException = true;
                                Log.Write(Log.Type.CONSOLE_ONLY, ex);
                            }
                            // A system error is raised either for a thrown exception or for
                            // HadError set by the analyzer without throwing.
                            if (analyzerCaughtException || mSignatureAnalyzer.HadError) {
                                mMediator.ReportSystemError(ReturnValue.TOOL_DETECTOR_EXCEPTION, GUIStrings.ToolDetectorException);
                            }
                        } else {
                            // All trained flags are set but no tool list is loaded for the drawer;
                            // this is reported as an initialization failure rather than an empty
                            // result.
                            var errmsg = string.Format(GUIStrings.DrawerNotTrained);
                            Log.Write(Log.Type.CONSOLE_ONLY, errmsg);
                            mMediator.ReportSystemError(ReturnValue.SYSTEM_INITIALIZE_FAILURE, errmsg);
                        }
                    }
                    else {
                        Log.Write("Drawer {0} not trained, reporting empty tool status summary", drawer);
                        mMediator.ReportDrawerToolDetectionStates(drawer, new Dictionary<int, PocketDetectionData>());
                    }
                }
            }
        }
        /// <summary>
        /// Tags are only queued here; the ROI handler consumes them when a drawer's ROI set
        /// completes. Locking the same object keeps the two handlers from touching the queues at
        /// once.
        /// </summary>
        private void OnMediatorTagDataReported(int camera, int drawer, List<CameraTagData> tags) {
            lock (this) {
                // If this process is in training mode, just ignore all
                // new Tag regions.  The system is acquiring new ROI
                // data that will be stored into the database and then
                // used to update the tool signature data structures.
                if (mMediator.TrainingMode) {
                    if (mTrainingTagCount == 0) {
                        mTrainingTagCount = mMediator.NumCameras - 1;
                        Log.Write("Starting a new set of tag data while in training mode.");
                    } else {
                        mTrainingTagCount--;
                        Log.Write("Skipping tag data while in training mode. {0} cameras left to report.", mTrainingTagCount);
                    }
                    Log.Write("Tool Detector not processing Camera{0} tag data due to the system being in training mode.", camera);
                    return;
                } else if (mTrainingTagCount != 0) {
                    // This handles the situation where the system was transitioning from training mode
                    // to normal mode.  At the transition point, we want to wait for all
                    // cameras to report new data before resuming processing of the data.
                    // This ensures a complete set of new tag data.
                    mTrainingTagCount--;
                    Log.Write("Tool Detector not processing Camera{0} tag data due to the system having been in training mode and still needing this camera to complete a set of data.", camera);
                    return;
                }
                // Tag lists for a drawer build up until the next complete ROI set takes at most
                // one per camera.
                mDrawerTagsQueue[drawer - 1, camera].Enqueue(tags);
                Log.Write("Camera{0} reported tag data to tool detector for drawer {1} queue position {2}.", camera, drawer, mDrawerTagsQueue[drawer - 1, camera].Count());
            }
        }

        /// <summary>
        /// Only logs; all setup happens in the constructor and FinishInitialize.
        /// </summary>
        public void Start() {
            Log.Write("Tool Detector Start complete.");
        }
    }
}
