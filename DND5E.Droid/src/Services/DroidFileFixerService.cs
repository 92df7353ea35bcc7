using System;
using System.IO;
using System.Text;
using DND5E.Core.Helpers;
using DND5E.Core.Services;


namespace DND5E.Droid.Services
{
	/// <summary>
	/// A tool to fix the XML files, which will not save string arrays or child elements within the parent element correctly, 
	/// hence over-writting the file and removing all necessary information.
	/// </summary>
	public class DroidFileFixerService : IFileFixerService
	{
		/// <summary>
		/// Rewrites each single-line element so its value sits in a CDATA section, and returns the
		/// text without saving it.
		/// </summary>
		public string FixAdventureFile(string filePath)
		{

			//read the source file:
			string sourceData = File.ReadAllText (filePath);

			//first, let's add a return between each set of tags that are next to each other
			string formattedSource = sourceData.Replace ("><", ">\r\n<");
			// Lines are joined again without separators, so the result has no line breaks.
			string[] sourceLines = formattedSource.Split (new string[]{ "\r\n" }, StringSplitOptions.None);

			//we need to deal with each line independently
			StringBuilder buffer = new StringBuilder ();
			foreach (string line in sourceLines) {
				if (line.Contains ("CDATA")) {
					//nothing to do, it is already fine
					buffer.Append (line);
				} else {
					int indexOfStart = line.IndexOf ("<", StringComparison.Ordinal);
					int indexOfEnd = line.IndexOf (">", StringComparison.Ordinal);

					// Lines with no complete opening tag pass through as they are.
					if (indexOfStart < 0 || indexOfEnd < indexOfStart) {
						//no tag on this line, just add it back verbatim:
						buffer.Append (line);
						continue;
					}

					// Everything between the first angle brackets is taken as the element name,
					// e.g. "<Name>Bob</Name>" gives "Name".
					string elementName = line.Substring (indexOfStart + 1, indexOfEnd - 1 - indexOfStart);

					//find out if there is more closing tags at the end of the line:
					var lastEndIndex = line.LastIndexOf ('<');

					// A line whose only tag is its first one (after any indentation) is a bare
					// opening or closing tag and is left unchanged.
					if (lastEndIndex != indexOfStart) {
						string value = getData (elementName, line);

						//wrap the value in the cdata tags
						value = "<![CDATA[" + value + "]]>";

						//write the new data back to the buffer
						buffer.AppendFormat ("{0}{1}{2}", xmlStart (elementName), value, xmlClose (elementName));
					} else {
						//we have a plain line, just add it back verbatim:
						buffer.Append (line);
					}
				}

			}

			return buffer.ToString ();
		}

		string getData(string elementName, string line)
		{
			//base start tag
			string startTag = string.Format ("<{0}>", elementName);
			//base end tag
			string endTag = string.Format ("</", elementName);

			//find the end tag position:
			int endPosition = line.IndexOf (endTag, StringComparison.Ordinal);

			// The value runs from just after the start tag to the first "</", e.g.
			// "  <Name>Bob</Name>" gives "Bob".
			int startPosition = line.IndexOf (startTag, StringComparison.Ordinal) + startTag.Length;
			return line.Substring (startPosition, endPosition - startPosition);
		}

		string xmlStart(string elementName){
			return string.Format ("<{0}>", elementName);
		}

		string xmlClose(string elementName){
			return string.Format ("</{0}>", elementName);
		}

	}
}
