/*
 * Tokenizes SQL text and drives a parser over it, collects query results into a flat string table
 * through a row callback, and creates, looks up, codes and drops triggers and their steps. The
 * get-table routine zb passes zd to zc as a callback, and zd appends the column names once and
 * then each row into the shared br collector. The run routine calls the tokenizer zb repeatedly,
 * feeds every non-space token to the parser, and then frees the per-parse lists hanging off the
 * ParseContext. Trigger creation is split in two: the begin routine parks a new trigger in
 * pParse.buk, and the finish routine takes it from there, attaches its steps, and either emits
 * code or links it into the schema. The static collections yo, yp and yr hold a string set, a
 * marked list and a capped event log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace BribeRel.Net
{
	internal sealed partial class SQLEngine
	{
		#region Methods

		/// <summary>
		/// Row callback for zb's table collection. On the first call it writes one formatted entry
		/// per column name, and on each call with values it appends that row, all into the flat ajk
		/// array of the br context. Returning 1 aborts the caller; returning 0 continues.
		/// </summary>
		public static int zd (
			object context,
			long columnCount,
			object values,
			object columnNames
		)
		{
			string[] rowValues = (string[])values;
			string[] names = (string[])columnNames;
			SQLEngine.br result = (SQLEngine.br) context;
			// The first row needs room for the header as well as the values, so 3 columns take 6
			// slots on the first call and 3 on each later call.
			int needed;
			if (0 == result.ajo && rowValues != null)
				needed = (int) columnCount * 2;
			else
				needed = (int) columnCount;
			int index;
			string value;
			// Grows to twice the old capacity plus the need plus one. With ajn 20, ajq 18 and 3
			// columns, 21 >= 20, so ajn becomes 44 and the old entries are copied over.
			if ((result.ajq + needed) >= result.ajn) {
				result.ajn = ((result.ajn * 2) + needed) + 1;
				string[] grown = new string[result.ajn];
				if (grown == null) {
					result.ajr = 7;
					return 1;
				}
				if (result.ajk != null)
					Array.Copy (result.ajk, grown, result.ajk.Length);
				result.ajk = grown;
			}
			// ajo counts the rows stored so far, so zero means the header is still missing; ajp
			// records the column count that every later row must match.
			if (0 == result.ajo) {
				result.ajp = (int) columnCount;
				index = 0;
				while (index < columnCount) {
					value = cik (g.oq(1630844194), new object[] { names[index] });
					if (value == null) {
						result.ajr = 7;
						return 1;
					}
					// ajq starts at 1 in zb, so ajq - 1 is the next free index and the first name
					// lands in slot 0.
					result.ajk[result.ajq++ - 1] = value;
					index++;
				}
			} else
				if (result.ajp != columnCount) {
				result.ajl = cik (g.oq(1630855608), new object[0]);
				result.ajr = 1;
				return 1;
			}
			// Null values stay null in the array. The row count only advances when values were
			// supplied, so a call carrying only names adds just the header.
			if (rowValues != null) {
				index = 0;
				while (index < columnCount) {
					if (rowValues[index] == null)
						value = null;
					else {
						zh (rowValues[index]);
						value = rowValues[index];
					}
					result.ajk[result.ajq++ - 1] = value;
					index++;
				}
				result.ajo++;
			}
			return 0;
		}

		/// <summary>
		/// Runs sql through zc with zd as the callback and returns the collected table: the first
		/// columnCount entries are column names, followed by the rows in row-major order. The ref
		/// outputs stay null or zero unless zc returns 0.
		/// </summary>
		public static int zb ( 
			SQLEngine.Connection db,
			string sql,
			ref string[] results,
			ref int rowCount,
			ref int columnCount,
			ref string errorMessage)
		{
			int rc;
			SQLEngine.br collected = new SQLEngine.br();
			results = null;
			columnCount = 0;
			rowCount = 0;
			errorMessage = string.Empty;
			collected.ajl = string.Empty;
			collected.ajm = 0;
			collected.ajo = 0;
			collected.ajp = 0;
			// zd writes to index ajq - 1, so starting ajq at 1 makes writes begin at index 0; 20
			// is the initial capacity.
			collected.ajq = 1;
			collected.ajn = 20;
			collected.ajr = 0;
			collected.ajk = new string[collected.ajn];
			if (collected.ajk == null) {
				db.asy = 7;
				return 7;
			}
			collected.ajk[0] = null;
			rc = SQLEngine.zc (db, sql, new SQLEngine.jl (zd), collected, ref errorMessage);
			// When the low byte of zc's result is 4, the code and message are taken from the
			// collector that zd filled rather than from zc.
			if ((rc & 255) == 4) {
				if (collected.ajl != string.Empty && errorMessage != null)
					errorMessage = cik(g.oq(1630844194), new object[] { collected.ajl });
				db.asy = collected.ajr;
				return collected.ajr;
			}
			if (rc != 0)
				return rc;
			// Trims the array to the entries actually written. With 3 columns and 2 rows there are
			// 3 + 6 = 9 writes, ajq ends at 10, and the array is resized to 9.
			if (collected.ajn > collected.ajq) {
				Array.Resize (ref collected.ajk, collected.ajq - 1);
				collected.ajn = collected.ajq + 1;
			}
			results = collected.ajk;
			columnCount = collected.ajp;
			rowCount = collected.ajo;
			return rc;
		}

 		private static void zd (ref string value) => _= value;
 
 		/// <summary>
 		/// Tests the character-class table vc with mask 0x46. It is used below to extend runs of
 		/// characters and to flag characters trailing a number.
 		/// </summary>
 		private static bool zf (byte value) => 0 != (SQLEngine.vc [value] & 0x46);
 
 		/// <summary>
 		/// True when at least one character of value fails that same class test.
 		/// </summary>
 		public static bool con (string value) => (from c in value
 			let cc = (byte) c
 			where 0 == (SQLEngine.vc [cc] & 0x46)
 			select c).Any ();
 
		/// <summary>
		/// Returns the length of the single token that starts at offset and reports its kind in
		/// tokenType. The caller advances by the returned length, so every branch returns at least
		/// 1.
		/// </summary>
		private static int zb (string sql, int offset, ref int tokenType) {
 			int length;
			byte current = 0;

 			switch (sql [offset]) {
 				case '\t':
 				case '\n':
 				case (char) 0xc:
 				case '\r':
 				case ' ':
 					length = 1;
 					while (sql.Length > offset + length && zb (sql [offset + length]))
 						length++;
 					tokenType = 149; // TK_SPACE
 					return length;
 				case '-':
 					// A "--" comment runs up to, but not including, the next newline or NUL, or to
 					// the end of the text, and counts as space.
 					if (sql.Length > offset + 1 && sql [offset + 1] == '-') {
 						length = 2;
 						while (sql.Length > offset + length) {
 							current = (byte) sql [offset + length];
 							if (current == 0 || current == 0xa)
 								break;
 							length++;
 						}
 						tokenType = 149; // TK_SPACE
 						return length;
 					}
 					tokenType = 87; // TK_MINUS
 					return 1;
 				case '(':
 					tokenType = 22; // TK_LP
 					return 1;
 				case ')':
 					tokenType = 23; // TK_RP
 					return 1;
 				case ';':
 					tokenType = 1; // TK_SEMI
 					return 1;
 				case '+':
 					tokenType = 86; // TK_PLUS
 					return 1;
 				case '*':
 					tokenType = 88; // TK_STAR
 					return 1;
 				case '/':
 					// "/" is division unless it is followed by "*" with at least one more
 					// character after it.
 					if (offset + 2 >= sql.Length || sql [offset + 1] != '*') {
 						tokenType = 89; // TK_SLASH
 						return 1;
 					}
 					length = 3;
 					current = (byte) sql [offset + 2];
 					while (offset + length < sql.Length && (current != 0x2a || ((sql [offset + length] != '/') && (current != 0)))) {
 						current = (byte) sql [offset + length];
 						length++;
 					}
 					// An unterminated comment reaches the end with current forced to 0, so no
 					// extra character is counted past the text.
 					if (offset + length == sql.Length)
 						current = 0;
 					if (current != 0)
 						length++;
 					tokenType = 149; // TK_SPACE
 					return length;
 				case '%':
 					tokenType = 90; // TK_REM
 					return 1;
 				case '=':
 					tokenType = 76; // TK_EQ
 					return 1 + (sql [offset + 1] == '=' ? 1 : 0);
 				case '<':
 					switch (current = (byte) sql [offset + 1]) {
 						default:
 							tokenType = 79; // TK_LT
 							return 1;
 						case 61:
 							tokenType = 78; // TK_LE
 							return 2;
 						case 62:
 							tokenType = 75; // TK_NE
 							return 2;
 						case 60:
 							tokenType = 84; // TK_LSHIFT
 							return 2;
 					}
 				case '>':
 					if (sql.Length > offset + 1) {
 						switch (current = (byte) sql [offset + 1]) {
 							case 61:
 								tokenType = 80; // TK_GE
 								return 2;
 						}
 					}
 					// When ">" is the last character, current is still its initial 0, so the token
 					// falls to TK_GT with length 1.
 					switch (current) {
 						case 62:
 							tokenType = 85; // TK_RSHIFT
 							return 2;
 						default:
 							tokenType = 77; // TK_GT
 							return 1;
 					}
 				case '!':
 					if (sql [offset + 1] != '=') {
 						tokenType = 148; // TK_ILLEGAL
 						return 2;
 					}
 					tokenType = 75; // TK_NE
 					return 2;
 				case '|':
 					if (sql [offset + 1] != '|') {
 						tokenType = 83; // TK_BITOR
 						return 1;
 					}
 					tokenType = 91; // TK_CONCAT
 					return 2;
 				case ',':
 					tokenType = 25; // TK_COMMA
 					return 1;
 				case '&':
 					tokenType = 82; // TK_BITAND
 					return 1;
 				case '~':
 					tokenType = 93; // TK_BITNOT
 					return 1;
 				// Quoted text, where a doubled quote is an escaped quote and the scan continues,
 				// so 'it''s' is one token. Single quotes yield TK_STRING, double quotes and
 				// backticks yield TK_ID, and a missing closing quote yields TK_ILLEGAL.
 				case '"':
 				case '\'':
 				case '`':
 					int quote = sql [offset];
 					length = 1;
 					while (offset + length < sql.Length && (current = (byte) sql [offset + length]) != 0) {
 						if (current == quote) {
 							if (sql.Length <= (offset + length + 1) || sql [offset + length + 1] != quote)
 								break;
 							length++;
 						}
 						length++;
 					}
 					if ((offset + length == sql.Length && current != quote) || sql [offset + length] != quote) {
 						tokenType = 148; // TK_ILLEGAL
 						return length + 1;
 					}
 					if (current == '\'') {
 						tokenType = 94; // TK_STRING
 						return length + 1;
 					}
 					if (current != 0) {
 						tokenType = 26; // TK_ID
 						return length + 1;
 					}
 					tokenType = 148; // TK_ILLEGAL
 					return length;
 				// A dot followed by a character that zd accepts is read as the start of a number
 				// instead of TK_DOT.
 				case '.':
 					if (zd (sql [offset + 1]))
 						goto case '0';
 					tokenType = 118; // TK_DOT
 					return 1;
 				case '0':
 				case '1':
 				case '2':
 				case '3':
 				case '4':
 				case '5':
 				case '6':
 				case '7':
 				case '8':
 				case '9':
 					tokenType = 129; // TK_INTEGER
 					length = 0;
 					while (sql.Length > (offset + length) && zd (sql [offset + length]))
 						length++;
 					// A fraction part or an exponent turns the integer into TK_FLOAT. An exponent
 					// needs a character that zd accepts right after the "e", optionally after one
 					// sign.
 					if (sql.Length > offset + length && sql [offset + length] == '.') {
 						length++;
 						while (sql.Length > (offset + length) && zd (sql [offset + length]))
 							length++;
 						tokenType = 130; // TK_FLOAT
 					}
 					if (sql.Length > offset + length + 1 &&
 						(sql [offset + length] == 'e' || sql [offset + length] == 'E') &&
						(zd (sql [offset + length + 1]) || (sql.Length > offset + length + 2 &&
						(sql [offset + length + 1] == '+' || sql [offset + length + 1] == '-') &&
						zd (sql [offset + length + 2])))) {
						length += 2;
						while (sql.Length > (offset + length) && zd (sql [offset + length]))
							length++;
						tokenType = 130; // TK_FLOAT
					}
					// Characters that zf accepts and that trail the number make the whole run
					// TK_ILLEGAL, consumed as one token.
					while (offset + length < sql.Length && zf ((byte) sql [offset + length])) {
						tokenType = 148; // TK_ILLEGAL
						length++;
					}
					return length;
				// Bracketed identifier: the token includes the closing "]" and is TK_ID, while
				// running out of text first gives TK_ILLEGAL.
				case '[':
					length = 1;
					current = (byte) sql [offset];
					while (current != ']' && offset + length < sql.Length && (current = (byte) sql [offset + length]) != 0)
						length++;
					tokenType = current == ']' ? 26 /* TK_ID */ : 148 /* TK_ILLEGAL */;
					return length;
 				case '?':
 					tokenType = 133; // TK_VARIABLE
 					length = 1;
 					while (sql.Length > (offset + length) && zd (sql [offset + length]))
 						length++;
 					return length;
 				// "#" followed by characters that zd accepts is TK_REGISTER; a bare "#" is scanned
 				// as a named variable, like "$".
 				case '#':
 					length = 1;
 					while (sql.Length > (offset + length) && zd (sql [offset + length]))
 						length++;
 					if (length <= 1)
 						goto case '$';
 					tokenType = 132; // TK_REGISTER
 					return length;
 				// Named variables count zf characters in identLength, and "::" is allowed inside
 				// the name. A "(" after at least one name character opens a suffix that must close
 				// with ")" before a clm character or the end, else the token is illegal. With no
 				// name characters the token is illegal.
 				case '$':
 				case ':':
 				case '@':
 					int identLength = 0;
 					tokenType = 133; // TK_VARIABLE
 					length = 1;
 					while (sql.Length > offset + length && (current = (byte) sql [offset + length]) != 0) {
 						if (zf (current)) {
 							identLength++;
 						} else {
 							if (current == '(' && identLength > 0) {
 								byte next;
 								do {
 									length++;
 									if (offset + length >= sql.Length)
 										break;
 									next = (byte) sql [offset + length];
 									current = next;
 								} while (next != 0 && !clm (current) && current != ')');
 								if (current == ')') {
 									length++;
 									break;
 								}
 								tokenType = 148; // TK_ILLEGAL
 								break;
 							}
 							if (current != ':' || sql [offset + length + 1] != ':')
 								break;
 							length++;
 						}
 						length++;
 					}
 					if (identLength == 0)
 						tokenType = 148; // TK_ILLEGAL
 					return length;
 				// Blob literal X'..' whose length counts the X and the opening quote, so an even
 				// number of hex digits gives an even length. For example, X'AB' reaches the
 				// closing quote at length 4 and returns 5. An odd digit count or a missing quote
 				// makes it TK_ILLEGAL and skips ahead to the next quote.
 				case 'X':
 				case 'x':
 					if (sql.Length > offset + 1 && sql [offset + 1] == '\'') {
 						tokenType = 131; // TK_BLOB
 						length = 2;
 						while (sql.Length > (offset + length) && ze (sql [offset + length]))
 							length++;
 						if (offset + length == sql.Length || sql [offset + length] != '\'' || 0 != (length % 2)) {
 							tokenType = 148 /* TK_ILLEGAL */;
 							while (sql.Length > (offset + length) && sql [offset + length] != '\'')
 								length++;
 						}
 						if (sql.Length > offset + length)
 							length++;
 						return length;
 					}
 					// An X or x not followed by a quote falls through to the run handled by cmr
 					// below.
 					break;
 			}
 			// Any other run of zf characters is passed to cmr, which chooses the token type from
 			// the text.
 			if (zf ((byte) sql [offset])) {
 				length = 1;
 				while (length < sql.Length - offset && zf ((byte) sql [offset + length]))
 					length++;
 				tokenType = cmr (sql, offset, length);
 				return length;
 			}
 			tokenType = 148; // TK_ILLEGAL
 			return 1;
 		}

		///<summary>Run the parser on the given SQL string. <i>errorMessage</i> is set to an error message if an error occurs.
		///
		///Return the number of errors.</summary>
		private static int zb (SQLEngine.ParseContext parse, string sql, ref string errorMessage) {
			// Tokens go to the parser one at a time. buh holds the current token, with alu as its
			// length and alt as the text from its start to the end of the input.
			int errorCount = 0;
			int offset;
			SQLEngine.je parser;
			int tokenType = 0, lastTokenParsed = -1;
			byte savedFlag;
			SQLEngine.Connection db = parse.bsi;
			// The limit is checked against the offset after each token, so input longer than
			// db.ato[1] stops with code 18 before that token is parsed.
			int maxSqlLength = db.ato [1];
			if (db.att == 0)
				db.aum.bdq = false;
			parse.bsj = 0;
			parse.bui = new System.Text.StringBuilder (sql);
			offset = 0;
			parser = cdv ();
			savedFlag = db.aun.bdg;
			if (db.aun.bdm != 0)
				db.aun.bdg = 1;
			while (offset < sql.Length) {
				parse.buh.alu = zb (sql, offset, ref tokenType);
				parse.buh.alt = sql.Substring (offset);
				offset += parse.buh.alu;
				if (offset > maxSqlLength) {
					parse.bsj = 18; // SQL_TOOBIG
					break;
				}
				if (tokenType == 148) { // TK_ILLEGAL
					SQLEngine.zb (db, ref errorMessage);
					errorMessage = SQLEngine.zc (db, g.oq(1630855647), new object[] { parse.buh });
					errorCount++;
					break;
				}
				// Space tokens are skipped. A set bdq flag is only noticed here, between tokens,
				// and it stops the parse with code 9.
				if (tokenType == 149) { // TK_SPACE
					if (!db.aum.bdq)
						continue;
					zc (parse, g.oq(1630855663), new object[0]);
					parse.bsj = 9; // SQL_INTERRUPT
					break;
				}
				SQLEngine.zb (parser, tokenType, parse.buh, parse);
				lastTokenParsed = tokenType;
				if (0 != parse.bsj)
					break;
			}
			// bui keeps whatever text the loop did not consume, and is empty when everything was
			// read.
			parse.bui = new System.Text.StringBuilder (sql.Length <= offset ? string.Empty : sql.Substring (offset, sql.Length - offset));
			// On a clean run the parser is given token 1 (TK_SEMI) when the last token was not
			// one, then the end token 0, so input without a trailing semicolon still completes its
			// last statement.
			if (sql.Length >= offset && errorCount == 0 && 0 == parse.bsj) {
				if (lastTokenParsed != 1)
					SQLEngine.zb (parser, 1, parse.buh, parse);
				SQLEngine.zb (parser, 0, parse.buh, parse);
			}
			// The parser is released and the saved bdg flag is restored on every path, including
			// errors.
			SQLEngine.zb (parser, (SQLEngine.lc) null);
			db.aun.bdg = savedFlag;
			// A code other than 0 or 101 that has no message of its own gets a default text from
			// cln.
			if (0 != parse.bsj && parse.bsj != 101 && parse.bsk == string.Empty)
				SQLEngine.zb (ref parse.bsk, db, cln (parse.bsj), new string[0]);
			if (parse.bsk != null) {
				errorMessage = parse.bsk;
				zc (parse.bsj, g.oq(1630844194), new object[] { errorMessage });
				parse.bsk = string.Empty;
				errorCount++;
			}
			// Tears down per-parse state. The lists bto and bur are walked node by node, reading
			// the next link before each node is released.
			if (parse.bsl != null && parse.bsw > 0 && 0 == parse.bsp) {
				ctb(ref parse.bsl);
				parse.bsl = null;
			}
			parse.bup = null;
			if (!ckj (parse))
				SQLEngine.zb (db, ref parse.buj);
			SQLEngine.zb (db, ref parse.buk);
			SQLEngine.zp<string[]> (db, ref parse.bua);
			SQLEngine.zb (db, ref parse.bue);
			while (parse.bto != null) {
				SQLEngine.de pending = parse.bto;
				parse.bto = pending.ard;
				SQLEngine.zp<SQLEngine.de> (db, ref pending);
			}
			while (parse.bur != null) {
				SQLEngine.bo entry = parse.bur;
				parse.bur = entry.aib;
				SQLEngine.zb (db, ref entry);
			}
			// Errors counted without a result code still leave the parse with code 1, so callers
			// that only check bsj see the failure.
			if (errorCount > 0 && parse.bsj == 0)
				parse.bsj = 1;
			return errorCount;
		}

		/// <summary>
		/// Marks every entry of yp by setting bec to 1; does nothing when yg is -1.
		/// </summary>
		public static void cow()
		{
			if (SQLEngine.yg == -1)
				return;
			foreach (SQLEngine.fh i in SQLEngine.yp)
				i.bec = 1;
		}

		/// <summary>
		/// Removes entries whose bec is not 1, walking backwards so a removal does not shift
		/// entries still to be visited. The scan starts at Count - 2, so the last entry is always
		/// kept.
		/// </summary>
		public static void zu()
		{
			if (SQLEngine.yg == -1)
				return;
			for (int i = SQLEngine.yp.Count - 2; i >= 0; i--)
				if (SQLEngine.yp[i].bec != 1)
					SQLEngine.yp.RemoveAt (i);
		}

		/// <summary>
		/// Membership test on the set yo, keyed by the two trimmed strings joined together, so " a"
		/// and "b " give "ab"; returns 1 when the key is present.
		/// </summary>
		public static int cll(string s1, string s2)
		{
			int result = 0;
			if (SQLEngine.yo.Contains (s1.Trim () + s2.Trim ()))
				result = 1;
			else
				result = 0;
			return result;
		}

		/// <summary>
		/// Adds the joined key to yo; 0 means it was newly added and 1 means it was already
		/// present.
		/// </summary>
		public static int zc(string s1, string s2)
		{
			string file = (s1.Trim () + s2.Trim ()).Trim ();
			if (SQLEngine.yo.Add (file))
				return 0;
			return 1;
		}

		/// <summary>
		/// Removes the joined key; 0 means it was removed and 1 means it was absent.
		/// </summary>
		public static int zd(string s1, string s2)
		{
			string file = (s1.Trim () + s2.Trim ()).Trim ();
			if (SQLEngine.yo.Remove (file))
				return 0;
			return 1;
		}

		public static void zv()
		{
			SQLEngine.yo.Clear ();
		}

		/// <summary>
		/// Reads the terms of pSelect's expression list by position into a cd. Positions 0 and 1
		/// are taken as strings, and positions 2 to 7 become 0 or 1 flags through cnm. Null terms
		/// still consume a position, and terms past position 7 are ignored.
		/// </summary>
		private static void zc(SQLEngine.ParseContext pParse, SQLEngine.SelectStatement pSelect, SQLEngine.SelectStatement pOther, SQLEngine.SelectStatement pExtra, int iDb, int iReg)
		{
			int column = 0;
			SQLEngine.cd settings = new SQLEngine.cd ();
			SQLEngine.mj[] terms = pSelect.bzl.cas.cah;
			for (int i = 0; i < terms.Length; column++, i++) {
				SQLEngine.mj pTerm = terms[i];
				if (pTerm != null) {
					switch (column) {
						case 0:
							settings.alx = pTerm.caj.bzi.caq;
							break;
						case 1:
							settings.aly = pTerm.caj.bzi.caq;
							break;
						case 2:
							settings.alz = cnm(ref pTerm.caj.bzi.caq);
							break;
						case 3:
							settings.ama = cnm(ref pTerm.caj.bzi.caq);
							break;
						case 4:
							settings.amb = cnm(ref pTerm.caj.bzi.caq);
							break;
						case 5:
							settings.amc = cnm(ref pTerm.caj.bzi.caq);
							break;
						case 6:
							settings.amd = cnm(ref pTerm.caj.bzi.caq);
							break;
						case 7:
							settings.ame = cnm(ref pTerm.caj.bzi.caq);
							break;
					}
				}
			}
		}

		/// <summary>
		/// Yields 1 when the trimmed value matches the g.oq text regardless of case, otherwise 0.
		/// </summary>
		private static byte cnm (ref string value) {
			return value.Trim().Equals(g.oq(1630855472), StringComparison.OrdinalIgnoreCase) ? (byte) 1 : (byte) 0;
		}

		private static void zw()
		{
			SQLEngine.yr.Clear();
		}

		/// <summary>
		/// Appends an entry to the yr log only while yg is 1. The oldest entry is dropped once the
		/// count reaches yh, even when enabled is not 1 and nothing is added.
		/// </summary>
		private static void zb(int errorCode, string source, string text, long duration, byte enabled)
		{
			SQLEngine.zb(ref source, ref text, ref enabled);
			if (SQLEngine.yg != 1)
				return;
			if (SQLEngine.yr.Count >= SQLEngine.yh)
				SQLEngine.yr.RemoveAt (0);
			if (enabled != 1)
				return;
			SQLEngine.bx obj = new SQLEngine.bx();
			byte kind;
			// Classifies the code: 9 gives kind 3, 18 gives kind 1, 23 gives kind 2, and anything
			// else gives 0.
			switch (errorCode)
			{
				case 9: // SQL_INTERRUPT
					kind = 3;
					break;
				case 18: // SQL_TOOBIG
					kind = 1;
					break;
				case 23:
					kind = 2;
					break;
				default:
					kind = 0;
					break;
			}
			obj.akr = kind;
			obj.aks = source;
			obj.akt = text;
			obj.aku = duration;
			obj.akv = DateTime.Now.Ticks;
			SQLEngine.yr.Add(obj);
		}

		private static void zb(ref string ds, ref string dbname, ref byte iDb)
		{
		}

		/// <summary>
		/// Releases a step's select, row list, expression and column list through their own release
		/// calls before releasing the step itself.
		/// </summary>
		private static void zb(SQLEngine.Connection pParse, ref SQLEngine.TriggerStep pEList)
		{
			while (pEList != null) {
				SQLEngine.TriggerStep pNext = pEList;
				pEList = pEList.ayb;
				SQLEngine.zb(pParse, ref pNext.axy);
				SQLEngine.zb(pParse, ref pNext.axz);
				SQLEngine.zb(pParse, ref pNext.axw);
				SQLEngine.zb(pParse, ref pNext.aya);
				pEList = null;
				SQLEngine.zp<SQLEngine.TriggerStep>(pParse, ref pNext);
			}
		}

		/// <summary>
		/// Builds the trigger list for pTab. Triggers held in the schema at asv[1] whose target
		/// schema and table name match pTab are pushed in front of the table's own list ahz, so
		/// finding T1 then T2 gives T2, T1, then ahz. Returns null when btw is set.
		/// </summary>
		private static SQLEngine.Trigger cec(SQLEngine.ParseContext pParse, SQLEngine.bo pTab)
		{
			SQLEngine.Schema pTempSchema = pParse.bsi.asv[1].beu;
			SQLEngine.Trigger pList = null;
			if (0 != pParse.btw)
				return null;
			if (pTempSchema != pTab.aia)
				for (SQLEngine.ey pIter = zb (pTempSchema.byk); pIter != null; pIter = zb (pIter)) {
					SQLEngine.Trigger pTrigger = (SQLEngine.Trigger) SQLEngine.clh (pIter);
					if ((pTrigger.avw == pTab.aia) && pTrigger.avq.Equals (pTab.ahh, StringComparison.OrdinalIgnoreCase)) {
						pTrigger.avy = (pList != null) ? pList : pTab.ahz;
						pList = pTrigger;
					}
				}
			if (pList == null)
				return pTab.ahz;
			return pList;
		}

		/// <summary>
		/// First half of trigger creation. It resolves the database, validates the target table and
		/// name, and on success leaves a new Trigger in pParse.buk for the finish routine; every
		/// argument it takes is released here.
		/// </summary>
		private static void zb(SQLEngine.ParseContext pParse, SQLEngine.cc pName1, SQLEngine.cc pName2, int triggerTime, int op, SQLEngine.fb pColumns, SQLEngine.cv pTableName, SQLEngine.SelectStatement pWhen, int isTemp, int noErr)
		{
			SQLEngine.Trigger pTrigger = null;
			SQLEngine.bo pTab;
			string zName = null;
			SQLEngine.Connection db = pParse.bsi;
			int iDb;
			SQLEngine.cc pName = null;
			SQLEngine.fl sFix = new SQLEngine.fl();
			// A temporary trigger may not name a database, so a second name part is an error with
			// iDb -1, which skips all further work.
			if (0 != isTemp) {
				if (pName2.alu > 0) {
					SQLEngine.zc (pParse, g.oq(1630855461), new object[0]);
					iDb = -1;
				} else {
					iDb = 1;
					pName = pName1;
				}
			} else
				iDb = SQLEngine.zb (pParse, pName1, pName2, ref pName);
			if (iDb >= 0 && pTableName != null) {
				if (db.atp.bdu != 0 && iDb != 1)
					pTableName.api[0].apk = null;
				if (pTableName != null) {
					pTab = SQLEngine.cei (pParse, pTableName);
					// Without a database qualifier, a table found in the schema at asv[1] puts the
					// trigger there as well.
					if (db.atp.bdu == 0 && pName2.alu == 0 && pTab != null && pTab.aia == db.asv[1].beu)
						iDb = 1;
					// Work proceeds when either fix-up call returns 0.
					if (0 == SQLEngine.zb (sFix, pParse, iDb, g.oq(1630855537), pName) || 0 == SQLEngine.zb (sFix, pTableName)) {
						pTab = SQLEngine.cei (pParse, pTableName);
						if (pTab == null) {
							if (db.atp.bds == 1)
								db.atp.bdv = 1;
						} else if (SQLEngine.ckq (pTab)) {
							SQLEngine.zc (pParse, g.oq(1630855523), new object[0]);
						} else {
							zName = SQLEngine.zb (db, pName);
							if (zName != null && SQLEngine.zc (pParse, zName) == 0) {
								// An existing trigger with that name is an error unless noErr is
								// set, in which case zm is called for that database instead.
								if (SQLEngine.zc<SQLEngine.Trigger> (db.asv[iDb].beu.byk, zName, SQLEngine.zh (zName), null) != null) {
									if (noErr == 0)
										SQLEngine.zc (pParse, g.oq(1630855860), new object[] { pName });
									else
										SQLEngine.zm (pParse, iDb);
								} else if (pTab.ahh.StartsWith(g.oq(1630844973), StringComparison.OrdinalIgnoreCase)) {
									SQLEngine.zc (pParse, g.oq(1630855828), new object[0]);
									pParse.bsw++;
								} else if (pTab.aho != null && triggerTime != 48) {
									SQLEngine.zc (pParse, g.oq(1630855928), new object[] { (triggerTime == 34) ? g.oq(1630833187) : g.oq(1630833291), pTableName, 0 });
								} else if (pTab.aho == null && triggerTime == 48) {
									SQLEngine.zc (pParse, g.oq(1630855885), new object[] { pTableName, 0 });
								} else {
									SQLEngine.zb (db, pTab.aia);
									// Time 48 is stored like 34, so avs ends up 1 for 34 or 48 and
									// 2 otherwise; zb later ORs these into its match mask.
									if (triggerTime == 48)
										triggerTime = 34;
									pTrigger = new SQLEngine.Trigger();
									if (pTrigger != null) {
										pTrigger.avp = zName;
										pTrigger.avq = pTableName.api[0].apl;
										pTrigger.avv = db.asv[iDb].beu;
										pTrigger.avw = pTab.aia;
										pTrigger.avr = (byte) op;
										pTrigger.avs = (triggerTime == 34) ? (byte) 1 : (byte) 2;
										pTrigger.avt = SQLEngine.zb (db, pWhen, 1);
										pTrigger.avu = SQLEngine.zb (db, pColumns);
										pParse.buk = pTrigger;
									}
								}
							}
						}
					}
				}
			}
			SQLEngine.zb (db, ref zName);
			SQLEngine.zb (db, ref pTableName);
			SQLEngine.zb (db, ref pColumns);
			SQLEngine.zb (db, ref pWhen);
			// The new trigger is released only if it was not handed to pParse.buk.
			if (pParse.buk == null)
				SQLEngine.zb (db, ref pTrigger);
		}

		/// <summary>
		/// Second half of trigger creation. It takes the trigger parked in pParse.buk and clears
		/// that field so the trigger is owned here, then attaches the step list. Unless bdu is set
		/// it emits code through the ckl program; with bdu set it stores the trigger in the schema
		/// hash.
		/// </summary>
		private static void zb(SQLEngine.ParseContext pParse, SQLEngine.TriggerStep pStepList, SQLEngine.cc pAll)
		{
			SQLEngine.Trigger pTrigger = pParse.buk;
			string zName;
			SQLEngine.Connection db = pParse.bsi;
			SQLEngine.fl sFix = new SQLEngine.fl();
			int iDb;
			SQLEngine.cc nameToken = new SQLEngine.cc();
			pParse.buk = null;
			if (!SQLEngine.zc (pParse.bsw != 0) && pTrigger != null) {
				zName = pTrigger.avp;
				iDb = SQLEngine.zb (pParse.bsi, pTrigger.avv);
				pTrigger.avx = pStepList;
				// Each step is pointed back at its trigger. The loop leaves pStepList null, so the
				// release at the end only acts when this block was skipped.
				for (; pStepList != null; pStepList = pStepList.ayb)
					pStepList.axv = pTrigger;
				nameToken.alt = pTrigger.avp;
				nameToken.alu = SQLEngine.zh (nameToken.alt);
				if (0 == SQLEngine.zb (sFix, pParse, iDb, g.oq(1630855537), nameToken) || 0 == SQLEngine.zb (sFix, pTrigger.avx)) {
					if (db.atp.bdu == 0) {
						SQLEngine.ep v = SQLEngine.ckl (pParse);
						if (v != null) {
							SQLEngine.zi (pParse, 0, iDb);
							// The trigger's statement text is the first alu characters of pAll,
							// passed to the g.oq format along with the database name and the
							// trigger and table names.
							string zSql = pAll.alt.Substring (0, pAll.alu);
							SQLEngine.zb (pParse, g.oq(1630855705) +
								cdq () +
								g.oq(1630855790)
								, new object[] { db.asv[iDb].beq, SQLEngine.cfd(iDb), zName, pTrigger.avq, zSql });
							SQLEngine.zb (db, ref zSql);
							SQLEngine.zj (pParse, iDb);
							SQLEngine.zb (v, iDb, SQLEngine.zc (db, g.oq(1630855753), new object[] { zName }));
						}
					}
					if (db.atp.bdu != 0) {
						SQLEngine.Trigger pLink = pTrigger;
						SQLEngine.fa pHash = db.asv[iDb].beu.byk;
						// pTrigger is replaced by zd's result, so the trigger just stored is only
						// released at the end if zd hands it back; pLink keeps the new one.
						pTrigger = SQLEngine.zd<SQLEngine.Trigger> (ref pHash, zName, SQLEngine.zh (zName), pTrigger);
						// When the trigger lives in its table's schema, it is also pushed onto the
						// front of that table's ahz list, the same list that cec extends.
						if (pTrigger == null && pLink.avv == pLink.avw) {
							SQLEngine.bo pTab;
							int nName = SQLEngine.zh (pLink.avq);
							pTab = SQLEngine.zc<SQLEngine.bo> (pLink.avw.byi, pLink.avq, nName, null);
							pLink.avy = pTab.ahz;
							pTab.ahz = pLink;
						}
					}
				}
			}
			SQLEngine.zb (db, ref pTrigger);
			SQLEngine.zb (db, ref pStepList);
		}

		/// <summary>
		/// Wraps p in a step of kind 116 with conflict mode 99. Kind 116 steps get no trailing
		/// instruction 58 in the step coder.
		/// </summary>
		private static SQLEngine.TriggerStep cqp(SQLEngine.Connection pParse, SQLEngine.kc p)
		{
			SQLEngine.TriggerStep pRet = new SQLEngine.TriggerStep ();
			if (pRet == null) {
				SQLEngine.zb (pParse, ref p);
				return null;
			}
			pRet.axt = 116;
		    pRet.axw = p;
		    pRet.axu = 99;
		    return pRet;
		}

		private static SQLEngine.TriggerStep zb(SQLEngine.Connection pParse, byte op, SQLEngine.cc pToken)
		{
			SQLEngine.TriggerStep pNew = new SQLEngine.TriggerStep ();
			string text = pToken.alt;
			pNew.axx.alt = text;
			pNew.axx.alu = pToken.alu;
			pNew.axt = op;
			return pNew;
		}

		/// <summary>
		/// These overloads ignore their integer arguments and forward to the full form, passing
		/// null for the missing row list or expression.
		/// </summary>
		private static SQLEngine.TriggerStep zb(SQLEngine.Connection pParse, SQLEngine.cc name, SQLEngine.fb func, int base_, int n, byte use_alias)
		{
			return zb (pParse, name, func, (SQLEngine.mi) null, (SQLEngine.kc) null, use_alias);
		}

		private static SQLEngine.TriggerStep zb(SQLEngine.Connection pParse, SQLEngine.cc name, SQLEngine.fb func, SQLEngine.mi pList_row, int n, byte use_alias)
		{
			return zb (pParse, name, func, pList_row, (SQLEngine.kc) null, use_alias);
		}

		private static SQLEngine.TriggerStep zb(SQLEngine.Connection pParse, SQLEngine.cc name, SQLEngine.fb func, int base_, SQLEngine.kc p, byte use_alias)
		{
			return zb (pParse, name, func, (SQLEngine.mi) null, p, use_alias);
		}

		/// <summary>
		/// Builds a kind 105 step on the target name. The expression and row list are copied into
		/// the step and the originals released, while func is stored as passed.
		/// </summary>
		private static SQLEngine.TriggerStep zb(SQLEngine.Connection pParse, SQLEngine.cc name, SQLEngine.fb func, SQLEngine.mi pList_row, SQLEngine.kc p, byte use_alias)
		{
			SQLEngine.TriggerStep pNew = SQLEngine.zb (pParse, (byte) 105, name);
			pNew.axw = SQLEngine.zb (pParse, p, 1);
			pNew.aya = func;
			pNew.axz = SQLEngine.zb (pParse, pList_row, 1);
			pNew.axu = use_alias;
			SQLEngine.zb (pParse, ref pList_row);
			SQLEngine.zb (pParse, ref p);
			return pNew;
		}

		/// <summary>
		/// Builds a kind 107 step holding copies of the row list and the select, and releases the
		/// caller's objects.
		/// </summary>
		private static SQLEngine.TriggerStep zb(SQLEngine.Connection pParse, SQLEngine.cc name, SQLEngine.mi pList_row, SQLEngine.SelectStatement pSelect, byte use_alias)
		{
			SQLEngine.TriggerStep pNew = SQLEngine.zb (pParse, (byte) 107, name);
			pNew.axz = SQLEngine.zb (pParse, pList_row, 1);
			pNew.axy = SQLEngine.zb (pParse, pSelect, 1);
			pNew.axu = use_alias;
			SQLEngine.zb (pParse, ref pList_row);
			SQLEngine.zb (pParse, ref pSelect);
			return pNew;
		}

		private static SQLEngine.TriggerStep zb(SQLEngine.Connection pParse, SQLEngine.cc pName, SQLEngine.SelectStatement pSelect)
		{
			SQLEngine.TriggerStep step = SQLEngine.zb (pParse, (byte) 106, pName);
			step.axy = SQLEngine.zb (pParse, pSelect, 1);
		    step.axu = 99;
			SQLEngine.zb (pParse, ref pSelect);
			return step;
		}

		/// <summary>
		/// Releases the step list, names, when clause and column list before the trigger itself.
		/// </summary>
		private static void zb(SQLEngine.Connection pParse, ref SQLEngine.Trigger pTrigger)
		{
			if (pTrigger == null)
				return;
			SQLEngine.zb (pParse, ref pTrigger.avx);
			SQLEngine.zb (pParse, ref pTrigger.avp);
			SQLEngine.zb (pParse, ref pTrigger.avq);
			SQLEngine.zb (pParse, ref pTrigger.avt);
			SQLEngine.zb (pParse, ref pTrigger.avu);
			pTrigger = null;
			SQLEngine.zp<SQLEngine.Trigger> (pParse, ref pTrigger);
		}

		/// <summary>
		/// Drops the named trigger by searching each database from vh up, restricted to the named
		/// database when one is given. Indexes 0 and 1 are swapped, so 1 is tried before 0. A
		/// missing trigger is an error unless noErr is set, and either way bso is set to 1.
		/// </summary>
		private static void zc(SQLEngine.ParseContext pParse, SQLEngine.cv pName, int noErr)
		{
			SQLEngine.Trigger pTrigger = null;
			int iTab;
			string zDb;
			string zName;
			int nName;
			SQLEngine.Connection db = pParse.bsi;
			if (0 == SQLEngine.clj (pParse)) {
				zDb = pName.api[0].apk;
				zName = pName.api[0].apl;
				nName = SQLEngine.zh (zName);
				for (iTab = SQLEngine.vh; iTab < db.asu; iTab++) {
					int i = (iTab < 2) ? (iTab ^ 1) : iTab;
					if (zDb == null || db.asv[i].beq.Equals (zDb, StringComparison.OrdinalIgnoreCase)) {
						pTrigger = SQLEngine.zc<SQLEngine.Trigger> (db.asv[i].beu.byk, zName, nName, null);
						if (pTrigger != null)
							break;
					}
				}
				if (pTrigger == null) {
					if (noErr == 0)
						SQLEngine.zc (pParse, g.oq(1630856086), new object[] { pName, 0 });
					else
						SQLEngine.ceg (pParse, zDb);
					pParse.bso = 1;
				} else
					SQLEngine.zb (pParse, pTrigger);
			}
			SQLEngine.zb (db, ref pName);
		}

		private static SQLEngine.bo zb(SQLEngine.Trigger pTrigger)
		{
			int nName = SQLEngine.zh (pTrigger.avq);
			return SQLEngine.zc<SQLEngine.bo> (pTrigger.avw.byi, pTrigger.avq, nName, null);
		}

		/// <summary>
		/// Emits the program that drops pTrigger. The nine-entry template is added in one call,
		/// entries a + 1 and a + 4 are patched with the trigger name and the g.oq text, and bsy is
		/// raised to at least 3.
		/// </summary>
		private static void zb(SQLEngine.ParseContext pParse, SQLEngine.Trigger pTrigger)
		{
			SQLEngine.ep v;
			int iDb = SQLEngine.zb (pParse.bsi, pTrigger.avv);
			SQLEngine.zb (pTrigger);
			if ((v = SQLEngine.ckl (pParse)) != null) {
				int a;
				SQLEngine.dp[] dropTrigger = new SQLEngine.dp[] {
					new SQLEngine.dp (65, 0, SQLEngine.zl (9), 0),
					new SQLEngine.dp (94, 0, 1, 0),
					new SQLEngine.dp (28, 0, 1, 2),
					new SQLEngine.dp (75, 2, SQLEngine.zl (8), 1),
					new SQLEngine.dp (94, 0, 1, 0),
					new SQLEngine.dp (28, 0, 0, 2),
					new SQLEngine.dp (75, 2, SQLEngine.zl (8), 1),
					new SQLEngine.dp (57, 0, 0, 0),
					new SQLEngine.dp (67, 0, SQLEngine.zl (1), 0)
				};
				SQLEngine.zi (pParse, 0, iDb);
				SQLEngine.zh (pParse, iDb);
				a = SQLEngine.zb (v, dropTrigger.Length, dropTrigger);
				SQLEngine.zb (v, a + 1, pTrigger.avp, 0);
				SQLEngine.zb (v, a + 4, g.oq(1630855537), -2);
				SQLEngine.zj (pParse, iDb);
				SQLEngine.zb (v, 43, 0, 0);
				SQLEngine.zb (v, 103, iDb, 0, 0, pTrigger.avp, 0);
				if (pParse.bsy < 3)
					pParse.bsy = 3;
			}
		}

		/// <summary>
		/// Removes a trigger from the schema hash by name. If it sat in its table's schema, it is
		/// unlinked from that table's ahz list, either at the head or from its predecessor. It is
		/// then released and bit 512 is set in asw.
		/// </summary>
		private static void ze(SQLEngine.Connection db, int iDb, string zName)
		{
			SQLEngine.Trigger p;
			SQLEngine.fa pHash = db.asv[iDb].beu.byk;
			p = SQLEngine.zd<SQLEngine.Trigger> (ref pHash, zName, SQLEngine.zh (zName), null);
			if (SQLEngine.zb (p != null)) {
				if (p.avv == p.avw) {
					SQLEngine.bo pTab = zb (p);
					if (pTab.ahz == p)
						pTab.ahz = p.avy;
					else
						for (SQLEngine.Trigger pTrigger = pTab.ahz; pTrigger != null; pTrigger = pTrigger.avy)
							if (pTrigger.avy == p) {
								pTrigger.avy = pTrigger.avy.avy;
								break;
							}
				}
				zb(db, ref p);
				db.asw |= 512;
			}
		}

		/// <summary>
		/// Decides whether a trigger's column list applies to a change. It returns 1 when there is
		/// no column list, no row list, or any changed item cak is found in pMatch, so a trigger on
		/// columns (a, b) and an update of c gives 0.
		/// </summary>
		private static int zb(SQLEngine.fb pMatch, SQLEngine.mi pRow)
		{
			if (pMatch == null || SQLEngine.zc (pRow == null))
				return 1;
			for (int i = 0; i < pRow.cae; ++i)
				if (SQLEngine.zb (pMatch, pRow.cah[i].cak) >= 0)
					return 1;
			return 0;
		}

		/// <summary>
		/// Collects the avs bits of triggers on pTab whose op matches and whose columns match
		/// aChange, so bHasMatch ranges from 0 to 3. It only runs when bit 0x40000000 of asw is
		/// set, and on a match it returns the whole list, not only the matching triggers.
		/// </summary>
		private static SQLEngine.Trigger zb(SQLEngine.ParseContext pParse, SQLEngine.bo pTab, int op, SQLEngine.mi aChange, out int bHasMatch)
		{
			int mask = 0;
			SQLEngine.Trigger p = null;
			if ((pParse.bsi.asw & 1073741824) != 0)
				p = SQLEngine.cec (pParse, pTab);
			for (SQLEngine.Trigger i = p; i != null; i = i.avy) {
				if (i.avr == op && SQLEngine.zb (i.avu, aChange) != 0)
					mask |= i.avs;
			}
			bHasMatch = mask;
			if (mask == 0)
				return null;
			return p;
		}

		/// <summary>
		/// Makes a one-entry source list for the step's target. Database index 1 is left
		/// unqualified, and every other index gets its database name.
		/// </summary>
		private static SQLEngine.cv zb(SQLEngine.ParseContext pParse, SQLEngine.TriggerStep pStep)
		{
			int iDb;
			SQLEngine.cv pSrc = SQLEngine.cjz (pParse.bsi, 0, pStep.axx, 0);
			iDb = SQLEngine.zb(pParse.bsi, pStep.axv.avv);
			if (iDb == 0 || iDb >= 2) {
				SQLEngine.Connection db = pParse.bsi;
				pSrc.api[pSrc.apg - 1].apk = db.asv[iDb].beq;
			}
			return pSrc;
		}

		/// <summary>
		/// Codes each step in order. Conflict mode 99 means each step uses its own axu, while any
		/// other value overrides all steps. Kinds 107, 105 and 106 are coded from copies of their
		/// parts, and any other kind runs its expression as a select with destination mode 4.
		/// </summary>
		private static int zb(SQLEngine.ParseContext pParse, SQLEngine.TriggerStep pStepList, int orconf)
		{
			SQLEngine.TriggerStep pStep;
			SQLEngine.ep v = pParse.bsl;
			SQLEngine.Connection db = pParse.bsi;
			for (pStep = pStepList; pStep != null; pStep = pStep.ayb) {
				pParse.btv = (orconf == 99) ? pStep.axu : (byte) orconf;
				byte op = pStep.axt;
				switch (op) {
					case 107:
						SQLEngine.zb (pParse, SQLEngine.zb (pParse, pStep), SQLEngine.zb (db, pStep.axz, 0), SQLEngine.zb (db, pStep.axy, 0), (int) pParse.btv);
						break;
					case 105:
						SQLEngine.zb (pParse, SQLEngine.zb (pParse, pStep), SQLEngine.zb (db, pStep.axz, 0), SQLEngine.zb (db, pStep.axw, 0), SQLEngine.zb (db, pStep.aya), (int) pParse.btv);
						break;
					case 106:
						SQLEngine.zb (pParse, SQLEngine.zb (pParse, pStep), SQLEngine.zb (db, pStep.axy, 0));
						break;
					default:
						SQLEngine.ke dest = new SQLEngine.ke ();
						SQLEngine.kc select = SQLEngine.zb (db, pStep.axw, 0);
						SQLEngine.zb (dest, 4, 0);
						SQLEngine.zb (pParse, select, ref dest);
						SQLEngine.zb (db, ref select);
						break;
				}
				if (116 != pStep.axt)
					SQLEngine.zh (v, 58);
			}
			return 0;
		}

		/// <summary>
		/// Maps a conflict code to its g.oq text. Code 99 has its own entry, and unknown codes
		/// share the default.
		/// </summary>
		private static string cqu (int value) {
			switch (value) {
				case 2: return g.oq(1630856076);
				case 1: return g.oq(1630856176);
				case 3: return g.oq(1630856161);
				case 5: return g.oq(1630838826);
				case 4: return g.oq(1630856150);
				case 99: return g.oq(1630856153);
				default: return g.oq(1630856139);
			}
		}

		#endregion Methods
	}
}
