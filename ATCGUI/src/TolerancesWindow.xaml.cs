/*
 * Edits the box's default tool tolerance with an on-screen keypad bound to ToolToleranceValue, and
 * can reset every pocket's tolerance to default in the database. LoadAndShow must run before
 * display: it copies the mediator's default into both the edited value and the undo baseline. Back
 * publishes a changed default, writes it back to the mediator and hides the window. Closing only
 * logs. The keypad, clear, backspace, reset and undo handlers all go through the property setter,
 * which raises the change notification for the bindings.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ATCGUI.BusinessClasses;
using DranoRio;
using Common.Resources;
using AlriTra.Common;

namespace ATCGUI
{
    public partial class TolerancesWindow : INotifyPropertyChanged
    {
        private MediatorGUI mMediator;
        /// <summary>
        /// Baseline taken in LoadAndShow, used by Undo and by the change log entry.
        /// </summary>
        private int mStartingTolerance;
        private int mToolToleranceValue;

        /// <summary>
        /// Gets and sets the tool tolerance
        /// </summary>
        public int ToolToleranceValue
        {
            get { return mToolToleranceValue; }
            set
            {
                // Notifies only on a real change, so setting the same value does not re-trigger
                // bindings.
                if (value != mToolToleranceValue)
                {
                    mToolToleranceValue = value;
                    OnPropertyChanged("ToolToleranceValue");
                }
            }
        }

        public TolerancesWindow(MediatorGUI mediator)
        {
            mMediator = mediator;
            InitializeComponent();
            // The window binds to its own ToolToleranceValue, not to the mediator.
            DataContext = this;
        }

        private void GenerateToleranceLogEvent()
        {
            // Logs only a difference from the baseline. For example, a baseline of 25 with a value
            // of 30 logs "25 => 30".
            if (ToolToleranceValue != mStartingTolerance)
            {
                mMediator.CreateLogEvent(LogActions.DefaultToleranceChanged, String.Format("{0} => {1}",
                    mStartingTolerance, ToolToleranceValue));
            }
        }

        private void OnBackClicked(object sender, RoutedEventArgs e)
        {
            Log.Write("Tolerance Screen closed:  Old Default = {0}; New Default = {1}",
                mMediator.DefaultToleranceValue, ToolToleranceValue);

            // The value is compared with the mediator's current default. When they differ, the
            // change is logged and published, and only then is the mediator updated.
            if (mMediator.DefaultToleranceValue != ToolToleranceValue)
            {
                GenerateToleranceLogEvent();
                mMediator.BoxEventAggregator.GetEvent<MediatorUpdateDefaultTolerance>().Publish(ToolToleranceValue);

                mMediator.DefaultToleranceValue = ToolToleranceValue;
            }
            // Back hides rather than closes, so the menu can reopen this cached instance.
            Visibility = Visibility.Collapsed;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            GenerateToleranceLogEvent();
            base.OnClosing(e);
        }

        private void OnResetDefaultClick(object sender, RoutedEventArgs e)
        {
            // Reset, Undo, Clear and Backspace change only the displayed value; nothing is
            // published until Back.
            ToolToleranceValue = 25;
        }

        private void OnUndoChangesClick(object sender, RoutedEventArgs e)
        {
            ToolToleranceValue = mStartingTolerance;
        }

        private void OnClearClick(object sender, RoutedEventArgs e)
        {
            ToolToleranceValue = 0;
        }

        private void OnBackSpaceClick(object sender, RoutedEventArgs e)
        {
            // Integer division drops the last digit: 37 becomes 3, and 3 becomes 0.
            ToolToleranceValue /= 10;
        }

        /// <summary>
        /// Appends the digit shown on the clicked button to the tolerance value; a value above 100
        /// starts over with the entered digit.
        /// </summary>
        /// <param name="sender">Button object instance that was clicked</param>
        /// <param name="e">Arguments associated with the Click event for the button</param>
        private void OnNumPadClick(object sender, RoutedEventArgs e)
        {
            // Every button wired to this handler must have a single digit as its Content, or
            // int.Parse throws.
            int numberEntered = int.Parse(((Button)sender).Content.ToString());

            int newToleranceValue = ToolToleranceValue;
            newToleranceValue *= 10;
            newToleranceValue += numberEntered;

            // Entering 5 after 12 gives 125, which is over 100, so the value restarts as 5.
            // Entering 0 after 10 gives 100, which is kept.
            if ((newToleranceValue < 0) || (newToleranceValue > 100))
            {
                newToleranceValue = numberEntered;
            }

            ToolToleranceValue = newToleranceValue;
        }

        /// <summary>
        /// When the "Set All To Default" button is clicked, set all tolerances to default and log it
        /// </summary>
        private void OnAllToDefaultClick(object sender, RoutedEventArgs e)
        {
            // With no database connection the button does nothing.
            if (mMediator.DbConnection != null)
            {
                // Each concurrency failure passes a decremented count to the mediator: 4 on the
                // first failure, then 3, and so on. A false return rethrows the exception.
                int retryCount = 5;
                bool retry = true;
                while (retry)
                {
                    retry = false;

                    try
                    {
                        // A retry re-enters the using block, so each attempt queries through a
                        // fresh context.
                        using (var context = new AtcBoxEntities(mMediator.DbConnection))
                        {
                            // Query to find tools with non Default Tolerance Values
                            var nonDefaultTools = (from pockets in context.Pockets
                                where pockets.Tolerance != 255
                                select pockets).ToList();

                            Log.Write("All tool tolerances set to default: {0}", 255);

                            foreach (var nonDefaultTool in nonDefaultTools)
                            {
                                // Pockets already at 255 are skipped. Each other pocket is
                                // published as default with the mediator's current default value
                                // before its stored tolerance is changed.
                                mMediator.BoxEventAggregator.GetEvent<MediatorToleranceUpdated>().Publish(new UpdateTolerancePayload
                                {
                                    PocketId = nonDefaultTool.PocketId,
                                    IsDefault = true,
                                    Tolerance = mMediator.DefaultToleranceValue,
                                    Drawer = nonDefaultTool.Drawer,
                                    Type = ToleranceType.Drawer
                                });

                                var oldTolerance = nonDefaultTool.Tolerance;

                                // Must update GUI here since it doesn't refresh due to load of all pockets
                                nonDefaultTool.Tolerance = 255;

                                // use PocketId to lookup Box display object
                                var updatedTool = mMediator.ToolDisplayList.First(t => t.PocketId == nonDefaultTool.PocketId);

                                mMediator.CreateLogEvent(LogActions.ToolToleranceChanged,
                                    updatedTool,
                                    String.Format("{0} => {1}", oldTolerance, GUIStrings.Default));
                            }


                            // All pocket changes are saved in one call at the end. An
                            // OptimisticConcurrencyException here leads to the retry handling
                            // below.
                            context.SaveChanges();
                        }
                    }

                    catch (System.Data.OptimisticConcurrencyException ex)
                    {
                        retry = mMediator.HandleOptimisticConcurency(--retryCount, ex);
                        
                        if (!retry) 
                            throw;
                    }
                }
            }
        }

        /// <summary>
        /// Load the default tolerance and set the starting tolerance then display the window 
        /// </summary>
        public void LoadAndShow()
        {
            // Both values come from the mediator before Show, so Undo and the change log compare
            // against the default as it was when the window opened.
            ToolToleranceValue = mMediator.DefaultToleranceValue;
            mStartingTolerance = mMediator.DefaultToleranceValue;
            Show();
        }

        /// <summary>
        /// When the mouse is clicked anywhere in the window, notify the Logout Monitor to reset timer
        /// </summary>
        private void WindowMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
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
