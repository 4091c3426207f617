/*
 * Central registry that maps UIKit, CoreGraphics and System.Drawing types to string converters,
 * plus the string-only CanConvert rules those converters share. ToString and FromString route
 * through GetConverter and the invariant-culture TypeConverter calls, so each subclass's ConvertTo
 * and ConvertFrom supply the actual format.
 */
using CoreGraphics;
using Foundation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using UIKit;

namespace MonoTouch.Design.Server
{
	public abstract class BaseUIKitTypeConverter : TypeConverter
	{
		/// <summary>
		/// Built once in the static constructor and shared, so every lookup of a registered type
		/// returns the same converter instance.
		/// </summary>
		private static readonly Dictionary<Type, TypeConverter> converters;

		static BaseUIKitTypeConverter()
		{
			converters = new Dictionary<Type, TypeConverter>
			{
				{ typeof(CGPoint), new CGPointConverter () },
				{ typeof(CGRect), new CGRectConverter () },
				{ typeof(CGSize), new CGSizeConverter () },
				{ typeof(UIColor), new UIColorConverter () },
				{ typeof(bool), new YesNoBooleanConverter () },
				{ typeof(UIFont), new UIFontConverter () },
				{ typeof(SizeF), new SizeFConverter () },
				{ typeof(RectangleF), new RectangleConverter () },
				{ typeof(NSDate), new NSDateConverter () },
				{ typeof(NSLocale), new NSLocaleConverter () },
				{ typeof(UIEdgeInsets), new UIEdgeInsetsConverter () },
			};
		}

		public static TypeConverter GetConverter (object obj)
		{
			return GetConverter (obj.GetType ());
		}

		public static TypeConverter GetConverter (Type type)
		{
			TypeConverter converter;
			// Lookup is by exact type, so derived types miss the table. Enums then get a new
			// UIKitEnumConverter on each call, and everything else gets the TypeDescriptor
			// default.
			if (!converters.TryGetValue (type, out converter)) {
				if (type.IsEnum)
					converter = new UIKitEnumConverter (type);
				else
					converter = TypeDescriptor.GetConverter (type);
			}
			return converter;
		}

		public static string ToString<TInput> (TInput obj)
		{
			return ToString (typeof (TInput), obj);
		}

		public static string ToString (Type type, object obj)
		{
			return GetConverter (type).ConvertToInvariantString (obj);
		}

		public static TOutput FromString<TOutput> (string val)
		{
			// The converted object is cast to TOutput, so a converter that returns another type
			// throws InvalidCastException.
			return (TOutput)GetConverter (typeof (TOutput)).ConvertFromInvariantString (val);
		}

		protected BaseUIKitTypeConverter ()
		{
		}

		public override bool CanConvertFrom (ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof (string))
				return true;
			return base.CanConvertFrom (context, sourceType);
		}

		public override bool CanConvertTo (ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof (string))
				return true;
			return base.CanConvertTo (context, destinationType);
		}
	}
}
