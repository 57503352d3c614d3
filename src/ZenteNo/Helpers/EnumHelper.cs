using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace ZenteNo.Helpers
{
	/// <summary>
	/// Static class for helping other classes to use Enum-s properly.
	/// </summary>
	public static class EnumHelper
	{
		/// <summary>
		/// Returns string array containing descriptions for each enum.
		/// </summary>
		/// <param name="enumeration">
		/// All enums that you want ot use.
		/// </param>
		/// <returns>
		/// Enum description string array.
		/// </returns>
		public static string[] ToStringArray(Type enumeration)
		{
			// Values are described in the order Enum.GetValues returns them, which is sorted by
			// underlying value, so index i matches the i-th value rather than declaration order.
			IEnumerable<string> list = Enum.GetValues(enumeration).Cast<Enum>().Select(enumerationValue => GetDescription(enumerationValue));
			return list.ToArray();
		}

		/// <summary>
		/// Returns enum's description. To set enums description use DescriptionAttribute.
		/// </summary>
		/// <param name="enumeration">
		/// Enum object that we want to get description from.
		/// </param>
		/// <returns>
		/// If there is no DescriptionAttribute defined returns enum's to string.
		/// If there is DescriptionAttribute defined returns it's value.
		/// </returns>
		public static string GetDescription(Enum enumeration)
		{
			Type type = enumeration.GetType();
			// An enum value that matches no named member, such as a combined flag or an
			// out-of-range cast, finds no member here and falls back to ToString.
			MemberInfo[] memberInfo = type.GetMember(enumeration.ToString());
			if (memberInfo.Length > 0)
			{
				// Only the first DescriptionAttribute is used; inherited attributes are not
				// searched.
				object[] attributes = memberInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
				if (attributes.Length > 0)
					return ((DescriptionAttribute)attributes[0]).Description;
			}

			return enumeration.ToString();
		}
	}
}
