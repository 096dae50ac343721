/*
 * Provides a public converter that takes any enum type at construction and an internal one fixed
 * to ToolState. Both are built on ResourceEnumConverter with GUIStrings.ResourceManager.
 */
using System;
using Common.Resources;

namespace AlriTra.Common
{
    public class LocalizedEnumConverter : ResourceEnumConverter
    {
        public LocalizedEnumConverter(Type type) : base(type, GUIStrings.ResourceManager)
        {
        }
    }

    internal class ToolStateLocalizedEnumConverter : ResourceEnumConverter
    {
        public ToolStateLocalizedEnumConverter() : base(typeof(ToolState), GUIStrings.ResourceManager)
        { }
    }

}
