/*
 * Checks that each string property of GUIStrings has a non-blank resource value in every culture
 * listed by the Languages enum, and adds one line for each gap it finds. The report always starts
 * with its header, so a report holding only the header means nothing is missing.
 */
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Globalization;
using System;

using Common.Resources;

namespace AlriTra.Common
{
	public static class ResourceValidator
	{
		public static string ValidateLocalizedStrings()
		{
			var result = new StringBuilder("Missing Strings:");

			var resourceManager = new ResourceManager("Common.Resources.GUIStrings", typeof(GUIStrings).Assembly);

			// Get all "cultures" which represent languages
			List<string> neededCultures = Enum.GetValues(typeof(Languages)).Cast<Languages>().Select(l => l.ToCultureString()).ToList();

			foreach (var property in typeof(GUIStrings).GetProperties())
			{
				if (property.PropertyType == typeof(string))
				{
					foreach (var culture in neededCultures)
					{
						if (string.IsNullOrWhiteSpace(resourceManager.GetString(property.Name, new CultureInfo(culture))))
						{
							// The header has no line break, so the first entry follows it on the
							// same line.
							result.AppendLine(string.Format("Missing {0} GUIString: {1}", culture, property.Name));
						}
					}
				}
			}

			return result.ToString();
		}
	}
}
