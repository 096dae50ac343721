/*
 * Drives a three-step wizard that defines a tool box system: choosing a box size, which sets the
 * camera count to 4 or 6, then choosing a stack of drawers, then waiting while the middleware
 * applies the definition. ProcessState records the step, and the Back and Next handlers move
 * between steps by calling the Setup methods, which set the instructions text and the EnableNext
 * and EnableBack flags that the XAML binds to. The drawer stack lives in DrawerConfig and is
 * filled either from one of three fixed arrays or by custom add and remove buttons; Next turns it
 * into cumulative slot positions in mNewSystemDefinition. That definition is published through the
 * mediator's event aggregator. Results come back as MediatorReportCalStatus messages handled on
 * the UI thread, through a subscription made in the constructor and released in OnClosing.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ATCGUI.BusinessClasses;
using DranoRio;
using Microsoft.Practices.Composite.Presentation.Events;

using ResourceHelper = Common.Resources;
 

namespace ATCGUI
{
   

    /// <summary>
    /// Interaction logic for DefineSystemWindow.xaml
    /// </summary>
    public partial class DefineSystemWindow : Window, INotifyPropertyChanged
    {
        // process state of this window
        private DefineSystemStates mProcessState = DefineSystemStates.Idle;
        
        // Drawer display configuations 
        private static readonly int[] standard8config = { 2, 1, 1, 1, 2, 2, 2, 3 };
        /// <summary>
        /// Each standard array sums to MAX_DRAWER_POSITION_SIZE, 14 slots; when Next runs the
        /// cumulative sum, this 7-drawer one gives positions 1, 2, 3, 5, 7, 9, 13, and the 8-drawer
        /// one gives 1, 2, 3, 4, 6, 8, 10, 13.
        /// </summary>
        private static readonly int[] standard7config = { 2, 1, 1, 2, 2, 2, 4 };
        /// <summary>
        /// Six drawers that also total 14 slots, giving positions 1, 3, 5, 7, 9, 13.
        /// </summary>
        private static readonly int[] standard6config = { 2, 2, 2, 2, 2, 4 };

        // container for the user selected as-is state for configuration
        private SystemDefinition mExistingSystemDefinition;
        
        // output of the system definition process
        private SystemDefinition mNewSystemDefinition;

        // container for the drawer config rectangles 
        private readonly ObservableCollection<DrawerRectangle> DrawerConfig;

        // For custom build - true if the selection fills the slots with at least 3 drawers.
        private bool mCustomBuildIsOK = false;

        /// <summary>
        /// link to the mediator class to tap into resources 
        /// </summary>
        private ATCGUI.BusinessClasses.MediatorGUI mMediator;

        /// <summary>
        /// Old max drawer number before finishing system definition process
        /// </summary>
        private int mOldMaxDrawerNumber;
        
        /// <summary>
        /// Max drawer position index in the custom configuration size
        /// </summary>
        private const int MAX_DRAWER_POSITION_SIZE = 14;

        /// <summary>
        /// container for the status messages during configuration process
        /// </summary>
        private readonly ObservableCollection<string> mStatusMessages = new ObservableCollection<string>();

        /// <summary>
        /// The user instructions; bound into the drawer config panel
        /// </summary>
        private string mUserInstructions = null;

        /// <summary>
        /// Enable the NEXT opertation 
        /// </summary>
        private bool mEnableNext = false;

        /// <summary>
        /// Enable the BACK operation 
        /// </summary>
        private bool mEnableBack = true;

        /// <summary>
        /// Box standard 8 drawer configuration is checked 
        /// </summary>
        private bool mStandard8IsChecked = false;

        /// <summary>
        /// Box standard 7 drawer configuration is checked 
        /// </summary>
        private bool mStandard7IsChecked = false;

        /// <summary>
        /// Box standard 6 drawer configuration is checked 
        /// </summary>
        private bool mStandard6IsChecked = false;

        /// <summary>
        /// Custom drawer configuration is checked 
        /// </summary>
        private bool mCustomIsChecked = false;

        // max number of slots for custom build - starts at 14 
        private int mToolBoxSlotHeight = MAX_DRAWER_POSITION_SIZE;

        // so we can put up the confirm cancel panel during elevator moves
        bool mShowUserCancelOptions = false;

        #region Accessors

        



        /// <summary>
        /// the main constructor
        /// </summary>
        public DefineSystemWindow(SystemDefinition currentDefinition, ATCGUI.BusinessClasses.MediatorGUI mediator)
        {
            // The existing definition is only read, to preselect the box size; every choice the
            // user makes is written into the fresh definition created here.
            mMediator = mediator;
            mExistingSystemDefinition = currentDefinition;
            mNewSystemDefinition = new SystemDefinition();
            DrawerConfig = new ObservableCollection<DrawerRectangle>();
           
            // InitializeComponent must run before SetupSelectBoxSizeState, which paints the named
            // box buttons that it creates.
            InitializeComponent();
            // The window binds to its own properties, while the drawer display binds directly to
            // the DrawerConfig collection, so each add, remove or clear redraws the stack.
            DataContext = this;
            DrawerDisplay.DataContext = DrawerConfig;
            // set up what we will initially be looking at when the window is displayed.
            SetupSelectBoxSizeState();
   
            // subscribe to telemetry messages about what the middleware is doing
            mMediator.BoxEventAggregator.GetEvent<MediatorReportCalStatus>().Subscribe(OnCalStatusUpdate, ThreadOption.UIThread, true);
            // Show opens the window without blocking the caller, so constructing the window is
            // enough to display it.
            Show();
          
        }

        /// <summary>
        /// The constructor's subscription passes true to keep a strong reference, so without this
        /// Unsubscribe the aggregator would keep the window alive and keep delivering status
        /// messages to it after it closes.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // unsubscribe from telemetry messages about what the middleware is doing
            mMediator.BoxEventAggregator.GetEvent<MediatorReportCalStatus>().Unsubscribe(OnCalStatusUpdate);
            base.OnClosing(e);
        }


        // the single state that the window works in
        public DefineSystemStates ProcessState
        {
            get
            {
                return mProcessState;
            }
            set
            {
                // Raises the change only on a real transition, so setting the same step again does
                // not notify bindings.
                if (value != mProcessState)
                {
                    mProcessState = value;
                    OnPropertyChanged("ProcessState");
                }

            }
        }

        public string UserInstructions
        {
            get
            {
                return mUserInstructions;
            }
            set
            {
                // Unlike ProcessState, this and the two Enable properties notify on every set,
                // even when the value is unchanged.
                mUserInstructions = value;
                OnPropertyChanged("UserInstructions");
            }
        }

        public bool EnableNext
        {
            get
            {
                return mEnableNext;
            }
            set
            {
                mEnableNext = value;
                OnPropertyChanged("EnableNext");
            }
        }

        public bool EnableBack
        {
            get
            {
                return mEnableBack;
            }
            set
            {
                mEnableBack = value;
                OnPropertyChanged("EnableBack");
            }
        }

        public bool Standard8IsChecked
        {
            get
            {
                return mStandard8IsChecked;
            }
            set
            {
                // The inequality guard is what stops endless recursion: clearing the sibling boxes
                // re-enters their setters, which do nothing when those boxes are already false.
                if (mStandard8IsChecked != value)
                {
                    mStandard8IsChecked = value;
                    if (value)
                    {
                        // Rebuilds DrawerConfig from the fixed array; the sibling setters called
                        // with false below leave the collection alone, so this layout survives.
                        ChangeDrawerDisplay(standard8config);
                        Standard7IsChecked = false;
                        Standard6IsChecked = false;
                        CustomIsChecked = false;
                    }

                    OnPropertyChanged("Standard8IsChecked");
                    // Runs whether the box was checked or unchecked, so unchecking the only
                    // selected choice turns Next off.
                    CheckForValidDrawerConfig();
                }

            }
        }

        public bool Standard7IsChecked
        {
            get
            {
                return mStandard7IsChecked;
            }
            set
            {
                if (mStandard7IsChecked != value)
                {
                    mStandard7IsChecked = value;
                    if (value)
                    {
                        ChangeDrawerDisplay(standard7config);
                        Standard8IsChecked = false;
                        Standard6IsChecked = false;
                        CustomIsChecked = false;
                    }

                    OnPropertyChanged("Standard7IsChecked");
                    CheckForValidDrawerConfig();
                }

            }
        }

        public bool Standard6IsChecked
        {
            get
            {
                return mStandard6IsChecked;
            }
            set
            {
                if (mStandard6IsChecked != value)
                {
                    mStandard6IsChecked = value;
                    if (value)
                    {
                        ChangeDrawerDisplay(standard6config);
                        Standard8IsChecked = false;
                        Standard7IsChecked = false;
                        CustomIsChecked = false;
                    }

                    OnPropertyChanged("Standard6IsChecked");
                    CheckForValidDrawerConfig();
                }

            }
        }

        public bool CustomIsChecked
        {
            get
            {
                return mCustomIsChecked;
            }
            set
            {
                if (mCustomIsChecked != value)
                {
                    mCustomIsChecked = value;
                    // Custom starts from an empty stack: the drawers of any previous standard
                    // choice are discarded, and the build stays incomplete until
                    // ValidateCustomDrawerSelections finds it full.
                    if (value)
                    {
                        Standard8IsChecked = false;
                        Standard7IsChecked = false;
                        Standard6IsChecked = false;
                        DrawerConfig.Clear(); // zero it all out. 
                        mCustomBuildIsOK = false;

                        // Re-enables the 8, 6, 4 and 2 inch add buttons for the fresh, empty
                        // stack.
                        Custom8Inch.IsEnabled = true;
                        Custom6Inch.IsEnabled = true;
                        Custom4Inch.IsEnabled = true;
                        Custom2Inch.IsEnabled = true;
                    }

                    OnPropertyChanged("CustomIsChecked");
                    CheckForValidDrawerConfig();
                }

            }
        }

        /// <summary>
        /// Holds the newest message first, because OnCalStatusUpdate inserts at index 0;
        /// SetupShowProgressState clears it each time the wait step starts.
        /// </summary>
        public ObservableCollection<string> StatusMessages
        {
            get
            {
                return mStatusMessages;
            }
        }

        /// <summary>
        /// Controls the confirm-cancel panel; OnCloseClick sets it while both navigation buttons
        /// are off, and either answer or a success message clears it.
        /// </summary>
        public bool ShowUserCancelOptions
        {
            get
            {
                return mShowUserCancelOptions;
            }
            set
            {
                if (value != mShowUserCancelOptions)
                {
                    mShowUserCancelOptions = value;
                    OnPropertyChanged("ShowUserCancelOptions");
                }
            }
        }

        /// <summary>
        /// Editable box height - max custom build will click a limit on this
        /// </summary>
        public int ToolBoxSlotHeight
        {
            get
            {
                return mToolBoxSlotHeight;
            }
            set
            {
                // There is no range check here; the More and Less handlers keep the value within 3
                // to 14 and revalidate the custom stack after each change.
                mToolBoxSlotHeight = value;
                OnPropertyChanged("ToolBoxSlotHeight");
            }
        }

        #endregion


        #region WindowClickHandlers



        /// <summary>
        /// Back moves one step toward the start, and from the first step it closes the window.
        /// </summary>
        private void OnBackClick(object sender, RoutedEventArgs e)
        {
            switch (mProcessState)
            {
                case DefineSystemStates.SelectBoxSize:
                    Close();
                    break;
                case DefineSystemStates.SelectDrawerConfiguration:
                    SetupSelectBoxSizeState();
                    break;
                case DefineSystemStates.WaitForProcess:
                    SetupSelectDrawerConfigState();
                    break;
                default:
                    MessageBox.Show(ResourceHelper.GUIStrings.NotSupported);
                    break;
            }
        }

        /// <summary>
        /// Next moves one step forward; in the wait step it is enabled only after the middleware
        /// reports success or error, and it then closes the window.
        /// </summary>
        private void OnNextClick(object sender, RoutedEventArgs e)
        {
            switch (mProcessState)
            {
                case DefineSystemStates.SelectBoxSize:
                    SetupSelectDrawerConfigState();
                    break;
                case DefineSystemStates.SelectDrawerConfiguration:
                    // A custom box shorter than the full 14 slots is allowed, but it is logged as
                    // a warning.
                    if (ToolBoxSlotHeight != MAX_DRAWER_POSITION_SIZE && CustomIsChecked)
                    {
                        AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.warn,
                            "User is proceeding with non-standard drawer slot configuration of {0} slots", ToolBoxSlotHeight);
                    }
                    MenuButton.IsChecked = false;
                    // When there is no box object, mOldMaxDrawerNumber keeps its earlier value,
                    // which is 0 on first use, so no drawer removals are logged on success.
                    if (mMediator.Box != null)
                        mOldMaxDrawerNumber = mMediator.Box.NumDrawers;
                    mNewSystemDefinition.nDrawers = DrawerConfig.Count();
                    mNewSystemDefinition.DrawerPositionArray = new int[(DrawerConfig.Count())];
                    // Starting at -1 makes each entry the zero-based index of the last slot its
                    // drawer covers: heights 2, 1, 1 give positions 1, 2, 3, and a stack filling
                    // 14 slots always ends at 13.
                    int temp_heightcount = -1;
                    for (int i = 0; i < mNewSystemDefinition.nDrawers; i++)
                    {
                        mNewSystemDefinition.DrawerPositionArray[i] = temp_heightcount + DrawerConfig[i].HeightRatio;
                        temp_heightcount = temp_heightcount + DrawerConfig[i].HeightRatio;
                    }
                    // This call publishes the definition, so the positions must be complete before
                    // it runs.
                    SetupShowProgressState();
                    break;
                case DefineSystemStates.WaitForProcess:
                    Close();
                    break;
                default:
                    MessageBox.Show(ResourceHelper.GUIStrings.NotSupported);
                    break;
            }
        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            // Both buttons are off only in the wait step before the middleware answers, so closing
            // at that point asks for confirmation instead of closing during a move.
            if ((EnableBack == false) && (EnableNext == false))
            {
                // if we are waiting for an elevator move to finish
                ShowUserCancelOptions = true;
            }
            else
            {
                Close();
            }

        }

        private void OnUserYesCancel(object sender, RoutedEventArgs e)
        {
            ShowUserCancelOptions = false;
            // Only asks the middleware to cancel, using an empty object as the payload; the window
            // stays open in the wait step.
            mMediator.BoxEventAggregator.GetEvent<MediatorCancelConfiguration>().Publish(new Object());
        }

        private void OnUserNoCancel(object sender, RoutedEventArgs e)
        {
            ShowUserCancelOptions = false;
        }


        private void OnBoxSelectClick(object sender, RoutedEventArgs e)
        {
            // Both box buttons share this handler and are told apart by their XAML Name.
            string theButtonName = (sender as Button).Name;

            switch (theButtonName)
            {
                case "Box36InchButton":
                    Select36InchBox();
                    break;
                case "Box54InchButton":
                    Select54InchBox();
                    break;
                default:
                    {
                        MessageBox.Show(ResourceHelper.GUIStrings.NotSupported);
                        // An unrecognised button clears the selection, so Next is disabled rather
                        // than left on a stale choice.
                        SelectNoBox();
                        break;
                    }
            }
        }
        #endregion

        private void OnCustomActionClick(object sender, RoutedEventArgs e)
        {
            string theButtonName = (sender as Button).Name;

            switch (theButtonName)
            {
                case "Custom2Inch":
                    // Each new drawer gets the current count as its stack index, so indexes run 0
                    // to n-1 in collection order; Remove only takes off the last drawer, which
                    // keeps that order intact.
                    DrawerConfig.Add(new DrawerRectangle(DrawerConfig.Count, (int)AlriTra.Common.DrawerHeightPositions.TwoInchDrawerPosition));
                    break;
                case "Custom4Inch":
                    DrawerConfig.Add(new DrawerRectangle(DrawerConfig.Count, (int)AlriTra.Common.DrawerHeightPositions.FourInchDrawerPosition));
                    break;
                case "Custom6Inch":
                    DrawerConfig.Add(new DrawerRectangle(DrawerConfig.Count, (int)AlriTra.Common.DrawerHeightPositions.SixInchDrawerPosition));
                    break;
                case "Custom8Inch":
                    DrawerConfig.Add(new DrawerRectangle(DrawerConfig.Count, (int)AlriTra.Common.DrawerHeightPositions.EightInchDrawerPosition));
                    break;
                case "Custom10Inch":
                    DrawerConfig.Add(new DrawerRectangle(DrawerConfig.Count, (int)AlriTra.Common.DrawerHeightPositions.TenInchDrawerPosition));
                    break;
                case "Custom12Inch":
                    DrawerConfig.Add(new DrawerRectangle(DrawerConfig.Count, (int)AlriTra.Common.DrawerHeightPositions.TwelfeInchDrawerPosition));
                    break;
                case "CustomRemove":
                    if (DrawerConfig.Count > 0)
                        DrawerConfig.RemoveAt(DrawerConfig.Count - 1);
                    break;
                default:
                    {
                        MessageBox.Show(ResourceHelper.GUIStrings.NotSupported);
                        break;
                    }
            }

            //Next must be prodced by valid stack, and last must be remove
            ValidateCustomDrawerSelections();
        }

        private void ValidateCustomDrawerSelections()
        {
            // The build counts as complete only when the summed heights equal ToolBoxSlotHeight
            // exactly and there are at least three drawers; with a 14-slot box, heights 4, 4, 6
            // pass, while 4, 10 fills the box but fails on the drawer count.
            var constructedHeight = DrawerConfig.Sum(x => x.HeightRatio);
            var constructedStacks = DrawerConfig.Count;

            // Check the current definition and disable things that would lead to an over build.
            if ((constructedHeight == ToolBoxSlotHeight) && (constructedStacks >= 3))
            {
                mCustomBuildIsOK = true;
            }
            else
            {
                mCustomBuildIsOK = false;
            }
            // Runs before the buttons are updated, so Next reflects the new stack even when no
            // button changes state.
            CheckForValidDrawerConfig();


            // Each add button stays enabled only while its height still fits in the remaining
            // slots, so the buttons cannot build past the box; at 0 available height every add
            // button is off until Remove or a taller box frees space.
            var availableHeight = ToolBoxSlotHeight - constructedHeight;

            Custom12Inch.IsEnabled = availableHeight >= (int)AlriTra.Common.DrawerHeightPositions.TwelfeInchDrawerPosition && constructedStacks <= MAX_DRAWER_POSITION_SIZE;
            Custom10Inch.IsEnabled = availableHeight >= (int)AlriTra.Common.DrawerHeightPositions.TenInchDrawerPosition && constructedStacks <= MAX_DRAWER_POSITION_SIZE;
            Custom8Inch.IsEnabled = availableHeight >= (int)AlriTra.Common.DrawerHeightPositions.EightInchDrawerPosition && constructedStacks <= MAX_DRAWER_POSITION_SIZE;
            Custom6Inch.IsEnabled = availableHeight >= (int)AlriTra.Common.DrawerHeightPositions.SixInchDrawerPosition && constructedStacks <= MAX_DRAWER_POSITION_SIZE;
            Custom4Inch.IsEnabled = availableHeight >= (int)AlriTra.Common.DrawerHeightPositions.FourInchDrawerPosition && constructedStacks <= MAX_DRAWER_POSITION_SIZE;
            Custom2Inch.IsEnabled = availableHeight >= (int)AlriTra.Common.DrawerHeightPositions.TwoInchDrawerPosition && constructedStacks <= MAX_DRAWER_POSITION_SIZE;
        }

        /// This is the innvoke method for the aggregator event.
        /// post actions for state determination in middleware
        private void OnCalStatusUpdate(AlriTra.Common.CalMessage message)
        {
            // Only messages that arrive in the wait step are handled, and each one, whatever its
            // type, is added to the top of StatusMessages; messages at other times are dropped.
            if (ProcessState == DefineSystemStates.WaitForProcess)
            {
                // On error, Next is enabled so the user can close, and the rest of the system is
                // told through SYSINIT_NO that configuration is still required.
                if (message.Type == AlriTra.Common.CalMessageType.ErrorMessage)
                {
                    EnableNext = true;
                    UserInstructions = ResourceHelper.GUIStrings.ProcessError;
                    AlriTra.Common.Log.Write("Define system process got error message from middleware {0}", message.Message);
                    mMediator.CreateLogEvent(LogActions.DefineSystemWindowProcessError);
                    mMediator.BoxEventAggregator.GetEvent<MediatorReportSystemInitializationStatus>().Publish(new MsgResponse { Description = ResourceHelper.GUIStrings.ConfigurationRequired, Value = AlriTra.Common.ReturnValue.SYSINIT_NO });
                }

                if (message.Type == AlriTra.Common.CalMessageType.SuccessMessage)
                {
                    // log the drawers that are no longer part of the new definition
                    for (int delRoll = mNewSystemDefinition.nDrawers + 1; delRoll <= mOldMaxDrawerNumber; delRoll++)
                    {
                        mMediator.CreateLogEvent(LogActions.DefineSystemCompleteDeleteDrawer, delRoll);
                    }

                    // enable user to close window
                    ShowUserCancelOptions = false;
                    // Next now closes the window, since this is the wait step.
                    EnableNext = true;
                    UserInstructions = ResourceHelper.GUIStrings.ConfigComplete;
                    mMediator.CreateLogEvent(LogActions.SystemConfigurationCompleted);
                    AlriTra.Common.Log.Write("Define system process got finished message from middleware {0}", message.Message);
                }



                // add the message to the list
                StatusMessages.Insert(0, message.Message);
            }

        }

        private void OnMoreSlotButtonClick(object sender, RoutedEventArgs e)
        {

            // Caps the box at MAX_DRAWER_POSITION_SIZE, 14 slots.
            if (mToolBoxSlotHeight >= MAX_DRAWER_POSITION_SIZE)
            {
                return;
            }
            else
            {
                ToolBoxSlotHeight++;
                ValidateCustomDrawerSelections();
            }

        }

        private void OnLessSlotButtonClick(object sender, RoutedEventArgs e)
        {

            // Sets a floor of 3 slots; together with the cap, this keeps ToolBoxSlotHeight within
            // 3 to 14.
            if (mToolBoxSlotHeight <= 3)
            {
                return;
            }
            else
            {
                ToolBoxSlotHeight--;
                // The target height has changed, so revalidation may disable add buttons or mark a
                // previously full stack incomplete.
                ValidateCustomDrawerSelections();
            }


        }

        #region StateControlFunctions

        /// <summary>
        /// This is the entry step: it preselects the box matching the existing definition's camera
        /// count, the 36-inch box for 4 and the 54-inch box for 6; any other count leaves no box
        /// selected and Next off.
        /// </summary>
        private void SetupSelectBoxSizeState()
        {
            ProcessState = DefineSystemStates.SelectBoxSize;
            UserInstructions = ResourceHelper.GUIStrings.SelectBoxSize;
            EnableBack = true;
            // Clearing first resets both button colours and sets nCameras to -1 before any
            // preselection.
            SelectNoBox();

            if (mExistingSystemDefinition.nCameras == 4)
            {
                Select36InchBox();
            }
            else if (mExistingSystemDefinition.nCameras == 6)
            {
                Select54InchBox();
            }

        }

        private void Select36InchBox()
        {
            Box54InchButton.Background = new SolidColorBrush(Colors.Transparent);
            Box36InchButton.Background = new SolidColorBrush(Colors.Green);
            // The chosen box is stored only as a camera count on the new definition, and
            // SetupShowProgressState sends it as cameraCount.
            mNewSystemDefinition.nCameras = 4;
            EnableNext = true;
        }

        private void Select54InchBox()
        {
            Box54InchButton.Background = new SolidColorBrush(Colors.Green);
            Box36InchButton.Background = new SolidColorBrush(Colors.Transparent);
            mNewSystemDefinition.nCameras = 6;
            EnableNext = true;
        }

        private void SelectNoBox()
        {
            Box54InchButton.Background = new SolidColorBrush(Colors.Transparent);
            Box36InchButton.Background = new SolidColorBrush(Colors.Transparent);
            // -1 marks that no box is chosen; Next is disabled along with it, so that value cannot
            // be sent.
            mNewSystemDefinition.nCameras = -1;
            EnableNext = false;
        }

        private void SetupSelectDrawerConfigState()
        {
            ProcessState = DefineSystemStates.SelectDrawerConfiguration;
            UserInstructions = ResourceHelper.GUIStrings.SelectDrawerConfiguration;
            // Next starts off on entry and comes back on through CheckForValidDrawerConfig when a
            // drawer choice setter runs.
            EnableNext = false;
            EnableBack = true;
        }

        private void CheckForValidDrawerConfig()
        {
            // A checked standard box is always enough; a custom stack also needs mCustomBuildIsOK,
            // which ValidateCustomDrawerSelections sets.
            EnableNext =
                (mCustomBuildIsOK && CustomIsChecked) ||
                (Standard8IsChecked) ||
                (Standard7IsChecked) ||
                (Standard6IsChecked);
        }

        /// <summary>
        /// Lays out a fixed array as drawers indexed in order, and skips any entry that would push
        /// the running height past 14 slots, showing an error message for it.
        /// </summary>
        private void ChangeDrawerDisplay(int[] sizeArray)
        {
            // clear the collection
            DrawerConfig.Clear();

            int heightCounter = 0;
            int stackCounter = 0;
            for (int i = 0; i < sizeArray.Length; i++)
            {
                if (heightCounter + sizeArray[i] <= MAX_DRAWER_POSITION_SIZE)
                {
                    DrawerConfig.Add(new DrawerRectangle(stackCounter, sizeArray[i]));
                    heightCounter = heightCounter + sizeArray[i];
                    stackCounter++;
                }
                else
                {
                    EnableNext = false;
                    MessageBox.Show(ResourceHelper.GUIStrings.ConfigBadDrawerArray);
                }
            }

        }

        private void SetupShowProgressState()
        {
            ProcessState = DefineSystemStates.WaitForProcess;
            StatusMessages.Clear();
            UserInstructions = ResourceHelper.GUIStrings.WaitForConfigProcess;
            EnableNext = false;
            EnableBack = false;

            // post the configuration 
            var config = new AlriTra.Common.CameraSystemConfig();
            config.cameraCount = mNewSystemDefinition.nCameras;
            config.drawerCount = mNewSystemDefinition.nDrawers;
            // Positions are narrowed to bytes; with at most 14 slots, the largest position is 13,
            // which fits.
            config.drawerPositions = new Byte[config.drawerCount];
            for (int i = 0; i < config.drawerCount; i++)
            {
                config.drawerPositions[i] = (Byte)mNewSystemDefinition.DrawerPositionArray[i];
            }

           
            // Publishing hands the definition to the middleware, and its replies arrive in
            // OnCalStatusUpdate as MediatorReportCalStatus messages.
            mMediator.BoxEventAggregator.GetEvent<MediatorStartConfiguration>().Publish(config);
            mMediator.CreateLogEvent(LogActions.SystemConfigurationStarted);

        }

        #endregion

        #region INotifyPropertyChange

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a listener is attached, such as the XAML bindings set
        /// up through DataContext.
        /// </summary>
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
