/*
 * Holds a version string, "1.0", in a public mutable static field.
 */
using System;

namespace IxbeRel.Android
{
	public class IxbeRelVer
	{
		public static String ver = "1.0";
		public IxbeRelVer ()
		{
		}
	}
}
