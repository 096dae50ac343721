/*
 * On-screen keyboard control that turns button clicks into synthetic input for whichever element
 * currently holds keyboard focus. The constructor builds three character sets for each of four
 * rows from resource strings: lower case, upper case and an alternate set. It exposes the active
 * set through bindable properties that raise PropertyChanged. Each shift click cycles an index
 * through 0, 1 and 2 and swaps all four rows and the switch-key label together. Character and
 * space keys raise a TextInput event on the focused element, while backspace, return and clear
 * push KeyDown events through the InputManager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace ATCGUI
{
    /// <summary>
    /// global on-screen touch keyboard for all user entry points
    /// </summary>
    public partial class TouchKeyboardNew : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// property changed handler for interface
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region properties

        /// <summary>
        /// set of char values for trow row of keyboard
        /// </summary>
        public List<char> TopRowChars
        {
            get { return mTopRowChars; }
            // The setter replaces the whole list and then notifies; List<char> raises no change
            // events, so changing items in place would not refresh the bound buttons.
            set { mTopRowChars = value; OnPropertyChanged("TopRowChars"); }
        }
        public List<char> SecondRowChars
        {
            get { return mSecondRowChars; }
            set { mSecondRowChars = value; OnPropertyChanged("SecondRowChars"); }
        }
        public List<char> ThirdRowChars
        {
            get { return mThirdRowChars; }
            set { mThirdRowChars = value; OnPropertyChanged("ThirdRowChars"); }
        }
        public List<char> FourthRowChars
        {
            get { return mFourthRowChars; }
            set { mFourthRowChars = value; OnPropertyChanged("FourthRowChars"); }
        }
        public string SwitchKeyDisplay
        {
            get { return mSwitchKeyDisplay; }
            set { mSwitchKeyDisplay = value; OnPropertyChanged("SwitchKeyDisplay"); }
        }

        #endregion

        #region data

        private List<char> mTopRowChars;
        /// <summary>
        /// Each of these row-list fields holds exactly three lists, indexed by mShiftIndex: 0 is
        /// lower case, 1 is upper case and 2 is the alternate set.
        /// </summary>
        private List<List<char>> mTopRowCharLists;
        private List<char> mSecondRowChars;
        private List<List<char>> mSecondRowCharLists;
        private List<char> mThirdRowChars;
        private List<List<char>> mThirdRowCharLists;
        private List<char> mFourthRowChars;
        private List<List<char>> mFourthRowCharLists;
        private string mSwitchKeyDisplay;
        /// <summary>
        /// Holds the switch-key labels, indexed the same way as the row lists.
        /// </summary>
        private List<string> mSwitchKeyList;
        private int mShiftIndex;      // 0 = lower case, 1 = uppercase, 2 = symbols / numbers

        #endregion

        #region UI - init

        /// <summary>
        /// constructor -- init lists etc.
        /// </summary>
        public TouchKeyboardNew()
        {
            // data lists
            mTopRowCharLists = new List<List<char>>();
            // The same resource string is mapped character by character, so a row "qwe" gives
            // ['q','w','e'] here and ['Q','W','E'] on the next line. Characters without case pass
            // through unchanged, so the first two lists always have equal length. The alternate
            // list comes from its own string, which may differ in length.
            mTopRowCharLists.Add(Common.Resources.GUIStrings.KeypadRow1.ToCharArray().Select(t => Char.ToLower(t)).ToList());
            mTopRowCharLists.Add(Common.Resources.GUIStrings.KeypadRow1.ToCharArray().Select(t => Char.ToUpper(t)).ToList());
            mTopRowCharLists.Add(Common.Resources.GUIStrings.KeypadRow1Alt.ToCharArray().ToList());

            mSecondRowCharLists = new List<List<char>>();
            mSecondRowCharLists.Add(Common.Resources.GUIStrings.KeypadRow2.ToCharArray().Select(t => Char.ToLower(t)).ToList());
            mSecondRowCharLists.Add(Common.Resources.GUIStrings.KeypadRow2.ToCharArray().Select(t => Char.ToUpper(t)).ToList());
            mSecondRowCharLists.Add(Common.Resources.GUIStrings.KeypadRow2Alt.ToCharArray().ToList());

            mThirdRowCharLists = new List<List<char>>();
            mThirdRowCharLists.Add(Common.Resources.GUIStrings.KeypadRow3.ToCharArray().Select(t => Char.ToLower(t)).ToList());
            mThirdRowCharLists.Add(Common.Resources.GUIStrings.KeypadRow3.ToCharArray().Select(t => Char.ToUpper(t)).ToList());
            mThirdRowCharLists.Add(Common.Resources.GUIStrings.KeypadRow3Alt.ToCharArray().ToList());

            mFourthRowCharLists = new List<List<char>>();
            mFourthRowCharLists.Add(Common.Resources.GUIStrings.KeypadRow4.ToCharArray().Select(t => Char.ToLower(t)).ToList());
            mFourthRowCharLists.Add(Common.Resources.GUIStrings.KeypadRow4.ToCharArray().Select(t => Char.ToUpper(t)).ToList());
            mFourthRowCharLists.Add(Common.Resources.GUIStrings.KeypadRow4Alt.ToCharArray().ToList());

            // Index 0, shown while lower case is active, takes the upper-case label, and index 2
            // takes the lower-case label. Each label therefore names the set that the next shift
            // click selects.
            mSwitchKeyList = new List<string>() { Common.Resources.GUIStrings.KeyboardUpperCaseSymbol, 
                                                    Common.Resources.GUIStrings.KeyboardSymbolsSymbol, 
                                                    Common.Resources.GUIStrings.KeyboardLowerCaseSymbol };

            // init to lower if
            SetCharSet(0);

            // UI init
            this.InitializeComponent();
            // This has to follow InitializeComponent, because LayoutRoot exists only after that
            // call. The bindings then read row properties that SetCharSet has already filled; the
            // notifications raised earlier had no subscribers.
            LayoutRoot.DataContext = this;
        }

        #endregion

        #region UI event handlers

        /// <summary>
        /// apply one of 3 shifts: lower case, upper, symbols/numbers
        /// </summary>
        private void SetCharSet(int shiftIndex)
        {
             // switch button
            TopRowChars = mTopRowCharLists[shiftIndex];
            // shiftIndex must be 0 to 2, or the list indexers throw. Each setter raises its own
            // notification, so the view updates one row at a time.
            SecondRowChars = mSecondRowCharLists[shiftIndex];
            ThirdRowChars = mThirdRowCharLists[shiftIndex];
            FourthRowChars = mFourthRowCharLists[shiftIndex];
            SwitchKeyDisplay = mSwitchKeyList[shiftIndex];
        }
        
        
        /// <summary>
        /// shift click event
        /// </summary>
        private void OnShiftClick(object sender, RoutedEventArgs e)
        {
            // next
            mShiftIndex++;
            // Wraps the cycle: from 2 the increment gives 3, which resets to 0, so the sequence is
            // lower, upper, alternate, lower.
            if (mShiftIndex > 2)
            {
                mShiftIndex = 0;
            }

            SetCharSet(mShiftIndex);
        }

        /// <summary>
        /// char button click handler: converts button content to char and sends
        /// </summary>
        private void OnCharButtonClick(object sender, RoutedEventArgs e)
        {
            // send char
            Char sendChar = (Char)(sender as Button).Content;
            // The cast works only when the button's Content is a boxed char, as with buttons bound
            // to the char lists. Content of any other type throws an InvalidCastException.
            SendCharKey(sendChar);
        }

        /// <summary>
        /// backspace click action
        /// </summary>
        private void OnBackspaceClick(object sender, RoutedEventArgs e)
        {
            // backspace key press
            SendSpecialKey(Key.Back);
        }

        
        /// <summary>
        /// submit dialog n simulate-carriage return keystroke
        /// </summary>
        private void OnReturnClick(object sender, RoutedEventArgs e)
        {
            // enter key press
            SendSpecialKey(Key.Return);
        }

        /// <summary>
        /// space char
        /// </summary>
        private void OnSpaceClick(object sender, RoutedEventArgs e)
        {
            // space char as text input
            SendCharKey(' ');
        }

        /// <summary>
        /// Acts only when the focused element is a TextBox; for any other focused control, or no
        /// focus, nothing happens.
        /// </summary>
        private void OnClearClick(object sender, RoutedEventArgs e)
        {
            // UI - clear text
            TextBox tb = Keyboard.FocusedElement as TextBox;
            if (tb != null)
            {
                // select all and delete
                tb.SelectAll();
                // Selecting first makes the synthetic Delete remove the whole text. Without the
                // selection, Delete would remove only the character after the caret.
                InputManager.Current.ProcessInput(new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, Key.Delete) { RoutedEvent = Keyboard.KeyDownEvent });
            }
        }

        #endregion

        #region keystroke handlers

        private void SendSpecialKey(Key sendKey)
        {
            // Routes a KeyDown through the same input pipeline as a physical key, with timestamp
            // 0, so the focused control handles it, such as Back deleting the previous character.
            InputManager.Current.ProcessInput(new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, sendKey) { RoutedEvent = Keyboard.KeyDownEvent });
        }

        private void SendCharKey(Char newChar)
        {
            var inputElement = Keyboard.FocusedElement;

            // With no focused element the character is silently dropped.
            if (inputElement != null)
            {
                // Raises TextInput directly on the focused element with the character as its text,
                // skipping KeyDown. Text controls insert it as typed text, and the case chosen by
                // the shift index is kept as is.
                inputElement.RaiseEvent(
                    new TextCompositionEventArgs(InputManager.Current.PrimaryKeyboardDevice, new TextComposition(InputManager.Current, inputElement, newChar.ToString()))
                    {
                        RoutedEvent = TextCompositionManager.TextInputEvent
                    });
            }
        }

        #endregion

        #region utility

        /// <summary>
        /// off to the races: OnPropertyChanged
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Guards against raising the event with no subscribers, as happens while the
            // constructor sets the rows before any binding exists.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

    }
}
