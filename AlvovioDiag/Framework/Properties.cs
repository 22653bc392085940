/*
 * Copies public property values from one object to another by reflection. The generic wrappers
 * read the property lists of their type arguments when created and copy at once in their
 * constructor, so creating one is the whole operation. The two-type form matches properties by
 * name; the one-type form uses the same property on both objects.
 */
using System;
using System.Reflection;

namespace Alvovio.Diag.Framework {
	public class Properties<S, D> {
		/// <summary>
		/// Each instance reads these lists again when it is created; they are not shared.
		/// </summary>
		private System.Reflection.PropertyInfo[] sourceProperties = typeof(S).GetProperties();
		private System.Reflection.PropertyInfo[] destProperties = typeof(D).GetProperties();

		public Properties(object sourceObject, object destObject)
		{
			Properties.Copy(sourceProperties, destProperties, sourceObject, destObject);
		}
	}

	public class Properties<T> {
		private System.Reflection.PropertyInfo[] properties = typeof(T).GetProperties();

		public Properties(object sourceObject, object destObject)
		{
			Properties.Copy(properties, sourceObject, destObject);
		}
	}

	public class Properties {
		public static void Copy(PropertyInfo[] sourceProperties, PropertyInfo[] destProperties, Object sourceObject, Object destObject)
		{
			PropertyInfo sourceProperty = null;
			PropertyInfo destProperty = null;

			if (sourceProperties == null || destProperties == null)
			{
				return;
			}

			for (int idx = 0; idx < sourceProperties.Length; idx++)
			{
				sourceProperty = sourceProperties[idx];

				for (int jdx = 0; jdx < destProperties.Length; jdx++)
				{
					destProperty = destProperties[jdx];

					// Only names are compared; the first destination property with the same name
					// receives the value, and SetValue throws if it has no setter or the value's
					// type doesn't fit.
					if (sourceProperty.Name == destProperty.Name)
					{
						destProperty.SetValue(destObject, sourceProperty.GetValue(sourceObject, null), null);
						break;
					}
				}
			}
		}

		public static void Copy(PropertyInfo[] sourceProperties, Object sourceObject, Object destObject)
		{
			PropertyInfo sourceProperty = null;

			if (sourceProperties == null)
			{
				return;
			}

			for (int idx = 0; idx < sourceProperties.Length; idx++)
			{
				sourceProperty = sourceProperties[idx];
				// The same PropertyInfo is used on both objects, so both must be instances of the
				// type the properties came from.
				sourceProperty.SetValue(destObject, sourceProperty.GetValue(sourceObject, null), null);
			}
		}
	}
}
