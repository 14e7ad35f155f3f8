/*
 * Implements the scalar SQL functions that SQLEngine registers: hashing, Base64, math, rounding,
 * temperature conversion, regex helpers, prefix and suffix tests, GUIDs, password-based encryption
 * and numeric checks. Each FnX callback gets its arguments as SqlValue items and reads each item's
 * type code through zf. It converts codes 1 to 3 with cnd and code 4 from UTF-8 bytes through cna,
 * and sends code 5 straight to zi. The callback writes its answer back through zc or zb on the
 * same context. zh puts all callbacks into the shared table ve under a name and an argument count.
 * The culture helpers ckt, zd and clb check names against the cached lists va, uy and uz.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace BribeRel.Net {

    sealed internal partial class SQLEngine
    {
        /// <summary>
        /// Writer handed out unchanged by cdp.
        /// </summary>
        internal static TextWriter ur;
        /// <summary>
        /// Function table that zh fills with every definition built there; zh must run before any
        /// of these functions can be looked up.
        /// </summary>
        private static FunctionTable ve;
        /// <summary>
        /// Passed as the last argument to zc by FnHash, the Base64 functions and FnCompute.
        /// </summary>
        public static lc vq;
        /// <summary>
        /// Passed as the last argument to zc by rounding, regex, GUID and encryption results.
        /// </summary>
        public static lc vr;

        /// <summary>
        /// Expects a value and an algorithm name. With fewer than two arguments, or either one of
        /// type code 5, it goes to zi and returns at once.
        /// </summary>
        static void FnHash(FunctionContext context, int argCount, SqlValue[] args) {
            if (argCount < 2) {
                zi(context);
                return;
            }
            #region validate argument types
            // The type check comes before any conversion, so a code-5 argument is never read
            // through cnd or cna.
            if (zf(args[0]) == 5 || zf(args[1]) == 5) {
                zi(context);
                return;
            }
            #endregion validate argument types
            string result = string.Empty;
            string text = string.Empty;
            string algorithm;

            // Codes 1 to 3 are read as text and code 4 as UTF-8 bytes; any other code leaves text
            // empty, so the hash runs on an empty string.
            int dataType = zf(args[0]);
            switch (dataType) {
                case 1:
                case 2:
                case 3:
                    text = cnd(args[0]);
                    break;

                case 4:
                    byte[] bytes = cna(args[0]);
                    text = Encoding.UTF8.GetString(bytes);
                    break;
            }

            algorithm = cnd(args[1]);

            // Names not in the uz list return without writing a result, so the caller sees
            // whatever the context already holds.
            if (!clb(algorithm))
                return;

            try {
                // Dispatch is case-insensitive because the name is lowered first; a name that
                // passes clb but matches none of the five branches returns the input text
                // unchanged.
                string name = algorithm.ToLower();
                if (name == g.oq(1630846865))
                    zb(text, out result);
                else if (name == g.oq(1630846855))
                    zc(text, out result);
                else if (name == g.oq(1630846860))
                    zd(text, out result);
                else if (name == g.oq(1630846975))
                    ze(text, out result);
                else if (name == g.oq(1630846946))
                    zf(text, out result);
                else
                    result = text;
            }
            catch (Exception) {
                // A failure inside any hash helper yields an empty string rather than an error.
                result = string.Empty;
            }

            zc(context, result, -1, vq);
        }
        /// <summary>
        /// Encodes text as UTF-8 before Base64, so "abc" becomes "YWJj"; binary input (code 4) is
        /// encoded directly with no text step.
        /// </summary>
        static void FnToBase64(FunctionContext context, int argCount, SqlValue[] args) {
            string result = string.Empty;
            try {
                int dataType = zf(args[0]);
                switch (dataType) {
                    case 1:
                    case 2:
                    case 3:
                        string text = cnd(args[0]);
                        result = Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
                        break;

                    case 5:
                        zi(context);
                        return;

                    case 4:
                        result = Convert.ToBase64String(cna(args[0]));
                        break;
                }
            }
            catch (Exception) {
                result = string.Empty;
            }

            zc(context, result, -1, vq);
        }
        /// <summary>
        /// Decodes Base64 and reads the bytes as UTF-8; for "YWJj" it returns "abc".
        /// </summary>
        static void FnFromBase64(FunctionContext context, int argCount, SqlValue[] args) {
            if (zf(args[0]) == 5) {
                zi(context);
                return;
            }

            string output = string.Empty;
            try {
                byte[] decoded = Convert.FromBase64String(cnd(args[0]));
                output = Encoding.UTF8.GetString(decoded);
            }
            catch (Exception ex) {
                // Malformed Base64 does not raise an SQL error: the exception message itself
                // becomes the function's string result.
                output = ex.Message;
            }

            zc(context, output, -1, vq);
        }
        /// <summary>
        /// Text that does not parse as a double leaves value at 0, so the result is 0. A negative
        /// input gives NaN from Math.Sqrt and does not throw.
        /// </summary>
        static void FnSqrt(FunctionContext context, int argCount, SqlValue[] args) {
            if (zf(args[0]) == 5) {
                zi(context);
                return;
            }

            double result = 0D;
            double value = 0D;
            int dataType = zf(args[0]);

            switch (dataType) {

                case 1:
                case 2:
                case 3:
                    // double.TryParse here uses the current thread culture, so the decimal
                    // separator depends on that culture.
                    double.TryParse(cnd(args[0]), out value);
                    break;

                case 4:
                    byte[] bytes = cna(args[0]);
                    double.TryParse(Encoding.UTF8.GetString(bytes), out value);
                    break;
            }

            try {
                result = Math.Sqrt(value);
            }
            catch (Exception) {
                // The catch writes result, which is still 0 at that point, so an exception gives
                // the same answer as an input of 0.
                zb(context, result);
                return;
            }

            zb(context, result);
        }
        /// <summary>
        /// Both operands are parsed the same way and each falls back to 0 on bad text; with two
        /// unparsable arguments Math.Pow(0, 0) returns 1.
        /// </summary>
        static void FnPower(FunctionContext context, int argCount, SqlValue[] args) {
            if (zf(args[0]) == 5 || zf(args[1]) == 5) {
                zi(context);
                return;
            }

            double result = 0D;
            double number = 0D;
            double exponent = 0D;
            int dataType = zf(args[0]);

            switch (dataType) {

                case 1:
                case 2:
                case 3:
                    double.TryParse(cnd(args[0]), out number);
                    break;

                case 4:
                    byte[] bytes = cna(args[0]);
                    double.TryParse(Encoding.UTF8.GetString(bytes), out number);
                    break;
            }

            // dataType is reused for the exponent, which is read from args[1] by the same
            // type-code rules as the base.
            dataType = zf(args[1]);
            switch (dataType) {

                case 1:
                case 2:
                case 3:
                    double.TryParse(cnd(args[1]), out exponent);
                    break;

                case 4:
                    byte[] bytes = cna(args[1]);
                    double.TryParse(Encoding.UTF8.GetString(bytes), out exponent);
                    break;
            }

            try {
                result = Math.Pow(number, exponent);
            }
            catch (Exception) {
                zb(context, result);
                return;
            }

            zb(context, result);
        }
        /// <summary>
        /// Evaluates the argument as a DataTable expression, so "2*3+1" returns "7".
        /// </summary>
        static void FnCompute(FunctionContext context, int argCount, SqlValue[] args) {
            if (zf(args[0]) == 5) {
                zi(context);
                return;
            }

            string result = string.Empty;
            string text = string.Empty;
            int dataType = zf(args[0]);

            switch (dataType) {

                case 1:
                case 2:
                case 3:
                    text = cnd(args[0]);
                    break;

                case 4:
                    byte[] bytes = cna(args[0]);
                    text = Encoding.UTF8.GetString(bytes);
                    break;
            }

            // Trimmed input shorter than three characters is returned as it came, untrimmed,
            // without evaluation; "1+2" is the shortest kind of text that gets computed.
            if (text.Trim().Length < 3) {
                zc(context, text, -1, vq);
                return;
            }

            DataTable dataTable = new DataTable();
            // The expression is evaluated under the culture built from uu, not the thread culture.
            dataTable.Locale = new CultureInfo(uu);
            try {
                result = dataTable.Compute(text.Trim(), null).ToString();
            }
            catch (Exception) {
                // A syntax error or unsupported expression goes to zi instead of returning a
                // message.
                zi(context);
                return;
            }

            zc(context, result, -1, vq);
        }
        /// <summary>
        /// Rounds toward negative infinity: -2.5 becomes -3 and 2.5 becomes 2. Bad text parses to
        /// 0.
        /// </summary>
        static void FnFloor(FunctionContext context, int argCount, SqlValue[] args) {
            double result = 0D;
            double value = 0D;
            if (zf(args[0]) == 5) {
                zi(context);
                return;
            }

            int dataType = zf(args[0]);

            switch (dataType) {

                case 1:
                case 2:
                case 3:
                    double.TryParse(cnd(args[0]), out value);
                    break;

                case 4:
                    byte[] bytes = cna(args[0]);
                    double.TryParse(Encoding.UTF8.GetString(bytes), out value);
                    break;
            }

            try {
                result = Math.Floor(value);
            }
            catch (Exception) {
                zi(context);
                return;
            }

            zb(context, result);
        }
        /// <summary>
        /// Rounds toward positive infinity: -2.5 becomes -2 and 2.1 becomes 3.
        /// </summary>
        static void FnCeiling(FunctionContext context, int argCount, SqlValue[] args) {
            double result = 0D;
            double value = 0D;
            if (zf(args[0]) == 5) {
                zi(context);
                return;
            }

            int dataType = zf(args[0]);

            switch (dataType) {

                case 1:
                case 2:
                case 3:
                    double.TryParse(cnd(args[0]), out value);
                    break;

                case 4:
                    byte[] bytes = cna(args[0]);
                    double.TryParse(Encoding.UTF8.GetString(bytes), out value);
                    break;
            }

            try {
                result = Math.Ceiling(value);
            }
            catch (Exception) {
                zi(context);
                return;
            }

            zb(context, result);
        }
        /// <summary>
        /// Drops the fraction toward zero: -2.7 becomes -2 and 2.7 becomes 2.
        /// </summary>
        static void FnTruncate(FunctionContext context, int argCount, SqlValue[] args) {
            double result = 0D;
            double value = 0D;
            if (zf(args[0]) == 5) {
                zi(context);
                return;
            }

            int dataType = zf(args[0]);

            switch (dataType) {

                case 1:
                case 2:
                case 3:
                    double.TryParse(cnd(args[0]), out value);
                    break;

                case 4:
                    byte[] bytes = cna(args[0]);
                    double.TryParse(Encoding.UTF8.GetString(bytes), out value);
                    break;
            }

            try {
                result = Math.Truncate(value);
            }
            catch (Exception) {
                zi(context);
                return;
            }

            zb(context, result);
        }
        /// <summary>
        /// Takes a value, a digit count and a mode name. Mode defaults to the g.oq(1630854392)
        /// string, which selects banker's rounding; the g.oq(1630854379) string selects rounding
        /// away from zero.
        /// </summary>
        static void FnRound(FunctionContext context, int argCount, SqlValue[] args) {
            double result = 0D;
            double value = 0D;
            int digits;
            string mode;

            int dataType = zf(args[0]);

            switch (dataType) {
                case 1:
                case 2:
                case 3:
                    double.TryParse(cnd(args[0]), out value);
                    break;

                case 4:
                    byte[] bytes = cna(args[0]);
                    double.TryParse(Encoding.UTF8.GetString(bytes), out value);
                    break;

                // Unlike most functions here, the code-5 check is inside the switch, so a code-5
                // value for either argument goes to zi.
                case 5:
                    zi(context);
                    return;
            }

            digits = 0;
            dataType = zf(args[1]);
            switch (dataType) {

                case 1:
                case 2:
                case 3:
                    int.TryParse(cnd(args[1]), out digits);
                    break;

                case 4:
                    byte[] bytes = cna(args[1]);
                    int.TryParse(Encoding.UTF8.GetString(bytes), out digits);
                    break;

                case 5:
                    zi(context);
                    return;
            }

            // Math.Round only accepts 0 to 15 digits, so counts outside that range return early
            // without writing any result.
            if (digits < 0 || digits > 15)
                return;

            mode = g.oq(1630854392);
            // The mode is read only when the third argument has type code 3; any other type keeps
            // the default mode.
            if (zf(args[2]) == 3)
                mode = cnd(args[2]).Trim();

            if (string.IsNullOrEmpty(mode))
                return;

            // Any mode other than the two accepted names also returns early without writing a
            // result.
            if (!mode.Equals(g.oq(1630854392), StringComparison.OrdinalIgnoreCase)
                && !mode.Equals(g.oq(1630854379), StringComparison.OrdinalIgnoreCase))
                return;

            try {
                // Example: 2.5 with 0 digits gives 2 in the first mode and 3 in the second; 2.345
                // with 2 digits gives 2.34 or 2.35 in the same way, subject to double precision.
                if (mode.Equals(g.oq(1630854392), StringComparison.OrdinalIgnoreCase))
                    result = Math.Round(value, digits, MidpointRounding.ToEven);
                if (mode.Equals(g.oq(1630854379), StringComparison.OrdinalIgnoreCase))
                    result = Math.Round(value, digits, MidpointRounding.AwayFromZero);
            }
            catch (Exception) {
                zi(context);
                return;
            }
            // The rounded double goes back as text, formatted by the current thread culture.
            zc(context, result.ToString(), -1, vr);
        }
        /// <summary>
        /// Regex.Escape prefixes metacharacters with a backslash, so "a.b" becomes "a\.b", which
        /// lets user text be used as a literal pattern.
        /// </summary>
        static void FnRegexEscape(FunctionContext context, int argCount, SqlValue[] args) {
            if (zf(args[0]) == 5) {
                zi(context);
                return;
            }

            string result = string.Empty;
            string text = string.Empty;
            int dataType = zf(args[0]);

            switch (dataType) {

                case 1:
                case 2:
                case 3:
                    text = cnd(args[0]);
                    break;

                case 4:
                    byte[] bytes = cna(args[0]);
                    text = Encoding.UTF8.GetString(bytes);
                    break;
            }

            try {
                result = Regex.Escape(text);
            }
            catch (Exception) {
                zi(context);
                return;
            }

            zc(context, result, -1, vr);
        }
        static void FnRegexUnescape(FunctionContext context, int argCount, SqlValue[] args) {
            if (zf(args[0]) == 5) {
                zi(context);
                return;
            }

            string result = string.Empty;
            string text = string.Empty;
            int dataType = zf(args[0]);

            switch (dataType) {

                case 1:
                case 2:
                case 3:
                    text = cnd(args[0]);
                    break;

                case 4:
                    byte[] bytes = cna(args[0]);
                    text = Encoding.UTF8.GetString(bytes);
                    break;
            }

            try {
                // Regex.Unescape throws on a bad escape such as a trailing backslash, and that
                // case goes to zi.
                result = Regex.Unescape(text);
            }
            catch (Exception) {
                zi(context);
                return;
            }

            zb(cjg(context), true);
            for (int index = 0; index < 4; index++) {
                zc(context, result, -1, vr);
            }
        }
        /// <summary>
        /// Counts the matches of the second argument's pattern in the first argument: "a1b2" with
        /// pattern "\d" gives 2.
        /// </summary>
        static void FnRegexMatchCount(FunctionContext context, int argCount, SqlValue[] args) {
            if (zf(args[0]) == 5 || zf(args[1]) == 5) {
                zi(context);
                return;
            }

            string input = string.Empty;
            string pattern;
            string optionText;
            long count;
            RegexOptions options;
            #region extract first match value
            int dataType = zf(args[0]);

            switch (dataType) {

                case 1:
                case 2:
                case 3:
                    input = cnd(args[0]);
                    break;

                case 4:
                    byte[] bytes = cna(args[0]);
                    input = Encoding.UTF8.GetString(bytes);
                    break;
            }

            pattern = string.Empty;
            #endregion extract first match value

            #region extract second match value
            dataType = zf(args[1]);

            switch (dataType) {

                case 1:
                case 2:
                case 3:
                    pattern = cnd(args[1]);
                    break;

                case 4:
                    byte[] bytes = cna(args[1]);
                    pattern = Encoding.UTF8.GetString(bytes);
                    break;
            }
            #endregion extract match value

            #region extract match options value
            // Starts from the g.oq(1630854360) default options text; count stays -1 until a match
            // count is produced.
            optionText = g.oq(1630854360);
            count = -1;
            options = RegexOptions.None;

            // The options argument is used only when it exists and has type code 3; other types
            // keep the default text.
            if (argCount > 2 && zf(args[2]) != 5 && zf(args[2]) == 3) {
                optionText = cnd(args[2]);
            }

            if (!string.IsNullOrEmpty(optionText))
            {
                // When the text contains the g.oq(1630854349) string, it is split on '|' and the
                // cev flags of each trimmed part are combined with OR; otherwise one cev lookup
                // replaces options.
                if (optionText.IndexOf(g.oq(1630854349)) != -1) {
                    string[] parts = optionText.Split('|');
                    foreach (string part in parts) {
                        options |= cev(part.Trim());
                    }
                }
                else {
                    options = cev(optionText);
                }
            }
            #endregion extract match options value

            try {
                count = Regex.Matches(input, pattern, options).Count;
            }
            catch (Exception) {
                // An invalid pattern or option combination returns -1, which callers can tell
                // apart from a valid count of 0.
                zb(context, -1L);
                return;
            }
            zb(context, count);
        }
        /// <summary>
        /// Accepts 3, 4 or 6 arguments: input, pattern, replacement, then either an options string
        /// (4) or a count, a start position and options (6).
        /// </summary>
        static void FnRegexReplace(FunctionContext context, int argCount, SqlValue[] args) {
            if (zf(args[0]) == 5) {
                zi(context);
                return;
            }

            string result = string.Empty;
            string input = string.Empty;
            string pattern;
            string replacement;
            string optionText;
            RegexOptions options;

            #region extract first match value
            int dataType = zf(args[0]);

            switch (dataType) {

                case 1:
                case 2:
                case 3:
                    input = cnd(args[0]);
                    break;

                case 4:
                    byte[] bytes = cna(args[0]);
                    input = Encoding.UTF8.GetString(bytes);
                    break;
            }
            #endregion extract first match value

            #region extract second match value
            pattern = string.Empty;
            dataType = zf(args[1]);

            switch (dataType) {

                case 1:
                case 2:
                case 3:
                    pattern = cnd(args[1]);
                    break;

                case 4:
                    byte[] bytes = cna(args[1]);
                    pattern = Encoding.UTF8.GetString(bytes);
                    break;
            }
            #endregion extract match value

            #region extract third match value
            replacement = string.Empty;
            dataType = zf(args[2]);

            switch (dataType) {

                case 1:
                case 2:
                case 3:
                    replacement = cnd(args[2]);
                    break;

                case 4:
                    byte[] bytes = cna(args[2]);
                    replacement = Encoding.UTF8.GetString(bytes);
                    break;
            }
            #endregion extract match value

            #region extract match options value
            optionText = g.oq(1630854360);
            options = RegexOptions.None;

            // With four arguments the options are in the fourth slot. With six they are in the
            // sixth slot, because slots four and five hold count and start.
            if (argCount == 4 && zf(args[3]) == 3)
            {
                optionText = cnd(args[3]);
            }

            if (argCount == 6 && zf(args[5]) == 3)
            {
                optionText = cnd(args[5]);
            }

            if (!string.IsNullOrEmpty(optionText))
            {
                if (optionText.IndexOf(g.oq(1630854349)) != -1) {
                    string[] parts = optionText.Split('|');
                    foreach (string part in parts) {
                        options |= cev(part.Trim());
                    }
                }
                else {
                    options = cev(optionText);
                }
            }
            #endregion extract match options value

            try {
                // The ranged replace is used only when count and start both have type code 1;
                // otherwise a six-argument call falls back to a replace of all matches from
                // position 0.
                if (argCount == 6 && zf(args[3]) == 1 && zf(args[4]) == 1) {
                    int maxCount = ze(args[3]);
                    int startAt = ze(args[4]);
                    result = RegexReplaceRange(input, pattern, replacement, maxCount, startAt, options);
                }
                else {
                    result = Regex.Replace(input, pattern, replacement, options);
                }
            }
            catch (Exception ex) {
                // Regex errors return the exception message as the result text instead of an SQL
                // error.
                zc(context, ex.Message, -1, vr);
                return;
            }

            zc(context, result, -1, vr);
        }
        /// <summary>
        /// Replaces at most maxCount matches, starting the search at startAt. For input "aaa",
        /// pattern "a", replacement "b", maxCount 1 and startAt 1, the result is "aba".
        /// Regex.Replace treats a count of -1 as no limit.
        /// </summary>
        static string RegexReplaceRange(string input, string pattern, string replacement, int maxCount, int startAt, RegexOptions options) {
            string result = input;
            try {
                Regex regex = new Regex(pattern, options);
                // The replace runs only when a match exists at or after startAt. With no match the
                // input is returned unchanged.
                Match match = regex.Match(input, startAt);
                if (match.Success)
                    result = regex.Replace(input, replacement, maxCount, startAt);
            }
            catch (Exception ex) {
                // Bad patterns and out-of-range startAt both end here, so the exception message
                // takes the place of the replaced text.
                return ex.Message;
            }
            return result;
        }
        /// <summary>
        /// Applies C = 5/9 × (F − 32): 212 gives 100 and 32 gives 0. Unparsable text counts as 0°F,
        /// giving about -17.78.
        /// </summary>
        static void FnFahrenheitToCelsius(FunctionContext context, int argCount, SqlValue[] args) {
            if (zf(args[0]) == 5) {
                zi(context);
                return;
            }

            double result = 0D;
            double fahrenheit = 0D;
            int dataType = zf(args[0]);

            switch (dataType) {

                case 1:
                case 2:
                case 3:
                    double.TryParse(cnd(args[0]), out fahrenheit);
                    break;

                case 4:
                    byte[] bytes = cna(args[0]);
                    double.TryParse(Encoding.UTF8.GetString(bytes), out fahrenheit);
                    break;
            }

            try {
                // 5.0 / 9.0 is written with double literals because 5 / 9 in integers would be 0
                // and make every result 0.
                result = (5.0 / 9.0) * (fahrenheit - 32);
            }
            catch (Exception) {
                zi(context);
                return;
            }
            zb(context, result);
        }
        /// <summary>
        /// Applies F = 1.8 × C + 32: 100 gives 212 and -40 gives -40.
        /// </summary>
        static void FnCelsiusToFahrenheit(FunctionContext context, int argCount, SqlValue[] args) {
            if (zf(args[0]) == 5) {
                zi(context);
                return;
            }

            double celsius = 0D;
            double result = 0D;
            int dataType = zf(args[0]);
            switch (dataType) {

                case 1:
                case 2:
                case 3:
                    double.TryParse(cnd(args[0]), out celsius);
                    break;

                case 4:
                    byte[] bytes = cna(args[0]);
                    double.TryParse(Encoding.UTF8.GetString(bytes), out celsius);
                    break;
            }

            try {
                result = 1.8 * celsius + 32;
            }
            catch (Exception) {
                zi(context);
                return;
            }

            zb(context, result);
        }
        /// <summary>
        /// Returns 1 or 0. A third argument of type code 1 with a value above 0 turns on
        /// case-insensitive comparison, and a fourth argument of type code 3 names the culture.
        /// </summary>
        static void FnStartsWith(FunctionContext context, int argCount, SqlValue[] args) {
            if (zf(args[0]) == 5 || zf(args[1]) == 5) {
                zi(context);
                return;
            }

            int result = 0;
            string text = cnd(args[0]);
            string prefix = cnd(args[1]);
            bool ignoreCase = false;
            string locale = string.Empty;

            if (argCount > 2 && zf(args[2]) == 1 && ze(args[2]) > 0) {
                ignoreCase = true;
            }

            if (argCount > 3 && zf(args[3]) == 3) {
                locale = cnd(args[3]);
                // Culture names that ckt cannot find are replaced with an empty string, which the
                // length test below sends to the default culture.
                if (!ckt(locale))
                    locale = string.Empty;
            }

            // Names shorter than five characters, such as "en", fall back to uu; "en-US" is long
            // enough to be used as given.
            if (locale.Length < 5) {
                if (text.StartsWith(prefix, ignoreCase, new CultureInfo(uu)))
                    result = 1;
                else
                    result = 0;
            }
            else
            {
                if (text.StartsWith(prefix, ignoreCase, new CultureInfo(locale)))
                    result = 1;
                else
                    result = 0;
            }

            zb(context, result);
        }
        /// <summary>
        /// Mirror of FnStartsWith using EndsWith. "file.TXT" ends with ".txt" only when the case
        /// flag is above 0.
        /// </summary>
        static void FnEndsWith(FunctionContext context, int argCount, SqlValue[] args) {
            if (zf(args[0]) == 5 || zf(args[1]) == 5) {
                zi(context);
                return;
            }

            int result = 0;
            string text = cnd(args[0]);
            string suffix = cnd(args[1]);
            bool ignoreCase = false;
            string locale = string.Empty;

            // The flag check reads args.Length, while the locale check below reads argCount.
            if (args.Length > 2 && zf(args[2]) == 1 && ze(args[2]) > 0) {
                ignoreCase = true;
            }

            if (argCount > 3 && zf(args[3]) == 3)
            {
                locale = cnd(args[3]);
                if (!ckt(locale))
                    locale = string.Empty;
            }

            if (locale.Length < 5) {
                if (text.EndsWith(suffix, ignoreCase, new CultureInfo(uu)))
                {
                    result = 1;
                }
                else
                {
                    result = 0;
                }
            }
            else
            {
                if (text.EndsWith(suffix, ignoreCase, new CultureInfo(locale)))
                {
                    result = 1;
                }
                else
                {
                    result = 0;
                }
            }

            zb(context, result);
        }
        /// <summary>
        /// Takes no arguments. Each call formats a new random GUID with the g.oq(1630840474) format
        /// string, and a format failure leaves the result empty.
        /// </summary>
        static void FnNewGuid(FunctionContext context, int argCount, SqlValue[] args) {
            string result = string.Empty;
            try {
                result = string.Format(g.oq(1630840474), Guid.NewGuid());
            }
            catch {
            }

            zc(context, result, -1, vr);
        }
        /// <summary>
        /// Encrypts the UTF-8 text with a 32-byte key that is the SHA-256 hash of the UTF-8
        /// password. The bytes returned by zb are Base64-encoded and then formatted.
        /// </summary>
        static void FnEncrypt(FunctionContext context, int argCount, SqlValue[] args) {
            if (zf(args[0]) == 5 || zf(args[1]) == 5) {
                zi(context);
                return;
            }

            string result = string.Empty;
            string text = string.Empty;
            string password = string.Empty;

            int dataType = zf(args[0]);

            switch (dataType) {
                case 1:
                case 2:
                case 3:
                    text = cnd(args[0]);
                    break;

                case 4:
                    byte[] bytes = cna(args[0]);
                    text = Encoding.UTF8.GetString(bytes);
                    break;
            }

            dataType = zf(args[1]);

            switch (dataType) {
                case 1:
                case 2:
                case 3:
                    password = cnd(args[1]);
                    break;

                case 4:
                    byte[] bytes = cna(args[1]);
                    password = Encoding.UTF8.GetString(bytes);
                    break;
            }

            // An empty text or password goes to zi before any key is derived.
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(password)) {
                zi(context);
                return;
            }

            try {
                byte[] data = Encoding.UTF8.GetBytes(text);
                byte[] key = Encoding.UTF8.GetBytes(password);
                // Hashing fixes the key at 32 bytes whatever the password length, so passwords of
                // any length work.
                key = SHA256.Create().ComputeHash(key);
                byte[] encrypted = zb(data, key);
                string encoded = Convert.ToBase64String(encrypted);
                result = string.Format(g.oq(1630840474), encoded);
            }
            catch {
            }

            zc(context, result, -1, vr);
        }
        /// <summary>
        /// Reverses FnEncrypt: the text must be Base64, the key comes from the same SHA-256 step,
        /// and zc turns the cipher bytes into UTF-8 plaintext.
        /// </summary>
        static void FnDecrypt(FunctionContext context, int argCount, SqlValue[] args) {
            if (zf(args[0]) == 5 || zf(args[1]) == 5) {
                zi(context);
                return;
            }

            string result = string.Empty;
            string text = string.Empty;
            string password = string.Empty;

            int dataType = zf(args[0]);

            switch (dataType) {
                case 1:
                case 2:
                case 3:
                    text = cnd(args[0]);
                    break;

                case 4:
                    byte[] bytes = cna(args[0]);
                    text = Encoding.UTF8.GetString(bytes);
                    break;
            }

            dataType = zf(args[1]);

            switch (dataType) {
                case 1:
                case 2:
                case 3:
                    password = cnd(args[1]);
                    break;

                case 4:
                    byte[] bytes = cna(args[1]);
                    password = Encoding.UTF8.GetString(bytes);
                    break;
            }

            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(password)) {
                zi(context);
                return;
            }

            try {
                // Text that is not valid Base64 throws here and ends with an empty result.
                byte[] data = Convert.FromBase64String(text);
                byte[] key = Encoding.UTF8.GetBytes(password);
                key = SHA256.Create().ComputeHash(key);
                byte[] decrypted = zc(data, key);
                string plain = Encoding.UTF8.GetString(decrypted);
                result = string.Format(g.oq(1630840474), plain);
            }
            catch {
            }

            zc(context, result, -1, vr);
        }
        /// <summary>
        /// Returns 1 if the text parses as a number under the chosen styles and culture, 0 if it
        /// does not, and -1 for empty or blank input.
        /// </summary>
        static void FnIsNumeric(FunctionContext context, int argCount, SqlValue[] args) {
            if (argCount == 0) {
                zi(context);
                return;
            }

            #region validate argument types
            if (zf(args[0]) == 5) {
                zi(context);
                return;
            }
            #endregion validate argument types
            string number = string.Empty;
            string cultureName;
            int dataType = zf(args[0]);
            switch (dataType) {
                case 1:
                case 2:
                case 3:
                    number = cnd(args[0]);
                    break;

                case 4:
                    byte[] bytes = cna(args[0]);
                    number = Encoding.UTF8.GetString(bytes);
                    break;
            }

            if (string.IsNullOrEmpty(number) || number.Trim().Length < 1) {
                zb(context, -1);
                return;
            }

            // Styles start empty and build up from the style text, which defaults to the
            // g.oq(1630854197) string when no second argument is given.
            NumberStyles numberStyles = NumberStyles.None;
            string styleText = g.oq(1630854197);
            if (argCount > 1) {
                dataType = zf(args[1]);
                switch (dataType) {
                    case 1:
                    case 2:
                    case 3:
                        styleText = cnd(args[1]);
                        break;

                    case 4:
                        byte[] styleBytes = cna(args[1]);
                        styleText = Encoding.UTF8.GetString(styleBytes);
                        break;
                }
            }

            if (!string.IsNullOrEmpty(styleText)) {
                // Style text is split on '|' when it contains the g.oq(1630854349) string, and the
                // cew flags of each part are combined with OR.
                if (styleText.IndexOf(g.oq(1630854349)) != -1) {
                    string[] parts = styleText.Split('|');
                    foreach (string part in parts) {
                        numberStyles |= cew(part.Trim());
                    }
                }
                else {
                    numberStyles |= cew(styleText);
                }
            }

            cultureName = string.Empty;
            if (argCount > 2 && zf(args[2]) == 3) {
                cultureName = cnd(args[2]).Trim();
            }

            // Only trimmed names of exactly five characters that ckt knows are used; "de-DE" is
            // kept, while "de" or an unknown name falls back to uu.
            if (cultureName.Trim().Length != 5 || !ckt(cultureName)) {
                cultureName = uu;
            }

            int result = -1;
            try {
                // Only styles equal to HexNumber are parsed as ulong, so "FF" gives 1. Any other
                // style set is tested with decimal.TryParse.
                if (numberStyles == NumberStyles.HexNumber) {
                    ulong parsedHex;
                    if (ulong.TryParse(number, numberStyles, new CultureInfo(cultureName), out parsedHex)) {
                        result = 1;
                    }
                    else {
                        result = 0;
                    }
                }
                else {
                    decimal parsedDecimal;
                    if (decimal.TryParse(number, numberStyles, new CultureInfo(cultureName), out parsedDecimal)) {
                        result = 1;
                    }
                    else {
                        result = 0;
                    }
                }
            }
            catch (Exception) {
                zb(context, -1);
            }
            zb(context, result);
        }
        /// <summary>
        /// Builds every function definition from a name, an argument count and a callback, then
        /// adds each one to ve. A name listed with several counts, such as the regex-replace name
        /// with 3, 4 and 6, gets one entry for each count.
        /// </summary>
        static void zh() {
            FunctionDefinition[] items = new FunctionDefinition[] {
                zb(g.oq(1630854202), 2, 0, 0, abj),
                zb(g.oq(1630854202), 3, 0, 0, abj),
                zb(g.oq(1630854202), 4, 0, 0, abj),
                zb(g.oq(1630854188), 1, 0, 0, abk),
                zb(g.oq(1630854188), 2, 0, 0, abk),
                zb(g.oq(1630854188), 3, 0, 0, abk),
                zb(g.oq(1630854151), -1, 0, 0, abm),
                zb(g.oq(1630854260), 4, 0, 0, abn),
                zb(g.oq(1630854264), 1, 0, 0, abo),
                zb(g.oq(1630854250), 3, 0, 0, abp),
                zb(g.oq(1630854250), 4, 0, 0, abp),
                zb(g.oq(1630854234), 2, 0, 0, FnHash),
                zb(g.oq(1630854217), 1, 0, 0, FnToBase64),
                zb(g.oq(1630854564), 1, 0, 0, FnFromBase64),
                zb(g.oq(1630854557), 1, 0, 0, FnFahrenheitToCelsius),
                zb(g.oq(1630854543), 1, 0, 0, FnCelsiusToFahrenheit),
                zb(g.oq(1630854654), 1, 0, 0, FnSqrt),
                zb(g.oq(1630854639), 2, 0, 0, FnPower),
                zb(g.oq(1630854609), 1, 0, 0, FnFloor),
                zb(g.oq(1630854593), 1, 0, 0, FnCeiling),
                zb(g.oq(1630854463), 1, 0, 0, FnTruncate),
                zb(g.oq(1630854444), 3, 0, 0, FnRound),
                zb(g.oq(1630854428), 1, 0, 0, FnRegexEscape),
                zb(g.oq(1630854410), 1, 0, 0, FnRegexUnescape),
                zb(g.oq(1630854502), 2, 0, 0, FnRegexMatchCount),
                zb(g.oq(1630854502), 3, 0, 0, FnRegexMatchCount),
                zb(g.oq(1630854485), 3, 0, 0, FnRegexReplace),
                zb(g.oq(1630854485), 4, 0, 0, FnRegexReplace),
                zb(g.oq(1630854485), 6, 0, 0, FnRegexReplace),
                zb(g.oq(1630854466), 2, 0, 0, FnStartsWith),
                zb(g.oq(1630854466), 3, 0, 0, FnStartsWith),
                zb(g.oq(1630854466), 4, 0, 0, FnStartsWith),
                zb(g.oq(1630854833), 2, 0, 0, FnEndsWith),
                zb(g.oq(1630854833), 3, 0, 0, FnEndsWith),
                zb(g.oq(1630854833), 4, 0, 0, FnEndsWith),
                zb(g.oq(1630854818), 0, 0, 0, FnNewGuid),
                zb(g.oq(1630854804), 2, 0, 0, FnEncrypt),
                zb(g.oq(1630854786), 2, 0, 0, FnDecrypt),
                zb(g.oq(1630854896), 1, 0, 0, FnIsNumeric),
                zb(g.oq(1630854896), 2, 0, 0, FnIsNumeric),
                zb(g.oq(1630854896), 3, 0, 0, FnIsNumeric)
            };
            FunctionTable functions = ve;
            // The loop bound comes from zg over the same array, so adding entries to items needs
            // no other change.
            for (int index = 0; index < zg<FunctionDefinition>(items); index++) {
                zb(functions, items[index]);
            }
        }

        /// <summary>
        /// Gives other code access to the shared ur writer.
        /// </summary>
        static TextWriter cdp() {
            return ur;
        }
        /// <summary>
        /// Sets the calling thread's culture to uu before formatting, which affects every later
        /// culture-sensitive call on that thread. It returns the current local time formatted with
        /// uv.
        /// </summary>
        public static string cdq() {
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo(uu);
            new CultureInfo(uu);
            return DateTime.Now.ToString(uv);
        }
        /// <summary>
        /// Local time ticks as an unsigned number; this value follows the system clock and can go
        /// backward if the clock changes.
        /// </summary>
        static ulong cdr() {
            return (ulong)DateTime.Now.Ticks;
        }
        /// <summary>
        /// Appends one line per specific culture, built from its names, ISO and Windows codes,
        /// calendars and formats and joined by the g.oq(1630854349) string. Neutral cultures are
        /// skipped.
        /// </summary>
        static void zb(ref StringBuilder builder) {
            foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.AllCultures))
            {
                string line = string.Empty;
                if (culture.IsNeutralCulture) continue;
                try
                {
                    line = line + culture.Name + g.oq(1630854349);
                    line = line + culture.DisplayName + g.oq(1630854349);
                    line = line + culture.NativeName + g.oq(1630854349);
                    line = line + culture.EnglishName + g.oq(1630854349);
                    line = line + culture.TextInfo.IsRightToLeft.ToString() + g.oq(1630854349);
                    line = line + culture.TwoLetterISOLanguageName + g.oq(1630854349);
                    line = line + culture.ThreeLetterISOLanguageName + g.oq(1630854349);
                    line = line + culture.ThreeLetterWindowsLanguageName + g.oq(1630854349);
                    line = line + culture.Parent + g.oq(1630854349);
                    line = line + culture.TextInfo + g.oq(1630854349);
                    // The g.oq(1630854880) string is removed from the calendar, date format and
                    // number format text before it is appended.
                    line = line + (culture.Calendar.ToString().Replace(g.oq(1630854880), string.Empty)) + g.oq(1630854349);
                    line = line + culture.OptionalCalendars + g.oq(1630854349);
                    line = line + culture.IsNeutralCulture.ToString() + g.oq(1630854349);
                    line = line + culture.IetfLanguageTag + g.oq(1630854349);
                    line = line + (culture.DateTimeFormat.ToString().Replace(g.oq(1630854880), string.Empty)) + g.oq(1630854349);
                    line += (culture.NumberFormat.ToString().Replace(g.oq(1630854880), string.Empty));

                    // Any culture whose properties throw is skipped, and its partial line is never
                    // appended.
                    builder.AppendLine(line);
                }
                catch (Exception)
                {
                }
                line = string.Empty;
            }
        }
        /// <summary>
        /// Checks whether a culture name exists. Names found before are answered from the va cache;
        /// otherwise every culture is scanned with matcher.adc, and a hit is cached.
        /// </summary>
        public static bool ckt(string name) {
            ay matcher = new ay();
            matcher.adb = name;
            if (va.Contains(matcher.adb))
                return true;
            if (CultureInfo.GetCultures(CultureTypes.AllCultures).Any(matcher.adc))
            {
                va.Add(matcher.adb);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns the trimmed uy entry that matches the name case-insensitively after trimming
        /// both sides, or null if none matches.
        /// </summary>
        static string zd(string name) {
            foreach (string entry in uy) if (entry.Trim().Equals(name.Trim(), StringComparison.OrdinalIgnoreCase)) return entry.Trim();
            return null;
        }
        /// <summary>
        /// True when the trimmed name equals an uz entry case-insensitively. FnHash uses it to
        /// accept an algorithm name before dispatching.
        /// </summary>
        static bool clb(string name) {
            foreach (string entry in uz) if (entry.Equals(name.Trim(), StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }
    }
}
