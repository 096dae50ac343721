/*
 * Runs a wizard-style dialog that collects one text value for each TextEntryParam in a list, shown
 * one request at a time. Next, Previous and Exit commands move an index through the list. Each
 * move first pushes the visible input into the current request's EnteredText, from the text box or
 * the password box depending on ShowText. Next advances only when the request's Validator returns
 * no message. When the index runs past either end, the window raises TextEntryResult with every
 * request's EnteredText in list order, together with the canceled flag, and then closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ATCGUI
{
    public delegate void TextEntryDelegate(object sender, List<string> text, bool canceled);
    public partial class TextEntryWindow : INotifyPropertyChanged, IDataErrorInfo
    {
        #region Construction

        public event TextEntryDelegate TextEntryResult;

        /// <summary>
        /// The list needs at least one request, because mRequestList[0] is read once the window has
        /// loaded its XAML.
        /// </summary>
        public TextEntryWindow(List<TextEntryParam> entryRequests)
        {
            mRequestList = entryRequests;
            mNextCommand = new DranoRio.SimpleCommand
            {
                ExecuteDelegate = x => this.SelectNext()
            };
            mPreviousCommand = new DranoRio.SimpleCommand
            {
                ExecuteDelegate = x => this.SelectPrevious(),
                CanExecuteDelegate = x => mCurrentStepIndex != 0
            };
            mExitCommand = new DranoRio.SimpleCommand
            {
                ExecuteDelegate = x => this.Exit((bool)x)
            };

            this.InitializeComponent();
            // The window is its own DataContext, so the XAML binds to CurrentRequest and looks up
            // validation errors through the indexer below.
            this.DataContext = this;
            mCurrentStepIndex = 0;
            CurrentRequest = mRequestList[mCurrentStepIndex];
        }

        #region Commands





        public System.Windows.Input.ICommand NextCommand
        {
            get
            {
                return mNextCommand;
            }
        }

        public System.Windows.Input.ICommand PreviousCommand
        {
            get
            {
                return mPreviousCommand;
            }
        }

        public System.Windows.Input.ICommand ExitCommand
        {
            get
            {
                return mExitCommand;
            }
        }
        private ICommand mNextCommand;
        private ICommand mPreviousCommand;
        private ICommand mExitCommand;
        #endregion

        #endregion
        #region CurrentRequest
        public TextEntryParam CurrentRequest
        {
            get { return mCurrentRequest; }
            set
            {
                mCurrentRequest = value;
                this.OnPropertyChanged("CurrentRequest");
            }
        }

        #region HiddenCurrentRequest
        String mHiddenCurrentRequest = "";
        public String HiddenCurrentRequest
        {
            get { return mHiddenCurrentRequest; }
            set
            {
                mHiddenCurrentRequest = value;
                this.OnPropertyChanged("HiddenCurrentRequest");
            }
        }
        #endregion
        private TextEntryParam mCurrentRequest;
        private List<TextEntryParam> mRequestList;
        private int mCurrentStepIndex;
        #endregion

        #region Methods

        /// <summary>
        /// Collects results from every request in the list, including ones the user never reached.
        /// The handler is copied to a local before the null check.
        /// </summary>
        private void RaiseResultEvent(bool canceled)
        {
            List<string> textResults = new List<string>();
            foreach (TextEntryParam param in mRequestList)
            {
                textResults.Add(param.EnteredText);
            }

            TextEntryDelegate r = TextEntryResult;
            if (r != null) r(this, textResults, canceled);
        }
        private void SelectNext()
        {
            string result = ValidateCurrentSelection();
            // A null or empty message means the entry is valid; otherwise the index stays put and
            // the error stays marked on the box.
            if (string.IsNullOrEmpty(result))
            {
                mCurrentStepIndex++;
                UpdateSelection();
            }

        }

        /// <summary>
        /// Asks this window's indexer for the "EnteredText" error. A non-empty message is attached
        /// to the text box binding by hand, so the box shows it as a validation error.
        /// </summary>
        private string ValidateCurrentSelection()
        {
            UpdateEnteredTextBinding();
            var exp = TextEntryBox.GetBindingExpression(TextBox.TextProperty);
            String messageText = string.Empty;
            messageText = ((IDataErrorInfo)this.DataContext)["EnteredText"];
            if (!string.IsNullOrEmpty(messageText))
            {
                ValidationError validationError =
                    new ValidationError(new ExceptionValidationRule(), exp, messageText, null);
                Validation.MarkInvalid(exp, validationError);
            }
            return messageText;
        }

        private void UpdateEnteredTextBinding()
        {
            if (CurrentRequest.ShowText)
            {
                // Writes the visible text back into CurrentRequest through its binding; in hidden
                // mode the password box is copied by hand instead.
                TextEntryBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            }
            else
            {
                CurrentRequest.EnteredText = PasswordTextBox.Password;
            }
        }


        private void UpdateSelection()
        {
            // Saves the input of the request being left before CurrentRequest changes. Example
            // with three requests: Next on index 2 makes the index 3, which is at least Count, so
            // the window exits with canceled false.
            UpdateEnteredTextBinding();
            if (mCurrentStepIndex >= mRequestList.Count)
                ExitCommand.Execute(false);
            else
            {
                // Going back from the first request exits as canceled.
                if (mCurrentStepIndex < 0)
                    ExitCommand.Execute(true);
                else
                    CurrentRequest = mRequestList[mCurrentStepIndex];
            }
            if (CurrentRequest.ShowText)
            {
                TextEntryBox.Focus();
                TextEntryBox.CaretIndex = TextEntryBox.Text.Length;
            }
            else
            {
                PasswordTextBox.Password = CurrentRequest.EnteredText;
                PasswordTextBox.Focus();
                // Calls the password box's non-public Select method with start equal to the text
                // length and length 0, which puts the caret after the last character.
                PasswordTextBox.GetType().GetMethod("Select", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(PasswordTextBox, new object[] { CurrentRequest.EnteredText.Length, 0 });
            }
        }

        private void SelectPrevious()
        {
            mCurrentStepIndex--;
            UpdateSelection();
        }

        private void Exit(bool canceled)
        {
            RaiseResultEvent(canceled);
            this.Close();
        }
        #endregion
        #region IDataErrorInfo Members

        public string Error
        {
            get { return string.Empty; }
        }

        public string this[string propertyName]
        {
            get
            {
                string result = null;


                if (propertyName == "EnteredText" && CurrentRequest.Validator != null)
                {
                    // The validator gets this window and the text box contents.
                    result = CurrentRequest.Validator(this, TextEntryBox.Text);
                }

                return result;
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        private void OnToggleHideButtonClick(object sender, RoutedEventArgs e)
        {
            // Flipping ShowText switches which box holds the value, so the text is copied from the
            // box being hidden into the one being shown.
            CurrentRequest.ShowText = !CurrentRequest.ShowText;
            if (!CurrentRequest.ShowText)
            {
                TextEntryBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                PasswordTextBox.Password = CurrentRequest.EnteredText;
                PasswordTextBox.Focus();
                PasswordTextBox.GetType().GetMethod("Select", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(PasswordTextBox, new object[] { CurrentRequest.EnteredText.Length, 0 });
            }
            else
            {
                CurrentRequest.EnteredText = PasswordTextBox.Password;
                TextEntryBox.Focus();
                TextEntryBox.CaretIndex = TextEntryBox.Text.Length;
            }
        }

        /// <summary>
        /// Puts focus and the caret at the end of the text box when the window first appears.
        /// </summary>
        private void OnWindowLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            TextEntryBox.Focus();
            TextEntryBox.CaretIndex = TextEntryBox.Text.Length;
        }



    }
}
