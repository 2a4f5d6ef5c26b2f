/*
 * Declares plain data holders for command-line switch parsing: a per-switch result, a switch form
 * keyed by an ID string, and a character set.
 */
using System.Collections;

namespace SevenZip.CommandLineParser
{
	public class SwitchResult
	{
		public bool ThereIs;
		public bool WithMinus;
		public ArrayList PostStrings = new ArrayList();
		public int PostCharIndex;

		public SwitchResult()
		{
			ThereIs = false;
		}
	}

	///////////////////////////////////////
	// Command form

	public class CommandForm 
	{
		public string IDString = "";
		public bool PostStringMode = false;
		
		public CommandForm(string idString, bool postStringMode) 
		{
			IDString = idString;
			PostStringMode = postStringMode;
		}
	}

	/// <summary>
	/// Internal to the assembly, unlike the two public classes above.
	/// </summary>
	class CommandSubCharsSet
	{
		public string Chars = "";
		public bool EmptyAllowed = false;
	}
}
