/*
 * Implements a library of text, number, regex, encoding, rounding, GUID and encryption functions.
 * Most of its methods take a ResultWriter, an argument count and an Argument array. They read
 * their inputs through get_type_from, get_string, get_int, get_float and get_bytes, and write one
 * result through ret_string, ret_int, returnInt, returnDouble or ret_any. The type code from
 * get_type_from steers most functions: code 5 normally short-circuits to ret_any, code 4 is read
 * as bytes and decoded as UTF-8, and codes 1 to 3 are read as text. Culture-sensitive functions
 * check names with IsValidCultureLocale and otherwise use the culture built from ul. Depending on
 * the function, a failure surfaces as ret_any, an empty string, or the exception message written
 * as the result.
 */
using System;
using System.Data;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

internal partial class FormulaFunctions
{

		#region C2 STRING FUNCTIONS

		/// <summary>
		/// Find a string index in a string, or binary data
		/// </summary>
		private static void IndexOf(ResultWriter writer, int count, Argument[] args)
		{


			// Both a source and a search value are required before any lookup runs.
			if (count < 2)
            {
                return;
            }

            // A code 5 on either the source or the search value writes ret_any before the switch
            // reads any text.
            if (get_type_from(args[0]) == 5) { ret_any(writer); return; }
            if (get_type_from(args[1]) == 5) { ret_any(writer); return; }

            // RegEx holds the name of a string comparison mode, not a pattern. It changes only
            // when a fourth string argument supplies one, and it is passed to
            // GetStringComparisonFromString on every search.
            string RegEx = string.Empty;
            int Index = 0;
            // Found starts at -1, the same not-found value String.IndexOf returns, and is held as
            // Int64 for ret_int.
            Int64 Found = -1;

			
			// Codes 1 to 3 are read directly as text, while code 4 is read as bytes and decoded as
			// UTF-8 before the same search logic runs.
			switch (get_type_from(args[0]))
			{
				case 1:
				case 2:
				case 3:

					string source = get_string(args[0]);
					string search = get_string(args[1]);
					
					
					// The count bands decide how many optional arguments are honoured: two
					// arguments search from position 0, three add a start index, and four add the
					// comparison name.
					if (count > 1 && count <= 2)
					{
						Found = source.IndexOf(search, Index, GetStringComparisonFromString(RegEx));
						ret_int(writer, Found);
					}
					if (count > 2 && count <= 3)
					{
						// The start index is taken only when the third argument has type code 1
						// and is not negative; otherwise the search starts at 0. Example: source
						// hello, search l and start 3 give 3, while start 0 gives 2.
						if (get_type_from(args[2]) == 1 && get_int(args[2]) > -1) { Index = get_int(args[2]); }
						// An index past the end yields -1 instead of letting String.IndexOf throw.
						// An index exactly equal to the length is still allowed and searches the
						// empty tail.
						Found = Index > source.Length ? -1 : source.IndexOf(search, Index, GetStringComparisonFromString(RegEx));
						ret_int(writer, Found);
					}
					if (count > 3 && count <= 4)
					{
						if (get_type_from(args[2]) == 1 && get_int(args[2]) > -1) { Index = get_int(args[2]); }
						// Only a code 3 fourth argument replaces the comparison name; any other
						// type leaves RegEx unchanged.
						if (get_type_from(args[3]) == 3) { RegEx = get_string(args[3]); }
						Found = Index > source.Length ? -1 : source.IndexOf(search, Index, GetStringComparisonFromString(RegEx));
						ret_int(writer, Found);
						return;
					}

					break;

				case 4:

					byte[] source2;
					string search2 = get_string(args[1]);

					source2 = get_bytes(args[0]);

					// Binary input is interpreted as UTF-8, so the returned positions count UTF-16
					// characters of the decoded text, not byte offsets.
					string newsource2 = System.Text.Encoding.UTF8.GetString(source2);

					if (count > 1 && count <= 2)
					{
						Found = newsource2.IndexOf(search2, Index, GetStringComparisonFromString(RegEx));
						ret_int(writer, Found);
					}
					if (count > 2 && count <= 3)
					{
						if (get_type_from(args[2]) == 1 && get_int(args[2]) > -1) { Index = get_int(args[2]); }
						// Uses the same bound check as the text branch, measured against the
						// length of the decoded string.
						Found = Index > newsource2.Length ? -1 : newsource2.IndexOf(search2, Index, GetStringComparisonFromString(RegEx));
						ret_int(writer, Found);
					}
					if (count > 3 && count <= 4)
					{
						if (get_type_from(args[2]) == 1 && get_int(args[2]) > -1) { Index = get_int(args[2]); }
						if (get_type_from(args[3]) == 3) { RegEx = get_string(args[3]); }
						Found = Index > newsource2.Length ? -1 : newsource2.IndexOf(search2, Index, GetStringComparisonFromString(RegEx));
						ret_int(writer, Found);
						return;
					}

					break;

				case 5:

					ret_any(writer);
					break;
			}			
            
		}

		/// <summary>
		/// Replaces a number of characters at a one-based position with another string
		/// </summary>
		private static void ReplaceAt(ResultWriter writer, int count, Argument[] args)
		{
			// All four arguments are mandatory: the source, a one-based position, the length to
			// remove and the text to insert.
			if (count < 4) { ret_any(writer); return; }

			for (int i = 0; i < 4; i++)
			{
				// Code 4 and code 5 arguments are both rejected here, so this function never
				// decodes binary input.
				if (get_type_from(args[i]) == 5 || get_type_from(args[i]) == 4) { ret_any(writer); return; }
			}

			string outVal = string.Empty;
			string source = get_string(args[0]);
			int position = get_int(args[1]);
			int length = get_int(args[2]);
			string insert = get_string(args[3]);

			// Converts one-based to zero-based, so position 1 becomes index 0. A value of 0 or
			// below is left as it is and passed straight to Remove.
			if (position > 0) { position--; }

			try
			{
				// Remove followed by Insert at the same index swaps out the removed span. Example:
				// abcdef with position 2, length 3 and insert XY gives index 1; Remove leaves aef,
				// and Insert gives aXYef. An out-of-range position or length makes Remove throw,
				// which becomes ret_any.
				outVal = source.Remove(position, length).Insert(position, insert);
			}
			catch (Exception)
			{
				ret_any(writer); return;
			}

			ret_string(writer, outVal, -1, PlainFormat);
		}

		/// <summary>
		/// Reverses the characters of a string
		/// </summary>
		private static void ReverseString(ResultWriter writer, int count, Argument[] args)
		{
			// A code 5 argument yields ret_any before any text is read.
			if (get_type_from(args[0]) == 5) { ret_any(writer); return; }

			string outVal = string.Empty;
			string str = string.Empty;

			switch (get_type_from(args[0]))
			{
				case 5:
					ret_any(writer); return;

				case 1:
				case 2:
				case 3:
					str = get_string(args[0]);
					break;

				case 4:
					byte[] makeStr = get_bytes(args[0]);
					// Binary input is decoded as UTF-8 first, so the reversal works on characters
					// of the decoded text.
					str = System.Text.Encoding.UTF8.GetString(makeStr);
					break;
			}

			try
			{
				// Reversal works per UTF-16 char. abc becomes cba, but a surrogate pair or a
				// combining sequence is reordered char by char along with everything else.
				char[] chars = str.ToCharArray();
				Array.Reverse(chars);
				outVal = new string(chars);
			}
			catch (Exception)
			{
				ret_any(writer); return;
			}

			ret_string(writer, outVal, -1, PlainFormat);
		}

		/// <summary>
		/// Pads a string on the left, or on the right, to a total width with a padding character
		/// </summary>
		private static void PadString(ResultWriter writer, int count, Argument[] args)
		{
			// The source, the width and the pad character are required; a fourth argument is
			// optional and picks the side.
			if (count < 3) { ret_any(writer); return; }

			if (get_type_from(args[0]) == 5 || get_type_from(args[1]) == 5 || get_type_from(args[2]) == 5) { ret_any(writer); return; }

			string outVal = string.Empty;
			string str = string.Empty;

			switch (get_type_from(args[0]))
			{
				case 5:
					ret_any(writer); return;

				case 1:
				case 2:
				case 3:
					str = get_string(args[0]);
					break;

				case 4:
					byte[] makeStr = get_bytes(args[0]);
					str = System.Text.Encoding.UTF8.GetString(makeStr);
					break;
			}

			int width = 0;
			// The width is read only from a code 1 argument; any other type keeps width 0. With a
			// width no larger than the text length, PadLeft and PadRight return the text
			// unchanged.
			if (get_type_from(args[1]) == 1)
			{
				width = get_int(args[1]);
			}

			string padChar = " ";
			// A pad argument is accepted only if it is code 3 and exactly one character after
			// trimming. Anything else, including a blank, falls back to a single space.
			if (get_type_from(args[2]) == 3 && get_string(args[2]).Trim().Length == 1)
			{
				padChar = get_string(args[2]).Trim();
			}

			int direction = 0;
			// The direction is read only when exactly four arguments are passed and the fourth is
			// code 1. The value 1 pads on the right; any other value pads on the left.
			if (count == 4 && get_type_from(args[3]) == 1)
			{
				direction = get_int(args[3]);
			}

			try
			{
				// Example: text 7, width 3 and pad 0 give 007 with the default direction, and 700
				// with direction 1.
				if (direction == 1)
				{
					outVal = str.PadRight(width, System.Convert.ToChar(padChar));
				}
				else
				{
					outVal = str.PadLeft(width, System.Convert.ToChar(padChar));
				}
			}
			catch (Exception ex)
			{
				// A failure such as a negative width is not reported through ret_any; the
				// exception message itself becomes the returned text.
				outVal = ex.Message;
			}

			ret_string(writer, outVal, -1, PlainFormat);
		}

		/// <summary>
		/// Determines whether a string starts with another string, optionally ignoring case and using a culture
		/// </summary>
		private static void StringStartsWith(ResultWriter writer, int count, Argument[] args)
		{
			// A code 5 on either the source or the prefix yields ret_any before any comparison.
			if (get_type_from(args[0]) == 5 || get_type_from(args[1]) == 5) { ret_any(writer); return; }

			int result = 0;
			string source = get_string(args[0]);
			string search = get_string(args[1]);
			bool ignoreCase = false;
			string locale = "";

			// Any positive code 1 third argument turns on case-insensitive comparison. Zero,
			// negative values and other types keep the comparison case-sensitive.
			if (count > 2 && get_type_from(args[2]) == 1 && get_int(args[2]) > 0)
			{
				ignoreCase = true;
			}

			// A locale that IsValidCultureLocale rejects is cleared, so the fallback below
			// applies.
			if (count > 3 && get_type_from(args[3]) == 3)
			{
				locale = get_string(args[3]);
				if (!IsValidCultureLocale(locale)) { locale = string.Empty; }
			}

			// Locales shorter than five characters, including a cleared one, use the culture built
			// from ul; a name such as en-US has exactly five characters and is used as given. The
			// result is 1 for a match and 0 otherwise, written through returnInt.
			if (locale.Length < 5)
			{
				result = source.StartsWith(search, ignoreCase, new CultureInfo(ul)) ? 1 : 0;
			}
			else
			{
				result = source.StartsWith(search, ignoreCase, new CultureInfo(locale)) ? 1 : 0;
			}

			returnInt(writer, result);
		}

		/// <summary>
		/// Determines whether a string ends with another string, optionally ignoring case and using a culture
		/// </summary>
		private static void StringEndsWith(ResultWriter writer, int count, Argument[] args)
		{
			// Mirrors StringStartsWith using EndsWith, with the same case flag, the same locale
			// validation and the same five-character fallback rule.
			if (get_type_from(args[0]) == 5 || get_type_from(args[1]) == 5) { ret_any(writer); return; }

			int result = 0;
			string source = get_string(args[0]);
			string search = get_string(args[1]);
			bool ignoreCase = false;
			string locale = string.Empty;

			if (args.Length > 2 && get_type_from(args[2]) == 1 && get_int(args[2]) > 0)
			{
				ignoreCase = true;
			}

			if (count > 3 && get_type_from(args[3]) == 3)
			{
				locale = get_string(args[3]);
				if (!IsValidCultureLocale(locale)) { locale = ""; }
			}

			if (locale.Length < 5)
			{
				result = source.EndsWith(search, ignoreCase, new CultureInfo(ul)) ? 1 : 0;
			}
			else
			{
				result = source.EndsWith(search, ignoreCase, new CultureInfo(locale)) ? 1 : 0;
			}

			returnInt(writer, result);
		}

		/// <summary>
		/// Checks whether a string is numeric for the given number styles and culture
		/// </summary>
		private static void IsNumeric(ResultWriter writer, int count, Argument[] args)
		{
			// With no arguments there is nothing to test, so the result is ret_any.
			if (count == 0) { ret_any(writer); return; }
			if (get_type_from(args[0]) == 5) { ret_any(writer); return; }

			string value = string.Empty;

			switch (get_type_from(args[0]))
			{
				case 1:
				case 2:
				case 3:
					value = get_string(args[0]);
					break;

				case 4:
					byte[] valueB = get_bytes(args[0]);
					value = System.Text.Encoding.UTF8.GetString(valueB);
					break;
			}

			// Empty or whitespace-only text returns -1, which stays distinct from 0 for a failed
			// parse and 1 for a successful one.
			if (string.IsNullOrEmpty(value) || value.Trim().Length < 1)
			{
				returnInt(writer, -1); return;
			}

			// Styles start as NumberStyles.None, so without style names only plain digits parse:
			// 12 gives 1, while -12 or 12.5 gives 0.
			NumberStyles styles = NumberStyles.None;
			string styleNames = string.Empty;

			if (count > 1)
			{
				switch (get_type_from(args[1]))
				{
					case 1:
					case 2:
					case 3:
						styleNames = get_string(args[1]);
						break;

					case 4:
						byte[] styleNamesB = get_bytes(args[1]);
						styleNames = System.Text.Encoding.UTF8.GetString(styleNamesB);
						break;
				}
			}

			if (!string.IsNullOrEmpty(styleNames))
			{
				// When SplitChar occurs in the names, the text is split on bars and each trimmed
				// name is OR-ed into styles through GetNumberStyleFromString. A single name is
				// looked up as given.
				if (styleNames.IndexOf(SplitChar) != -1)
				{
					foreach (string style in styleNames.Split(new char[] { '|' }))
					{
						styles |= GetNumberStyleFromString(style.Trim());
					}
				}
				else
				{
					styles |= GetNumberStyleFromString(styleNames);
				}
			}

			string locale = string.Empty;
			if (count > 2 && get_type_from(args[2]) == 3)
			{
				locale = get_string(args[2]).Trim();
			}

			// Only a five-character name that passes IsValidCultureLocale is used; anything else
			// falls back to the culture built from ul.
			if (locale.Trim().Length != 5 || !IsValidCultureLocale(locale))
			{
				locale = ul;
			}

			int result = -1;

			try
			{
				// The ulong path is taken only when the combined styles equal HexNumber exactly,
				// because decimal parsing rejects the hex specifier. For example, FF with
				// HexNumber gives 1. Any other mix containing the hex flag reaches
				// decimal.TryParse, which throws, and the catch writes -1.
				if (styles == NumberStyles.HexNumber)
				{
					ulong hexValue;
					result = ulong.TryParse(value, styles, new CultureInfo(locale), out hexValue) ? 1 : 0;
				}
				else
				{
					decimal decValue;
					result = decimal.TryParse(value, styles, new CultureInfo(locale), out decValue) ? 1 : 0;
				}
			}
			catch (Exception)
			{
				returnInt(writer, -1); return;
			}

			returnInt(writer, result);
		}

		#endregion

		#region C2 Number handling functions

		/// <summary>
		/// Format numeric values by locale
		/// </summary>
		private static void CurrencyFormat(ResultWriter writer, int count, Argument[] args)
		{
			string outVal = "";
			
			// A code 5 argument yields ret_any; every other type is read as text and parsed.
			if (get_type_from(args[0]) == 5) { ret_any(writer); return; }

			decimal Dec;
			// A failed parse leaves Dec at zero, so non-numeric input is formatted as 0 with the
			// chosen number of decimals.
			decimal.TryParse(get_string(args[0]), out Dec);
			
			// The scale of a decimal sits in bits 16 to 23 of the fourth GetBits element, which is
			// byte 2 of the little-endian BitConverter output. Parsing 12.50 keeps scale 2, so the
			// default format is N2 and the input's own precision is kept.
			int[] bits = decimal.GetBits(Dec);
			byte[] shift = BitConverter.GetBytes(bits[3]);
			int noOfDecPlaces = shift[2];
			int tmpDec = -1;
			if (count > 1) { tmpDec = get_int(args[1]);}
			
			// A non-negative second argument overrides the parsed scale, while -1 or a missing
			// argument keeps it. Example: 1234.5 with 0 formats with N0.
			if (tmpDec > -1) { noOfDecPlaces = tmpDec; }
			
			string noOfLocalePlaces = "";
			if (count > 2) { noOfLocalePlaces = get_string(args[2]); }
			// An empty or invalid third argument is cleared, which sends formatting to the culture
			// built from ul.
			if (string.IsNullOrEmpty(noOfLocalePlaces) || !IsValidCultureLocale(noOfLocalePlaces))
				noOfLocalePlaces = string.Empty;

			if (string.IsNullOrEmpty(noOfLocalePlaces) && noOfLocalePlaces.Length < 4)
			{
				// The N format adds group separators, so under an en-US culture 1234.5 with two
				// places becomes 1,234.50.
				outVal = Dec.ToString("N" + noOfDecPlaces, CultureInfo.CreateSpecificCulture(ul));
			}
			else
			{
				outVal = Dec.ToString("N" + noOfDecPlaces, CultureInfo.CreateSpecificCulture(noOfLocalePlaces));
			}

			ret_string(writer, outVal, -1, PlainFormat);
			
		}

		#endregion

		#region C2 Encoding Functions

		/// <summary>
		/// Replaces string elements in a C# composite format string with values in a string array
		/// </summary>
		private static void StringFormat(ResultWriter writer, int count, Argument[] args)
		{
			string outVal = "";

			// Both a composite format string and a delimited list of values are required.
			if (count < 2) { ret_any(writer); return; }
            if (get_type_from(args[0]) == 5 ||  get_type_from(args[1]) == 5) { ret_any(writer); return; }

            string frmt = get_string(args[0]);
            string vals = get_string(args[1]);
			
			string post = "";
			
			// A third argument is used as the delimiter only if it is exactly one character.
			// Otherwise, and when no third argument is given, a bar is used.
			if (count == 3)
			{
				post = get_string(args[2]);
				if (post.Length != 1) { post = "|";}
			}
			else
			{
				post = "|";
			}

            // Each split piece becomes one positional value, always as a string, so numeric
            // specifiers such as {0:N2} leave the text unchanged. Example: format {0}-{1} with
            // values a|b gives a-b.
            object[] arLine = vals.Split(System.Convert.ToChar(post));

           
            try
            {
                outVal = string.Format( frmt, arLine);
            }
            catch (Exception ex)
            {
                // A malformed format, or an index beyond the number of pieces such as {2} with
                // a|b, throws FormatException, whose message becomes the result.
                outVal = ex.Message;
            }

			ret_string(writer, outVal, -1, TextFormat);			
			
		}


		/// <summary>
		/// Replaces string elements in a C# composite format string with values in a string array, with an 
		/// IFormatProvider with a specific culture (locale) for numbers
		/// </summary>
		private static void StringFormatLocale(ResultWriter writer, int count, Argument[] args)
		{
			string outVal = "";

			// At least a locale, a format string and one value are needed; too few arguments go to
			// throw_bool with a usage message.
			if (count < 3) { throw_bool(writer, @"The StringFormatLocale function needs a [IsoLanguage]-[ISOCountry]  locale, a Csharp format string, and a value to be placed in the format string", -1); return; }
			
            // Any code 5 among the arguments yields ret_any before the locale is checked.
            for (int i = 0; i < count; i++)
            {                
                if (get_type_from(args[i]) == 5) { ret_any(writer); return; }
            }

            
            string locale = string.Empty;
            string frmt = string.Empty;

			
			// An invalid locale is reported as a plain string result rather than through
			// throw_bool.
			if (IsValidCultureLocale(get_string(args[0])))
			{
				locale = get_string(args[0]);

			}
			else
			{ ret_string(writer, "Locale is not an ISO-Culture", -1, TextFormat); return; }
				
			frmt = get_string(args[1]);
			
			// The format must contain both an opening and a closing brace, otherwise there is no
			// placeholder to fill.
			if (string.IsNullOrEmpty(frmt) || frmt.IndexOf('{') == -1 || frmt.IndexOf('}') == -1)
			{
				throw_bool(writer, "Format string for StringFormatLocale empty", -1); return;
			}
			
			// Values start at the third argument, so the array holds count minus 2 entries and
			// argument t lands at index t-2.
			object[] newObj = new object[count - 2];

			for (int t = 2; t < count; t++)
			{
				// Each value keeps its native type so numeric specifiers apply: code 1 as an
				// integer, code 2 through get_float, code 3 as a string and code 4 decoded from
				// UTF-8. Example: de-DE with {0:N2} and 1234.5 gives 1.234,50.
				switch (get_type_from(args[t]))
				{
					
					case 5: ret_any(writer); return;
					
					case 3: newObj[t - 2] = get_string(args[t]); continue; 
					case 1: newObj[t - 2] = get_int(args[t]); continue;							
					case 2: newObj[t - 2] = get_float(args[t]); continue;							

					case 4:
						
						byte[] namebuff = get_bytes(args[t]);						
						string nameStr = System.Text.Encoding.UTF8.GetString(namebuff);
						newObj[t - 2] = nameStr; continue;

				}
			}

            
            try
            {
                // Formatting errors are caught, and their message is returned as the text.
                outVal = string.Format(new CultureInfo(locale), frmt, newObj);

            }
            catch (Exception ex)
            {

                outVal = ex.Message;
             
            }
			ret_string(writer, outVal, -1, TextFormat);
			
		}
		

		/// <summary>
		/// Escapes a minimal set of characters in a specified string by replacing them with their escape codes, so
		/// that the regular expression engine interprets them literally
		/// </summary>
		private static void EscapeString(ResultWriter writer, int count, Argument[] args)
		{
			// A code 5 argument yields ret_any; other types are read or decoded to text first.
			if (get_type_from(args[0]) == 5) { ret_any(writer); return; }

			string str = "";

			switch (get_type_from(args[0]))
			{
				case 1:
				case 2:
				case 3:
					 str = get_string(args[0]);
					break;

				case 4:
					byte[] makeStr = get_bytes(args[0]);
					str = System.Text.Encoding.UTF8.GetString(makeStr);
					break;

			}
			string newStr = string.Empty;
			
			try
			{
				// Regex.Escape prefixes metacharacters with a backslash and turns white space into
				// escape codes, so a.b becomes a\.b.
				newStr = Regex.Escape(str);
			}
			catch (Exception)
			{
				ret_any(writer); return;
			}

			ret_string(writer, newStr, -1, TextFormat);
			
		}

		/// <summary>
		/// Converts any escape characters in the specified string to their unescaped representation.
		/// </summary>
		private static void UnEscapeString(ResultWriter writer, int count, Argument[] args)
		{
			if (get_type_from(args[0]) == 5) { ret_any(writer); return; }

			string str = "";

			switch (get_type_from(args[0]))
			{
				case 1:
				case 2:
				case 3:
					 str = get_string(args[0]);
					break;

				case 4:
					byte[] makeStr = get_bytes(args[0]);
					str = System.Text.Encoding.UTF8.GetString(makeStr);
					break;
			}

			string newStr = string.Empty;
			
			try
			{
				// Unescape reverses those escapes. An invalid sequence, such as a lone trailing
				// backslash, throws and produces ret_any instead of partial text.
				newStr = Regex.Unescape(str);
			}
			catch (Exception)
			{
				ret_any(writer); return;
			}
			
			set_bool(get_frame(writer), true);


			ret_string(writer, newStr, -1, TextFormat);
			
		}

		/// <summary>
		/// Encodes a string with the named encoding method
		/// </summary>
		private static void EncodeString(ResultWriter writer, int count, Argument[] args)
		{
			// Both the text and the encoding name are required.
			if (count < 2) { ret_any(writer); return; }
			if (get_type_from(args[0]) == 5 || get_type_from(args[1]) == 5) { ret_any(writer); return; }

			string outVal = string.Empty;
			string str = string.Empty;

			switch (get_type_from(args[0]))
			{
				case 1:
				case 2:
				case 3:
					str = get_string(args[0]);
					break;

				case 4:
					byte[] makeStr = get_bytes(args[0]);
					str = System.Text.Encoding.UTF8.GetString(makeStr);
					break;
			}

			string encoding = get_string(args[1]);

			if (!IsValidEncodingType(encoding)) { return; }

			try
			{
				// The name is matched case-insensitively against method1 to method5, and each
				// helper writes its output through an out parameter. A name that passes
				// IsValidEncodingType but matches none of these returns the text unchanged.
				switch (encoding.ToLower())
				{
					case "method1":
						EncodeMethod1(str, out outVal);
						break;
					case "method2":
						EncodeMethod2(str, out outVal);
						break;
					case "method3":
						EncodeMethod3(str, out outVal);
						break;
					case "method4":
						EncodeMethod4(str, out outVal);
						break;
					case "method5":
						EncodeMethod5(str, out outVal);
						break;
					default:
						outVal = str;
						break;
				}
			}
			catch (Exception)
			{
				// A helper that throws produces an empty string result rather than ret_any.
				outVal = string.Empty;
			}

			ret_string(writer, outVal, -1, PlainFormat);
		}

		/// <summary>
		/// Converts a string, or binary data, to Base64
		/// </summary>
		private static void StringToBase64(ResultWriter writer, int count, Argument[] args)
		{
			string outVal = string.Empty;

			try
			{
				// Text types are UTF-8 encoded before conversion, while binary input is converted
				// byte for byte. Example: hi becomes aGk=.
				switch (get_type_from(args[0]))
				{
					case 1:
					case 2:
					case 3:
						string str = get_string(args[0]);
						outVal = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(str));
						break;

					case 5:
						ret_any(writer);
						return;

					case 4:
						outVal = System.Convert.ToBase64String(get_bytes(args[0]));
						break;
				}
			}
			catch (Exception)
			{
				// A conversion error produces an empty string.
				outVal = string.Empty;
			}

			ret_string(writer, outVal, -1, PlainFormat);
		}

		/// <summary>
		/// Converts a Base64 string back to a UTF-8 string
		/// </summary>
		private static void Base64ToString(ResultWriter writer, int count, Argument[] args)
		{
			if (get_type_from(args[0]) == 5) { ret_any(writer); return; }

			string outVal = string.Empty;

			try
			{
				// The argument is always read as text, so aGk= decodes to hi. Invalid Base64
				// throws FormatException, and its message is returned as the result.
				byte[] decoded = System.Convert.FromBase64String(get_string(args[0]));
				outVal = System.Text.Encoding.UTF8.GetString(decoded);
			}
			catch (Exception ex)
			{
				outVal = ex.Message;
			}

			ret_string(writer, outVal, -1, PlainFormat);
		}

        #endregion

        #region C2 Regex Functions




        private static void MatchCount(ResultWriter writer, int count, Argument[] args)
        {

            // The source and the pattern are both required, and a code 5 on either yields ret_any.
            // The number of matches is written as an integer, or -1 if the regex cannot run.
            if (get_type_from(args[0]) == 5 || get_type_from(args[1]) == 5) { ret_any(writer); return; }

            string source = string.Empty;

            switch (get_type_from(args[0]))
            {
                case 1:
                case 2:
                case 3:
                    source = get_string(args[0]);
                    break;

                case 4:
                    byte[] sourceNumbersB = get_bytes(args[0]);
                    source = System.Text.Encoding.UTF8.GetString(sourceNumbersB);
                    break;
            }

            string pattern = string.Empty;

            switch (get_type_from(args[1]))
            {
                case 1:
                case 2:
                case 3:
                    pattern = get_string(args[1]);
                    break;

                case 4:
                    byte[] patternB = get_bytes(args[1]);
                    pattern = System.Text.Encoding.UTF8.GetString(patternB);
                    break;
            }           

            string rgxOptions = string.Empty;
            Int64 cnt = -1;
            RegexOptions rgx = RegexOptions.None;

            // Options are read only from a code 3 third argument; any other type leaves
            // RegexOptions.None.
            if (count > 2 && get_type_from(args[2]) != 5)
            {
                switch (get_type_from(args[2]))
                {
                    case 3:
                        rgxOptions = get_string(args[2]);
                        break;
                }
            }

            if (!string.IsNullOrEmpty(rgxOptions))
            {
                // Several option names joined by bars are each trimmed and OR-ed together. A
                // single name replaces None directly.
                if (rgxOptions.IndexOf(SplitChar) != -1)
                {
                    string[] arOpts = rgxOptions.Split(new char[] { '|' });

                    foreach( string opt in arOpts)
                    {
                        rgx = rgx | GetRegexOptionFromString(opt.Trim());
                    }
                }
                else
                {
                    rgx = GetRegexOptionFromString(rgxOptions);
                }
            }


            try
            {
                // Matches counts non-overlapping matches: aXbXc with X gives 2, and aaa with aa
                // gives 1. An invalid pattern throws and writes -1.
                cnt = Regex.Matches(source, pattern, rgx).Count;
            }
            catch (Exception)
            {
                ret_int(writer, -1L); return;
            }

            ret_int(writer, cnt);



        }


        private static void RegexReplace(ResultWriter writer, int count, Argument[] args)
        {

            // Only the source is checked for code 5; the pattern and the replacement are read from
            // the second and third arguments by type.
            if (get_type_from(args[0]) == 5 )  { ret_any(writer); return; }

            string newStr = string.Empty;
            string source = string.Empty;

            switch (get_type_from(args[0]))
            {
                case 1:
                case 2:
                case 3:
                    source = get_string(args[0]);
                    break;

                case 4:
                    byte[] makeStr = get_bytes(args[0]);
                    source = Encoding.UTF8.GetString(makeStr);
                    break;
            }


            string pattern = string.Empty;

            switch (get_type_from(args[1]))
            {
                case 1:
                case 2:
                case 3:
                    pattern = get_string(args[1]);
                    break;

                case 4:
                    byte[] patternB = get_bytes(args[1]);
                    pattern = Encoding.UTF8.GetString(patternB);
                    break;
            }

            string replacement = string.Empty;

            switch (get_type_from(args[2]))
            {
                case 1:
                case 2:
                case 3:
                    replacement = get_string(args[2]);
                    break;

                case 4:
                    byte[] replacementB = get_bytes(args[2]);
                    replacement = Encoding.UTF8.GetString(replacementB);
                    break;
            }

            

            string rgxOptions = string.Empty;
            RegexOptions rgx = RegexOptions.None;


            // Options come from the fourth argument of a four-argument call, or from the sixth
            // argument of a six-argument call, where the fourth and fifth carry the count and the
            // start position.
            if (count == 4 && get_type_from(args[3]) == 3)
            {
                rgxOptions = get_string(args[3]);
            }

            if (count == 6 && get_type_from(args[5]) == 3)
            {
                rgxOptions = get_string(args[5]);
            }

            if (!string.IsNullOrEmpty(rgxOptions))
            {
                if (rgxOptions.IndexOf(SplitChar) != -1)
                {
                    string[] arOpts = rgxOptions.Split(new char[] { '|' });

                    foreach (string opt in arOpts)
                    {
                        rgx = rgx | GetRegexOptionFromString(opt.Trim());
                    }
                }
                else
                {
                    rgx = GetRegexOptionFromString(rgxOptions);
                }
            }
                      

            try
            {
                // The limited replace is used only with six arguments whose fourth and fifth are
                // code 1 integers; otherwise every match is replaced.
                if (count == 6 && get_type_from(args[3]) == 1 && get_type_from(args[4]) == 1 )
                {
                    Int32 replaceCount = get_int(args[3]);
                    Int32 startAt = get_int(args[4]);
                    // Example: a1a2a3 with pattern a, replacement b, count 2 and start 0 gives
                    // b1b2a3.
                    newStr = RegexReplaceCount(source, pattern, replacement, replaceCount, startAt, rgx);
                }
                else
                {
                                        
                    newStr = Regex.Replace(source, pattern, replacement, rgx);
                }

            }
            catch (Exception ex)
            {
                // Errors such as an invalid pattern are returned as the exception message rather
                // than through ret_any.
                ret_string(writer, ex.Message, -1, TextFormat); return;
            }

            ret_string(writer, newStr, -1, TextFormat);


        }


        private static string RegexReplaceCount(string source, string pattern, string replacement, int replaceCount, int startAt, RegexOptions options)
        {
            // result starts as the source, so when no match exists at or after startAt the text
            // comes back unchanged.
            string result = source;

            try
            {
                Regex regex = new Regex(pattern, options);

                // The replace runs only when at least one match exists at or after startAt;
                // otherwise the source is returned unchanged.
                if (regex.Match(source, startAt).Success)
                {
                    // Replaces at most replaceCount matches found from startAt onward; a count of
                    // -1 replaces all of them, and text before startAt is kept.
                    result = regex.Replace(source, replacement, replaceCount, startAt);
                }
            }
            catch (Exception ex)
            {
                // Construction or range errors, such as startAt beyond the text length, return the
                // exception message as the new string.
                return ex.Message;
            }

            return result;
        }
        

        #endregion

        #region C2 Math Functions

        /// <summary>
		/// Converts a Fahrenheit Degree to Celcius
		/// </summary>
		private static void CelsiusConvert(ResultWriter writer, int count, Argument[] args)
		{
			if (get_type_from(args[0]) == 5) { ret_any(writer); return; }
            
            double Num = 0.0;
			double Ret =0.0;

            switch (get_type_from(args[0]))
            {
                case 1:
                case 2:
                case 3:
                    // A failed parse leaves Num at 0, so non-numeric input is converted as 0
                    // degrees.
                    double.TryParse(get_string(args[0]), out Num);
                    break;

                case 4:
                    byte[] numbers = get_bytes(args[0]);
				 	double.TryParse(System.Text.Encoding.UTF8.GetString(numbers), out Num);
                    break;

            }

						
			
			try
			{
				// Fahrenheit to Celsius: 212 gives 100 and 32 gives 0, while an input of 0 gives
				// about -17.78.
				Ret = (5.0 / 9.0 ) * (Num - 32.0);
			}
			catch (Exception)
			{
				ret_any(writer); return;
			}
			
			returnDouble(writer, Ret);
			
		}


		/// <summary>
		/// Converts a Celsius Degree to Fahrenheit
		/// </summary>
		private static void FahrenheitConvert(ResultWriter writer, int count, Argument[] args)
		{
			if (get_type_from(args[0]) == 5) { ret_any(writer); return; }

			double Num = 0.0;
			double Ret = 0.0;

            switch (get_type_from(args[0]))
            {
                case 1:
                case 2:
                case 3:
                    // As in the Celsius conversion, unparseable input counts as 0.
                    double.TryParse(get_string(args[0]), out Num);
                    break;

                case 4:
                    byte[] numbers = get_bytes(args[0]);
                    double.TryParse(System.Text.Encoding.UTF8.GetString(numbers), out Num);
                    break;
            }
					
			try
			{
				// Celsius to Fahrenheit: 100 gives 212, and -40 gives -40.
				Ret = (1.8 * Num) + 32.0;

			}
			catch (Exception)
			{
				ret_any(writer); return;
			}
			
			returnDouble(writer, Ret);
			
		}


        private static void SquareRoot(ResultWriter writer, int count, Argument[] args)
        {
            // A code 5 argument yields ret_any; other inputs are parsed to double, with 0 as the
            // fallback.
            if (get_type_from(args[0]) == 5) { ret_any(writer); return; }

            double outVal = 0.0;
            double Num = 0.0;

            switch (get_type_from(args[0]))
            {
                case 1:
                case 2:
                case 3:
                    double.TryParse(get_string(args[0]), out Num);
                    break;

                case 4:
                    byte[] numbers = get_bytes(args[0]);
                    double.TryParse(System.Text.Encoding.UTF8.GetString(numbers), out Num);
                    break;
            }

            try
            {
                // Negative input gives NaN rather than an exception, and NaN is returned as it is:
                // 9 gives 3 and -4 gives NaN.
                outVal = Math.Sqrt(Num);
            }
            catch (Exception)
            {
                returnDouble(writer, outVal); return;
            }

            returnDouble(writer, outVal);
        }


        private static void FloatingEvaluate(ResultWriter writer, int count, Argument[] args)
        {
            // Both the base and the exponent are required, and a code 5 on either yields ret_any.
            if (get_type_from(args[0]) == 5 || get_type_from(args[1]) == 5) { ret_any(writer); return; }

            double outVal = 0.0;
            double d1val = 0.0;
            double d2val = 0.0;


            switch (get_type_from(args[0]))
            {
                case 1:
                case 2:
                case 3:
                    double.TryParse(get_string(args[0]), out d1val);
                    break;

                case 4:
                    byte[] buffer = get_bytes(args[0]);
                    double.TryParse(System.Text.Encoding.UTF8.GetString(buffer), out d1val);
                    break;
            }
    

            switch (get_type_from(args[1]))
            {
                case 1:
                case 2:
                case 3:
                    double.TryParse(get_string(args[1]), out d2val);
                    break;

                case 4:
                    byte[] buffer = get_bytes(args[1]);
                    double.TryParse(System.Text.Encoding.UTF8.GetString(buffer), out d2val);
                    break;
            }
            

            try
            {
                // The first argument is raised to the power of the second: 2 and 10 give 1024, and
                // 4 and 0.5 give 2. Unparseable values count as 0, and Pow(0, 0) is 1.
                outVal = Math.Pow(d1val, d2val);
            }
            catch (Exception)
            {
                returnDouble(writer, outVal); return;
            }

            returnDouble(writer, outVal);

        }


        private static void StringEvaluate(ResultWriter writer, int count, Argument[] args)
        {
            string sEval = string.Empty;

            if (get_type_from(args[0]) == 5) { ret_any(writer); return; }

            switch (get_type_from(args[0]))
            {
                case 1:
                case 2:
                case 3:
                    sEval = get_string(args[0]);
                    break;

                case 4:
                    byte[] buffer = get_bytes(args[0]);
                    sEval = System.Text.Encoding.UTF8.GetString(buffer);
                    break;
            }

            // Text shorter than three characters after trimming, such as 42, is returned unchanged
            // without evaluation.
            if (sEval.Trim().Length >= 3 )
            {

                // DataTable.Compute evaluates the trimmed text as a data column expression:
                // 2*(3+4) gives 14 and 10/4 gives 2.5. The table's Locale is set to the culture
                // from ul first, and a syntax error yields ret_any.
                DataTable dtEval = new DataTable();
                dtEval.Locale = new CultureInfo(ul);
                try
                {
                    sEval = dtEval.Compute(sEval.Trim(), null).ToString();
                }
                catch (System.Exception)
                {
                    ret_any(writer); return;
                }
            }

            ret_string(writer, sEval, -1, PlainFormat);

        }


        private static void CeilingNumeric(ResultWriter writer, int count, Argument[] args)
        {

            double outVal = 0.0;
            double Num = 0.0;
            

            if (get_type_from(args[0]) == 5) { ret_any(writer); return;}

            switch (get_type_from(args[0]))
            {
                case 1:
                case 2:
                case 3:
                    double.TryParse(get_string(args[0]), out Num);
                    break;

                case 4:
                    byte[] numbers = get_bytes(args[0]);
                    double.TryParse(System.Text.Encoding.UTF8.GetString(numbers), out Num);
                    break;

            }


            
            try
            {
                // Ceiling rounds toward positive infinity: 2.1 gives 3, and -2.1 gives -2.
                outVal = Math.Ceiling(Num);
			}
			catch (Exception)
			{
                ret_any(writer); return;
            }
            
            returnDouble(writer, outVal);

        }


        private static void ChopNumeric(ResultWriter writer, int count, Argument[] args)
        {

            double outVal = 0.0;
            double Num = 0.0;


            if (get_type_from(args[0]) == 5) { ret_any(writer); return; }

            switch (get_type_from(args[0]))
            {
                case 1:
                case 2:
                case 3:
                    double.TryParse(get_string(args[0]), out Num);
                    break;

                case 4:
                    byte[] numbers = get_bytes(args[0]);
                    double.TryParse(System.Text.Encoding.UTF8.GetString(numbers), out Num);
                    break;

            }



            try
            {
                outVal = Math.Ceiling(Num);
            }
            catch (Exception)
            {
                ret_any(writer); return;
            }

            returnDouble(writer, outVal);

        }


        private static void StripDecimals(ResultWriter writer, int count, Argument[] args)
        {

            double outVal = 0.0;
            double Num = 0.0;


            if (get_type_from(args[0]) == 5) { ret_any(writer); return; }

            switch (get_type_from(args[0]))
            {
                case 1:
                case 2:
                case 3:
                    double.TryParse(get_string(args[0]), out Num);
                    break;

                case 4:
                    byte[] numbers = get_bytes(args[0]);
                    double.TryParse(System.Text.Encoding.UTF8.GetString(numbers), out Num);
                    break;

            }



            try
            {
                // Truncate drops the fraction toward zero: 2.9 gives 2, and -2.9 gives -2.
                outVal = Math.Truncate(Num);
            }
            catch (Exception)
            {
                ret_any(writer); return;
            }

            returnDouble(writer, outVal);

        }


        private static void RoundNumeric(ResultWriter writer, int count, Argument[] args)
        {

            double outVal = 0.0;
            double Num = 0.0;
            int decPlaces = 0;
            string evenType = "Even";

            // The arguments are the number, the decimal places and the midpoint mode name; a code
            // 5 on either of the first two yields ret_any.
            switch (get_type_from(args[0]))
            {
                case 1:
                case 2:
                case 3:
                    double.TryParse(get_string(args[0]), out Num);
                    break;

                case 4:
                    byte[] numbers = get_bytes(args[0]);
                    double.TryParse(System.Text.Encoding.UTF8.GetString(numbers), out Num);
                    break;

                case 5:
                    ret_any(writer); return;
            }


            
            switch (get_type_from(args[1]))
            {
                case 1:
                case 2:
                case 3:
                    int.TryParse(get_string(args[1]), out decPlaces);
                    break;

                case 4:
                    byte[] numbers = get_bytes(args[1]);
                    int.TryParse(System.Text.Encoding.UTF8.GetString(numbers), out decPlaces);
                    break;

                case 5:
                    ret_any(writer); return;
            }
            // Math.Round accepts only 0 to 15 digits for a double, so values outside that range
            // stop before rounding.
            if (decPlaces < 0 || decPlaces > 15 ) { return; }

            // A code 3 third argument replaces the default mode Even, and only Even or Away,
            // ignoring case, go on to rounding.
            if (get_type_from(args[2]) == 3) { evenType = get_string(args[2]).Trim(); }
            if (string.IsNullOrEmpty(evenType)) { return; }
            if (!evenType.Equals("Even", StringComparison.OrdinalIgnoreCase) && !evenType.Equals("Away", StringComparison.OrdinalIgnoreCase)) { return; }

                                

            try
            {
                // Even rounds midpoints to the even digit, so 2.5 gives 2 and 3.5 gives 4. Away
                // rounds them away from zero, so 2.5 gives 3 and -2.5 gives -3. Because the value
                // is a double, a literal such as 2.675 may not be an exact midpoint.
                if (evenType.Equals("Even", StringComparison.OrdinalIgnoreCase))
                    outVal = Math.Round(Num, decPlaces, MidpointRounding.ToEven);
                if (evenType.Equals("Away", StringComparison.OrdinalIgnoreCase))
                    outVal = Math.Round(Num, decPlaces, MidpointRounding.AwayFromZero);
            }
            catch (Exception)
            {
                ret_any(writer); return;
            }

            // The rounded double is written as text through ToString, which uses the current
            // culture.
            ret_string(writer, outVal.ToString(), -1, TextFormat);

        }



		#endregion

		#region C2 Guid Functions


		/// <summary>
        /// Creates a new GUID string
        /// </summary>
		private static void GUIDGenerator(ResultWriter writer, int count, Argument[] args)
		{			
			string newVal = string.Empty;
            
            try
            {

                // Formatting through {0} uses the Guid's default D form: 32 hex digits in
                // 8-4-4-4-12 groups with hyphens, 36 characters in all.
                newVal = string.Format("{0}", Guid.NewGuid());

              
            }

            catch  
            {
            }

            // If generation throws, an empty string is written.
            ret_string(writer, newVal, -1, TextFormat);
					
		}
		#endregion

		#region C2 Encryption functions     

		/// <summary>
		/// Encrypts a string with a key derived from a passphrase and returns it as Base64
		/// </summary>
		private static void EncryptString(ResultWriter writer, int count, Argument[] args)
		{
			// The first argument is the plain text and the second is the passphrase; a code 5 on
			// either yields ret_any.
			if (get_type_from(args[0]) == 5 || get_type_from(args[1]) == 5) { ret_any(writer); return; }

			string outVal = string.Empty;
			string text = string.Empty;
			string passphrase = string.Empty;

			switch (get_type_from(args[0]))
			{
				case 1:
				case 2:
				case 3:
					text = get_string(args[0]);
					break;

				case 4:
					byte[] textB = get_bytes(args[0]);
					text = System.Text.Encoding.UTF8.GetString(textB);
					break;
			}

			switch (get_type_from(args[1]))
			{
				case 1:
				case 2:
				case 3:
					passphrase = get_string(args[1]);
					break;

				case 4:
					byte[] passphraseB = get_bytes(args[1]);
					passphrase = System.Text.Encoding.UTF8.GetString(passphraseB);
					break;
			}

			// An empty text or passphrase yields ret_any before any key is derived.
			if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(passphrase)) { ret_any(writer); return; }

			try
			{
				byte[] textBytes = System.Text.Encoding.UTF8.GetBytes(text);
				byte[] keyBytes = System.Text.Encoding.UTF8.GetBytes(passphrase);
				// The passphrase is hashed with SHA-256, so any passphrase length gives a 32-byte
				// key for EncryptBytes, and the same passphrase always gives the same key.
				keyBytes = SHA256.Create().ComputeHash(keyBytes);
				// The encrypted bytes are returned as Base64 so they can travel as text;
				// DecryptString expects this form.
				string encrypted = System.Convert.ToBase64String(EncryptBytes(textBytes, keyBytes));
				outVal = string.Format("{0}", encrypted);
			}
			catch
			{
			}

			// Any failure in hashing or in EncryptBytes leaves outVal empty, so an empty string is
			// the error result.
			ret_string(writer, outVal, -1, TextFormat);
		}

		/// <summary>
		/// Decrypts a Base64 string with a key derived from a passphrase
		/// </summary>
		private static void DecryptString(ResultWriter writer, int count, Argument[] args)
		{
			if (get_type_from(args[0]) == 5 || get_type_from(args[1]) == 5) { ret_any(writer); return; }

			string outVal = string.Empty;
			string text = string.Empty;
			string passphrase = string.Empty;

			switch (get_type_from(args[0]))
			{
				case 1:
				case 2:
				case 3:
					text = get_string(args[0]);
					break;

				case 4:
					byte[] textB = get_bytes(args[0]);
					text = System.Text.Encoding.UTF8.GetString(textB);
					break;
			}

			switch (get_type_from(args[1]))
			{
				case 1:
				case 2:
				case 3:
					passphrase = get_string(args[1]);
					break;

				case 4:
					byte[] passphraseB = get_bytes(args[1]);
					passphrase = System.Text.Encoding.UTF8.GetString(passphraseB);
					break;
			}

			if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(passphrase)) { ret_any(writer); return; }

			try
			{
				// The input must be the Base64 produced by EncryptString. The key is derived the
				// same way, so only the same passphrase gives DecryptBytes the matching key.
				byte[] encryptedBytes = System.Convert.FromBase64String(text);
				byte[] keyBytes = System.Text.Encoding.UTF8.GetBytes(passphrase);
				keyBytes = SHA256.Create().ComputeHash(keyBytes);
				byte[] decryptedBytes = DecryptBytes(encryptedBytes, keyBytes);
				// The decrypted bytes are read as UTF-8, the same encoding used on the text before
				// encryption.
				string decrypted = System.Text.Encoding.UTF8.GetString(decryptedBytes);
				outVal = string.Format("{0}", decrypted);
			}
			catch
			{
			}

			// Malformed Base64 or a failure in DecryptBytes leaves an empty string as the result.
			ret_string(writer, outVal, -1, TextFormat);
		}

		#endregion

}
