using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Resources;

namespace AlriTra.Common
{
    /// <summary>
    /// Enum converter whose display text comes from a resource manager. The text of a member is
    /// the resource named "&lt;EnumType&gt;_&lt;Member&gt;" (for example "Languages_English"); a member
    /// without a resource shows its own name. Flag enums show the texts of their set flags joined
    /// by ", ". Text converts back to the member it was made from.
    /// </summary>
    public class ResourceEnumConverter : EnumConverter
    {
        private readonly ResourceManager mResourceManager;
        private readonly bool mIsFlagEnum;
        private readonly Dictionary<CultureInfo, Dictionary<string, object>> mLookupTables = new Dictionary<CultureInfo, Dictionary<string, object>>();

        public ResourceEnumConverter(Type type, ResourceManager resourceManager) : base(type)
        {
            mResourceManager = resourceManager;
            mIsFlagEnum = type.IsDefined(typeof(FlagsAttribute), false);
        }

        private string GetValueText(CultureInfo culture, object value)
        {
            string resourceName = string.Format("{0}_{1}", EnumType.Name, Enum.GetName(EnumType, value) ?? value.ToString());
            string text = mResourceManager.GetString(resourceName, culture);
            return string.IsNullOrEmpty(text) ? value.ToString() : text;
        }

        private string GetFlagValueText(CultureInfo culture, object value)
        {
            ulong bits = Convert.ToUInt64(value);
            if (bits == 0 || Enum.IsDefined(EnumType, value))
                return GetValueText(culture, value);

            List<string> texts = new List<string>();
            ulong covered = 0;
            foreach (object flag in Enum.GetValues(EnumType))
            {
                ulong flagBits = Convert.ToUInt64(flag);
                if (flagBits != 0 && (bits & flagBits) == flagBits && (covered & flagBits) != flagBits)
                {
                    texts.Add(GetValueText(culture, flag));
                    covered |= flagBits;
                }
            }
            // Bits that no member names are shown as the number they add up to.
            if (covered != bits)
                texts.Add((bits & ~covered).ToString());
            return string.Join(", ", texts);
        }

        private Dictionary<string, object> GetLookupTable(CultureInfo culture)
        {
            CultureInfo key = culture ?? CultureInfo.CurrentUICulture;
            Dictionary<string, object> table;
            lock (mLookupTables)
            {
                if (!mLookupTables.TryGetValue(key, out table))
                {
                    table = new Dictionary<string, object>();
                    foreach (object value in Enum.GetValues(EnumType))
                    {
                        string text = GetValueText(culture, value);
                        if (!table.ContainsKey(text))
                            table.Add(text, value);
                    }
                    mLookupTables.Add(key, table);
                }
            }
            return table;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value != null && destinationType == typeof(string) && (value.GetType() == EnumType || value is int))
            {
                object enumValue = value.GetType() == EnumType ? value : Enum.ToObject(EnumType, value);
                return mIsFlagEnum ? GetFlagValueText(culture, enumValue) : GetValueText(culture, enumValue);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text != null)
            {
                Dictionary<string, object> table = GetLookupTable(culture);
                object result;
                if (table.TryGetValue(text, out result))
                    return result;

                if (mIsFlagEnum)
                {
                    ulong bits = 0;
                    bool all = true;
                    foreach (string part in text.Split(','))
                    {
                        if (table.TryGetValue(part.Trim(), out result))
                            bits |= Convert.ToUInt64(result);
                        else
                            all = false;
                    }
                    if (all)
                        return Enum.ToObject(EnumType, bits);
                }
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
