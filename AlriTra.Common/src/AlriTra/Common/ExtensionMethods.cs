/*
 * Uses reflection to trim leading and trailing whitespace from each public instance string
 * property that is readable, writable and not indexed.
 */
using System;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Management;
using System.Reflection;
using System.ServiceModel;
using System.Windows;
using Common.Resources;
using System.Xml.Serialization;

namespace AlriTra.Common
{
	public static class ExtensionMethods
	{
		public static void TrimAllStringProperties( this object item )
		{
			foreach( var prop in item.GetType().GetProperties( BindingFlags.Public | BindingFlags.Instance )
				.Where( prop => prop.PropertyType == typeof( string ) )
				.Where( prop => prop.GetIndexParameters().Length == 0 )
				.Where( prop => prop.CanWrite && prop.CanRead ) )
			{
				var value = (string)prop.GetValue( item, null );
				// Null values are skipped, and the setter runs only when trimming changed the
				// text, so untouched properties are never written.
				if( value == null )
					continue;

				var newValue = value.Trim();
				if( newValue != value )
					prop.SetValue( item, newValue, null );
			}
		}
	}
}
