/*
 * Implements date and string scalar SQL functions as static members of a partial engine class.
 * Each takes a context, an argument count and an argument array, reads arguments by the integer
 * type code that zf returns, and passes its outcome back through calls on the context. The date
 * functions format a parsed date with strftime-style directives, measure or shift .NET DateTime
 * values by a named unit, and report current clock values; the string functions search, format,
 * splice, reverse and pad text. RegisterDateTimeFunctions builds eleven definitions and adds each
 * to the shared static globalFunctions table, so that table must exist before it runs. Several
 * functions return without setting any result when arguments are missing or malformed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace BribeRel.Net
{
    using System.Text;

    /// <summary>
    /// SQLEngine class is where all the general purpose SQL functions are implemented in C#.
    /// </summary>
    internal sealed partial class SQLEngine
    {
        /// <summary>
        /// Shared table that RegisterDateTimeFunctions fills, one entry per definition.
        /// </summary>
        private static FunctionTable globalFunctions;
        /// <summary>
        /// Passed by StrftimeFunc with its result only when the output needed a buffer larger than
        /// the preallocated one.
        /// </summary>
        private static lc dynamicDestructor;
        /// <summary>
        /// DateDiffFunc, DateAddFunc and several string functions hand their results over with
        /// StaticDestructor. TransientDestructor goes with the preallocated strftime buffer, the
        /// clock functions and the format helpers.
        /// </summary>
        public static lc StaticDestructor;
        public static lc TransientDestructor;

        // Datetime Format physical routine
        // Input: P0 = format
        //        P1.. = date and modifiers
        private static void StrftimeFunc(FunctionContext context, int argc,
          SqlValue[] argv)
        {
            int i, count = 1, j;
            DateTimeValue dateTime;
            StringBuilder staticBuffer;
            StringBuilder buffer;
            SqlValue[] dateArgs;
            string format;

            // Needs the format plus at least one date argument; with fewer, no result is set at
            // all.
            if (argc < 2) return;
            // Any argument with type code 5, the format included, ends the call through zi before
            // anything is parsed.
            for (i = 0; i < argc; i++)
            {
                if (zf(argv[i]) == 5)
                {
                    zi(context);
                    return;
                }
            }
            dateTime = new DateTimeValue();
            format = cnd(argv[0]);
            staticBuffer = new StringBuilder(100);
            // dateArgs holds the arguments after the format, each copied through alp, so zb sees
            // the date and its modifiers starting at index 0.
            dateArgs = new SqlValue[argc - 1];
            for (i = 0; i < argc - 1; i++)
                argv[i + 1].alp(ref dateArgs[i]);
            // An empty format, or a non-zero status from zb while building dateTime from dateArgs,
            // ends the call with no result.
            if (string.IsNullOrEmpty(format) ||
                zb(context, argc - 1, dateArgs, ref dateTime) != 0)
                return;

            Connection db = cjg(context);
            // The first pass only sizes the output: count starts at 1, grows by 1 for every format
            // character and by a per-directive extra for that directive's widest text. For "%Y-%m"
            // it reaches 13: 1 to start, 8 plus 1 for %Y, 1 for '-', and 1 plus 1 for %m. That is
            // below 100, so the preallocated buffer is used.
            for (i = 0; i < format.Length; )
            {
                if (format[i] == '%')
                {
                    // A '%' as the last character ends the call without a result.
                    if (i + 1 >= format.Length) return;
                    switch ((char)format[i + 1])
                    {
                        case 'H':     //2-digit hour (00..23)
                        case 'M':     //2-digit minute (00..59)
                        case 'S':     //2-digit second (00..59)
                        case 'W':     //Week of year
                        case 'd':
                        case 'm':     //2-digit month (01..12)
                            count += 1;
                            break;
                        case 'f':     //Fractional seconds
                            count += 8;
                            break;
                        case 'j':     //Day of year (001..366)
                            count += 3;
                            break;
                        case 'Y':     //4-digit year
                            count += 8;
                            break;
                        case 'J':           //Julian day number
                        case 's':           //Unix timestamp
                            count += 50;
                            break;
                        case '%':           //Escape
                        case 'w':           //Weekday (0..6)
                            break;
                        // Any directive letter not listed ends the call without a result, so the
                        // second pass only meets letters accepted here.
                        default:
                            return;
                    }
                    i++;
                }

                i++;
                count++;
            }
            // staticBuffer was created with capacity 100. Larger estimates are checked against
            // db.ato[0], and one above it ends in zj instead of allocating.
            if (count < staticBuffer.Capacity)
                buffer = staticBuffer;
            else
            {
                if (count > db.ato[0])
                {
                    zj(context);
                    return;
                }
                buffer = new StringBuilder(count);
            }
            zb(dateTime);
            ze(dateTime);
            // The second pass writes the text: plain characters are copied, and each '%' is
            // consumed together with the letter after it.
            for (i = j = 0; i < format.Length; i++)
            {
                if (format[i] != '%')
                    buffer.Append(format[i]);
                else
                {
                    i++;
                    up.Length = 0;
                    switch ((char)format[i])
                    {
                        case 'd':
                            zc(3, up, "%2.2d",
                            new object[] { dateTime.beg });
                            buffer.Append(up);
                            j += 2;
                            continue;
                        case 'f':
                            double seconds = dateTime.bek;
                            // Clamping keeps the printed value below 60; 59.9996 would otherwise
                            // print as 60.000 with three decimals.
                            if (seconds > 59.999) seconds = 59.999;
                            zc(7, up, "%06.3f",
                            new object[] { seconds });
                            buffer.Append(up);
                            j = zc(buffer);
                            continue;
                        case 'H':
                            zc(3, up, "%2.2d",
                                new object[] { dateTime.beh });
                            buffer.Append(up);
                            j += 2;
                            continue;
                        case 'W':
                        case 'j':
                            int dayOfYear;
                            // startOfYear is a copy of dateTime moved to month 1, day 1 (bef and
                            // beg, as the %m and %d cases read them) with ben cleared, and zb then
                            // recomputes its bed.
                            DateTimeValue startOfYear = new DateTimeValue();
                            dateTime.bep(startOfYear);
                            startOfYear.ben = 0;
                            startOfYear.bef = 1;
                            startOfYear.beg = 1;
                            zb(startOfYear);
                            // bed counts milliseconds, as %J shows by dividing it by 864E5 per
                            // day. Adding 43200000, half a day, before dividing by 86400000 rounds
                            // the gap to whole days. A date exactly 31 days after its year start
                            // gives (2678400000 + 43200000) / 86400000 = 31 after truncation,
                            // which %j prints as 032.
                            dayOfYear = (int)((dateTime.bed - startOfYear.bed +
                                43200000) / 86400000);
                            if ((char)format[i] == 'W')
                            {
                                // This weekday uses a half-day offset while %w uses one and a half
                                // days, so it is one less modulo 7. The week number is (dayOfYear
                                // + 7 - weekday) / 7: day 0 with weekday 3 gives 0, printed 00,
                                // and day 10 with weekday 3 gives 2.
                                int weekday = (int)((dateTime.bed +
                                  43200000) / 86400000 % 7);
                                zc(3, up, "%2.2d",
                                    new object[] { (dayOfYear + 7 - weekday) / 7 });
                                buffer.Append(up);
                                j += 2;
                                continue;
                            }
                            zc(4, up, "%3.3d",
                                new object[] { dayOfYear + 1 });
                            buffer.Append(up);
                            j += 3;
                            continue;
                        case 'J':
                            // %J prints bed as fractional days, to 15 significant digits.
                            zc(20, up, "%15.15g",
                                new object[] { dateTime.bed / 864E5 });
                            buffer.Append(up);
                            j = zc(buffer);
                            continue;
                        case 'm':
                            zc(3, up, "%2.2d",
                            new object[] { dateTime.bef });
                            buffer.Append(up);
                            j += 2;
                            continue;
                        case 'M':
                            zc(3, up, "%2.2d",
                            new object[] { dateTime.bei });
                            buffer.Append(up);
                            j += 2;
                            continue;
                        case 's':
                            // Converts milliseconds to seconds and subtracts 210866760000, which
                            // is 2440587.5 days times 86400 seconds. The value is therefore
                            // seconds from the Unix epoch, with three decimals.
                            zc(30, up, "%29.3f",
                            new object[] { dateTime.bed / 1000 -
                                210866760000L });
                            buffer.Append(up);
                            j = zc(buffer);
                            continue;
                        case 'S':
                            // %S truncates the seconds to a whole number, whereas %f keeps three
                            // decimals.
                            zc(3, up, "%2.2d",
                            new object[] { (int)dateTime.bek });
                            buffer.Append(up);
                            j += 2;
                            continue;
                        case 'w':
                            // %w is appended directly without zc; the 129600000 offset is one and
                            // a half days, and the result is a single digit from 0 to 6.
                            buffer.Append(
                                (dateTime.bed + 129600000) /
                                86400000 % 7);
                            continue;
                        case 'Y':
                            zc(5, up, "%.3d",
                            new object[] { dateTime.bee });
                            buffer.Append(up);
                            j = zc(buffer);
                            continue;
                        // Only "%%" reaches here, since the first pass rejected other unknown
                        // letters, and it emits a single '%'.
                        default:
                            buffer.Append('%');
                            break;
                    }
                }
            }

            // The length is passed as -1, and the destructor matches the buffer that was written:
            // TransientDestructor for staticBuffer, dynamicDestructor for the one sized from
            // count.
            zb(context, buffer, -1, buffer == staticBuffer ? TransientDestructor : dynamicDestructor);
        }

        /// <summary>
        /// The three current-value functions below forward to aav, aaw and aau with no arguments;
        /// RegisterDateTimeFunctions also registers aav, aaw and aau directly under other names.
        /// </summary>
        private static void CurrentTimeFunc(FunctionContext context, int argc,
            SqlValue[] argv)
        {
            aav(context, 0, null);
        }

        private static void CurrentDateFunc(FunctionContext context, int argc,
            SqlValue[] argv)
        {
            aaw(context, 0, null);
        }

        private static void CurrentTimestampFunc(FunctionContext context, int argc,
            SqlValue[] argv)
        {
            aau(context, 0, null);
        }

        private static void DateDiffFunc(FunctionContext context, int argc,
            SqlValue[] argv)
        {
            // Takes exactly a start, an end and a unit; any other count sets no result.
            if (argc != 3) return;
            string result = string.Empty;
            if (zf(argv[0]) == 5 ||
                zf(argv[1]) == 5 ||
                zf(argv[2]) == 5)
            {
                zi(context);
                return;
            }
            string unit;
            DateTime start, end;
            string startText = string.Empty;
            // Codes 1 to 3 are read as text through cnd, and code 4 as bytes decoded as UTF-8. Any
            // other code leaves the text empty, which then fails to parse and ends in zi. The end
            // argument below is read the same way.
            int type = zf(argv[0]);
            switch (type)
            {
                case 2:
                    startText = cnd(argv[0]);
                    break;
                case 1:
                    startText = cnd(argv[0]);
                    break;
                case 3:
                    startText = cnd(argv[0]);
                    break;
                case 4:
                    byte[] startBytes = cna(argv[0]);
                    startText = Encoding.UTF8.GetString(startBytes);
                    break;
            }
            string endText = string.Empty;
            type = zf(argv[1]);
            switch (type)
            {
                case 2:
                    endText = cnd(argv[1]);
                    break;
                case 1:
                    endText = cnd(argv[1]);
                    break;
                case 3:
                    endText = cnd(argv[1]);
                    break;
                case 4:
                    byte[] endBytes = cna(argv[1]);
                    endText = Encoding.UTF8.GetString(endBytes);
                    break;
            }

            unit = string.Empty;
            // The unit is taken only from a code 3 argument; anything else leaves it empty, and
            // the call returns with no result.
            if (zf(argv[2]) == 3)
                unit = cnd(argv[2]);

            if (string.IsNullOrEmpty(unit))
                return;
            // Units match case-insensitively in singular or plural form, so "Hours" matches HOUR
            // plus S. An unknown unit is reported through zb with the text from g.oq(1630839317).
            string[] units = {
      "YEAR", "MONTH", "DAY", "HOUR", "MINUTE", "SECOND",
      "MILLISECOND", "MICROSECOND", "NANOSECOND"
                };
            bool found = false;
            foreach (string name in units)
            {
                if (unit.Equals(name, StringComparison.OrdinalIgnoreCase) ||
                    unit.Equals(name + "S", StringComparison.OrdinalIgnoreCase))
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                zb(context, g.oq(1630839317), -1);
                return;
            }

            // Years are counted by laying the span onto January 1 of year 1 and reading how many
            // whole calendar years it passes.
            DateTime baseDate = new DateTime(1, 1, 1);

            // Both dates are trimmed and parsed with DateTime.TryParse under the current culture;
            // a failure ends in zi.
            if (!DateTime.TryParse(startText.Trim(), out start))
            {
                zi(context);
                return;
            }

            if (!DateTime.TryParse(endText.Trim(), out end))
            {
                zi(context);
                return;
            }

            try
            {
                // The unit is lowercased under the current culture before matching. Days, hours
                // and smaller units are taken from start minus end, so a later start gives a
                // positive value, while months and years are taken from end minus start.
                switch (unit.Trim().ToLower())
                {
                    case "day":
                    case "days":
                        // TimeSpan.Days keeps only whole days, so a gap of 1 day 23 hours gives 1.
                        TimeSpan daySpan = start - end;
                        result = daySpan.Days.ToString();
                        break;

                    case "month":
                    case "months":
                        // Months ignore the day of month: January 31 to February 1 of the same
                        // year gives 1, and December to the next January also gives 1.
                        int count = end.Month - start.Month
                          + (12 * (end.Year - start.Year));
                        result = count.ToString();
                        break;

                    case "year":
                    case "years":
                        // Adding the span to January 1 of year 1 and subtracting 1 from the
                        // resulting year gives whole years; a 400-day span lands in year 2, giving
                        // 1. When start is later, the span is negative, so subtracting it moves
                        // forward by the same length, and a non-zero count gets a leading '-'.
                        TimeSpan yearSpan = end - start;
                        if (start > end)
                        {
                            count = (baseDate - yearSpan).Year - 1;
                            result = count.ToString();
                            if (result.Equals("0")) break;
                            result = "-" + (result);
                        }
                        else
                        {
                            count = (baseDate + yearSpan).Year - 1;
                            result = count.ToString();
                        }
                        break;
                    case "hour":
                    case "hours":
                        // Fractional totals become text through double.ToString under the current
                        // culture, so the decimal separator follows that culture.
                        result = (start - end).TotalHours.ToString();
                        break;

                    case "minute":
                    case "minutes":
                        result = (start - end).TotalMinutes.ToString();
                        break;

                    case "second":
                    case "seconds":
                        result = (start - end).TotalSeconds.ToString();
                        break;

                    case "millisecond":
                    case "milliseconds":
                        result = (start - end).TotalMilliseconds.ToString();
                        break;

                    case "microsecond":
                    case "microseconds":
                        result = (start - end).TotalMicroseconds.ToString();
                        break;

                    case "nanosecond":
                    case "nanoseconds":
                        // Builds a DateTime whose tick count is the difference and formats it with
                        // uv. A negative difference makes the constructor throw, and the catch
                        // below returns the exception message.
                        DateTime ticksDate = new DateTime((start - end).Ticks);
                        result = ticksDate.ToString(uv);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception inside the unit switch becomes the function's text result rather
                // than an error.
                result = ex.Message;
            }

            zc(context, result, -1, StaticDestructor);
        }

        private static void DateAddFunc(FunctionContext context, int argc,
            SqlValue[] argv)
        {
            string result = string.Empty;
            // Takes a date, an amount and a unit; code 5 in any of the three ends the call through
            // zi.
            if (zf(argv[0]) == 5 ||
                zf(argv[1]) == 5 ||
                zf(argv[2]) == 5)
            {
                zi(context);
                return;
            }

            string unit;
            DateTime date;
            double amount;
            string dateText = string.Empty;
            // The date is read like DateDiffFunc reads its dates: codes 1 to 3 through cnd, and
            // code 4 as UTF-8 bytes.
            int type = zf(argv[0]);
            switch (type)
            {
                case 1:
                case 2:
                case 3:
                    dateText = cnd(argv[0]);
                    break;
                case 4:
                    byte[] dateBytes = cna(argv[0]);
                    dateText = Encoding.UTF8.GetString(dateBytes);
                    break;
            }
            // An empty date text, including one left by an unexpected type code, ends the call
            // with no result; the amount below is handled the same way.
            if (string.IsNullOrEmpty(dateText)) return;

            string amountText = string.Empty;
            type = zf(argv[1]);
            switch (type)
            {
                case 1:
                case 2:
                case 3:
                    amountText = cnd(argv[1]);
                    break;
                case 4:
                    byte[] amountBytes = cna(argv[1]);
                    amountText = Encoding.UTF8.GetString(amountBytes);
                    break;
            }
            if (string.IsNullOrEmpty(amountText)) return;

            // The unit is read through cnd whatever its type code.
            unit = cnd(argv[2]);
            if (string.IsNullOrEmpty(unit)) return;

            string[] units = {
      "YEAR", "MONTH", "DAY", "HOUR", "MINUTE", "SECOND",
      "MILLISECOND", "MICROSECOND", "NANOSECOND"
    };
            bool found = false;
            foreach (string name in units)
            {
                if (unit.Equals(name, StringComparison.OrdinalIgnoreCase) ||
                    unit.Equals(name + "S", StringComparison.OrdinalIgnoreCase))
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                zb(context, g.oq(1630839317), -1);
                return;
            }

            // A date that does not parse is returned unchanged as the result.
            if (!DateTime.TryParse(dateText, out date))
            {
                zc(context, dateText, -1, TransientDestructor);
                return;
            }
            amount = 0;
            // A failed parse leaves amount at 0, so the parsed date comes back reformatted but not
            // moved.
            Double.TryParse(amountText, out amount);
            {
                switch (unit.Trim().ToLowerInvariant())
                {
                    case "day":
                    case "days":
                        result = date.AddDays(amount).ToString();
                        break;

                    case "month":
                    case "months":
                        // Months and years truncate the amount toward zero, so 1.9 months adds 1.
                        result = date.AddMonths((int)amount).ToString();
                        break;

                    case "year":
                    case "years":
                        result = date.AddYears((int)amount).ToString();
                        break;

                    case "hour":
                    case "hours":
                        result = date.AddHours(amount).ToString();
                        break;

                    case "minute":
                    case "minutes":
                        result = date.AddMinutes(amount).ToString();
                        break;

                    case "second":
                    case "seconds":
                        result = date.AddSeconds(amount).ToString();
                        break;

                    case "millisecond":
                    case "milliseconds":
                        result = date.AddMilliseconds(amount).ToString();
                        break;
                    case "microsecond":
                    case "microseconds":
                        result = date.AddMicroseconds(amount).ToString();
                        break;

                    case "nanosecond":
                    case "nanoseconds":
                        // The amount goes to AddTicks, so each unit counts as one 100-nanosecond
                        // tick, and the result is formatted with uv. The other units use the
                        // default DateTime text under the current culture.
                        result = result = date.AddTicks((long)amount).ToString(uv);
                        break;
                }
                zc(context, result, -1, StaticDestructor);
            }
        }

        private static void NowTicksFunc(FunctionContext context, int argc,
            SqlValue[] argv)
        {
            string result = string.Empty;

            try
            {
                // The tick count is inserted into the format text from g.oq(1630840474). A
                // formatting exception is swallowed, and the result stays empty.
                result = string.Format(g.oq(1630840474),
                    System.DateTime.Now.Ticks.ToString());
            }
            catch { }
            zc(context, result, -1, TransientDestructor);
        }

        private static void EngineClockFunc(FunctionContext context, int argc,
            SqlValue[] argv)
        {
            string result = string.Empty;

            try
            {
                // Same shape as NowTicksFunc, with the value taken from cdq.
                result = string.Format(g.oq(1630840474),
                    cdq());
            }
            catch { }
            zc(context, result, -1, TransientDestructor);
        }

        private static void UtcNowFunc(FunctionContext context, int argc,
            SqlValue[] argv)
        {
            string result = string.Empty;

            try
            {
                // Here the DateTime itself, not a tick count, is passed to the same format text,
                // so its rendering follows that format and the current culture.
                result = string.Format(g.oq(1630840474),
                    System.DateTime.UtcNow);
            }
            catch { }
            zc(context, result, -1, TransientDestructor);
        }

        private static void RegisterDateTimeFunctions()
        {
            // Each entry pairs a name from g.oq with an argument count and a handler: -1 for the
            // first five entries, 3 for the next three and 0 for the last three.
            FunctionDefinition[] definitions = new FunctionDefinition[]
            {
                zb(g.oq(1630839692), -1, 0, 0, new ScalarFunction(aat)),
                zb(g.oq(1630830858), -1, 0, 0, new ScalarFunction(aaw)),
                zb(g.oq(1630839804), -1, 0, 0, new ScalarFunction(aav)),
                zb(g.oq(1630830975), -1, 0, 0, new ScalarFunction(aau)),
                zb(g.oq(1630839777), -1, 0, 0, new ScalarFunction(StrftimeFunc)),
                zb(g.oq(1630839762), 3, 0, 0, new ScalarFunction(aay)),
                zb(g.oq(1630839757), 3, 0, 0, new ScalarFunction(DateDiffFunc)),
                zb(g.oq(1630839614), 3, 0, 0, new ScalarFunction(DateAddFunc)),
                zb(g.oq(1630839584), 0, 0, 0, new ScalarFunction(NowTicksFunc)),
                zb(g.oq(1630839580), 0, 0, 0, new ScalarFunction(EngineClockFunc)),
                zb(g.oq(1630839566), 0, 0, 0, new ScalarFunction(UtcNowFunc))
            };
            // zg gives the loop bound, and each definition is added to globalFunctions in array
            // order.
            for (int i = 0; i < zg<FunctionDefinition>(definitions); i++)
            {
                zb(globalFunctions, definitions[i]);
            }
        }

        private static void AbsFunc(FunctionContext context, int argc,
            SqlValue[] argv)
        {
            zh<int>(argc);
            int type = zf(argv[0]);
            switch (type)
            {
                // Code 1 values are negated as 64-bit integers; codes other than 1 and 5 fall
                // through to the floating-point path below.
                case 1:
                    long value = cnc(argv[0]);
                    if (value < 0)
                    {
                        // Among negative values, only long.MinValue becomes zero after a one-bit
                        // left shift. Its negation does not fit in a long, so it is reported as an
                        // error instead.
                        if ((value << 1) == 0)
                        {
                            zb(context, "Integer overflow", -1);
                            return;
                        }
                        value = -value;
                    }
                    zb(context, value);
                    return;

                case 5:  //NULL
                    zi(context);
                    return;
            }
            // The value is read through cnb, and its absolute value is returned as a double.
            double real = cnb(argv[0]);
            if (real < 0.0) { real = -real; }
            zb(context, real);
        }

        private static void IndexOfFunc(FunctionContext context, int argc,
            SqlValue[] argv)
        {
            //Optional arguments: zero-based start position and comparison type
            if (argc < 2) return;
            if (zf(argv[0]) == 5)
            {
                zi(context);
                return;
            }
            if (zf(argv[1]) == 5)
            {
                zi(context);
                return;
            }

            // Defaults: the search starts at index 0, using the comparison named
            // CurrentCultureIgnoreCase as converted by cex. position stays -1 when nothing is
            // found.
            int start = 0;
            string comparison = "CurrentCultureIgnoreCase";
            long position = -1;
            string text;

            int type = zf(argv[0]);
            switch (type)
            {
                case 1:
                case 2:
                case 3:
                    string source = cnd(argv[0]);
                    string search = cnd(argv[1]);
                    // The argument count picks one branch. Two arguments use the defaults, three
                    // add a start index, and four add a start and a comparison name; more than
                    // four match none and set no result.
                    if ((argc > 1) && (argc <= 2))
                    {
                        position = source.IndexOf(search, start, cex(comparison));
                        zb(context, position);
                    }
                    if ((argc > 2) && (argc <= 3))
                    {
                        // The start is taken only from a non-negative code 1 argument; otherwise
                        // it stays 0.
                        if (
                            zf(argv[2]) == 1 &&
                            ze(argv[2]) > -1
                            )
                        {
                            start = ze(argv[2]);
                        }

                        // A start past the end gives -1 without calling IndexOf. With source
                        // "abcabc", search "C" and start 3, the ignore-case search returns 5, a
                        // zero-based position.
                        position = start > source.Length ? -1 : source.IndexOf(search, start, cex(comparison));
                        zb(context, position);
                    }
                    if ((argc > 3) && (argc <= 4))
                    {
                        if (
                            zf(argv[2]) == 1 &&
                            ze(argv[2]) > -1
                            )
                        {
                            start = ze(argv[2]);
                        }

                        if (zf(argv[3]) == 3)
                        {
                            // The comparison name is read only from a code 3 argument and passed
                            // to cex as it stands.
                            comparison = cnd(argv[3]);
                        }


                        position = start > source.Length ? -1 : source.IndexOf(search, start, cex(comparison));
                        zb(context, position);
                    }
                    return;

                case 4:  //BLOB
                    // Code 4 sources are decoded from bytes as UTF-8 and then follow the same
                    // three branches; the search text still comes through cnd.
                    byte[] bytes = cna(argv[0]);
                    text = Encoding.UTF8.GetString(bytes);
                    string blobSearch = cnd(argv[1]);
                    if ((argc > 1) && (argc <= 2))
                    {
                        position = text.IndexOf(blobSearch, start, cex(comparison));
                        zb(context, position);
                    }

                    if ((argc > 2) && (argc <= 3))
                    {
                        if (
                            zf(argv[2]) == 1 &&
                            ze(argv[2]) > -1
                            )
                        {
                            start = ze(argv[2]);
                        }

                        position = start > text.Length ? -1 : text.IndexOf(blobSearch, start, cex(comparison));
                        zb(context, position);
                    }
                    if ((argc > 3) && (argc <= 4))
                    {
                        if (
                            zf(argv[2]) == 1 &&
                            ze(argv[2]) > -1
                            )
                        {
                            start = ze(argv[2]);
                        }

                        if (zf(argv[3]) == 3)
                        {
                            comparison = cnd(argv[3]);
                        }


                        position = start > text.Length ? -1 : text.IndexOf(blobSearch, start, cex(comparison));
                        zb(context, position);
                    }
                    return;

                case 5:  //NULL
                    zi(context);
                    return;
            }
            return;
        }

        private static void FormatNumberFunc(FunctionContext context, int argc,
            SqlValue[] argv)
        {
            string result = string.Empty;
            if (zf(argv[0]) == 5)
            {
                zi(context);
                return;
            }
            // The first argument's text is parsed as a decimal under the current culture; a failed
            // parse leaves 0.
            decimal value;
            Decimal.TryParse(cnd(argv[0]), out value);
            // Element 3 of GetBits holds the scale in its third byte, the count of digits after
            // the decimal point as parsed: "12.50" gives 2, and "7" gives 0.
            int[] bits = decimal.GetBits(value);
            byte[] flags = BitConverter.GetBytes(bits[3]);
            int digits = flags[2];
            int requested = -1;
            // A non-negative second argument overrides the parsed digit count; without one, the
            // value's own scale is used.
            if (argc > 1) { requested = ze(argv[1]); }
            if (requested > -1)
            {
                digits = requested;
            }
            string culture = string.Empty;
            if (argc > 2) culture = cnd(argv[2]);
            // A culture is used only when a third argument names one that ckt accepts; otherwise
            // the name is cleared and uu is used instead.
            if (string.IsNullOrEmpty(culture) || !ckt(culture))
            {
                culture = string.Empty;
            }

            if (string.IsNullOrEmpty(culture) && culture.Length < 4)
            {
                // The digit count is appended to the format text from g.oq, so the precision
                // follows digits.
                result = value.ToString(g.oq(1630839677) + digits,
                    CultureInfo.CreateSpecificCulture(uu));
            }
            else
            {
                result = value.ToString(g.oq(1630839677) + digits,
                        CultureInfo.CreateSpecificCulture(culture));
            }

            zc(context, result, -1, StaticDestructor);
        }

        private static void FormatSplitFunc(FunctionContext context, int argc,
            SqlValue[] argv)
        {
            string result = string.Empty;
            // Fewer than two arguments, or code 5 in either of the first two, ends in zi.
            if (argc < 2)
            {
                zi(context);
                return;
            }
            if (zf(argv[0]) == 5 ||
                zf(argv[1]) == 5)
            {
                zi(context);
                return;
            }

            string format = cnd(argv[0]);
            string values = cnd(argv[1]);
            string separator = string.Empty;
            // A third argument becomes the separator only when it is exactly one character;
            // otherwise, and when it is absent, the separator is a comma.
            if (argc == 3)
            {
                separator = cnd(argv[2]);
                if (separator.Length != 1)
                    separator = ",";
            }
            else
            {
                separator = ",";
            }
            // The split pieces become the format arguments in order: format "{1}-{0}" with values
            // "a,b" gives "b-a".
            Object[] parts = values.Split(
                Convert.ToChar(separator));
            try
            {
                // A format that refers past the last piece, or is malformed, throws, and the
                // exception message becomes the result.
                result = string.Format(format, parts);
            }
            catch (Exception ex)
            {
                result = ex.Message;
            }
            zc(context, result, -1, TransientDestructor);
        }
        private static void FormatCultureFunc(FunctionContext context, int argc,
            SqlValue[] argv)
        {
            // Needs a culture, a format and at least one value; with fewer, the text ERR05002 is
            // reported through zb. Code 5 in any argument then ends in zi.
            if (argc < 3)
            {
                zb(context, "ERR05002", -1);
                return;
            }

            for (int index = 0; index < argc; index++)
            {
                if (zf(argv[index]) == 5)
                {
                    zi(context);
                    return;
                }
            }
            //Culture, Format and Parameters
            string culture = string.Empty;
            string format = string.Empty;
            string result = string.Empty;

            // The culture name must pass ckt; otherwise ERR05010 is returned as the text result.
            if (ckt(cnd(argv[0])))
            {
                culture = cnd(argv[0]);
            }
            else
            {
                zc(context, "ERR05010", -1, TransientDestructor); return;
            }
            format = cnd(argv[1]);
            // The format must contain a '{' and a '}' somewhere. Placeholders are not parsed here,
            // so any remaining format errors surface from string.Format.
            if (string.IsNullOrEmpty(format) ||
                format.IndexOf('{') == -1 ||
                format.IndexOf('}') == -1)
            {
                zb(context, "Invalid format string {0}", -1);
                return;
            }

            // There is one parameter for each argument after the format, stored at index argIndex
            // - 2.
            Object[] parameters = new Object[argc - 2];

            for (int argIndex = 2; argIndex < argc; argIndex++)
            {
                int type = zf(argv[argIndex]);

                // Integers are read through ze, reals through cnb, text through cnd, and code 4 as
                // UTF-8 text; other codes leave a null entry.
                switch (type)
                {
                    case 5:  //NULL
                        zi(context);
                        return;
                    case 3:  //TEXT
                        parameters[argIndex - 2] = cnd(argv[argIndex]);
                        continue;
                    case 1:  //INTEGER
                        parameters[argIndex - 2] = ze(argv[argIndex]);
                        continue;
                    case 2:  //FLOAT
                        parameters[argIndex - 2] = cnb(argv[argIndex]);
                        continue;
                    case 4:  //BLOB
                        byte[] blob = cna(argv[argIndex]);
                        parameters[argIndex - 2] = Encoding.UTF8.GetString(blob);
                        break;
                }
            }
            try
            {
                // Formatting uses a new CultureInfo for the checked name, so culture "de-DE",
                // format "{0:N2}" and value 1234.5 give "1.234,50". A failure returns the
                // exception message.
                result = string.Format(new CultureInfo(culture), format,
                    parameters);
            }
            catch (Exception ex)
            {
                result = ex.Message;
            }
            zc(context, result, -1, TransientDestructor);
        }

        private static void StuffFunc(FunctionContext context, int argc,
            SqlValue[] argv)
        {
            string result = string.Empty;
            // Needs text, a start, a length and the text to insert; fewer arguments, or code 5 or
            // 4 in any of the four, ends in zi.
            if (argc < 4)
            {
                zi(context);
                return;
            }
            if (
                zf(argv[0]) == 5 ||
                zf(argv[1]) == 5 ||
                zf(argv[2]) == 5 ||
                zf(argv[3]) == 5 ||

                zf(argv[0]) == 4 ||
                zf(argv[1]) == 4 ||
                zf(argv[2]) == 4 ||
                zf(argv[3]) == 4
                )
            {
                zi(context);
                return;
            }
            string text = cnd(argv[0]);
            int start = ze(argv[1]);
            int length = ze(argv[2]);
            string insert = cnd(argv[3]);
            // The start is one-based: positive values move back by one, while 0 stays 0 and so
            // acts like 1.
            if (start > 0)
            { start--; }
            try
            {
                // Removes length characters at the start and inserts the new text there, so
                // "abcdef" with start 2, length 3 and "XY" gives "aXYef". A negative or
                // out-of-range start or length throws, and the catch ends in zi.
                result = text.Remove(start, length).
                    Insert(start, insert);
            }
            catch (Exception)
            {
                zi(context);
                return;
            }
            zc(context, result, -1, StaticDestructor);
        }

        private static void ReverseFunc(FunctionContext context, int argc,
            SqlValue[] argv)
        {
            if (zf(argv[0]) == 5)
            {
                zi(context);
                return;
            }
            string result = string.Empty;
            string text = string.Empty;
            // Codes 1 to 3 are read through cnd, and code 4 is decoded from bytes as UTF-8.
            int type = zf(argv[0]);
            switch (type)
            {
                case 5:  //NULL
                    zi(context);
                    return;
                case 1:  //INTEGER
                case 2:  //FLOAT
                case 3:  //TEXT
                    text = cnd(argv[0]);
                    break;
                case 4:
                    byte[] bytes = cna(argv[0]);
                    text = Encoding.UTF8.GetString(bytes);
                    break;
            }
            try
            {
                // Reverses the UTF-16 characters one by one, so "abc" becomes "cba".
                char[] chars = text.ToCharArray();
                Array.Reverse(chars);
                result = new string(chars);
            }
            catch (Exception)
            {
                zi(context);
                return;
            }
            zc(context, result, -1, StaticDestructor);
        }
        private static void PadFunc(FunctionContext context, int argc,
          SqlValue[] argv)
        {
            // Needs text, a length and a pad character; fewer arguments, or code 5 in any of the
            // three, ends in zi. An optional fourth argument sets the side.
            if (argc < 3)
            {
                zi(context);
                return;
            }

            if (zf(argv[0]) == 5 ||
                zf(argv[1]) == 5 ||
                zf(argv[2]) == 5)
            {
                zi(context);
                return;
            }
            string result = string.Empty;
            string text = string.Empty;

            int type = zf(argv[0]);
            switch (type)
            {
                case 5:  //NULL
                    zi(context);
                    return;
                case 1:  //INTEGER
                case 2:  //FLOAT
                case 3:  //TEXT
                    text = cnd(argv[0]);
                    break;
                case 4:
                    byte[] bytes = cna(argv[0]);
                    text = Encoding.UTF8.GetString(bytes);
                    break;
            }

            int padLength = 0;
            // The length is taken only from a code 1 argument; otherwise it stays 0, and padding
            // to 0 returns the text unchanged.
            if (zf(argv[1]) == 1)
            {
                int length = ze(argv[1]);
                int.TryParse(length.ToString(), out padLength);
            }

            string padChar = "0";
            // The pad character comes from a code 3 argument that is one character long after
            // trimming; anything else keeps "0". A single space trims to empty, so it also keeps
            // "0".
            if (zf(argv[2]) == 3
                && cnd(argv[2]).Trim().Length == 1)
            {
                padChar = cnd(argv[2]).Trim();
            }

            int direction = 0;
            // Only a code 1 fourth argument equal to 1 pads on the right; every other value pads
            // on the left.
            if (argc == 4)
            {
                if (zf(argv[3]) == 1)
                {
                    direction = ze(argv[3]);
                }
            }
            try
            {
                // Pads to a total width and never shortens: "7" with width 3 and "0" gives "007",
                // while "12345" with width 3 stays as it is.
                if (direction == 1)
                    result = text.PadRight(padLength, Convert.ToChar(padChar));
                else
                    result = text.PadLeft(padLength, Convert.ToChar(padChar));
            }
            catch (Exception ex)
            {
                // A negative width throws, and the exception message becomes the result.
                result = ex.Message;
            }

            zc(context, result, -1, StaticDestructor);
        }

    }
}
