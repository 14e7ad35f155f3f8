/*
 * These routines are the connection and memory layer of SQLEngine. They name and mask result
 * codes, drive a busy-retry handler with a timed backoff, register functions and collations, parse
 * "file:" URIs, open a Connection and route file-control calls to its pager. The memory side sets
 * a soft heap limit and wraps the vp.cbb allocator. When vp.cau is set, allocation, resize and
 * free run while holding vz.bhi, update usage counters through cng/cni and may fire the vz.bhk
 * alarm through cfg. Opening, clo and cgd all require ckz() to return 0 first. Result codes leave
 * through ze or cme, which mask them with connection.asz.
 */
using System;
using System.Text;

namespace BribeRel.Net
{
internal sealed partial class SQLEngine
{
/// <summary>
/// Shared static settings that every connection and allocation reads, including the allocator slots
/// in cbb, the cached chunk array cbi, the scratch pool cbj/cbk/cbl and the flags cau, cav, caw,
/// cax and cbq.
/// </summary>
static mo vp;

/// <summary>
/// Runs between zo and zp. Every slot asv[0..asu) with a non-null ber is passed to cgj and zh, and
/// its bes is reset to 0.
/// </summary>
static void zi (Connection connection)
{
	int index;
	bool flag = false;
	zo ();
	for (index = 0; index < connection.asu; index++) {
		if (connection.asv [index].ber != null) {
			if (cgj (connection.asv [index].ber))
				flag = true;
			zh (connection.asv [index].ber);
			connection.asv [index].bes = 0;
		}
	}
	cmt (connection);
	zp ();
	// The bit-512 branch runs zm and cmm(connection, -1) only when that bit is set in asw.
	if ((connection.asw & 512) != 0) {
		zm (connection);
		cmm (connection, -1);
	}
	connection.avf = 0L;
	// The aud callback receives auc, and only fires if at least one cgj call returned true or if
	// ata is 0.
	if (connection.aud != null && (flag || connection.ata == 0))
		connection.aud (connection.auc);
}

/// <summary>
/// Maps a result code to its name. Only the low byte counts, so extended codes share the name of
/// their base code.
/// </summary>
static string cln (int code)
{
	string[] strArray = new string[]{
		             "SQLITE_OK",
		             "SQLITE_ERROR",
		             "",
		             "SQLITE_PERM",
		             "SQLITE_ABORT",
		             "SQLITE_BUSY",
		             "SQLITE_LOCKED",
		             "SQLITE_NOMEM",
		             "SQLITE_READONLY",
		             "SQLITE_INTERRUPT",
		             "SQLITE_IOERR",
		             "SQLITE_CORRUPT",
		             "SQLITE_NOTFOUND",
		             "SQLITE_FULL",
		             "SQLITE_CANTOPEN",
		             "SQLITE_PROTOCOL",
		             "SQLITE_EMPTY",
		             "SQLITE_SCHEMA",
		             "SQLITE_TOOBIG",
		             "SQLITE_CONSTRAINT",
		             "SQLITE_MISMATCH",
		             "SQLITE_MISUSE",
		             "SQLITE_NOLFS",
		             "SQLITE_AUTH",
		             "SQLITE_FORMAT",
		             "SQLITE_RANGE",
		             "SQLITE_NONE" };
	// Example: 261 & 255 = 5, which yields "SQLITE_BUSY". Codes past the table, and slots holding
	// "", fall through to g.oq.
	code &= 255;
	if (zb (code >= 0) && code < strArray.Length && strArray [code] != "")
		return strArray [code];
	return g.oq (1630852233);
}

/// <summary>
/// The default busy callback that zd(Connection, int) installs. Each entry in totals is the sum of
/// all earlier delays, so prior is the total already waited before retry number count.
/// </summary>
static int zb (object arg, int count)
{
	byte[] delays = new byte[] {1, 2, 5, 10, 15, 20, 25, 25, 25, 50, 50, 100};
	byte[] totals = new byte[] {0, 1, 3, 8, 18, 33, 53, 78, 103, 128, 178, 228};
	int delayCount = zg (delays);
	Connection connection = (Connection)arg;
	int timeout = connection.auz;
	int delay;
	int prior;
	// Past the end of the table, every further retry adds the last delay. For count 12, delay is
	// 100 and prior is 228 + 100 * (12 - 11) = 328.
	if (count < delayCount) {
		delay = delays [count];
		prior = totals [count];
	} else {
		delay = delays [delayCount - 1];
		prior = totals [delayCount - 1] + delay * (count - (delayCount - 1));
	}
	// Clamps the final wait so the total stays within auz. With auz = 100: count 6 waits 25 and
	// returns 1; count 7 waits 22 (100 - 78); count 9 gets 100 - 128 < 0 and returns 0, which
	// stops retrying.
	if (prior + delay > timeout) {
		delay = timeout - prior;
		if (delay <= 0)
			return 0;
	}
	zb (connection.ast, delay * 1000);
	return 1;
}

/// <summary>
/// agu counts retries. A handler answer of 0 sets it to -1, which blocks further calls until zb(Connection,
/// iv, object) resets it to 0.
/// </summary>
static int zb (bk handler)
{
	// Returns 0 without calling anything if the handler or its callback is missing, or once agu
	// has gone negative.
	if (zc (handler == null) || handler.ags == null || handler.agu < 0)
		return 0;
	// The callback receives the stored argument agt and the current retry count.
	int result = handler.ags (handler.agt, handler.agu);
	if (result == 0)
		handler.agu = -1;
	else
		handler.agu++;
	return result;
}

/// <summary>
/// Replaces the busy callback and its argument and restarts the retry count at 0, all inside the
/// zc/zd pair on connection.atn.
/// </summary>
static int zb (Connection connection, iv callback, object arg)
{
	zc (connection.atn);
	connection.auy.ags = callback;
	connection.auy.agt = arg;
	connection.auy.agu = 0;
	zd (connection.atn);
	return 0;
}

/// <summary>
/// A positive timeout stores it in auz and installs zb(object, int) with the connection as its
/// argument. Zero or a negative value removes the handler.
/// </summary>
public static int zd (Connection connection, int timeout)
{
	if (timeout > 0) {
		connection.auz = timeout;
		zb (connection, new iv (zb), (object)connection);
	} else
		zb (connection, (iv)null, (object)null);
	return 0;
}

/// <summary>
/// Registers a scalar function, or a step/final pair, under a name and argument count.
/// </summary>
static int zb (Connection connection, string name, int argCount, byte encoding, object userData, ScalarFunction scalar, StepFunction step, FinalFunction final, FunctionDestructor destructor)
{
	int nameLength;
	// Rejects a null name, a scalar combined with step or final, step without final or final
	// without step, an argCount outside -1..127, and a name longer than 255 as measured by zh.
	if (name == null || (scalar != null && (final != null || step != null)) || (scalar == null && final != null && step == null) || (scalar == null && final == null && step != null) || argCount < -1 || argCount > 127 || 255 < (nameLength = zh (name)))
		return cjo ();
	// Whatever encoding the caller passed, it is replaced with 1.
	encoding = 1;
	FunctionDefinition function = zb (connection, name, nameLength, argCount, encoding, (byte)0);
	// An existing entry with the same encoding and argument count is only replaced when att is 0.
	// Otherwise the call fails with code 5 and the misuse message.
	if (function != null && function.bbg == encoding && function.bbf == argCount) {
		if (connection.att != 0) {
			zb (connection, 5, "Bad parameter or other API misuse", new object[0]);
			return 5;
		}
		zm (connection);
	}
	function = zb (connection, name, nameLength, argCount, encoding, (byte)1);
	zb (connection, function);
	// Bumps the destructor's bch counter before it is stored on the definition.
	if (destructor != null)
		destructor.bch++;
	function.bbp = destructor;
	function.bbh = 0;
	function.bbk = scalar;
	function.bbl = step;
	function.bbm = final;
	function.bbi = userData;
	function.bbf = (short)argCount;
	return 0;
}

/// <summary>
/// Makes sure a definition exists for name/argCount. If the lookup with create flag 0 finds
/// nothing, a placeholder scalar acm is registered with userData 0.
/// </summary>
static int zd (Connection connection, string name, int argCount)
{
	int nameLength = zh (name);
	zc (connection.atn);
	if (zb (connection, name, nameLength, argCount, (byte)1, (byte)0) == null)
		zb (connection, name, argCount, (byte)1, (object)0, new ScalarFunction (acm), (StepFunction)null, (FinalFunction)null, (FunctionDestructor)null);
	// ze with rc 0 returns 0 masked by asz, so the result is always 0 unless ze's 3082 path
	// changes it.
	int result = ze (connection, 0);
	zd (connection.atn);
	return result;
}

/// <summary>
/// Stores the new callback in auf and its argument in aue. Only the previous argument is returned,
/// not the previous callback.
/// </summary>
static object zb (Connection connection, lo callback, object arg)
{
	zc (connection.atn);
	object previous = connection.aue;
	connection.auf = callback;
	connection.aue = arg;
	zd (connection.atn);
	return previous;
}

/// <summary>
/// Status query that ignores name and option and always reports 0 for both values.
/// </summary>
static int zb (Connection connection, string name, int option, out int current, out int highwater)
{
	current = 0;
	highwater = 0;
	return 0;
}

/// <summary>
/// The answer depends on vl: 1 requires atb == 2, 2 accepts any atb except 1, 3 always accepts, and
/// any other value rejects.
/// </summary>
static bool ckx (Connection connection)
{
	if (vl == 1)
		return connection.atb == 2;
	if (vl == 2)
		return connection.atb != 1;
	if (vl == 3)
		return true;
	return false;
}

/// <summary>
/// A null connection reports the name for code 7. A connection that fails cmf reports the name of
/// cjo()'s code.
/// </summary>
public static string cfu (Connection connection)
{
	if (connection == null)
		return cln (7);
	if (!cmf (connection))
		return cln (cjo ());
	zc (connection.atn);
	string str = cnd (connection.auj);
	// Falls back to the code name when auj yields no text.
	if (string.IsNullOrEmpty (str))
		str = cln (connection.asy);
	zd (connection.atn);
	return str;
}

/// <summary>
/// The order of checks matters: a non-null connection that fails cmf returns cjo() before the null
/// test yields 7.
/// </summary>
public static int cme (Connection connection)
{
	if (connection != null && !cmf (connection))
		return cjo ();
	if (connection == null)
		return 7;
	// asz is 255 or -1, as set by zb(Connection, bool). Example: asy = 3082 with asz = 255 gives
	// 10, while asz = -1 returns 3082 unchanged.
	return connection.asy & connection.asz;
}

/// <summary>
/// Registers a collation compare function with its argument and destroy callback.
/// </summary>
static int zb (Connection connection, string name, byte encoding, byte flags, object arg, kj compare, ld destroy)
{
	int nameLength = zh (name);
	int enc = encoding;
	// Encodings 4 and 8 are replaced by vn. Anything still outside 1..3 fails through cjo().
	if (enc == 4 || enc == 8)
		enc = vn;
	if (enc < 1 || enc > 3)
		return cjo ();
	db collation = zb (connection, (byte)enc, name, (byte)0);
	// Replacing a collation that already has a compare function follows the same rule as
	// functions: it fails with 5 while att is non-zero, and otherwise zm runs first.
	if (collation != null && collation.aqo != null) {
		if (connection.att != 0) {
			zb (connection, 5, "Bad parameter or other API misuse", new object[0]);
			return 5;
		}
		zm (connection);
		// -9 clears bit 8, so an existing entry counts as the same encoding whatever its bit 8 is.
		// Every one of the three entries under this name whose aql matches gets its destroy
		// callback and loses its compare function.
		if ((collation.aql & -9) == enc) {
			db[] collations = zc<db[]> (connection.aux, name, nameLength, (db[])null);
			for (int index = 0; index < 3; index++) {
				db other = collations [index];
				if (other.aql == collation.aql) {
					if (other.aqp != null)
						other.aqp (ref other.aqn);
					other.aqo = null;
				}
			}
		}
	}
	collation = zb (connection, (byte)enc, name, (byte)1);
	collation.aqo = compare;
	collation.aqn = arg;
	collation.aqp = destroy;
	// Keeps bit 8 of the caller's original encoding on top of the normalized value.
	collation.aql = (byte)(enc | encoding & 8);
	collation.aqm = flags;
	zb (connection, 0, 0);
	return 0;
}

/// <summary>
/// Splits a filename or "file:" URI into a path and options. It updates the open flags and resolves
/// the VFS. Returns 0, 1 for a bad URI or unknown VFS, or 3 for a mode the flags do not allow.
/// </summary>
static int zb (string defaultVfs, string uri, ref int flags, ref Vfs vfs, ref string fileName, ref string errorMessage)
{
	int rc = 0;
	int openFlags = flags;
	string vfsName = defaultVfs;
	StringBuilder stringBuilder = null;
	char c;
	int uriLength = zh (uri);
	errorMessage = null;
	vfs = null;
	// The URI path is taken only when bit 64 is already set or vp.cax is on, and the text starts
	// with "file:". Bit 64 is then forced on in the returned flags.
	if (((openFlags & 64) != 0 || vp.cax) && uriLength >= 5 && zb (uri, "file:", 5) == 0) {
		// Reserves one extra character per '&', because a name without a value gains an extra
		// terminator.
		int capacity = uriLength + 2;
		int pos;
		openFlags |= 64;
		for (pos = 0; pos < uriLength; pos++)
			capacity += uri [pos] == '&' ? 1 : 0;
		stringBuilder = new StringBuilder (capacity);
		if (uriLength > 6 && uri [5] == '/' && uri [6] == '/') {
			pos = 7;
			while (pos < uriLength && uri [pos] != '/')
				pos++;
			// The authority must be empty (pos 7) or exactly "localhost" in any letter case (pos
			// 16, nine characters). Anything else fails with rc 1.
			if (!(pos == 7 || (pos == 16 && string.Compare ("localhost", uri.Substring (7, 9), StringComparison.OrdinalIgnoreCase) == 0))) {
				errorMessage = cik ("invalid uri authority: %.*s", new object[]{pos - 7, uri.Substring (7)});
				rc = 1;
			}
		} else
			pos = 5;
		if (rc == 0) {
			// State 0 reads the path, state 1 an option name and state 2 an option value. Every
			// separator is written as '\0'.
			int state = 0;
			while (pos < uriLength && (c = uri [pos]) != '\0' && c != '#') {
				pos++;
				// A %XX escape is decoded only when both following characters pass ze. zj supplies
				// the high and low nibble.
				if (c == '%' && pos + 1 < uriLength && ze (uri [pos]) && ze (uri [pos + 1])) {
					int octet = zj ((int)uri [pos++]) << 4;
					octet += zj ((int)uri [pos++]);
					// An escaped zero byte is not stored. The rest of the current component is
					// skipped up to the next delimiter that is valid in this state.
					if (octet == 0) {
						while (pos < uriLength) {
							c = uri [pos];
							if (c == '\0' || c == '#' || (state == 0 && c == '?') || (state == 1 && (c == '=' || c == '&')) || (state == 2 && c == '&'))
								break;
							pos++;
						}
						continue;
					}
					c = (char)octet;
				} else if (state == 1 && (c == '&' || c == '=')) {
					// A name that would be empty (the previous character written is '\0') is
					// skipped, together with its value, up to the next '&'.
					if (stringBuilder [stringBuilder.Length - 1] == '\0') {
						while (pos < uriLength && uri [pos] != '\0' && uri [pos] != '#' && uri [pos - 1] != '&')
							pos++;
						continue;
					}
					// '&' after a bare name writes an extra '\0', which gives that name an empty
					// value.
					if (c == '&')
						stringBuilder.Append ('\0');
					else
						state = 2;
					c = '\0';
				} else if ((state == 0 && c == '?') || (state == 2 && c == '&')) {
					c = '\0';
					state = 1;
				}
				stringBuilder.Append (c);
			}
			// Example: "file:data.db?mode=ro&cache=shared" becomes
			// "data.db\0mode\0ro\0cache\0shared\0\0". A trailing bare name gets one more '\0' as
			// its empty value.
			if (state == 1)
				stringBuilder.Append ('\0');
			stringBuilder.Append ('\0');
			stringBuilder.Append ('\0');
			// The options start one past the path. The loop reads name, then value, moving past
			// each by its zh length plus one, and ends at the empty string left by the final
			// terminators.
			string option = stringBuilder.ToString ().Substring (zc (stringBuilder) + 1);
			while (option.Length > 0) {
				int optionLength = zh (option);
				string value = option.Substring (optionLength + 1);
				int valueLength = zh (value);
				if (optionLength == 3 && zb ("vfs", option, 3) == 0) {
					vfsName = value;
				} else {
					OpenMode[] modes = null;
					string modeType = string.Empty;
					int mask = 0;
					int limit = 0;
					if (optionLength == 5 && zb ("cache", option, 5) == 0) {
						OpenMode[] cacheModes = new OpenMode[]{new OpenMode ("shared", 131072), new OpenMode ("private", 262144), new OpenMode (null, 0)};
						mask = 393216;
						modes = cacheModes;
						limit = mask;
						modeType = "cache";
					}
					if (optionLength == 4 && zb ("mode", option, 4) == 0) {
						OpenMode[] openModes = new OpenMode[]{new OpenMode ("ro", 1), new OpenMode ("rw", 2), new OpenMode ("rwc", 6), new OpenMode (null, 0)};
						mask = 7;
						modes = openModes;
						// For mode, the limit is the caller's own access bits. If flags&7 is 2,
						// "rwc" (6) exceeds 2 and fails with rc 3, while "ro" (1) passes.
						limit = mask & openFlags;
						modeType = "mode";
					}
					if (modes != null) {
						int mode = 0;
						for (int index = 0; modes [index].bnv != null; index++) {
							string modeName = modes [index].bnv;
							if (valueLength == zh (modeName) && zb (value, modeName, valueLength) == 0) {
								mode = modes [index].bnw;
								break;
							}
						}
						// A value that is not in the table leaves mode at 0 and fails with rc 1.
						if (mode == 0) {
							errorMessage = cik ("invalid URI parameter %.*s for flag %.*s", new object[]{modeType, value});
							rc = 1;
							break;
						}
						if (mode > limit) {
							errorMessage = cik ("%.*s mode not allowed: %.*s", new object[]{modeType, value});
							rc = 3;
							break;
						}
						// Replaces only the bits under mask with the chosen mode.
						openFlags = openFlags & ~mask | mode;
					}
				}
				option = value.Substring (valueLength + 1);
			}
		}
	} else {
		// A plain filename is copied and given two terminators, so it has the same layout as a URI
		// with no options.
		stringBuilder = uri == null ? new StringBuilder () : new StringBuilder (uri.Substring (0, uriLength));
		stringBuilder.Append ('\0');
		stringBuilder.Append ('\0');
	}
	if (rc == 0) {
		vfs = cer (vfsName);
		if (vfs == null) {
			errorMessage = cik ("no such vfs: %s", new object[]{vfsName});
			rc = 1;
		}
	}
	// On any error the path is dropped, so fileName comes back null.
	if (rc != 0)
		stringBuilder = null;
	flags = openFlags;
	// Returns the text up to the first terminator as measured by zh, which is the path without its
	// options.
	fileName = stringBuilder == null ? null : stringBuilder.ToString ().Substring (0, zh (stringBuilder.ToString ()));
	return rc;
}

/// <summary>
/// Opens a connection. newConnection is built field by field, and the zc/zd pair on its atn
/// brackets setup. Success or failure is read back afterwards through cme.
/// </summary>
static int zb (string fileName, out Connection connection, int flags, string vfsName, string mainName)
{
	Connection newConnection;
	int rc;
	int useMutex;
	string path = string.Empty;
	string error = string.Empty;
	connection = null;
	rc = ckz ();
	if (rc != 0)
		return rc;
	// Only 1, 2 and 6 are allowed in the low three bits: 70 has bits 1, 2 and 6 set. Example: 6
	// gives 1 << 6 = 64, and 64 & 70 ≠ 0, so it is accepted; 4 gives 16 & 70 = 0, so it is
	// rejected.
	if ((1 << (flags & 7) & 70) == 0)
		return cjo ();
	// Bit 32768 forces no mutex, bit 65536 forces one, and otherwise vp.caw decides. When vp.cav
	// is off, there is never a mutex.
	if (!vp.cav)
		useMutex = 0;
	else if ((flags & 32768) != 0)
		useMutex = 0;
	else if ((flags & 65536) != 0)
		useMutex = 1;
	else
		useMutex = vp.caw ? 1 : 0;
	// An explicit 262144 clears 131072. Otherwise vp.cbq can turn 131072 on. These are the private
	// and shared values that the URI "cache" option also sets.
	if ((flags & 262144) != 0)
		flags &= -131073;
	else if (vp.cbq)
		flags |= 131072;
	flags &= -655129;
	newConnection = new Connection ();
	if (vp.caw && useMutex != 0)
		newConnection.atn = clp (1);
	// Setup is skipped when a mutex was wanted but clp(1) returned null.
	if (!vp.caw || useMutex == 0 || newConnection.atn != null) {
		zc (newConnection.atn);
		newConnection.asz = 255;
		newConnection.asu = 2;
		newConnection.atk = 1077639430u;
		// asv starts from the two entries held in ava. vy is copied into ato counted as 4-byte
		// elements.
		Array.Copy (newConnection.ava, newConnection.asv, newConnection.ava.Length);
		Buffer.BlockCopy (vy, 0, newConnection.ato, 0, vy.Length * 4);
		newConnection.ata = 1;
		newConnection.atd = -1;
		newConnection.atg = 0;
		newConnection.atb = 2;
		newConnection.asw |= 1207961600;
		if (vj < 4)
			newConnection.asw |= 1048576;
		clg (newConnection.aux);
		newConnection.aur = new fa ();
		clg (newConnection.aur);
		zb (newConnection, "DROP TABLE sqlite_temp_master;", (byte)1, (byte)1, (object)0, new kj (zb), (ld)null);
		zb (newConnection, "pragma legacy_file_format=off", (byte)1, (byte)0, (object)1, new kj (zc), (ld)null);
		zb (newConnection, "pragma encoding", (byte)1, (byte)2, (object)0, new kj (zd), (ld)null);
		zb (newConnection, "BINARY COMPARE", (byte)1, (byte)0, (object)StringComparison.CurrentCulture, new kj (ze), (ld)null);
		zb (newConnection, "BINARY COMPARE CURRENT", (byte)1, (byte)0, (object)StringComparison.CurrentCultureIgnoreCase, new kj (ze), (ld)null);
		zb (newConnection, "BINARY COMPARE INVARIANT", (byte)1, (byte)0, (object)StringComparison.InvariantCulture, new kj (ze), (ld)null);
		zb (newConnection, "BINARY COMPARE INVARIANT", (byte)1, (byte)0, (object)StringComparison.InvariantCultureIgnoreCase, new kj (ze), (ld)null);
		zb (newConnection, "BINARY COMPARE ORDINAL", (byte)1, (byte)0, (object)StringComparison.Ordinal, new kj (ze), (ld)null);
		zb (newConnection, "BINARY COMPARE ORDINAL", (byte)1, (byte)0, (object)StringComparison.OrdinalIgnoreCase, new kj (ze), (ld)null);
		newConnection.ati = zb (newConnection, (byte)1, "pragma encoding", (byte)0);
		newConnection.asx = flags;
		// The URI parse writes the chosen VFS into ast and the bare path into path. Its error text
		// is recorded on the connection.
		rc = zb (vfsName, fileName, ref flags, ref newConnection.ast, ref path, ref error);
		if (rc != 0) {
			zb (newConnection, rc, error.Length > 0 ? "%s" : string.Empty, new object[]{error});
		} else {
			// The main database's Btree is opened into asv[0].ber with bit 256 added to the flags.
			// Code 3082 from this step is reported as 7.
			rc = zb (newConnection.ast, path, newConnection, ref newConnection.asv [0].ber, 0, flags | 256);
			if (rc != 0) {
				if (rc == 3082)
					rc = 7;
				zb (newConnection, rc, 0);
			} else {
				newConnection.asv [0].beu = zb (newConnection, newConnection.asv [0].ber);
				newConnection.asv [1].beu = zb (newConnection, (Btree)null);
				// Slot 0 is named ux unless ze accepts mainName. Slot 1 is always "temp".
				newConnection.asv [0].beq = ux;
				if (ze (mainName))
					newConnection.asv [0].beq = mainName;
				newConnection.asv [0].bet = 3;
				newConnection.asv [1].beq = "temp";
				newConnection.asv [1].bet = 1;
				// atk holds a different constant at each stage: one while building, another once
				// the Btree opened, and a third after a failure other than 7.
				newConnection.atk = 271165079u;
				zb (newConnection, 0, 0);
				zc (newConnection);
				zg (newConnection);
				rc = cme (newConnection);
				if (rc == 0) {
					zb (newConnection, rc, 0);
					zb (newConnection, (byte[])null, vp.caz, vp.cba);
				}
			}
		}
	}
	zd (newConnection.atn);
	rc = cme (newConnection);
	// Only code 7 discards the connection through cmc. Any other error still hands the caller a
	// connection that carries the error.
	if (rc == 7) {
		cmc (newConnection);
		newConnection = null;
	} else if (rc != 0)
		newConnection.atk = 997659280u;
	connection = newConnection;
	// zb(0, rc) calls ze with no connection, which maps 3082 to 7 and keeps the low byte.
	return zb (0, rc);
}

/// <summary>
/// Opens with flags 6, the default VFS (null) and an empty main name.
/// </summary>
public static int zb (string fileName, out Connection connection)
{
	return zb (fileName, out connection, 6, (string)null, string.Empty);
}

public static int zc (string fileName, out Connection connection, int flags, string vfsName, string mainName)
{
	return zb (fileName, out connection, flags, vfsName, mainName);
}

/// <summary>
/// -1 lets cme and ze return full extended codes. 255 keeps only the low byte.
/// </summary>
static int zb (Connection connection, bool enabled)
{
	zc (connection.atn);
	connection.asz = enabled ? -1 : 255;
	zd (connection.atn);
	return 0;
}

/// <summary>
/// Looks up the database by name, or uses slot 0 when name is null. An unknown name or a null Btree
/// leaves the result at 1.
/// </summary>
static int zb (Connection connection, string name, int operation, ref long argument)
{
	int result = 1;
	zc (connection.atn);
	int index;
	if (name == null) {
		index = 0;
	} else {
		for (index = 0; index < connection.asu; index++) {
			if (connection.asv [index].beq == name)
				break;
		}
	}
	if (index < connection.asu) {
		Btree tree = connection.asv [index].ber;
		if (tree != null) {
			OsFile pager = cpk (cgh (tree));
			// Operation 7 is answered here with the handle of pager.bji, or leaves argument
			// unchanged when bji is null. Other operations need bjc, or return 12.
			if (operation == 7) {
				if (pager.bji != null)
					argument = (long)(IntPtr)pager.bji.Handle;
				result = 0;
			} else if (pager.bjc != null)
				result = zb (pager, (uint)operation, ref argument);
			else
				result = 12;
		}
	}
	zd (connection.atn);
	return result;
}

/// <summary>
/// Always returns 0. Nothing is reclaimed for the requested amount.
/// </summary>
static int zf (int amount)
{
	return 0;
}

static void zb (object arg, long used, int required)
{
	zf (required);
}

/// <summary>
/// Soft heap limit. A negative value only queries; a positive value installs zb(object, long, int)
/// as the alarm; zero removes the alarm. The previous limit is returned in every case.
/// </summary>
static long zc (long limit)
{
	ckz ();
	zc (vz.bhi);
	long previous = vz.bhj;
	zd (vz.bhi);
	if (limit < 0L)
		return previous;
	if (limit > 0L)
		zb (new iu (zb), (object)0, limit);
	else
		zb ((iu)null, (object)0, 0L);
	// When usage already exceeds the new limit, zf is asked for the excess, cut to 31 bits. With
	// limit 0, the excess is all current usage.
	long excess = cdt () - limit;
	if (excess > 0L)
		zf ((int)(excess & 2147483647L));
	return previous;
}

void cfe (int limit)
{
	// Negative values are clamped to 0, so this entry point can clear the limit but never query
	// it.
	if (limit < 0)
		limit = 0;
	zc ((long)limit);
}

/// <summary>
/// Initializes the memory layer. zm runs only when the allocator slot bhx is unset. vz is reset,
/// and gets its mutex from clp(3) when vp.cav is on.
/// </summary>
static int cmn ()
{
	if (vp.cbb.bhx == null)
		zm ();
	vz = new gg (0, 0, (hj)null, 0L, (iu)null, (object)null, 1, 1, 8, 8);
	if (vp.cav)
		vz.bhi = clp (3);
	// The scratch pool is kept only with at least 100 bytes per slot and a non-negative cbl. Its
	// size then becomes ze(cbk - 4). Otherwise it is disabled.
	if (vp.cbj != null && vp.cbk >= 100 && vp.cbl >= 0)
		vp.cbk = ze (vp.cbk - 4);
	else {
		vp.cbj = null;
		vp.cbk = 0;
	}
	// The cbm buffer is disabled unless it exists, cbn is at least 512 and cbo is at least 1.
	if (vp.cbm == null || vp.cbn < 512 || vp.cbo < 1) {
		vp.cbm = null;
		vp.cbn = 0;
		vp.cbo = 0;
	}
	return vp.cbb.big (vp.cbb.bii);
}

/// <summary>
/// Reports the flag that is set when usage is near or past the soft limit.
/// </summary>
static bool cds ()
{
	return vz.bhm;
}

/// <summary>
/// Runs the allocator's bih hook and then replaces vz with a default instance.
/// </summary>
static void zk ()
{
	if (vp.cbb.bih != null)
		vp.cbb.bih (vp.cbb.bii);
	vz = new gg ();
}

/// <summary>
/// Reads counter 0 without resetting it and returns its current value.
/// </summary>
static long cdt ()
{
	int current = 0;
	int highwater = 0;
	zb (0, ref current, ref highwater, 0);
	return current;
}

/// <summary>
/// Returns the high-water value of counter 0. A non-zero resetFlag is passed through to the status
/// call.
/// </summary>
static long cff (int resetFlag)
{
	int current = 0;
	int highwater = 0;
	zb (0, ref current, ref highwater, resetFlag);
	return highwater;
}

/// <summary>
/// Must be called with the limit already decided. bhm starts true only when a limit is set and
/// usage has already reached it. Example: limit 1000 with 1200 used sets bhm.
/// </summary>
static int zb (iu callback, object arg, long limit)
{
	zc (vz.bhi);
	vz.bhk = callback;
	vz.bhl = arg;
	vz.bhj = limit;
	int used = zh (0);
	vz.bhm = limit > 0L && limit <= used;
	zd (vz.bhi);
	return 0;
}

/// <summary>
/// The caller must hold vz.bhi, because the lock is released around the callback and taken back
/// afterwards.
/// </summary>
static void cfg (int required)
{
	if (vz.bhk == null)
		return;
	iu callback = vz.bhk;
	long used = zh (0);
	object arg = vz.bhl;
	// Clearing bhk during the call stops allocations made inside the callback from running it
	// again. It is restored afterwards.
	vz.bhk = null;
	zd (vz.bhi);
	callback (arg, used, required);
	zc (vz.bhi);
	vz.bhk = callback;
	vz.bhl = arg;
}

/// <summary>
/// size is rounded by bif, and the rounded size is what the limit checks and the counters use. The
/// returned value is the length of the array actually allocated.
/// </summary>
static int zb (int size, ref int[] buffer)
{
	int fullSize = vp.cbb.bif (size);
	cni (5, size);
	if (vz.bhk != null) {
		// The alarm fires when this allocation would reach the limit, for example used 900, limit
		// 1000, fullSize 100.
		if (zh (0) >= vz.bhj - fullSize) {
			vz.bhm = true;
			cfg (fullSize);
		} else
			vz.bhm = false;
	}
	int[] allocated = vp.cbb.bhy (fullSize);
	if (allocated != null) {
		fullSize = zb (allocated);
		cng (0, fullSize);
	}
	buffer = allocated;
	return fullSize;
}

/// <summary>
/// Byte variant of the allocator. Unlike the int[] one, it retries once after the alarm when the
/// first attempt returns null. It also adds one to counter 9.
/// </summary>
static int zb (int size, ref byte[] buffer)
{
	int fullSize = vp.cbb.bif (size);
	cni (5, size);
	if (vz.bhk != null && zh (0) + fullSize >= vz.bhj)
		cfg (fullSize);
	byte[] allocated = vp.cbb.bhx (fullSize);
	if (allocated == null && vz.bhk != null) {
		cfg (fullSize);
		allocated = vp.cbb.bhx (fullSize);
	}
	if (allocated != null) {
		fullSize = zc (allocated);
		cng (0, fullSize);
		cng (9, 1);
	}
	buffer = allocated;
	return fullSize;
}

static SqlValue zb (SqlValue item)
{
	return vp.cbb.bhz (item);
}

static int[] zb (int[] buffer, uint size)
{
	return zb (buffer, (int)size);
}

static int[] zb (int[] buffer, int size)
{
	int[] result = null;
	// Sizes that are negative or at least 2147483392 give null without calling the allocator.
	if (size < 0 || size >= 2147483392)
		result = null;
	else if (vp.cau) {
		zc (vz.bhi);
		zb (size, ref result);
		zd (vz.bhi);
	} else
		result = vp.cbb.bhy (size);
	return result;
}

/// <summary>
/// Sizes above int.MaxValue become negative after the cast and so give null. For example,
/// 3000000000u gives null.
/// </summary>
static byte[] cfy (uint size)
{
	return cfh ((int)size);
}

static byte[] cfh (int size)
{
	byte[] result = null;
	if (size < 0 || size >= 2147483392)
		result = null;
	else if (vp.cau) {
		zc (vz.bhi);
		zb (size, ref result);
		zd (vz.bhi);
	} else
		result = vp.cbb.bhx (size);
	return result;
}

/// <summary>
/// Refuses to allocate until ckz() returns 0.
/// </summary>
static byte[] clo (int size)
{
	if (ckz () != 0)
		return null;
	return cfh (size);
}

/// <summary>
/// Returns the cached chunk array when there is one, grown to amount if needed. Otherwise it builds
/// a new array of at least 200 slots. The cache is emptied, so the caller owns the result.
/// </summary>
static byte[][] zb (byte[][] chunks, int amount)
{
	chunks = vp.cbi;
	if (chunks == null)
		chunks = new byte[amount < 200 ? 200 : amount][];
	else if (chunks.Length < amount)
		Array.Resize<byte[]> (ref chunks, amount);
	vp.cbi = null;
	return chunks;
}

/// <summary>
/// Hands out a scratch buffer. It takes the first cached slot in cbj that is at least size long, or
/// falls back to the general allocator. wa records whether a buffer was returned.
/// </summary>
static byte[] clt (int size)
{
	byte[] buffer = null;
	if (vp.cbk >= size) {
		zc (vz.bhi);
		// When vz.bhg is 0, the scratch pool is skipped even if cbk is large enough.
		if (vz.bhg == 0) {
			zd (vz.bhi);
		} else {
			for (int index = 0; index < vp.cbj.Length; index++) {
				if (vp.cbj [index] != null && vp.cbj [index].Length >= size) {
					buffer = vp.cbj [index];
					vp.cbj [index] = null;
					break;
				}
			}
			zd (vz.bhi);
			if (buffer != null) {
				cng (3, 1);
				cni (8, size);
				wa = 1;
				return buffer;
			}
		}
	}
	// A fallback allocation is also added to counter 4 when statistics are on.
	if (vp.cau) {
		zc (vz.bhi);
		cni (8, size);
		size = zb (size, ref buffer);
		if (buffer != null)
			cng (4, size);
		zd (vz.bhi);
	} else
		buffer = vp.cbb.bhx (size);
	zl<byte[]> (buffer, 4);
	wa = buffer == null ? 0 : 1;
	return buffer;
}

/// <summary>
/// Gives a chunk array back to the cache when there is none or the cached one is shorter. Its size
/// is then removed from counters 4 and 0. Otherwise the array is not kept, and wa is set to 0.
/// </summary>
static void zb (byte[][] chunks)
{
	if (chunks == null)
		return;
	if (vp.cbi == null || vp.cbi.Length < chunks.Length) {
		zl<byte[][]> (chunks, 1);
		if (vp.cau) {
			int size = cnf (chunks);
			zc (vz.bhi);
			cng (4, -size);
			cng (0, -size);
			cng (9, -1);
			vp.cbi = chunks;
			zd (vz.bhi);
		} else
			vp.cbi = chunks;
	} else
		wa = 0;
}

static bool zb (Connection connection, object buffer)
{
	return false;
}

/// <summary>
/// Assumes every row has the same length as row 0, and that row 0 is non-null.
/// </summary>
static int cnf (byte[][] chunks)
{
	return chunks.Length * chunks [0].Length;
}

static int zb (int[] buffer)
{
	return buffer.Length;
}

static int zc (byte[] buffer)
{
	return vp.cbb.bie (buffer);
}

/// <summary>
/// The zb(Connection, object) test always returns false, so the size always comes from the
/// allocator's bie.
/// </summary>
static int zb (Connection connection, byte[] buffer)
{
	if (connection != null && zb (connection, (object)buffer))
		return connection.aun.bdf;
	return vp.cbb.bie (buffer);
}

/// <summary>
/// Usage is reduced by the buffer's size before the allocator frees it. The caller's reference is
/// then cleared.
/// </summary>
static void zb (ref byte[] buffer)
{
	if (buffer == null)
		return;
	if (vp.cau) {
		zc (vz.bhi);
		cng (0, -zc (buffer));
		cng (9, -1);
		vp.cbb.bia (ref buffer);
		zd (vz.bhi);
	} else
		vp.cbb.bia (ref buffer);
	buffer = null;
}

/// <summary>
/// Same pattern for SqlValue, without any counter updates.
/// </summary>
static void zb (ref SqlValue item)
{
	if (item == null)
		return;
	if (vp.cau) {
		zc (vz.bhi);
		vp.cbb.bic (ref item);
		zd (vz.bhi);
	} else
		vp.cbb.bic (ref item);
	item = null;
}

/// <summary>
/// Does not free the buffer. It only adds the buffer's size to connection.avg.
/// </summary>
static void zb (Connection connection, ref byte[] buffer)
{
	if (connection != null)
		connection.avg += zb (connection, buffer);
}

/// <summary>
/// Resize. A null old allocates new memory, and a negative size frees old and returns null.
/// </summary>
static byte[] cga (byte[] old, int size)
{
	if (old == null)
		return cfh (size);
	if (size < 0) {
		zb (ref old);
		return null;
	}
	// An oversized request returns null and leaves old untouched and still owned by the caller.
	if (size >= 2147483392)
		return null;
	int oldSize = zc (old);
	int newSize = vp.cbb.bif (size);
	byte[] result;
	// When rounding gives the same size, old is returned as it is and the counters stay unchanged.
	if (oldSize == newSize)
		result = old;
	else if (vp.cau) {
		zc (vz.bhi);
		cni (5, size);
		int growth = newSize - oldSize;
		if (zh (0) >= vz.bhj - growth)
			cfg (growth);
		result = vp.cbb.bid (old, newSize);
		// After a failed resize with the alarm installed, the alarm runs once and the resize is
		// tried again. Only the difference between new and old size changes usage.
		if (result == null && vz.bhk != null) {
			cfg (size);
			result = vp.cbb.bid (old, newSize);
		}
		if (result != null) {
			newSize = zc (result);
			cng (0, newSize - oldSize);
		}
		zd (vz.bhi);
	} else
		result = vp.cbb.bid (old, newSize);
	return result;
}

static byte[] cgd (byte[] old, int size)
{
	if (ckz () != 0)
		return null;
	return cga (old, size);
}

/// <summary>
/// Zero-fills only the first size bytes, even if the allocator returned more.
/// </summary>
static byte[] clw (int size)
{
	byte[] numArray = cfh (size);
	if (numArray != null)
		Array.Clear (numArray, 0, size);
	return numArray;
}

/// <summary>
/// Ignores both arguments and returns a new SqlValue.
/// </summary>
static SqlValue zb (Connection connection, SqlValue item)
{
	return new SqlValue ();
}

static byte[] cem (Connection connection, int size)
{
	byte[] numArray = cml (connection, size);
	if (numArray != null)
		Array.Clear (numArray, 0, size);
	return numArray;
}

/// <summary>
/// The connection plays no part in where the memory comes from.
/// </summary>
static byte[] cml (Connection connection, int size)
{
	return cfh (size);
}

/// <summary>
/// A null old allocates new memory through cml. Otherwise old passes through zl and is resized with
/// the cgd initialization check.
/// </summary>
static byte[] zb (Connection connection, byte[] old, int size)
{
	if (old == null)
		return cml (connection, size);
	zl (old, 1);
	return cgd (old, size);
}

/// <summary>
/// When the resize fails, old is passed to zb(Connection, ref byte[]), which adds its size to
/// connection.avg, and the caller gets null.
/// </summary>
static byte[] zc (Connection connection, byte[] old, int size)
{
	byte[] numArray = zb (connection, old, size);
	if (numArray == null)
		zb (connection, ref old);
	return numArray;
}

/// <summary>
/// Runs under the uf lock. The text is formatted from args first, and only then are the args and
/// the old message handed to the cleanup calls. Finally the new text replaces the message.
/// </summary>
static void zb (ref string message, Connection connection, string format, string[] args)
{
	lock (uf) {
		zb ((object[])args, format);
		string formatted = zb (connection, format, (object[])args);
		zb (ref args);
		zb (connection, ref message);
		message = formatted;
	}
}

/// <summary>
/// offset is ignored. The code is normalized without a connection, so it is masked to 255.
/// </summary>
static int zb (int offset, int rc)
{
	return ze ((Connection)null, rc);
}

/// <summary>
/// Code 3082 is recorded on the connection as 7 with an empty message.
/// </summary>
static int ze (Connection connection, int rc)
{
	if (rc == 3082) {
		zb (connection, 7, string.Empty, new object[0]);
		rc = 7;
	}
	// Example: 266 with asz 255 gives 10. With asz -1 it stays 266.
	return rc & (connection != null ? connection.asz : 255);
}

static int zc (int a, int b)
{
	return Math.Min (a, b);
}

static int zb (int a, uint b)
{
	return Math.Min (a, (int)b);
}

/// <summary>
/// Reads from an in-memory journal made of 4096-byte chunks. bjg caches where the last read ended,
/// as the offset aok and the chunk aol.
/// </summary>
static int zb (OsFile journal, byte[] buffer, int amount, long offset)
{
	int remaining = amount;
	cn chunk;
	// Unless this read starts exactly where the last one ended at a non-zero offset, the chunk
	// holding offset is found by walking from the head bje.
	if (journal.bjg.aok != offset || offset == 0L) {
		int chunkOffset = 0;
		chunk = journal.bje;
		for (; zb (chunk != null) && chunkOffset + 4096 <= offset; chunkOffset += 4096, chunk = chunk.aoe) {
		}
	} else
		chunk = journal.bjg.aol;
	// Example: offset 4000 with amount 200 copies 96 bytes from the first chunk and 104 from the
	// second, leaving the cursor at 4200 on the second chunk.
	int chunkPos = (int)(offset % 4096L);
	int written = 0;
	cn next;
	do {
		int space = 4096 - chunkPos;
		int copy = zc (remaining, space);
		Buffer.BlockCopy (chunk.aof, chunkPos, buffer, written, copy);
		written += copy;
		// remaining drops by the whole space left in the chunk, not just the bytes copied. It goes
		// negative as soon as the read ends inside a chunk, and the loop then stops on that chunk.
		remaining -= space;
		chunkPos = 0;
		if (remaining < 0)
			break;
		next = chunk.aoe;
		chunk = next;
	} while (next != null && remaining > 0);
	// Records where this read ended so that a following sequential read can skip the walk.
	journal.bjg.aok = (int)(offset + amount);
	journal.bjg.aol = chunk;
	return 0;
}

}
}
