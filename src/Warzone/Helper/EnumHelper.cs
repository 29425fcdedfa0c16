using Warzone.Systems;
using System;

namespace Warzone.Helper {
	/// <summary>
	/// Contains helper functions for enums such as parsing strings to enum values.
	/// </summary>
	public class EnumHelper
	{
		/// <summary>
		/// Parses a string to it's enum value of the given type.
		/// </summary>
		public static T ParseValue<T>(string str)
		{
			// Enum.Parse is case-sensitive by default and throws for names it does not know.
			if(!typeof(T).IsEnum) {
				throw new Exception("EnumHelper: T has to be an enumerable!");
			}

			return (T)Enum.Parse( typeof(T), str );
		}
	}
}
