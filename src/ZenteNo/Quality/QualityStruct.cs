/*
 * One flag per toggled element, in the same order as the list it controls.
 */
using System.Collections.Generic;

namespace ZenteNo.Quality
{
	[System.Serializable]
	public class QualityStruct 
	{
		public List<bool> QualityFold;		
	}
}
