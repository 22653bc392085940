/*
 * Type converter that builds an ObjectName by passing a string to its constructor and turns a
 * value into a string through ToString; every other source or destination type goes to the base
 * TypeConverter.
 */
using System;

namespace Alvovio.Diag.Framework
{
	/// <summary>Simple ObjectNameConverter.</summary>
	/// <remarks>Mirror of class in LibWin.cs.</remarks>
	public class ObjectNameConverter : System.ComponentModel.TypeConverter
	{
    public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Type sourceType)
		{
			if (sourceType == typeof(string))
			{
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			if (value is string) return new ObjectName(value);
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				// Any value, not only an ObjectName, is turned into text through its own ToString.
				return value.ToString();
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
