/*
 * Writes log text to the debug output; the params overload appends each extra object's ToString()
 * to the message, with no separator, before writing it.
 */
namespace JaltaBex
{
	public class JaltaBexConsole
	{
		public static void writeLine(string text){ 
			System.Diagnostics.Debug.WriteLine(text);
		}

		public static void writeObject(object obj){ 
			System.Diagnostics.Debug.Write(obj);
		}

		public static void writeLine(string message, params object[] pArr){
			string log = message;
			foreach (object o in pArr) {
				log += o.ToString ();
			}
			writeLine (log);
		}
	}
}
