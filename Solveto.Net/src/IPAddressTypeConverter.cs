using System;
using System.ComponentModel;
using System.Net;
using Solveto;
using System.Net.Sockets;
using System.Globalization;

namespace Solveto.Net
{
	/// <summary>
	/// Represents a converter for IPAddress.
	/// </summary>
	public class IPAddressTypeConverter : TypeConverter
	{
		static IPAddressTypeConverter()
		{
			try
			{
				// Attaches this converter to IPAddress through TypeDescriptor, so
				// TypeDescriptor.GetConverter(typeof(IPAddress)) returns it.
				TypeDescriptor.AddAttributes(typeof(IPAddress), new Attribute[1]
				{
					new TypeConverterAttribute(typeof(IPAddressTypeConverter))
				});
			}
			catch (Exception ex)
			{
				// The failure is logged and not rethrown, because an exception in a static
				// constructor would leave the type unusable.
				Logging.Fail(ex, "Failed to register TypeConverter for IPEndPoint");
			}
		}

		/// <summary>
		/// Registers the converter using <see cref="TypeDescriptor"/>.
		/// </summary>
		/// <remarks>
		/// The registration is done once by the static constructor, which is triggered by calling this method.
		/// </remarks>
		public static void Register()
		{
		}
		
		/// <summary>
		/// Gets whether the converter can convert from the given type.
		/// </summary>
		/// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"></see> that provides a formatting context.</param>
		/// <param name="sourceType">A <see cref="T:System.Type"></see> that represents the type you want to convert from.</param>
		/// <returns>
		/// <c>true</c> if <paramref name="sourceType"/> is <see cref="T:System.String"/>; otherwise the base implementation.
		/// </returns>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
			{
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Converts a string to an <see cref="T:System.Net.IPAddress"/>.
		/// </summary>
		/// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"></see> that provides a formatting context.</param>
		/// <param name="culture">A <see cref="T:System.Globalization.CultureInfo"/> used to maintain culture-specific settings.</param>
		/// <param name="value">The <see cref="T:System.Object"></see> being converted to an <see cref="T:System.Object"></see> of the converter's type.</param>
		/// <returns>
		/// An <see cref="T:System.Net.IPAddress"></see> if value is of type <see cref="T:System.String"></see>, otherwise the base implementation.
		/// </returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string s = value as string;
			if (s != null)
			{
				// IPAddress.Parse throws FormatException on invalid text; it is not caught here.
				return IPAddress.Parse(s);
			}
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Explicitly converts the given instance to a string based on the underlying AddressFamily.
		/// </summary>
		/// <param name="address">An instance.</param>
		/// <returns>ToString for IPv4 and [ToString] for IPv6.</returns>
		public static string ToString(IPAddress address)
		{
			Logging.ValidateArgumentIsNotNull(address, "address");

			string text;
			switch (address.AddressFamily)
			{
				case AddressFamily.InterNetwork:
					text = address.ToString();
					break;
				case AddressFamily.InterNetworkV6:
					text = address.ToString();
					// Brackets keep an IPv6 address apart from a following ":port": "::1" is
					// written as "[::1]".
					if (text.StartsWith("[") && text.EndsWith("]")) 
					{
						// Text that is already bracketed is logged and returned unchanged.
						Logging.Fail("IPAddress.ToString() behavior changed? Now contains [ and ]: {0}", text);
					}
					else 
					{
						text = "[" + text + "]";
					}					
					break;
				default:
					Logging.Fail("{0} not supported", address.AddressFamily);
					// Address families other than IPv4 and IPv6 are rejected.
					throw new NotSupportedException(String.Format("{0} not supported", address.AddressFamily));
			}

			return text;
		}
	}
}
