/*
 * Delegate type for callbacks that receive a list of JaltaBexAStarPathInfo entries.
 */
using System.Collections.Generic;

namespace JaltaBex
{
	public delegate void JaltaBexAStarPathFinderEvent (List<JaltaBexAStarPathInfo> arr);
}
