/*
 * Runs a two-step lock test window and lets the user tune the lock and unlock settle delays. Step
 * 1 follows the key switch through calibration status messages. Step 2 sends lock or unlock
 * commands through the mediator and records each command's success from the lock test status
 * replies. Delay edits stay local until the next command pushes them to the box, and they are
 * stored as parameters only on save. Exiting is gated: unsaved delays, or a box not confirmed
 * locked, raise a warning popup whose buttons resolve it and then retry the exit path.
 */
using ATCGUI.BusinessClasses;
using DranoRio;
using AlriTra.Common;
using System;
using System.ComponentModel;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace ATCGUI
{
	/// <summary>
	/// Interaction logic for LockTestDraw.xaml
	/// </summary>
	public partial class LockTestDraw : Window, INotifyPropertyChanged
	{
		private MediatorGUI mMediator;
		/// <summary>
		/// Fires once a second while AudioEnabled is true, replaying the lock or unlock key sound
		/// for the current switch state.
		/// </summary>
		private System.Timers.Timer mAudioTimer;
		/// <summary>
		/// Last loaded or saved delay values, restored by undo and updated only by a successful
		/// save.
		/// </summary>
		private int mSavedUnlockDelay;
		private int mSavedLockDelay;
		/// <summary>
		/// True when the delays changed since they were last published to the box; the next lock or
		/// unlock command publishes them first.
		/// </summary>
		private bool mUnsentChanges;
		/// <summary>
		/// Set when the user chose to lock the box and then close; the next lock test status reply
		/// finishes or aborts that close.
		/// </summary>
		private bool mCloseAtLock;

		/// <summary>
		/// Each increase or decrease step changes a delay by this many, clamped to
		/// MIN_DELAY_VALUE..MAX_DELAY_VALUE (100..32767).
		/// </summary>
		const int DELAY_CHANGE_INCREMENT = 500;
		const int MAX_DELAY_VALUE = Int16.MaxValue;
		const int MIN_DELAY_VALUE = 100;

		#region PropertyChanged Event Handlers
		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion

		#region Dependency Properties
		private bool mAudioEnabled;
		public bool AudioEnabled
		{
			get { return mAudioEnabled; }
			set
			{
				if (mAudioEnabled != value)
				{
					mAudioEnabled = value;
					OnPropertyChanged("AudioEnabled");

					if (value)
						mAudioTimer.Start();
					else
						mAudioTimer.Stop();
				}
			}
		}

		private Nullable<bool> mLockCommandResult;
		public Nullable<bool> LockCommandResult
		{
			get { return mLockCommandResult; }
			set
			{
				if (mLockCommandResult != value)
				{
					mLockCommandResult = value;
					OnPropertyChanged("LockCommandResult");
				}
			}
		}

		private Nullable<bool> mUnlockCommandResult;
		public Nullable<bool> UnlockCommandResult
		{
			get { return mUnlockCommandResult; }
			set
			{
				if (mUnlockCommandResult != value)
				{
					mUnlockCommandResult = value;
					OnPropertyChanged("UnlockCommandResult");
				}
			}
		}

		private int mLockDelay;
		public int LockDelay
		{
			get { return mLockDelay; }
			set
			{
				if (mLockDelay != value)
				{
					mLockDelay = value;
					// Every change marks the delay both unsaved (shown to the user) and unsent
					// (pushed before the next command), so code that sets it programmatically must
					// clear both flags afterwards.
					UnsavedChanges = true;
					mUnsentChanges = true;
					OnPropertyChanged("LockDelay");
				}
			}
		}

		private int mUnlockDelay;
		public int UnlockDelay
		{
			get { return mUnlockDelay; }
			set
			{
				if (mUnlockDelay != value)
				{
					mUnlockDelay = value;
					UnsavedChanges = true;
					mUnsentChanges = true;
					OnPropertyChanged("UnlockDelay");
				}
			}
		}

		private bool mUnsavedChanges;
		public bool UnsavedChanges
		{
			get { return mUnsavedChanges; }
			set
			{
				if (mUnsavedChanges != value)
				{
					mUnsavedChanges = value;
					OnPropertyChanged("UnsavedChanges");
				}
			}
		}

		private bool mShowUserKeyLockWarning;
		public bool ShowUserKeyLockWarning
		{
			get { return mShowUserKeyLockWarning; }
			set
			{
				if (mShowUserKeyLockWarning != value)
				{
					mShowUserKeyLockWarning = value;
					OnPropertyChanged("ShowUserKeyLockWarning");
				}
			}
		}

		private bool mShowUserSetLockWarning;
		public bool ShowUserSetLockWarning
		{
			get { return mShowUserSetLockWarning; }
			set
			{
				if (mShowUserSetLockWarning != value)
				{
					mShowUserSetLockWarning = value;
					OnPropertyChanged("ShowUserSetLockWarning");
				}
			}
		}

		private bool mShowUserSaveChangesWarning;
		public bool ShowUserSaveChangesWarning
		{
			get { return mShowUserSaveChangesWarning; }
			set
			{
				if (mShowUserSaveChangesWarning != value)
				{
					mShowUserSaveChangesWarning = value;
					OnPropertyChanged("ShowUserSaveChangesWarning");
				}
			}
		}

		private bool mShowUserLockBoxWarning;
		public bool ShowUserLockBoxWarning
		{
			get { return mShowUserLockBoxWarning; }
			set
			{
				if (mShowUserLockBoxWarning != value)
				{
					mShowUserLockBoxWarning = value;
					OnPropertyChanged("ShowUserLockBoxWarning");
				}
			}
		}
		#endregion

		public LockTestDraw(MediatorGUI mediator)
		{
			mMediator = mediator;

			this.InitializeComponent();
			this.DataContext = this;

			// Both settle delays default to 5000 when the parameters are not loaded; assigning
			// them through the properties marks them dirty, which is why both flags are cleared
			// just below.
			LockDelay = mMediator.LoadLongParameter(BoxParameterNames.MSG_LockSettle, 5000).Value;
			UnlockDelay = mMediator.LoadLongParameter(BoxParameterNames.MSG_UnlockSettle, 5000).Value;
			mSavedLockDelay = LockDelay;
			mSavedUnlockDelay = UnlockDelay;
			UnsavedChanges = false;
			mUnsentChanges = false;

            MenuPopup.CustomPopupPlacementCallback = GetPopupPlacement; 

            // Stays true for the window's lifetime and is cleared in OnClosing.
            mMediator.TestingLock = true;

			// Both handlers run on the UI thread because they set bound properties.
			mMediator.BoxEventAggregator.GetEvent<MediatorLockTestStatus>().Subscribe(OnLockTestStatusUpdate, Microsoft.Practices.Composite.Presentation.Events.ThreadOption.UIThread, true);
			mMediator.BoxEventAggregator.GetEvent<MediatorReportCalStatus>().Subscribe(OnCalStatusUpdate, Microsoft.Practices.Composite.Presentation.Events.ThreadOption.UIThread, true);

			mAudioTimer = new System.Timers.Timer(1000);
			mAudioTimer.AutoReset = true;
			mAudioTimer.Elapsed += OnAudioTimerElapsed;

			// Asks for the current lock test status so that the first reply can fill in the
			// window's state.
			mMediator.BoxEventAggregator.GetEvent<MediatorQueryLockTestStatus>().Publish(new object());
			Show();
		}

		/// <summary>
		/// Undoes everything the constructor set up: both subscriptions, the TestingLock flag and
		/// the audio timer.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			mMediator.BoxEventAggregator.GetEvent<MediatorLockTestStatus>().Unsubscribe(OnLockTestStatusUpdate);
			mMediator.BoxEventAggregator.GetEvent<MediatorReportCalStatus>().Unsubscribe(OnCalStatusUpdate);
			mMediator.TestingLock = false;

			if (mAudioTimer != null)
			{
				mAudioTimer.Stop();
				mAudioTimer.Elapsed -= OnAudioTimerElapsed;
				mAudioTimer.Dispose();
				mAudioTimer = null;
			}

			base.OnClosing(e);
		}

		private bool mLockSwitchIsLocked = false;
		public bool LockSwitchIsLocked
		{
			get { return mLockSwitchIsLocked; }
			set
			{
				if (mLockSwitchIsLocked != value)
				{
					mLockSwitchIsLocked = value;
					OnPropertyChanged("LockSwitchIsLocked");
				}
			}
		}

		private int mTestStepNumber = 1;
		public int TestStepNumber
		{
			get { return mTestStepNumber; }
			set
			{
				if (mTestStepNumber != value)
				{
					mTestStepNumber = value;
					OnPropertyChanged("TestStepNumber");
				}
			}
		}

		private bool mNotWaitingForLockResponse = true;
		public bool NotWaitingForLockResponse
		{
			get { return mNotWaitingForLockResponse; }
			set
			{
				if (mNotWaitingForLockResponse != value)
				{
					mNotWaitingForLockResponse = value;
					OnPropertyChanged("NotWaitingForLockResponse");
				}
			}
		}

		private bool mCommandedStateIsLock = true;
		public bool CommandedStateIsLock
		{
			get { return mCommandedStateIsLock; }
			set
			{
				if (value != mCommandedStateIsLock)
				{
					mCommandedStateIsLock = value;
					OnPropertyChanged("CommandedStateIsLock");
				}
			}
		}

		/// <summary>
		/// Decides whether exit may proceed without a lock warning; with the initial state
		/// (commanded lock, no command result yet) it returns true unless step 1 shows the switch
		/// unlocked.
		/// </summary>
		private bool CheckIfBoxIsLocked()
		{
			bool retVal = true;

			if (TestStepNumber == 1 && LockSwitchIsLocked == false)
				retVal = false;

			// A null LockCommandResult does not equal false, so a lock command that has not been
			// answered, or was never sent, still counts as locked here.
			if (CommandedStateIsLock == false)
				retVal = false;
			else if (LockCommandResult == false)	//make sure only unlock the box if we sent the lock command
				retVal = false;

			return retVal;
		}

		/// <summary>
		/// Marks the window as waiting for a reply, which OnLockTestStatusUpdate clears, and
		/// remembers which command was sent so the reply is stored under the right result.
		/// </summary>
		private void SendCommandToLock(bool cmdIsLock)
		{
			NotWaitingForLockResponse = false;
			CommandedStateIsLock = cmdIsLock;
			
			// Pending delay edits are published before the command so that the box uses them for
			// this lock or unlock.
			if (mUnsentChanges)
			{
				mUnsentChanges = false;
				mMediator.BoxEventAggregator.GetEvent<MediatorAdjustLockDelay>().Publish(
					new LockDelayInfo{	UnlockDelay = this.UnlockDelay,
										LockDelay = this.LockDelay
					});
			}

			if (cmdIsLock)
				mMediator.LockBox(true);
			else
				mMediator.UnlockBox(false);
		}

		/// <summary>
		/// Restores the saved delays, which sets both dirty flags again, clears the unsaved flag,
		/// republishes the saved values to the box and only then clears the unsent flag.
		/// </summary>
		private void UndoDelayChanges()
		{
			LockDelay = mSavedLockDelay;
			UnlockDelay = mSavedUnlockDelay;
			UnsavedChanges = false;

			mMediator.BoxEventAggregator.GetEvent<MediatorAdjustLockDelay>().Publish(
				new LockDelayInfo{	UnlockDelay = this.UnlockDelay,
									LockDelay = this.LockDelay
				});
			mUnsentChanges = false;
		}

		/// <summary>
		/// Returns false and keeps the edits dirty when either delay is out of range; otherwise it
		/// stores both delays as parameters, publishes them to the box and clears both flags.
		/// </summary>
		private bool SaveDelayChanges()
		{
			bool retVal = true;
			if (VerifyDelayValues())
			{
				mSavedLockDelay = LockDelay;
				mSavedUnlockDelay = UnlockDelay;
				mMediator.SetLongParameter(BoxParameterNames.MSG_LockSettle, LockDelay);
				mMediator.SetLongParameter(BoxParameterNames.MSG_UnlockSettle, UnlockDelay);

				mMediator.BoxEventAggregator.GetEvent<MediatorAdjustLockDelay>().Publish(
					new LockDelayInfo{	UnlockDelay = this.UnlockDelay,
										LockDelay = this.LockDelay
					});

				UnsavedChanges = false;
				mUnsentChanges = false;
			}
			else
			{
				retVal = false;
				MessageBox.Show(
					String.Format("Invalid delay value(s).  Enter a number between {0} & {1} for both unlock & lock delay",
						MIN_DELAY_VALUE, MAX_DELAY_VALUE));
			}

			return retVal;
		}

		/// <summary>
		/// Both delays must lie within 100..32767 inclusive; for example, a typed value of 50
		/// fails.
		/// </summary>
		private bool VerifyDelayValues()
		{
			bool retVal = true;

			if (UnlockDelay < MIN_DELAY_VALUE || LockDelay < MIN_DELAY_VALUE || 
				UnlockDelay > MAX_DELAY_VALUE || LockDelay > MAX_DELAY_VALUE)
			{
				retVal = false;
			}

			return retVal;

		}
		#region Event Handlers

		/// <summary>
		/// Shared exit path that the warning buttons also call: unsaved delays are checked before
		/// the lock state, so a single attempt shows at most one warning.
		/// </summary>
		private void OnExitButtonClick(object sender, RoutedEventArgs e)
		{
			if (UnsavedChanges)
			{
				ShowUserSaveChangesWarning = true;
				return;
			}

			if (CheckIfBoxIsLocked() == false)
			{
				ShowUserLockBoxWarning = true;
				return;
			}

			Close();
		}

		/// <summary>
		/// Step 1 tracks the physical key switch; other calibration message types leave
		/// LockSwitchIsLocked unchanged.
		/// </summary>
		private void OnCalStatusUpdate(CalMessage message)
		{
			if (message.Type == CalMessageType.LOCK)
				LockSwitchIsLocked = true;
			else if (message.Type == CalMessageType.UNLOCK)
				LockSwitchIsLocked = false;

			// In step 1 each switch change triggers a new lock test status query.
			if(TestStepNumber==1)
				mMediator.BoxEventAggregator.GetEvent<MediatorQueryLockTestStatus>().Publish(new object());
		}

		/// <summary>
		/// Records a command result only in step 2 or during a lock-then-close; status replies in
		/// step 1 are otherwise ignored here.
		/// </summary>
		private void OnLockTestStatusUpdate(MsgResponse response)
		{
			if (TestStepNumber == 2 || mCloseAtLock)	//if mCloseAtLock, user closed the test window by sending the lock command in the message box.
			{
				NotWaitingForLockResponse = true;
				if (CommandedStateIsLock)
				{
					if (response.Value == ReturnValue.SUCCESS)
						LockCommandResult = true;
					else
						LockCommandResult = false;
				}
				else	//we commanded an unlock
				{
					if (response.Value == ReturnValue.SUCCESS)
						UnlockCommandResult = true;
					else
						UnlockCommandResult = false;
				}
			}
			
			// Completes the lock-then-close sequence: on success the switch is treated as locked
			// so that CheckIfBoxIsLocked passes, and the exit path runs again; on failure the key
			// lock warning is shown instead.
			if(mCloseAtLock)
			{
				mCloseAtLock = false;
				if (LockCommandResult == true)
				{
					//added for defect 7961
					this.LockSwitchIsLocked = true;
					this.OnExitButtonClick(this, new RoutedEventArgs());
				}
				else
				{
					ShowUserKeyLockWarning = true;
				}
			}
		}

		/// <summary>
		/// Runs on a timer thread every second; it plays the sound only while audio is enabled.
		/// </summary>
		private void OnAudioTimerElapsed(object sender, ElapsedEventArgs e)
		{
			if (AudioEnabled)
			{
				if (LockSwitchIsLocked)
					mMediator.PlaySound(SoundFiles.TUT_LOCK_KEY_LOCK);
				else
					mMediator.PlaySound(SoundFiles.TUT_LOCK_KEY_UNLOCK);
			}
		}

		/// <summary>
		/// Going back to step 1 queries the status again; a box left commanded to unlock raises the
		/// set-lock warning whichever step it is on.
		/// </summary>
		private void PrevStateClick(object sender, RoutedEventArgs e)
		{
			if (TestStepNumber > 1)
			{
				TestStepNumber--;
				mMediator.BoxEventAggregator.GetEvent<MediatorQueryLockTestStatus>().Publish(new object());
			}
			if (CommandedStateIsLock == false)
			{
				ShowUserSetLockWarning = true;
			}
		}

		/// <summary>
		/// The step never goes past 2; the warning fires when the box was last commanded to lock
		/// but the key switch still reads unlocked.
		/// </summary>
		private void NextStateClick(object sender, RoutedEventArgs e)
		{
			if (TestStepNumber < 2)
			{
				TestStepNumber++;
			}
			if (LockSwitchIsLocked == false && CommandedStateIsLock == true)		//if this is the case, then the lock switch is not locked when user clicks next. notify user to lock the key switch.
			{
				ShowUserKeyLockWarning = true;
			}
		}
		
		private void SendLockClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			e.Handled = true;
			SendCommandToLock(true);
		}

		private void SendUnlockClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			e.Handled = true;
			SendCommandToLock(false);
		}

		/// <summary>
		/// Clamps at the minimum: from 400, 400 - 500 = -100 is below 100, so the delay becomes
		/// 100.
		/// </summary>
		private void DecreaseLockDelayClick(object sender, RoutedEventArgs e)
		{
			if (LockDelay - DELAY_CHANGE_INCREMENT < MIN_DELAY_VALUE)
			{
				LockDelay = MIN_DELAY_VALUE;
			}
			else
				LockDelay = LockDelay - DELAY_CHANGE_INCREMENT;
		}

		/// <summary>
		/// Clamps at the maximum: from 32500, 33000 exceeds 32767, so the delay becomes 32767.
		/// </summary>
		private	void IncreaseLockDelayClick(object sender, RoutedEventArgs e)
		{
			if (LockDelay + DELAY_CHANGE_INCREMENT > MAX_DELAY_VALUE)
			{
				LockDelay = MAX_DELAY_VALUE;
			}
			else
				LockDelay = LockDelay + DELAY_CHANGE_INCREMENT;
		}

		private void DecreaseUnlockDelayClick(object sender, RoutedEventArgs e)
		{
			if (UnlockDelay - DELAY_CHANGE_INCREMENT < MIN_DELAY_VALUE)
			{
				UnlockDelay = MIN_DELAY_VALUE;
			}
			else
				UnlockDelay = UnlockDelay - DELAY_CHANGE_INCREMENT;
		}

		private void IncreaseUnlockDelayClick(object sender, RoutedEventArgs e)
		{
			if (UnlockDelay + DELAY_CHANGE_INCREMENT > MAX_DELAY_VALUE)
			{
				UnlockDelay = MAX_DELAY_VALUE;
			}
			else
				UnlockDelay = UnlockDelay + DELAY_CHANGE_INCREMENT;

		}

		private void UndoDelayChangesClick(object sender, RoutedEventArgs e)
		{
			UndoDelayChanges();
		}

		private void SaveDelayChangesClick(object sender, RoutedEventArgs e)
		{
			SaveDelayChanges();
		}
		
        private CustomPopupPlacement[] GetPopupPlacement(Size popupSize, Size targetSize, Point offset)
        {
			// Centers the popup horizontally on the target and aligns the bottoms: for a 400x50
			// target and a 200x150 popup, X = 100 and Y = -100, so the popup spans from 100 above
			// the target's top down to its bottom.
			Point customPoint = new Point();
			//make popup window 1/2 width of gui menu and put it centered above the button.
			customPoint.X = ((targetSize.Width - popupSize.Width)/2);
			customPoint.Y = (targetSize.Height - popupSize.Height);
			CustomPopupPlacement placement1 = new CustomPopupPlacement(customPoint, PopupPrimaryAxis.Vertical);

            return new CustomPopupPlacement[] { placement1 };
        }


		/// <summary>
		/// Any click on a popup dismisses both the key lock and set-lock warnings.
		/// </summary>
		private void Popup_MouseDown(object sender, MouseButtonEventArgs e)
		{
			ShowUserKeyLockWarning = false;
			ShowUserSetLockWarning = false;
		}

		/// <summary>
		/// Undo clears UnsavedChanges, so the exit path moves on to the lock check.
		/// </summary>
		private void UserDiscardChangesThenCloseClick(object sender, RoutedEventArgs e)
		{
			ShowUserSaveChangesWarning = false;
			UndoDelayChanges();
			OnExitButtonClick(this, new RoutedEventArgs());
		}

		/// <summary>
		/// If the save fails validation, the warning is already hidden and the window stays open
		/// with the edits still pending.
		/// </summary>
		private void UserSaveChangesThenCloseClick(object sender, RoutedEventArgs e)
		{
			ShowUserSaveChangesWarning = false;
			if (SaveDelayChanges())
			{
				OnExitButtonClick(this, new RoutedEventArgs());
			}
		}
		
		/// <summary>
		/// The actual close happens later in OnLockTestStatusUpdate, once the lock reply arrives.
		/// </summary>
		private void UserLockBoxThenCloseClick(object sender, RoutedEventArgs e)
		{
			mCloseAtLock = true;
			SendCommandToLock(true);
		}

		private void UserCloseClick(object sender, RoutedEventArgs e)
		{
			ShowUserLockBoxWarning = false; 
			Close();
		}
		#endregion

	}
}
