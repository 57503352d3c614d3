using System.Collections.Generic;
using System.Linq;

namespace ZenteNo.Helpers
{
	/// <summary>
	/// Static class that helps working with List class.
	/// </summary>
	public static class ListHelper
	{
		/// <summary>
		/// Method checks whether list is null or empty.
		/// </summary>
		/// <param name="enumerable">
		/// List that we want to check.
		/// </param>
		/// <typeparam name="T">
		/// Type of the list.
		/// </typeparam>
		/// <returns>
		/// True if the list is null or empty. False otherwise.
		/// </returns>
		public static bool IsNullOrEmpty<T>(this IEnumerable<T> enumerable)
		{
			return enumerable == null || !enumerable.Any();
		}


		/// <summary>
		/// Checks whether collection is null or empty.
		/// </summary>
		/// <param name="collection">
		/// Collection to check.
		/// </param>
		/// <typeparam name="T">
		/// Type of the collection.
		/// </typeparam>
		/// <returns>
		/// True if collection is null or empty. False otherwise.
		/// </returns>
		public static bool IsNullOrEmpty<T>(this ICollection<T> collection)
		{
			// Count below one covers zero; a null collection is treated as empty, never as an
			// error.
			return collection == null || collection.Count < 1;
		}
	}
}
