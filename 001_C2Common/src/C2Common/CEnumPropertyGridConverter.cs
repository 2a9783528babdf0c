using System;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Forms;

namespace C2Common
{
	/// <summary>
	/// Converter to provide meaningful text for enumerated items - used in PropertyGrid control (simplified version of the custom converter for Enum)
	/// </summary>
	public class CEnumPropertyGridConverter : EnumConverter
	{
		private Type m_enumType;
		public CEnumPropertyGridConverter(Type type)
			: base(type)
		{
			m_enumType = type;
		}
		#region overriden EnumConverter members
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destType)
		{
			return destType == typeof(string);
		}

		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType)
		{
			//Don't forget to capture the description attribute, otherwise, only
			//the Enum's names are available.
			string strName = Enum.GetName(m_enumType, value);
			// A combination of flags or a value with no member has no field; it shows as ToString
			// gives it.
			if (strName == null)
			{
				return value.ToString();
			}
			FieldInfo fi = m_enumType.GetField(strName);
			DescriptionAttribute dna = (DescriptionAttribute)Attribute.GetCustomAttribute(fi, typeof(DescriptionAttribute));

			if (dna != null)
			{
				return dna.Description;
			}

			// An enum member with no DescriptionAttribute shows its plain name.
			return value.ToString();
		}
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType)
		{
			return srcType == typeof(string);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			//Parse through the Enums .. find a "Description" attribute that matches, then return it's
			//Enum correlation.
			foreach (FieldInfo fi in m_enumType.GetFields())
			{
				// Matches the shown text against each Description; when nothing matches, the text
				// is parsed as a member name, and a bad name throws.
				DescriptionAttribute dna = (DescriptionAttribute)Attribute.GetCustomAttribute(fi, typeof(DescriptionAttribute));

				if (dna != null && (string)value == dna.Description)
				{
					return Enum.Parse(m_enumType, fi.Name);
				}
			}

			return Enum.Parse(m_enumType, (string)value);
		}
		#endregion // overriden EnumConverter members

	}
}
