/*
 * Holds one text in nine languages, each in its own serialized string property. The text can be
 * filled from the GUIStrings resources by key, checked so that every language is non-blank,
 * compared with another set for clashing translations, and read either for a chosen Languages
 * value or for the current UI culture, with English as the fallback for both. IsValid reports
 * failures through LogInfo and the shared log.
 */
using System;
using System.Globalization;
using System.Text;
using Common.Resources;
using AlriTra.Common;

namespace AtcDataContracts
{
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class WcfLocalizedString
    {
        [System.Runtime.Serialization.DataMember]
        public String EN { get; set; }

        [System.Runtime.Serialization.DataMember]
        public String FR { get; set; }

        [System.Runtime.Serialization.DataMember]
        public String ES { get; set; }

        [System.Runtime.Serialization.DataMember]
        public String IT { get; set; }

        [System.Runtime.Serialization.DataMember]
        public String PT { get; set; }

        [System.Runtime.Serialization.DataMember]
        public String DE { get; set; }

        [System.Runtime.Serialization.DataMember]
        public String KO { get; set; }

        [System.Runtime.Serialization.DataMember]
        public String JA { get; set; }

        [System.Runtime.Serialization.DataMember]
        public String ZH { get; set; }

        /// <summary>
        /// Used with object initializers, such as the status-type defaults. All nine languages
        /// start null until they are assigned.
        /// </summary>
        public WcfLocalizedString()
        {
        }

        /// <summary>
        /// This constructor will load the data from the GUIStrings resource manager
        /// </summary>
        /// <param name="LocalizedStringTitle">The localized string title to get from the resource manager</param>
        public WcfLocalizedString(string LocalizedStringTitle)
        {
            // Each lookup goes through the resource manager's culture fallback, so a language with
            // no entry of its own gets the neutral text, and a key that is missing everywhere
            // leaves that language null.
            DE = GUIStrings.ResourceManager.GetString(LocalizedStringTitle, new CultureInfo("de"));
            EN = GUIStrings.ResourceManager.GetString(LocalizedStringTitle, new CultureInfo("en"));
            ES = GUIStrings.ResourceManager.GetString(LocalizedStringTitle, new CultureInfo("es"));
            FR = GUIStrings.ResourceManager.GetString(LocalizedStringTitle, new CultureInfo("fr"));
            IT = GUIStrings.ResourceManager.GetString(LocalizedStringTitle, new CultureInfo("it"));
            PT = GUIStrings.ResourceManager.GetString(LocalizedStringTitle, new CultureInfo("pt"));
            KO = GUIStrings.ResourceManager.GetString(LocalizedStringTitle, new CultureInfo("ko"));
            JA = GUIStrings.ResourceManager.GetString(LocalizedStringTitle, new CultureInfo("ja"));
            ZH = GUIStrings.ResourceManager.GetString(LocalizedStringTitle, new CultureInfo("zh"));
        }

        /// <summary>
        /// Languages are written in the fixed order EN, FR, ES, IT, PT, DE, KO, JA, ZH; a null
        /// entry prints as an empty value.
        /// </summary>
        public string LogInfo()
        {
            StringBuilder logInfo = new StringBuilder();
            logInfo.Append(string.Format("EN = {0}; ", EN));
            logInfo.Append(string.Format("FR = {0}; ", FR));
            logInfo.Append(string.Format("ES = {0}; ", ES));
            logInfo.Append(string.Format("IT = {0}; ", IT));
            logInfo.Append(string.Format("PT = {0}; ", PT));
            logInfo.Append(string.Format("DE = {0}; ", DE));
            logInfo.Append(string.Format("KO = {0}; ", KO));
            logInfo.Append(string.Format("JA = {0}; ", JA));
            logInfo.Append(string.Format("ZH = {0}; ", ZH));
            return logInfo.ToString();
        }

        /// <summary>
        /// Returns true only when all nine languages hold non-whitespace text. A single null, empty
        /// or blank entry makes it log the whole set as an error and return false.
        /// </summary>
        public bool IsValid()
        {
            if (!string.IsNullOrWhiteSpace(EN)
                && !string.IsNullOrWhiteSpace(FR)
                && !string.IsNullOrWhiteSpace(ES)
                && !string.IsNullOrWhiteSpace(IT)
                && !string.IsNullOrWhiteSpace(PT)
                && !string.IsNullOrWhiteSpace(DE)
                && !string.IsNullOrWhiteSpace(KO)
                && !string.IsNullOrWhiteSpace(JA)
                && !string.IsNullOrWhiteSpace(ZH)
            )
            {
                return true;
            }

            Log.Write(Log.Type.ERROR, "Not Valid: {0}", LogInfo());
            return false;
        }

        /// <summary>
        /// Returns true only when no language equals its counterpart on toCompare, compared
        /// ordinally and ignoring case, so two sets that share even one translation are not unique;
        /// for example, EN "Lost" against "lost" gives false. Evaluation stops at the first match.
        /// A null property on this instance throws NullReferenceException when it is reached, a
        /// null on toCompare just compares unequal, and a null toCompare throws.
        /// </summary>
        public bool IsUnique(WcfLocalizedString toCompare)
        {
            return
                !EN.Equals(toCompare.EN, StringComparison.OrdinalIgnoreCase) &&
                !ES.Equals(toCompare.ES, StringComparison.OrdinalIgnoreCase) &&
                !IT.Equals(toCompare.IT, StringComparison.OrdinalIgnoreCase) &&
                !PT.Equals(toCompare.PT, StringComparison.OrdinalIgnoreCase) &&
                !FR.Equals(toCompare.FR, StringComparison.OrdinalIgnoreCase) &&
                !DE.Equals(toCompare.DE, StringComparison.OrdinalIgnoreCase) &&
                !KO.Equals(toCompare.KO, StringComparison.OrdinalIgnoreCase) &&
                !JA.Equals(toCompare.JA, StringComparison.OrdinalIgnoreCase) &&
                !ZH.Equals(toCompare.ZH, StringComparison.OrdinalIgnoreCase)
            ;
        }

        /// <summary>
        /// Maps a Languages value to its property; any value outside the nine listed cases returns
        /// EN. A language that was never set returns null.
        /// </summary>
        public string GetLocalized(Languages language)
        {
            switch (language)
            {
                case Languages.French: return FR;
                case Languages.German: return DE;
                case Languages.Italian: return IT;
                case Languages.Portuguese: return PT;
                case Languages.Spanish: return ES;
                case Languages.English: return EN;
                case Languages.Korean: return KO;
                case Languages.Japanese: return JA;
                case Languages.Chinese: return ZH;
                default: return EN;
            }
        }

        /// <summary>
        /// Chooses the text by the two-letter code of the current UI culture, so fr-CA and fr-FR
        /// both return FR. Any other culture, including the invariant culture with its code iv,
        /// returns EN, and the result can be null when that language is unset.
        /// </summary>
        public override string ToString()
        {
            switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
            {
                case "fr": return FR;
                case "de": return DE;
                case "it": return IT;
                case "pt": return PT;
                case "es": return ES;
                case "en": return EN;
                case "ko": return KO;
                case "ja": return JA;
                case "zh": return ZH;
                default: return EN;
            }
        }
    }
}
