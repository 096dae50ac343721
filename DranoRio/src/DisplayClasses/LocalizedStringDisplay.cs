/*
 * Holds one piece of text in nine languages as an editable display object. It converts to and from
 * the WcfLocalizedString contract and, for display, picks the language that matches the current UI
 * culture. It plugs into the EditableCopy base by supplying MakeEditCopy and ShallowCopyFrom.
 * Update merges incoming text into any open edit copy before overwriting its own fields, because
 * the merge compares against the old values. The language setters raise a change notification
 * each, while Update and the copy routines write fields directly and finish with Refresh.
 */
using AtcDataContracts;
using System.Globalization;
using System.Resources;

namespace DranoRio.DisplayClasses
{
    public class LocalizedStringDisplay : EditableCopy
    {
        /// <summary>
        /// One string per language; constructors store arguments unchecked, so any of these may be
        /// null.
        /// </summary>
        private string mEnglish;
        private string mGerman;
        private string mSpanish;
        private string mItalian;
        private string mFrench;
        private string mPortuguese;
        private string mKorean;
        private string mJapanese;
        private string mChinese;

        /// <summary>
        /// Uses one text for all nine languages, e.g. new LocalizedStringDisplay("Dock") returns
        /// "Dock" from ToString under any UI culture.
        /// </summary>
        public LocalizedStringDisplay(string name)
            : this(name, name, name, name, name, name, name, name, name)
        {
        }

        /// <summary>
        /// Parameter order is English, German, Spanish, French, Italian, Portuguese, Korean,
        /// Japanese, Chinese, so French comes before Italian, unlike the field order; positional
        /// callers must follow this sequence.
        /// </summary>
        public LocalizedStringDisplay(string english, string german, string spanish, string french, string italian, string portuguese, string korean, string japanese, string chinese)
        {
            mEnglish = english;
            mGerman = german;
            mSpanish = spanish;
            mFrench = french;
            mItalian = italian;
            mPortuguese = portuguese;
            mKorean = korean;
            mJapanese = japanese;
            mChinese = chinese;
        }

        /// <summary>
        /// Maps the contract's two-letter members onto the nine-argument constructor in its
        /// parameter order; a null wcfString throws NullReferenceException before any field is set.
        /// </summary>
        public LocalizedStringDisplay(WcfLocalizedString wcfString)
           : this(wcfString.EN, wcfString.DE, wcfString.ES, wcfString.FR, wcfString.IT, wcfString.PT, wcfString.KO, wcfString.JA, wcfString.ZH)
        {
        }

        /// <summary>
        /// Copies the nine string references; strings are immutable, so later setter calls on
        /// either instance leave the other unchanged.
        /// </summary>
        public LocalizedStringDisplay(LocalizedStringDisplay clone)
            : this(clone.mEnglish, clone.mGerman, clone.mSpanish, clone.mFrench, clone.mItalian, clone.mPortuguese, clone.mKorean, clone.mJapanese, clone.mChinese)
        {
        }

        /// <summary>
        /// Builds the edit copy as an independent clone of the current texts.
        /// </summary>
        protected override object MakeEditCopy()
        {
            return new LocalizedStringDisplay(this);
        }

        /// <summary>
        /// The cast is unchecked, so an argument of another type throws InvalidCastException;
        /// fields are written directly, so no per-language notifications fire.
        /// </summary>
        protected override void ShallowCopyFrom(object copy)
        {
            LocalizedStringDisplay readOnlyObj = (LocalizedStringDisplay)copy;
            mEnglish = readOnlyObj.mEnglish;
            mGerman = readOnlyObj.mGerman;
            mSpanish = readOnlyObj.mSpanish;
            mFrench = readOnlyObj.mFrench;
            mItalian = readOnlyObj.mItalian;
            mPortuguese = readOnlyObj.mPortuguese;
            mKorean = readOnlyObj.mKorean;
            mJapanese = readOnlyObj.mJapanese;
            mChinese = readOnlyObj.mChinese;
        }

        /// <summary>
        /// PostUpdatesToEditCopy must run first, because it decides what to merge by comparing the
        /// edit copy with this object's values before ShallowCopyFrom replaces them.
        /// </summary>
        public void Update(LocalizedStringDisplay update)
        {
            PostUpdatesToEditCopy(update);
            ShallowCopyFrom(update);
            Refresh();
        }

        /// <summary>
        /// Merges per language: a text the user has not changed in the edit copy takes the new
        /// value, and an edited one is kept. E.g. current "Door", edit copy "Door", update "Gate"
        /// gives an edit copy of "Gate"; an edit copy of "Entry" stays "Entry". With no open edit
        /// copy nothing happens.
        /// </summary>
        private void PostUpdatesToEditCopy(LocalizedStringDisplay update)
        {
            var editableCopy = (LocalizedStringDisplay)EditCopy;
            if (editableCopy != null)
            {
                if (editableCopy.mEnglish == mEnglish)
                {
                    editableCopy.mEnglish = update.mEnglish;
                }
                if (editableCopy.mGerman == mGerman)
                {
                    editableCopy.mGerman = update.mGerman;
                }
                if (editableCopy.mSpanish == mSpanish)
                {
                    editableCopy.mSpanish = update.mSpanish;
                }
                if (editableCopy.mFrench == mFrench)
                {
                    editableCopy.mFrench = update.mFrench;
                }
                if (editableCopy.mItalian == mItalian)
                {
                    editableCopy.mItalian = update.mItalian;
                }
                if (editableCopy.mPortuguese == mPortuguese)
                {
                    editableCopy.mPortuguese = update.mPortuguese;
                }
                if (editableCopy.mKorean == mKorean)
                {
                    editableCopy.mKorean = update.mKorean;
                }
                if (editableCopy.mJapanese == mJapanese)
                {
                    editableCopy.mJapanese = update.mJapanese;
                }
                if (editableCopy.mChinese == mChinese)
                {
                    editableCopy.mChinese = update.mChinese;
                }
                // The fields above were written directly, so the edit copy is refreshed once at
                // the end.
                editableCopy.Refresh();
            }
        }

        public WcfLocalizedString ToWcf()
        {
            return new WcfLocalizedString
            {
                EN = mEnglish,
                DE = mGerman,
                ES = mSpanish,
                FR = mFrench,
                IT = mItalian,
                PT = mPortuguese,
                KO = mKorean,
                JA = mJapanese,
                ZH = mChinese
            };
        }

        public override string ToString()
        {
            // Uses only the language part of the UI culture, e.g. "de-CH" gives "de" and returns
            // German.
            switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
            {
                case "fr":
                    return French;
                case "de":
                    return German;
                case "it":
                    return Italian;
                case "pt":
                    return Portuguese;
                case "es":
                    return Spanish;
                case "en":
                    return English;
                case "ko":
                    return Korean;
                case "ja":
                    return Japanese;
                case "zh":
                    return Chinese;
                // Any other language, e.g. "nl", falls through to the English text below.
                default:
                    break;
            }
            return English;
        }

        public string English
        {
            get { return mEnglish; }
            // Raises the notification on every assignment, even when the value is unchanged; the
            // other language setters behave the same way.
            set
            {
                mEnglish = value;
                OnPropertyChanged("English");
            }
        }

        public string German
        {
            get { return mGerman; }
            set
            {
                mGerman = value;
                OnPropertyChanged("German");
            }
        }

        public string Spanish
        {
            get { return mSpanish; }
            set
            {
                mSpanish = value;
                OnPropertyChanged("Spanish");
            }
        }

        public string Italian
        {
            get { return mItalian; }
            set
            {
                mItalian = value;
                OnPropertyChanged("Italian");
            }
        }

        public string French
        {
            get { return mFrench; }
            set
            {
                mFrench = value;
                OnPropertyChanged("French");
            }
        }

        public string Portuguese
        {
            get { return mPortuguese; }
            set
            {
                mPortuguese = value;
                OnPropertyChanged("Portuguese");
            }
        }

        public string Korean
        {
            get { return mKorean; }
            set
            {
                mKorean = value;
                OnPropertyChanged("Korean");
            }
        }

        public string Japanese
        {
            get { return mJapanese; }
            set
            {
                mJapanese = value;
                OnPropertyChanged("Japanese");
            }
        }

        public string Chinese
        {
            get { return mChinese; }
            set
            {
                mChinese = value;
                OnPropertyChanged("Chinese");
            }
        }

        /// <summary>
        /// Compares all nine texts with ordinal string equality, where two nulls count as equal; a
        /// null comparee throws NullReferenceException.
        /// </summary>
        public bool IsEqual(LocalizedStringDisplay comparee)
        {
            return 
                English == comparee.English &&
                French == comparee.French &&
                German == comparee.German &&
                Italian == comparee.Italian &&
                Portuguese == comparee.Portuguese &&
                Spanish == comparee.Spanish &&
                Korean == comparee.Korean &&
                Japanese == comparee.Japanese &&
                Chinese == comparee.Chinese;
        }
    }
}
