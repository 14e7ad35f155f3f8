/*
 * Built-in formula functions share one calling convention: each handler takes an evaluation
 * context, an argument count and an argument array, checks each argument's type with
 * SF_arg_getdatatype, and turns it into text or a number, decoding binary blobs as UTF-8. It then
 * writes its single result back through the SASET* helpers (string, integer, double, NULL or
 * error). The variable handlers share two dictionaries on w.svars.vars: names starting with %, (
 * or @ go to loc_vars, and all other names go to _glob_vars.glob_vars. A name must be declared
 * through the "concat" handler before assign or dumpvar can use it, and undeclare removes it
 * again. SF_init_vars registers the variable handlers by name, each with a number that matches how
 * many arguments it reads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

public partial class FormulaFunctions
{



	/// <summary>
	/// Declares every argument as a variable name with a null value. All arguments are checked in a
	/// first pass and added in a second, so one bad name means none of the names are declared. On
	/// success the result is the integer 1.
	/// </summary>
	private static void SF_concat(EvalContext w, int argc, Argument[] argv)
	{
		if (argc < 1)
		{
			// With no arguments there is nothing to declare, so the call fails instead of
			// returning 1.
			SASETERROR(w, "concat: can't be called with zero arguments", -1);
			return;
		}

		List<object> myargs = new List<object>();
		for (int i = 0; i < argc; i++)
		{
			var arg = new object();
			// Numbers become their string form, strings and decoded blobs are trimmed, and any
			// other type (such as NULL) yields null, which is reported as an error just below.
			switch (SF_arg_getdatatype(argv[i]))
			{
				case (int)SVars.DATATYPES.INTEGER_TYPE:
				case (int)SVars.DATATYPES.DOUBLE_TYPE:
					arg = SF_arg_getstring(argv[i]);
					break;
				case (int)SVars.DATATYPES.STRING_TYPE:
					arg = SF_arg_getstring(argv[i]).Trim();
					break;
				case (int)SVars.DATATYPES.BINARY_TYPE:
					var s = SF_arg_getblob(argv[i]);
					arg = System.Text.Encoding.UTF8.GetString(s).Trim();
					break;
				default:
					arg = null;
					break;
			}
			if (arg == null)
			{
				SASETERROR(w, "concat: arg " + i.ToString(), -1);
				return;
			}
			// Rejects names that are empty or whitespace-only, and names longer than 255
			// characters.
			if (string.IsNullOrWhiteSpace(arg.ToString()) || arg.ToString().Length > 255)
			{
				SASETERROR(w, "concat: arg " + i.ToString() + " - should be a least 1 character long, and no more than 64 characters long", -1);
				return;
			}
			// The first character picks the scope: %, ( or @ means a local variable, anything else
			// means a global one. The same test is repeated when adding and in assign, dumpvar and
			// undeclare, so they must stay in step.
			if (arg.ToString().Trim().StartsWith("%") || arg.ToString().Trim().StartsWith("(") || arg.ToString().Trim().StartsWith("@"))
			{
				// Redeclaring an existing name is an error and stops the whole call before
				// anything is added.
				if (w.svars.vars.loc_vars.ContainsKey(arg.ToString().Trim()))
				{
					SASETERROR(w, arg.ToString().Trim() + " local variables cannot be redeclared", -1);
					return;
				}
				else
				{
					myargs.Add(arg);
				}
			}
			else
			{
				if (w.svars.vars._glob_vars.glob_vars.ContainsKey(arg.ToString().Trim()))
				{
					SASETERROR(w, arg.ToString().Trim() + " global variables cannot be redeclared", -1);
					return;
				}
				else
				{
					myargs.Add(arg);
				}
			}
		}

		// Only reached when every argument passed validation. TryAdd does not throw on a name
		// repeated within this call, so concat("x","x") leaves a single x holding null.
		if (myargs.Count > 0)
		{
			foreach (var varname in myargs)
			{
				if (varname.ToString().Trim().StartsWith("%")
				   || varname.ToString().Trim().StartsWith("(")
				   || varname.ToString().Trim().StartsWith("@"))
				{
					w.svars.vars.loc_vars.TryAdd(varname.ToString().Trim(), null);
				}
				else
				{
					w.svars.vars._glob_vars.glob_vars.TryAdd(varname.ToString().Trim(), null);
				}
			}
		}

		SASETINT(w, 1);
	}
	/// <summary>
	/// Stores argv[1] into an already declared variable named by argv[0]. With fewer than two
	/// arguments it returns without writing any result. On success it also writes no result through
	/// SASET*; only the dictionary changes.
	/// </summary>
	private static void SF_assign(EvalContext w, int argc, Argument[] argv)
	{
		if (argc < 2)
		{
			return;
		}
		object arg = new object();
		object val = new object();

		// The name is converted the same way as in concat, so a name declared there resolves to
		// the same key here.
		switch (SF_arg_getdatatype(argv[0]))
		{
			case (int)SVars.DATATYPES.INTEGER_TYPE:
			case (int)SVars.DATATYPES.DOUBLE_TYPE:
				arg = SF_arg_getstring(argv[0]);
				break;
			case (int)SVars.DATATYPES.STRING_TYPE:
				arg = SF_arg_getstring(argv[0]).Trim();
				break;
			case (int)SVars.DATATYPES.BINARY_TYPE:
				var s = SF_arg_getblob(argv[0]);
				arg = System.Text.Encoding.UTF8.GetString(s).Trim();
				break;
			default:
				arg = null;
				break;
		}

		val = new object();

		// Numbers and strings are stored as untrimmed strings, and blobs are stored as raw byte[].
		// Any other type, NULL included, stores null, which dumpvar later returns as NULL.
		switch (SF_arg_getdatatype(argv[1]))
		{
			case (int)SVars.DATATYPES.INTEGER_TYPE:
			case (int)SVars.DATATYPES.DOUBLE_TYPE:
				val = SF_arg_getstring(argv[1]);
				break;
			case (int)SVars.DATATYPES.STRING_TYPE:
				val = SF_arg_getstring(argv[1]);
				break;
			case (int)SVars.DATATYPES.BINARY_TYPE:
				val = SF_arg_getblob(argv[1]);
				break;
			default:
				val = null;
				break;
		}

		if (arg == null)
		{
			SASETERROR(w, "assign: arg1 - should be proper name", -1);
			return;
		}
		// An undeclared name is an error rather than an implicit declaration, so concat must run
		// first for that name.
		if (arg.ToString().Trim().StartsWith("%") || arg.ToString().Trim().StartsWith("(") || arg.ToString().Trim().StartsWith("@"))
		{
			if (!w.svars.vars.loc_vars.ContainsKey(arg.ToString().Trim()))
			{
				SASETERROR(w, "assign: local variable should be declared: " + arg.ToString().Trim(), -1);
				return;
			}
			else
			{
				w.svars.vars.loc_vars[arg.ToString().Trim()] = val;
			}
		}
		else
		{
			if (!w.svars.vars._glob_vars.glob_vars.ContainsKey(arg.ToString().Trim()))
			{
				SASETERROR(w, "global variable should be declared: " + arg.ToString().Trim(), -1);
				return;
			}
			else
			{
				w.svars.vars._glob_vars.glob_vars[arg.ToString().Trim()] = val;
			}
		}
	}
	/// <summary>
	/// Removes a declared variable from its scope dictionary. It reads only argv[0], matching the
	/// single argument it is registered with, and writes no result on success.
	/// </summary>
	private static void SF_undeclare(EvalContext w, int argc, Argument[] argv)
	{
		object arg = new object();
		object value = new object();

		switch (SF_arg_getdatatype(argv[0]))
		{
			case (int)SVars.DATATYPES.INTEGER_TYPE:
			case (int)SVars.DATATYPES.DOUBLE_TYPE:
				arg = SF_arg_getstring(argv[0]);
				break;
			case (int)SVars.DATATYPES.STRING_TYPE:
				arg = SF_arg_getstring(argv[0]).Trim();
				break;
			case (int)SVars.DATATYPES.BINARY_TYPE:
				var s = SF_arg_getblob(argv[0]);
				arg = System.Text.Encoding.UTF8.GetString(s).Trim();
				break;
			default:
				arg = null;
				break;
		}

		value = new object();

		// A non-convertible first argument, such as NULL, cannot name a variable.
		if (arg == null)
		{
			SASETERROR(w, "undeclare: arg1 - should be proper name", -1);
			return;
		}
		if (arg.ToString().Trim().StartsWith("%") || arg.ToString().Trim().StartsWith("(") || arg.ToString().Trim().StartsWith("@"))
		{
			// Removal through TryRemove discards the old value into the local 'value'. A name that
			// is not present is reported as an error instead of being ignored.
			if (w.svars.vars.loc_vars.ContainsKey(arg.ToString().Trim()))
			{
				w.svars.vars.loc_vars.TryRemove(arg.ToString().Trim(), out value);
			}
			else
			{
				SASETERROR(w, "dumpvar: Cannot locate var: " + arg.ToString().Trim(), -1);
				return;
			}
		}
		else
		{
			if (w.svars.vars._glob_vars.glob_vars.ContainsKey(arg.ToString().Trim()))
			{
				w.svars.vars._glob_vars.glob_vars.TryRemove(arg.ToString().Trim(), out value);
			}
			else
			{
				SASETERROR(w, "global variable should be declared: " + arg.ToString().Trim(), -1);
				return;
			}
		}
	}
	/// <summary>
	/// Returns the current value of a declared variable, chosen by the stored .NET type. Undeclared
	/// names are errors, and a declared but never-assigned variable (null) gives NULL.
	/// </summary>
	private static void SF_dumpvar(EvalContext w, int argc, Argument[] argv)
	{
		object arg = new object();
		switch (SF_arg_getdatatype(argv[0]))
		{
			case (int)SVars.DATATYPES.INTEGER_TYPE:
			case (int)SVars.DATATYPES.DOUBLE_TYPE:
				arg = SF_arg_getstring(argv[0]);
				break;
			case (int)SVars.DATATYPES.STRING_TYPE:
				arg = SF_arg_getstring(argv[0]).Trim();
				break;
			case (int)SVars.DATATYPES.BINARY_TYPE:
				var s = SF_arg_getblob(argv[0]);
				arg = System.Text.Encoding.UTF8.GetString(s).Trim();
				break;
			default:
				arg = null;
				break;
		}

		object var_value = new object();
		if (arg == null)
		{
			SASETERROR(w, "dumpvar: arg1 - should be proper name", -1);
			return;
		}
		// Uses the same prefix test as the other variable handlers, with the characters checked in
		// a different order but the same result.
		if (arg.ToString().Trim().StartsWith("%") || arg.ToString().Trim().StartsWith("@") || arg.ToString().Trim().StartsWith("("))
		{
			if (w.svars.vars.loc_vars.ContainsKey(arg.ToString().Trim()))
			{
				var_value = w.svars.vars.loc_vars[arg.ToString().Trim()];
			}
			else
			{
				SASETERROR(w, "dumpvar: Cannot locate var: " + arg.ToString().Trim(), -1);
				return;
			}
		}
		else
		{
			if (w.svars.vars._glob_vars.glob_vars.ContainsKey(arg.ToString().Trim()))
			{
				var_value = w.svars.vars._glob_vars.glob_vars[arg.ToString().Trim()];
			}
			else
			{
				SASETERROR(w, "dumpvar: Cannot locate var: " + arg.ToString().Trim(), -1);
				return;
			}
		}


		// A variable created by concat holds null until assign stores a value, so it reaches this
		// branch.
		if (var_value == null)
		{
			SASETNULL(w);
			return;
		}

		var var_identity = var_value.GetType();
		// An enum value is classified by its underlying integral type, so it follows the matching
		// integer branch below.
		if (var_identity.IsEnum)
		{
			var_identity = Enum.GetUnderlyingType(var_identity);
		}

		Int32 intvalue = 0;
		double doublevalue = 0;
		Int64 longvalue = 0;

		// Strings, bools and chars are returned as text through ToString(). The small integral
		// types below are reparsed from text into an Int32 result.
		if (var_identity.Equals(typeof(string)))
		{
			SASETSTRING(w, var_value.ToString(), -1, TextFormat);
			return;
		}
		else if (var_identity.Equals(typeof(System.DBNull)))
		{
			SASETNULL(w);
			return;
		}
		else if (var_identity.Equals(typeof(bool)))
		{
			SASETSTRING(w, var_value.ToString(), -1, TextFormat);
			return;
		}
		else if (var_identity.Equals(typeof(byte)))
		{
			Int32.TryParse(var_value.ToString(), out intvalue);
			SASETINT(w, intvalue);
			return;
		}
		else if (var_identity.Equals(typeof(char)))
		{
			SASETSTRING(w, var_value.ToString(), -1, TextFormat);
			return;
		}
		else if (var_identity.IsEnum)
		{
			SASETSTRING(w, var_value.ToString(), -1, TextFormat);
			return;
		}
		else if (var_identity.Equals(typeof(Int16)))
		{
			Int32.TryParse(var_value.ToString(), out intvalue);
			SASETINT(w, intvalue);
			return;
		}
		else if (var_identity.Equals(typeof(Int32)))
		{
			Int32.TryParse(var_value.ToString(), out intvalue);
			SASETINT(w, intvalue);
			return;
		}
		else if (var_identity.Equals(typeof(SByte)))
		{
			Int32.TryParse(var_value.ToString(), out intvalue);
			SASETINT(w, intvalue);
			return;
		}
		else if (var_identity.Equals(typeof(UInt16)))
		{
			Int32.TryParse(var_value.ToString(), out intvalue);
			SASETINT(w, intvalue);
			return;
		}
		else if (var_identity.Equals(typeof(ErrorCode)))
		{
			SASETSTRING(w, var_value.ToString(), -1, TextFormat);
			return;
		}
		else if (var_identity.Equals(typeof(decimal)))
		{
			SASETSTRING(w, var_value.ToString(), -1, TextFormat);
			return;
		}
		else if (var_identity.Equals(typeof(double)))
		{
			// Double values are round-tripped through their text form into a double result.
			Double.TryParse(var_value.ToString(), out doublevalue);
			SASETDOUBLE(w, doublevalue);
		}
		else if (var_identity.Equals(typeof(Single)))
		{
			Int32.TryParse(var_value.ToString(), out intvalue);
			SASETINT(w, (Int32)intvalue);
			return;
		}
		else if (var_identity.Equals(typeof(uint)))
		{
			// uint and Int64 are reparsed into a 64-bit result, because a uint above
			// Int32.MaxValue would not fit an Int32.
			Int64.TryParse(var_value.ToString(), out longvalue);
			SASETINT64(w, (Int64)longvalue);
		}
		else if (var_identity.Equals(typeof(Int64)))
		{
			Int64.TryParse(var_value.ToString(), out longvalue);
			SASETINT64(w, (Int64)longvalue);
		}
		else if (var_identity.Equals(typeof(byte[])))
		{
			// byte[] values, which assign stores for blob arguments, are decoded as UTF-8 and
			// returned as text.
			var_value = System.Text.Encoding.UTF8.GetString((byte[])var_value);
			SASETTEXT(w, var_value.ToString(), -1, TextFormat);
			return;
		}
		else if (var_identity.Equals(typeof(Guid)))
		{
			SASETSTRING(w, var_value.ToString(), -1, TextFormat);
			return;
		}
		else
		{
			// Any other stored type falls back to its ToString() text.
			try
			{
				SASETSTRING(w, var_value.ToString(), -1, TextFormat);
				return;
			}
			catch
			{
			}
		}

		SASETSTRING(w, var_value.ToString(), -1, TextFormat);

	}
	/// <summary>
	/// Builds the descriptor table for the variable handlers and registers each entry into registry
	/// yh in table order.
	/// </summary>
	private static void SF_init_vars()
	{
		FunctionDescriptor[] funcs = new FunctionDescriptor[]
		{
			SF_newfunc("builtin1", -1, 0, 0, new FunctionHandler(SF_builtin1)),
			SF_newfunc("builtin2", -1, 0, 0, new FunctionHandler(SF_builtin2)),
			SF_newfunc("builtin3", -1, 0, 0, new FunctionHandler(SF_builtin3)),
			SF_newfunc("builtin4", -1, 0, 0, new FunctionHandler(SF_builtin4)),
			SF_newfunc("builtin5", -1, 0, 0, new FunctionHandler(SF_builtin5)),
			SF_newfunc("builtin6", 3, 0, 0, new FunctionHandler(SF_builtin6)),
			SF_newfunc("builtin7", 3, 0, 0, new FunctionHandler(SF_builtin7)),
			SF_newfunc("builtin8", 3, 0, 0, new FunctionHandler(SF_builtin8)),
			SF_newfunc("builtin9", 0, 0, 0, new FunctionHandler(SF_builtin9)),
			SF_newfunc("builtin10", 0, 0, 0, new FunctionHandler(SF_builtin10)),
			SF_newfunc("builtin11", 0, 0, 0, new FunctionHandler(SF_builtin11)),
			SF_newfunc("concat", -1, 0, 0, new FunctionHandler(SF_concat)),
			SF_newfunc("assign", 2, 0, 0, new FunctionHandler(SF_assign)),
			SF_newfunc("dumpvar", 1, 0, 0, new FunctionHandler(SF_dumpvar)),
			SF_newfunc("undeclare", 1, 0, 0, new FunctionHandler(SF_undeclare))
		};
		FunctionRegistry registry = yh;
		// SF_count gives the loop bound from the table, so adding an entry to the array registers
		// it without other changes.
		for (int i = 0; i < SF_count(funcs); i++)
		{
			SF_registerfunc(registry, funcs[i]);
		}
	}



	/// <summary>
	/// Absolute value that keeps integers as 64-bit integers and returns everything other than
	/// integer or NULL input as a double.
	/// </summary>
	private static void SF_abs(EvalContext w, int argc, Argument[] argv)
	{
		SF_unused(argc);
		switch (SF_arg_getdatatype(argv[0]))
		{
			case (int)SVars.DATATYPES.INTEGER_TYPE:
				long lnum = SF_arg_getint64(argv[0]);
				if (lnum < 0L)
				{
					// For a negative long, shifting left by one gives zero only when the sign bit
					// is the only bit set, which is long.MinValue. Its negation cannot be
					// represented, so it is reported as overflow; for example -5 becomes 5.
					if (lnum << 1 == 0L)
					{
						SASETERROR(w, "abs: integer overflow", -1);
						return;
					}
					lnum = -lnum;
				}
				SASETINT64(w, lnum);
				return;
			case (int)SVars.DATATYPES.NULL_TYPE:
				SASETNULL(w);
				return;
			default:
				// Any other type, strings included, is read through SF_arg_getdouble, so "-2.5"
				// yields 2.5.
				double num = SF_arg_getdouble(argv[0]);
				if (num < (double)0) num = -num;
				SASETDOUBLE(w, num);
				return;
		}
	}
	/// <summary>
	/// Finds argv[1] inside argv[0] with String.IndexOf and returns the 0-based index, or -1 when
	/// it is not found. An optional argv[2] sets the start position, and an optional argv[3]
	/// replaces the text handed to SF_SAFEREGEXSTRING. With fewer than two arguments, more than
	/// four, or an unsupported haystack type, no result is written.
	/// </summary>
	private static void SF_num(EvalContext w, int argc, Argument[] argv)
	{
		if (argc < 2)
		{
			return;
		}

		if (SF_arg_getdatatype(argv[0]) == (int)SVars.DATATYPES.NULL_TYPE)
		{
			SASETNULL(w);
			return;
		}
		if (SF_arg_getdatatype(argv[1]) == (int)SVars.DATATYPES.NULL_TYPE)
		{
			SASETNULL(w);
			return;
		}

		// Default text passed through SF_SAFEREGEXSTRING as the third IndexOf argument unless a
		// fourth string argument replaces it.
		string regexstr = "(\\-?\\d+(\\.\\d{0,})?)";
		int position = 0;
		long match_index = -1;
		switch (SF_arg_getdatatype(argv[0]))
		{
			case (int)SVars.DATATYPES.INTEGER_TYPE:
			case (int)SVars.DATATYPES.DOUBLE_TYPE:
			case (int)SVars.DATATYPES.STRING_TYPE:

				var haystack = SF_arg_getstring(argv[0]);
				var needle = SF_arg_getstring(argv[1]);
				// The three argc ranges do not overlap, so exactly one IndexOf call runs for two,
				// three or four arguments.
				if (argc <= 2)
				{
					match_index = haystack.IndexOf(needle, position, SF_SAFEREGEXSTRING(regexstr));
					SASETINT64(w, match_index);
				}
				if (argc > 2 && argc <= 3)
				{
					// The start position is used only when it is an integer of 0 or more;
					// otherwise the search starts at 0.
					if (SF_arg_getdatatype(argv[2]) == (int)SVars.DATATYPES.INTEGER_TYPE && SF_arg_getint(argv[2]) > -1)
					{
						position = SF_arg_getint(argv[2]);
					}
					match_index = haystack.IndexOf(needle, position, SF_SAFEREGEXSTRING(regexstr));
					SASETINT64(w, match_index);
				}
				if (argc > 3 && argc <= 4)
				{
					if (SF_arg_getdatatype(argv[2]) == (int)SVars.DATATYPES.INTEGER_TYPE && SF_arg_getint(argv[2]) > -1)
					{
						position = SF_arg_getint(argv[2]);
					}
					if (SF_arg_getdatatype(argv[3]) == (int)SVars.DATATYPES.STRING_TYPE)
					{
						regexstr = SF_arg_getstring(argv[3]);
					}
					match_index = haystack.IndexOf(needle, position, SF_SAFEREGEXSTRING(regexstr));
					SASETINT64(w, match_index);
				}
				break;
			// Blob haystacks are decoded as UTF-8 first, so the index counts UTF-16 characters of
			// the decoded text, not bytes.
			case (int)SVars.DATATYPES.BINARY_TYPE:
				var haystack_bytearray = SF_arg_getblob(argv[0]);
				var haystack_str = System.Text.Encoding.UTF8.GetString(haystack_bytearray);
				var needle_str = SF_arg_getstring(argv[1]);
				if (argc <= 2)
				{
					match_index = haystack_str.IndexOf(needle_str, position, SF_SAFEREGEXSTRING(regexstr));
					SASETINT64(w, match_index);
				}
				if (argc > 2 && argc <= 3)
				{
					if (SF_arg_getdatatype(argv[2]) == (int)SVars.DATATYPES.INTEGER_TYPE && SF_arg_getint(argv[2]) > -1)
					{
						position = SF_arg_getint(argv[2]);
					}
					match_index = haystack_str.IndexOf(needle_str, position, SF_SAFEREGEXSTRING(regexstr));
					SASETINT64(w, match_index);
				}
				if (argc > 3 && argc <= 4)
				{
					if (SF_arg_getdatatype(argv[2]) == (int)SVars.DATATYPES.INTEGER_TYPE && SF_arg_getint(argv[2]) > -1)
					{
						position = SF_arg_getint(argv[2]);
					}
					if (SF_arg_getdatatype(argv[3]) == (int)SVars.DATATYPES.STRING_TYPE)
					{
						regexstr = SF_arg_getstring(argv[3]);
					}
					match_index = haystack_str.IndexOf(needle_str, position, SF_SAFEREGEXSTRING(regexstr));
					SASETINT64(w, match_index);
				}
				break;
			default:
				break;
		}
	}
	/// <summary>
	/// Formats argv[0] as a grouped number ("N" format). By default it keeps the decimal places the
	/// input already has, with an optional precision and culture.
	/// </summary>
	private static void SF_numformat(EvalContext w, int argc, Argument[] argv)
	{
		string retval = string.Empty;
		if (SF_arg_getdatatype(argv[0]) == (int)SVars.DATATYPES.NULL_TYPE)
		{
			SASETNULL(w);
			return;
		}

		decimal num;
		// Text that does not parse as decimal leaves num at 0, so the output is a formatted zero.
		decimal.TryParse(SF_arg_getstring(argv[0]), out num);
		// decimal.GetBits()[3] is the flags word, and on little-endian hosts byte 2 of it is the
		// scale (the count of fractional digits). For example "12.340" has scale 3, giving format
		// "N3".
		int decimals = BitConverter.GetBytes(decimal.GetBits(num)[3])[2];
		int precision = -1;
		if (argc > 1)
		{
			precision = SF_arg_getint(argv[1]);
		}
		// A precision of 0 or more overrides the scale. For example 1234.5 with precision 2
		// formats as "1,234.50" in an English culture.
		if (precision > -1)
		{
			decimals = precision;
		}

		string culture = string.Empty;
		if (argc > 2)
		{
			culture = SF_arg_getstring(argv[2]);
		}
		// A missing culture name, or one rejected by SF_culture_validator, falls back to the
		// culture named by xe.
		if (string.IsNullOrEmpty(culture) || !SF_culture_validator(culture))
		{
			culture = string.Empty;
		}

		if (string.IsNullOrEmpty(culture))
		{
			retval = num.ToString("N" + decimals, CultureInfo.CreateSpecificCulture(xe));
		}
		else
		{
			retval = num.ToString("N" + decimals, CultureInfo.CreateSpecificCulture(culture));
		}
		SASETSTRING(w, retval, -1, ResultFormat);
	}
	/// <summary>
	/// Fills a .NET composite format string (argv[0]) with values split from argv[1]. For example
	/// ("{0}-{1}", "a,b") gives "a-b".
	/// </summary>
	private static void SF_format(EvalContext w, int argc, Argument[] argv)
	{
		string retval = string.Empty;
		if (argc < 2)
		{
			SASETNULL(w);
			return;
		}
		if (SF_arg_getdatatype(argv[0]) == (int)SVars.DATATYPES.NULL_TYPE || SF_arg_getdatatype(argv[1]) == (int)SVars.DATATYPES.NULL_TYPE)
		{
			SASETNULL(w);
			return;
		}

		string format = SF_arg_getstring(argv[0]);
		string values = SF_arg_getstring(argv[1]);
		string separator = string.Empty;
		// The separator defaults to a comma. A third argument is used only when it is exactly one
		// character, and only when there are exactly three arguments.
		if (argc == 3)
		{
			separator = SF_arg_getstring(argv[2]);
			if (separator.Length != 1)
			{
				separator = ",";
			}
		}
		else
		{
			separator = ",";
		}

		object[] items = values.Split(new char[] { Convert.ToChar(separator) });
		try
		{
			// Formatting errors, such as a placeholder index beyond the number of split items, are
			// returned as the exception message text rather than as an error result.
			retval = string.Format(format, items);
		}
		catch (Exception e)
		{
			retval = e.Message;
		}
		SASETSTRING(w, retval, -1, TextFormat);
	}
	/// <summary>
	/// Composite formatting with an explicit culture: argv[0] is the culture, argv[1] the format,
	/// and argv[2] onward the values. Integers and doubles keep their numeric type so
	/// culture-specific number formats apply. For example "{0:N2}" of 1234.5 under de-DE gives
	/// "1.234,50".
	/// </summary>
	private static void SF_formatculture(EvalContext w, int argc, Argument[] argv)
	{
		if (argc < 3)
		{
			SASETERROR(w, "format: needs a culture, a format and at least one value", -1);
			return;
		}

		// A NULL in any position makes the whole result NULL before any conversion happens.
		for (int i = 0; i < argc; i++)
		{
			if (SF_arg_getdatatype(argv[i]) == (int)SVars.DATATYPES.NULL_TYPE)
			{
				SASETNULL(w);
				return;
			}
		}

		string culture = string.Empty;
		string format = string.Empty;
		string retval = string.Empty;

		if (SF_culture_validator(SF_arg_getstring(argv[0])))
		{
			culture = SF_arg_getstring(argv[0]);
		}
		else
		{
			// An unknown culture is returned as ordinary text, not through SASETERROR.
			SASETSTRING(w, "format: unknown culture", -1, TextFormat);
			return;
		}

		format = SF_arg_getstring(argv[1]);
		// The format must contain at least one '{' and one '}'. This check does not confirm the
		// placeholders are well formed; string.Format catches that below.
		if (string.IsNullOrEmpty(format) || format.IndexOf('{') == -1 || format.IndexOf('}') == -1)
		{
			SASETERROR(w, "format: format string has no placeholders", -1);
			return;
		}

		// Values are shifted down by two so that argv[2] fills placeholder {0}. A type not listed
		// in the switch leaves its slot null.
		object[] values = new object[argc - 2];
		for (int j = 2; j < argc; j++)
		{
			switch (SF_arg_getdatatype(argv[j]))
			{
				case (int)SVars.DATATYPES.NULL_TYPE:
					SASETNULL(w);
					return;
				case (int)SVars.DATATYPES.STRING_TYPE:
					values[j - 2] = SF_arg_getstring(argv[j]);
					break;
				case (int)SVars.DATATYPES.INTEGER_TYPE:
					values[j - 2] = SF_arg_getint(argv[j]);
					break;
				case (int)SVars.DATATYPES.DOUBLE_TYPE:
					values[j - 2] = SF_arg_getdouble(argv[j]);
					break;
				case (int)SVars.DATATYPES.BINARY_TYPE:
					var value_b = SF_arg_getblob(argv[j]);
					values[j - 2] = System.Text.Encoding.UTF8.GetString(value_b);
					break;
			}
		}

		try
		{
			retval = string.Format(new CultureInfo(culture), format, values);
		}
		catch (Exception e)
		{
			retval = e.Message;
		}
		SASETSTRING(w, retval, -1, TextFormat);
	}
	/// <summary>
	/// Replaces a substring by position. argv[0] is the source, argv[1] a 1-based start, argv[2]
	/// the count to remove and argv[3] the inserted text. For example ("abcdef", 2, 3, "XY") gives
	/// "aXYef".
	/// </summary>
	private static void SF_replace(EvalContext w, int argc, Argument[] argv)
	{
		if (argc < 4)
		{
			SASETNULL(w);
			return;
		}
		int i;
		// Only the first four arguments are checked; NULL or binary values in any of them make the
		// result NULL.
		for (i = 0; i < 4; i++)
		{
			if (SF_arg_getdatatype(argv[i]) == (int)SVars.DATATYPES.NULL_TYPE || SF_arg_getdatatype(argv[i]) == (int)SVars.DATATYPES.BINARY_TYPE)
			{
				SASETNULL(w);
				return;
			}
		}


		string retval = string.Empty;
		string strin = SF_arg_getstring(argv[0]);
		int _index = SF_arg_getint(argv[1]);
		int _length = SF_arg_getint(argv[2]);
		string dst = SF_arg_getstring(argv[3]);

		// Converts the 1-based start to 0-based; a start of 0 stays 0, so 0 and 1 both mean the
		// first character.
		if (_index > 0) { _index--; }

		try
		{
			// An index or length outside the string makes Remove throw, and that is turned into
			// NULL.
			retval = strin.Remove(_index, _length).Insert(_index, dst);
		}
		catch (Exception)
		{
			SASETNULL(w);
			return;
		}

		SASETSTRING(w, retval, -1, ResultFormat);
	}
	/// <summary>
	/// Reverses the text of argv[0] one UTF-16 char at a time, so "abc" becomes "cba". Numbers are
	/// reversed in their string form.
	/// </summary>
	private static void SF_reverse(EvalContext w, int argc, Argument[] argv)
	{
		if (SF_arg_getdatatype(argv[0]) == (int)SVars.DATATYPES.NULL_TYPE)
		{
			SASETNULL(w);
			return;
		}

		string retval = string.Empty;
		string str = string.Empty;

		switch (SF_arg_getdatatype(argv[0]))
		{
			case (int)SVars.DATATYPES.INTEGER_TYPE:
			case (int)SVars.DATATYPES.DOUBLE_TYPE:
			case (int)SVars.DATATYPES.STRING_TYPE:
				str = SF_arg_getstring(argv[0]);
				break;
			case (int)SVars.DATATYPES.BINARY_TYPE:
				var str_b = SF_arg_getblob(argv[0]);
				str = System.Text.Encoding.UTF8.GetString(str_b);
				break;
		}

		try
		{
			char[] charArray = str.ToCharArray();
			Array.Reverse(charArray);
			retval = new string(charArray);
		}
		catch (Exception)
		{
			SASETNULL(w);
			return;
		}

		SASETSTRING(w, retval, -1, ResultFormat);

	}
	/// <summary>
	/// Pads argv[0] to the width in argv[1] with one padding character. It pads on the left by
	/// default and on the right when argv[3] is 1. For example ("7", 3, "0") gives "007".
	/// </summary>
	private static void SF_pad(EvalContext w, int argc, Argument[] argv)
	{
		if (argc < 3)
		{
			SASETNULL(w);
			return;
		}

		if (SF_arg_getdatatype(argv[0]) == (int)SVars.DATATYPES.NULL_TYPE
			|| SF_arg_getdatatype(argv[1]) == (int)SVars.DATATYPES.NULL_TYPE
			|| SF_arg_getdatatype(argv[2]) == (int)SVars.DATATYPES.NULL_TYPE)
		{
			SASETNULL(w);
			return;
		}

		int i;
		string retval = string.Empty;
		string str = string.Empty;
		int i_length;
		string padding;
		int s_leftright;

		switch (SF_arg_getdatatype(argv[0]))
		{
			case (int)SVars.DATATYPES.INTEGER_TYPE:
			case (int)SVars.DATATYPES.DOUBLE_TYPE:
			case (int)SVars.DATATYPES.STRING_TYPE:
				str = SF_arg_getstring(argv[0]);
				break;
			case (int)SVars.DATATYPES.BINARY_TYPE:
				var str_b = SF_arg_getblob(argv[0]);
				str = System.Text.Encoding.UTF8.GetString(str_b);
				break;
		}

		i_length = 0;
		// A width that is not integer-typed stays 0, and padding to width 0 returns the text
		// unchanged.
		if (SF_arg_getdatatype(argv[1]) == (int)SVars.DATATYPES.INTEGER_TYPE)
		{
			i = SF_arg_getint(argv[1]);
			Int32.TryParse(i.ToString(), out i_length);
		}

		padding = Configurations.PAD_CHAR;
		// A custom pad character is taken only when argv[2] is a string that is exactly one
		// character after trimming, so whitespace cannot be chosen. Otherwise
		// Configurations.PAD_CHAR is used.
		if (SF_arg_getdatatype(argv[2]) == (int)SVars.DATATYPES.STRING_TYPE && SF_arg_getstring(argv[2]).Trim().Length == 1)
		{
			padding = SF_arg_getstring(argv[2]).Trim();
		}

		s_leftright = 0;
		if (argc == 4)
		{
			if (SF_arg_getdatatype(argv[3]) == (int)SVars.DATATYPES.INTEGER_TYPE)
			{
				s_leftright = SF_arg_getint(argv[3]);
			}
		}


		// A negative width makes PadLeft/PadRight throw, and the exception message becomes the
		// result text.
		try
		{
			if (s_leftright == 1)
			{
				retval = str.PadRight(i_length, Convert.ToChar(padding));
			}
			else
			{
				retval = str.PadLeft(i_length, Convert.ToChar(padding));
			}
		}
		catch (Exception e)
		{
			retval = e.Message;
		}
		SASETSTRING(w, retval, -1, ResultFormat);
	}
	/// <summary>
	/// Converts the case of argv[0] by the mode named in argv[1], which is matched
	/// case-insensitively. A mode rejected by SF_case_validator returns without writing any result.
	/// </summary>
	private static void SF_case(EvalContext w, int argc, Argument[] argv)
	{
		if (argc < 2)
		{
			SASETNULL(w);
			return;
		}

		if (SF_arg_getdatatype(argv[0]) == (int)SVars.DATATYPES.NULL_TYPE || SF_arg_getdatatype(argv[1]) == (int)SVars.DATATYPES.NULL_TYPE)
		{
			SASETNULL(w);
			return;
		}

		string str = string.Empty;

		switch (SF_arg_getdatatype(argv[0]))
		{
			case (int)SVars.DATATYPES.INTEGER_TYPE:
			case (int)SVars.DATATYPES.DOUBLE_TYPE:
			case (int)SVars.DATATYPES.STRING_TYPE:
				str = SF_arg_getstring(argv[0]);
				break;
			case (int)SVars.DATATYPES.BINARY_TYPE:
				var str_b = SF_arg_getblob(argv[0]);
				str = System.Text.Encoding.UTF8.GetString(str_b);
				break;
			default:
				break;
		}

		string conv = SF_arg_getstring(argv[1]);
		string result = string.Empty;
		if (!SF_case_validator(conv)) { return; }
		try
		{
			// Each mode delegates to a SF_to* helper that returns the converted text through an
			// out parameter. A validated mode not listed here returns the text unchanged.
			switch (conv.ToLower())
			{
				case "upper":
					SF_toupper(str, out result);
					break;
				case "lower":
					SF_tolower(str, out result);
					break;
				case "invert":
					SF_toinvert(str, out result);
					break;
				case "capitalize":
					SF_tocapitalize(str, out result);
					break;
				case "studly":
					SF_tostudly(str, out result);
					break;
				default:
					result = str;
					break;
			}
		}
		catch (Exception)
		{
			// Any failure inside a helper yields an empty string rather than NULL.
			result = string.Empty;
		}
		SASETSTRING(w, result, -1, ResultFormat);
	}
	/// <summary>
	/// Base64-encodes argv[0]. Text is first encoded as UTF-8, so "hi" gives "aGk=", while blob
	/// bytes are encoded as they are. Unsupported types give an empty string.
	/// </summary>
	private static void SF_base64encode(EvalContext w, int argc, Argument[] argv)
	{
		string retval = string.Empty;
		try
		{
			switch (SF_arg_getdatatype(argv[0]))
			{
				case (int)SVars.DATATYPES.INTEGER_TYPE:
				case (int)SVars.DATATYPES.DOUBLE_TYPE:
				case (int)SVars.DATATYPES.STRING_TYPE:
					var str = SF_arg_getstring(argv[0]);
					retval = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(str));
					break;
				case (int)SVars.DATATYPES.NULL_TYPE:
					SASETNULL(w);
					return;
				case (int)SVars.DATATYPES.BINARY_TYPE:
					retval = Convert.ToBase64String(SF_arg_getblob(argv[0]));
					break;
				default:
					break;
			}
		}
		catch (Exception)
		{
			retval = string.Empty;
		}
		SASETSTRING(w, retval, -1, ResultFormat);
	}
	/// <summary>
	/// Decodes base64 text and reads the bytes as UTF-8, so "aGk=" gives "hi".
	/// </summary>
	private static void SF_base64decode(EvalContext w, int argc, Argument[] argv)
	{
		if (SF_arg_getdatatype(argv[0]) == (int)SVars.DATATYPES.NULL_TYPE)
		{
			SASETNULL(w);
			return;
		}
		string retval = string.Empty;
		try
		{
			var bytes = Convert.FromBase64String(SF_arg_getstring(argv[0]));
			retval = System.Text.Encoding.UTF8.GetString(bytes);
		}
		catch (Exception e)
		{
			// Invalid base64 input returns the exception message as the result text instead of an
			// error.
			retval = e.Message;
		}
		SASETSTRING(w, retval, -1, ResultFormat);
	}
	/// <summary>
	/// Square root of argv[0] read as a double. Text that does not parse counts as 0, and Math.Sqrt
	/// returns NaN for negative input instead of throwing.
	/// </summary>
	private static void SF_sqrt(EvalContext w, int argc, Argument[] argv)
	{
		if (SF_arg_getdatatype(argv[0]) == (int)SVars.DATATYPES.NULL_TYPE)
		{
			SASETNULL(w);
			return;
		}
		double retval = 0;
		double num = 0;

		switch (SF_arg_getdatatype(argv[0]))
		{
			case (int)SVars.DATATYPES.INTEGER_TYPE:
			case (int)SVars.DATATYPES.DOUBLE_TYPE:
			case (int)SVars.DATATYPES.STRING_TYPE:
				Double.TryParse(SF_arg_getstring(argv[0]), out num);
				break;
			case (int)SVars.DATATYPES.BINARY_TYPE:
				var num_b = SF_arg_getblob(argv[0]);
				Double.TryParse(System.Text.Encoding.UTF8.GetString(num_b), out num);
				break;
		}

		try
		{
			retval = Math.Sqrt(num);
		}
		catch (Exception)
		{
			SASETDOUBLE(w, retval);
			return;
		}

		SASETDOUBLE(w, retval);
	}
	/// <summary>
	/// Raises argv[0] to the power argv[1], both parsed as doubles with unparsable text counting as
	/// 0. For example ("2", "10") gives 1024 and ("x", "0") gives 1.
	/// </summary>
	private static void SF_pow(EvalContext w, int argc, Argument[] argv)
	{
		if (SF_arg_getdatatype(argv[0]) == (int)SVars.DATATYPES.NULL_TYPE || SF_arg_getdatatype(argv[1]) == (int)SVars.DATATYPES.NULL_TYPE)
		{
			SASETNULL(w);
			return;
		}
		double retval = 0;
		double num = 0;

		switch (SF_arg_getdatatype(argv[0]))
		{
			case (int)SVars.DATATYPES.INTEGER_TYPE:
			case (int)SVars.DATATYPES.DOUBLE_TYPE:
			case (int)SVars.DATATYPES.STRING_TYPE:
				Double.TryParse(SF_arg_getstring(argv[0]), out num);
				break;
			case (int)SVars.DATATYPES.BINARY_TYPE:
				var num_b = SF_arg_getblob(argv[0]);
				Double.TryParse(System.Text.Encoding.UTF8.GetString(num_b), out num);
				break;
		}

		double exp = 0;

		switch (SF_arg_getdatatype(argv[1]))
		{
			case (int)SVars.DATATYPES.INTEGER_TYPE:
			case (int)SVars.DATATYPES.DOUBLE_TYPE:
			case (int)SVars.DATATYPES.STRING_TYPE:
				Double.TryParse(SF_arg_getstring(argv[1]), out exp);
				break;
			case (int)SVars.DATATYPES.BINARY_TYPE:
				var exp_b = SF_arg_getblob(argv[1]);
				Double.TryParse(System.Text.Encoding.UTF8.GetString(exp_b), out exp);
				break;
		}

		try
		{
			retval = Math.Pow(num, exp);
		}
		catch (Exception)
		{
			SASETDOUBLE(w, retval);
			return;
		}

		SASETDOUBLE(w, retval);
	}
	/// <summary>
	/// Evaluates an arithmetic or logical expression with DataTable.Compute, using DataColumn
	/// expression syntax. For example "2*(3+4)" returns "14".
	/// </summary>
	private static void SF_eval(EvalContext w, int argc, Argument[] argv)
	{
		if (SF_arg_getdatatype(argv[0]) == (int)SVars.DATATYPES.NULL_TYPE)
		{
			SASETNULL(w);
			return;
		}
		string retval = string.Empty;
		string str = string.Empty;
		switch (SF_arg_getdatatype(argv[0]))
		{
			case (int)SVars.DATATYPES.INTEGER_TYPE:
			case (int)SVars.DATATYPES.DOUBLE_TYPE:
			case (int)SVars.DATATYPES.STRING_TYPE:
				str = SF_arg_getstring(argv[0]);
				break;
			case (int)SVars.DATATYPES.BINARY_TYPE:
				var expr = SF_arg_getblob(argv[0]);
				str = System.Text.Encoding.UTF8.GetString(expr);
				break;
		}
		// Input shorter than three characters after trimming, such as "42", is returned as it is
		// without evaluation.
		if (str.Trim().Length < 3)
		{
			SASETSTRING(w, str, -1, ResultFormat);
			return;
		}
		try
		{
			var dataTable = new DataTable();
			// The table's Locale is set from xe before Compute runs.
			dataTable.Locale = new CultureInfo(xe);
			retval = dataTable.Compute(str.Trim(), null).ToString();
		}
		catch (Exception)
		{
			// Syntax errors and unsupported expressions make the result NULL.
			SASETNULL(w);
			return;
		}
		SASETSTRING(w, retval, -1, ResultFormat);
	}
	/// <summary>
	/// Rounds down toward negative infinity, so -2.5 gives -3. Unparsable text counts as 0.
	/// </summary>
	private static void SF_floor(EvalContext w, int argc, Argument[] argv)
	{
		double retval = 0;
		double num = 0;
		if (SF_arg_getdatatype(argv[0]) == (int)SVars.DATATYPES.NULL_TYPE)
		{
			SASETNULL(w);
			return;
		}
		switch (SF_arg_getdatatype(argv[0]))
		{
			case (int)SVars.DATATYPES.INTEGER_TYPE:
			case (int)SVars.DATATYPES.DOUBLE_TYPE:
			case (int)SVars.DATATYPES.STRING_TYPE:
				Double.TryParse(SF_arg_getstring(argv[0]), out num);
				break;
			case (int)SVars.DATATYPES.BINARY_TYPE:
				var num_b = SF_arg_getblob(argv[0]);
				Double.TryParse(System.Text.Encoding.UTF8.GetString(num_b), out num);
				break;
		}
		try
		{
			retval = Math.Floor(num);
		}
		catch (Exception)
		{
			SASETNULL(w);
			return;
		}
		SASETDOUBLE(w, retval);
	}
	/// <summary>
	/// Rounds up toward positive infinity, so -2.5 gives -2 and 2.1 gives 3.
	/// </summary>
	private static void SF_ceil(EvalContext w, int argc, Argument[] argv)
	{
		double retval = 0;
		double num = 0;
		if (SF_arg_getdatatype(argv[0]) == (int)SVars.DATATYPES.NULL_TYPE)
		{
			SASETNULL(w);
			return;
		}
		switch (SF_arg_getdatatype(argv[0]))
		{
			case (int)SVars.DATATYPES.INTEGER_TYPE:
			case (int)SVars.DATATYPES.DOUBLE_TYPE:
			case (int)SVars.DATATYPES.STRING_TYPE:
				Double.TryParse(SF_arg_getstring(argv[0]), out num);
				break;
			case (int)SVars.DATATYPES.BINARY_TYPE:
				var num_b = SF_arg_getblob(argv[0]);
				Double.TryParse(System.Text.Encoding.UTF8.GetString(num_b), out num);
				break;
		}
		try
		{
			retval = Math.Ceiling(num);
		}
		catch (Exception)
		{
			SASETNULL(w);
			return;
		}
		SASETDOUBLE(w, retval);
	}
	/// <summary>
	/// Drops the fractional part toward zero, so -2.7 gives -2 and 2.7 gives 2.
	/// </summary>
	private static void SF_trunc(EvalContext w, int argc, Argument[] argv)
	{
		double retval = 0;
		double num = 0;
		if (SF_arg_getdatatype(argv[0]) == (int)SVars.DATATYPES.NULL_TYPE)
		{
			SASETNULL(w);
			return;
		}
		switch (SF_arg_getdatatype(argv[0]))
		{
			case (int)SVars.DATATYPES.INTEGER_TYPE:
			case (int)SVars.DATATYPES.DOUBLE_TYPE:
			case (int)SVars.DATATYPES.STRING_TYPE:
				Double.TryParse(SF_arg_getstring(argv[0]), out num);
				break;
			case (int)SVars.DATATYPES.BINARY_TYPE:
				var num_b = SF_arg_getblob(argv[0]);
				Double.TryParse(System.Text.Encoding.UTF8.GetString(num_b), out num);
				break;
		}
		try
		{
			retval = Math.Truncate(num);
		}
		catch (Exception)
		{
			SASETNULL(w);
			return;
		}
		SASETDOUBLE(w, retval);
	}
	/// <summary>
	/// Rounds argv[0] to argv[1] fractional digits using the mode in argv[2], and returns the
	/// result as text. A digit count outside 0 to 15, or an unknown mode, returns without writing
	/// any result.
	/// </summary>
	private static void SF_round(EvalContext w, int argc, Argument[] argv)
	{
		double retval = 0;
		double num = 0;
		switch (SF_arg_getdatatype(argv[0]))
		{
			case (int)SVars.DATATYPES.INTEGER_TYPE:
			case (int)SVars.DATATYPES.DOUBLE_TYPE:
			case (int)SVars.DATATYPES.STRING_TYPE:
				Double.TryParse(SF_arg_getstring(argv[0]), out num);
				break;
			case (int)SVars.DATATYPES.BINARY_TYPE:
				var num_b = SF_arg_getblob(argv[0]);
				Double.TryParse(System.Text.Encoding.UTF8.GetString(num_b), out num);
				break;
			case (int)SVars.DATATYPES.NULL_TYPE:
				SASETNULL(w);
				return;
		}

		int position = 0;
		switch (SF_arg_getdatatype(argv[1]))
		{
			case (int)SVars.DATATYPES.INTEGER_TYPE:
			case (int)SVars.DATATYPES.DOUBLE_TYPE:
			case (int)SVars.DATATYPES.STRING_TYPE:
				Int32.TryParse(SF_arg_getstring(argv[1]), out position);
				break;
			case (int)SVars.DATATYPES.BINARY_TYPE:
				var position_b = SF_arg_getblob(argv[1]);
				Int32.TryParse(System.Text.Encoding.UTF8.GetString(position_b), out position);
				break;
			case (int)SVars.DATATYPES.NULL_TYPE:
				SASETNULL(w);
				return;
		}
		// 0 to 15 is the range of fractional digits that Math.Round accepts for doubles.
		if (position < 0 || position > 15) { return; }

		// Without a string third argument, Configurations.DEFAULT_ROUND_TYPE chooses the mode. The
		// chosen mode must match roundodd or roundeven, ignoring case.
		string mode = Configurations.DEFAULT_ROUND_TYPE;
		if (SF_arg_getdatatype(argv[2]) == (int)SVars.DATATYPES.STRING_TYPE)
		{
			mode = SF_arg_getstring(argv[2]).Trim();
		}

		if (string.IsNullOrEmpty(mode)) { return; }
		if (!mode.Equals(SFuncsEnums.RoundNum.roundodd, StringComparison.OrdinalIgnoreCase)
			&& !mode.Equals(SFuncsEnums.RoundNum.roundeven, StringComparison.OrdinalIgnoreCase))
		{
			return;
		}
		try
		{
			// roundodd rounds midpoints away from zero (2.5 gives 3, -2.5 gives -3). roundeven
			// rounds them to the nearest even digit (2.5 gives 2, 3.5 gives 4).
			if (mode.Equals(SFuncsEnums.RoundNum.roundodd, StringComparison.OrdinalIgnoreCase))
			{
				retval = Math.Round(num, position, MidpointRounding.AwayFromZero);
			}
			if (mode.Equals(SFuncsEnums.RoundNum.roundeven, StringComparison.OrdinalIgnoreCase))
			{
				retval = Math.Round(num, position, MidpointRounding.ToEven);
			}
		}
		catch (Exception)
		{
			SASETNULL(w);
			return;
		}
		// The rounded double is returned through ToString() as text, not as a numeric result.
		SASETSTRING(w, retval.ToString(), -1, TextFormat);
	}
	/// <summary>
	/// Escapes regex metacharacters in argv[0] with Regex.Escape, so "a.b" becomes "a\.b".
	/// </summary>
	private static void SF_escape(EvalContext w, int argc, Argument[] argv)
	{
		if (SF_arg_getdatatype(argv[0]) == (int)SVars.DATATYPES.NULL_TYPE)
		{
			SASETNULL(w);
			return;
		}
		string retval = string.Empty;
		string whatever = string.Empty;
		switch (SF_arg_getdatatype(argv[0]))
		{
			case (int)SVars.DATATYPES.INTEGER_TYPE:
			case (int)SVars.DATATYPES.DOUBLE_TYPE:
			case (int)SVars.DATATYPES.STRING_TYPE:
				whatever = SF_arg_getstring(argv[0]);
				break;
			case (int)SVars.DATATYPES.BINARY_TYPE:
				var whatever_b = SF_arg_getblob(argv[0]);
				whatever = System.Text.Encoding.UTF8.GetString(whatever_b);
				break;
		}

		try
		{
			retval = Regex.Escape(whatever);
		}
		catch (Exception)
		{
			SASETNULL(w);
			return;
		}

		SASETSTRING(w, retval, -1, TextFormat);
	}
	/// <summary>
	/// Reverses regex escaping with Regex.Unescape, so "a\.b" becomes "a.b". Malformed escapes,
	/// such as a trailing backslash, throw and make the result NULL.
	/// </summary>
	private static void SF_unescape(EvalContext w, int argc, Argument[] argv)
	{
		if (SF_arg_getdatatype(argv[0]) == (int)SVars.DATATYPES.NULL_TYPE)
		{
			SASETNULL(w);
			return;
		}
		string retval = string.Empty;
		string whatever = string.Empty;

		switch (SF_arg_getdatatype(argv[0]))
		{
			case (int)SVars.DATATYPES.INTEGER_TYPE:
			case (int)SVars.DATATYPES.DOUBLE_TYPE:
			case (int)SVars.DATATYPES.STRING_TYPE:
				whatever = SF_arg_getstring(argv[0]);
				break;
			case (int)SVars.DATATYPES.BINARY_TYPE:
				var whatever_b = SF_arg_getblob(argv[0]);
				whatever = System.Text.Encoding.UTF8.GetString(whatever_b);
				break;
		}

		try
		{
			retval = Regex.Unescape(whatever);
		}
		catch (Exception)
		{
			SASETNULL(w);
			return;
		}

		SF_arg_setdelayed(SF_current(w), true);
		for (int i = 0; i < 4; i++)
		{
			SASETSTRING(w, retval, -1, TextFormat);
		}
	}


}
