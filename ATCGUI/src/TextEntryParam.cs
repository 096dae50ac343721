using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Threading;

namespace ATCGUI
{
    /// <summary>
    /// Settings for a text entry prompt. Only EnteredText and ShowText change after construction
    /// and notify listeners.
    /// </summary>
    public class TextEntryParam : INotifyPropertyChanged
    {
        public string Instructions { get; private set; }
        private string mEnteredText;
        public string EnteredText { 
            get{ return mEnteredText; }
            set
                {
                    mEnteredText = value;
                    OnPropertyChanged( "EnteredText" );
                }
        }

        public bool HideableText { get; private set; }
        /// <summary>
        /// Input is visible unless the prompt is built as hideable.
        /// </summary>
        private bool mShowText = true;
        public bool ShowText
        {
            get { return mShowText; }
            set
            {
                mShowText = value;
                OnPropertyChanged( "ShowText" );
            }
        }
        public int MaxLength { get; private set; }
        public ValidationErrorDelegate Validator { get; private set; }

        /// <summary>
        /// This overload leaves HideableText false and Validator null.
        /// </summary>
        public TextEntryParam( string instructions, string defaultText, int maxLength )
        {
            Instructions = instructions;
            // Goes through the property, so a notification is raised, though no handler can be
            // attached yet.
            EnteredText = defaultText;
            MaxLength = maxLength;
        }

        public TextEntryParam( string instructions, string defaultText, int maxLength, bool hideableText, ValidationErrorDelegate validateFunction ) :
            this( instructions, defaultText, maxLength )
        {
            HideableText = hideableText;
            // Hideable input starts hidden; setting ShowText can reveal it later.
            if( HideableText )
            {
                ShowText = false;
            }

            Validator = validateFunction;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged( string propertyName )
        {
            if( PropertyChanged != null )
            {
                PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
            }
        }
    }
}
