/*
 * Splits CSV text into rows of fields and passes each row to a callback with a running row index.
 * The same list is reused and cleared after each call, so the callback must copy it. Quotes group
 * text, and a doubled quote inside quotes yields one quote. Carriage returns are dropped
 * everywhere, even inside quotes.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

public class fgCSVReader
{
	public delegate void ReadLineDelegate(int line_index, List<string> line);

	public static void LoadFromFile(string file_name, ReadLineDelegate line_reader)
	{
		LoadFromString(File.ReadAllText(file_name), line_reader);
	}

	public static void LoadFromString(string file_contents, ReadLineDelegate line_reader)
	{
		int nChars = file_contents.Length;
		int pos = 0;
		List<string> line = new List<string>();
		int line_index = 0;
		StringBuilder current = new StringBuilder();
		bool inQuotes = false;

		while(pos<nChars)
		{
			char curr = file_contents[pos++];
			switch(curr)
			{
			case '"':
				if(!inQuotes) inQuotes = true;
				else if(pos==nChars)
				{
					// A closing quote that is the last character ends the row at once, so the
					// check after the loop finds nothing left.
					inQuotes = false;
					line.Add(current.ToString());
					current.Length = 0;
					line_reader(line_index++, line);
					line.Clear();
				}
				else if(file_contents[pos]=='"')
				{
					current.Append("\"");
					pos++;
				}
				else inQuotes = false;
				break;
			case '\r': break;
			case ',':
			case '\n':
				if(inQuotes) current.Append(curr);
				else
				{
					line.Add(current.ToString());
					current.Length = 0;
					// A row is passed on at '\n' or at a comma that ends the input; plain text
					// after the last separator is passed on after the loop.
					if(curr=='\n' || pos==nChars)
					{
						line_reader(line_index++, line);
						line.Clear();
					}
				}
				break;
			default:
				current.Append(curr);
				break;
			}
		}
		if(current.Length>0 || line.Count>0)
		{
			line.Add(current.ToString());
			line_reader(line_index++, line);
		}
	}
}
