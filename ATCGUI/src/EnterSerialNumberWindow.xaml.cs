using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using ResourceHelper = Common.Resources;
using System;


namespace ATCGUI
{
    public delegate void EnterSerialNumberDelegate(string SerialNumber);

    /// <summary>
    /// Interaction logic for EnterSerialNumberWindow.xaml
    /// </summary>
    public partial class EnterSerialNumberWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the typed characters. It is exposed through Validator so the XAML can bind to
        /// Validator.SerialNumber.
        /// </summary>
        private AlriTra.Common.SerialNumberValidator mValidator = new AlriTra.Common.SerialNumberValidator();
        public AlriTra.Common.SerialNumberValidator Validator
        {
            get { return mValidator; }
        }

        /// <summary>
        /// Raised with the serial number on a valid Enter and with null on Cancel, so subscribers
        /// must treat null as cancellation. No handler in this class closes the window.
        /// </summary>
        public event EnterSerialNumberDelegate EnterSerialNumberResponse;

        /// <summary>
        /// this is the user prompt which defaults to asking for the serial number
        /// </summary>
        private string mEnterSerialNumberText = ResourceHelper.GUIStrings.EnterSerialNumber;

        private ATCGUI.BusinessClasses.MediatorGUI mMediator;
        /// <summary>
        /// default constructor
        /// </summary>
        public EnterSerialNumberWindow(ATCGUI.BusinessClasses.MediatorGUI mediator)
        {
            mMediator = mediator;
            InitializeComponent();
            DataContext = this;
        }

        #region accessors

        /// <summary>
        /// this is the user prompt which defaults to asking for the serial number
        /// </summary>
        public String EnterSerialNumberText
        {
            get
            {
                return mEnterSerialNumberText;
            }
            set
            {
                mEnterSerialNumberText = value;
                OnPropertyChanged("EnterSerialNumberText");
            }
        }
        #endregion

        private void OnKeyBoardClick(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;

            if (button != null)
            {
                // The key's label is the text it enters, so the XAML Content strings define the
                // keyboard. "<-" (written &lt;- in the XAML) is backspace.
                var content = button.Content.ToString();
                if (content == "<-")
                {
                    mValidator.RemoveChar();
                }
                else
                {
                    mValidator.AddNext(content);
                }
            }
        }

        private void OnEnterClick(object sender, RoutedEventArgs e)
        {
            // The format is checked before the hardware revision. A failed check only changes the
            // prompt and keeps the typed text.
            if (AlriTra.Common.SerialNumberValidator.IsValidSerialNumber(mValidator.SerialNumber))
            {
                if (!mValidator.ValidateHardwareRevision(mMediator.HardwareRevision))
                {
                    // The prompt is only ever replaced in this class, never restored to the
                    // default.
                    EnterSerialNumberText = ResourceHelper.GUIStrings.SerialNumberHardwareMismatch;
                }
                else
                {
                    // invoke the callback
                    if (EnterSerialNumberResponse != null)
                    {
                        EnterSerialNumberResponse(mValidator.SerialNumber);
                    }
                }
            }
            else
            {
                //prompt
                EnterSerialNumberText = ResourceHelper.GUIStrings.InvalidSerialNumber;
            }

        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            // invoke the callback
            if (EnterSerialNumberResponse != null)
            {
                EnterSerialNumberResponse(null);
            }
        }



        #region INotifyPropertyChange

        /// <summary>
        /// Event for data binding support
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Allow you so signal when a stored property has changed
        /// </summary>
        /// <param name="propertyName">name of the changed property</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // signal that this value changed
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
