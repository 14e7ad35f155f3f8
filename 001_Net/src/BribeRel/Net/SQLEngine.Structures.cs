/*
 * Declares the record types that SQLEngine's other parts pass around: mostly plain field holders,
 * plus a few copy and reset helpers. The copy helpers work at different depths. Some only call
 * MemberwiseClone (TriggerStep.ayd, ev.bcg, fa.bcy, the parameterless ep.bbc). Some clone and then
 * replace arrays or nested objects (Trigger.avz, fb.bdc, gi.bjb). Others copy field by field into
 * an existing target (Vfs.axs, ep.bbc(ep), DateTimeValue.bep, fx.bfx, gv.blb). The reset helpers
 * fu.bfo, gy.bli and OsFile.bjs clear fields in place and keep the same objects. Wherever a copy
 * is shallow, the objects it references stay shared with the original.
 */
using System.Reflection;
using System.IO;
using System.Threading;
using System;


namespace BribeRel.Net;
internal sealed partial class SQLEngine {
	public sealed partial class di {
		public long ctn() {
			return ash;
		}
		/// <summary>
		/// Keeps ash and its text form in step. For example, asj(42) stores 42 and sets asi.akx to
		/// "42". Assigning ash directly skips the mirror and leaves akx stale.
		/// </summary>
		public void asj(long e) {
			ash = e;
			// When asi is absent, only the number is stored.
			if (asi is not null) {
				asi.akx = ash.ToString();
			}
		}
	}
	public sealed class dj {
		public object ask;
	}
	public sealed class Codec {
		public int asl;
		public byte[] asm;
		public Btree asn;
		public dh aso;
		public dh asp;
		/// <summary>
		/// Builds a new Codec. The copy shares asn with the original. asm is replaced by a buffer
		/// from cmv of the same length. aso and asp go through asg only when present, otherwise
		/// they stay null.
		/// </summary>
		public Codec asq() {
			Codec copy = new();
			copy.asl = asl;
			// asm must be non-null here, or reading Length throws NullReferenceException.
			copy.asm = cmv(asm.Length);
			copy.asn = asn;
			if (aso is not null) {
				copy.aso = aso.asg();
			}
			if (asp is not null) {
				copy.asp = asp.asg();
			}
			return copy;
		}
	}
	public struct dl {
		public em asr;
		public em ass;
		public dl(em e, em i) {
			asr = e;
			ass = i;
		}
	}
	/// <summary>
	/// Several members are allocated at construction, so they are non-null on a new instance: atp,
	/// aun, auw, aux and auy. asv starts as 62 null slots and ato as eleven zeros.
	/// </summary>
	public sealed class Connection {
		public DatabaseEntry[] asv = new DatabaseEntry[62];
		public Vfs ast;
		public int asu;
		public int asw;
		public int asx;
		public int asy;
		public int asz;
		public byte ata;
		public byte atb;
		public byte atc;
		public int atd;
		public byte ate;
		public byte atf;
		public int atg;
		public int ath;
		public db ati;
		public long atj;
		public uint atk;
		public int atl;
		public int atm;
		public int[] ato = new int[11];
		public hj atn;
		public fg atp = new();
		public int atq;
		public object[] atr;
		public ep ats;
		public int att;
		public int atu;
		public int atv;
		public lm atw;
		public object atx;
		public ja aty;
		public object atz;
		public object aua;
		public kk aub;
		public object auc;
		public jw aud;
		public object aue;
		public lo auf;
		public jr aug;
		public jr auh;
		public object aui;
		public SqlValue auj;
		public string auk;
		public string aul;
		public ff aum;
		public fd aun = new();
		public jc auo;
		public object aup;
		public int auq;
		public fa aur;
		public eq aus;
		public fp[] aut;
		public int auu;
		public FunctionTable auw = new();
		public fp auv;
		public fa aux = new();
		public bk auy = new();
		public int auz;
		/// <summary>
		/// Two database entries are created up front, so both slots are non-null on a new instance.
		/// </summary>
		public DatabaseEntry[] ava = new DatabaseEntry[] {
			new DatabaseEntry(),
			new DatabaseEntry()
		};
		public kb avb;
		public int avc;
		public int avd;
		public byte ave;
		public long avf;
		public int avg;

		public sealed class fg {
			public int bds;
			public int bdt;
			public byte bdu;
			public byte bdv;
		}
		/// <summary>
		/// As a struct, a default ff holds false and 0.0, and assigning it copies both fields.
		/// </summary>
		public struct ff {
			public bool bdq;
			public double bdr;
		}
	}
	public sealed class dn {
		public uint avh;
		public uint avi;
		public uint avj;
		public av avk = new();
		/// <summary>
		/// Lets a dn reference stand in a condition such as if (d). The result depends only on
		/// whether the reference is null, not on avh, avi, avj or avk.
		/// </summary>
		public static implicit operator bool(dn d) { return d is not null; }
	}
	public struct dp {
		public byte avl;
		public int avm;
		public int avn;
		public int avo;
		public dp(byte e, int i, int s, int b) {
			avl = e;
			avm = i;
			avn = s;
			avo = b;
		}
	}
	public sealed class Trigger {
		public string avp;
		public string avq;
		public byte avr;
		public byte avs;
		public SelectStatement avt;
		public fb avu;
		public Schema avv;
		public Schema avw;
		public TriggerStep avx;
		public Trigger avy;
		/// <summary>
		/// Starts from a memberwise clone, then replaces each non-null nested object with its own
		/// copy. avy is copied through avz itself, so a chain of Trigger records is copied link by link,
		/// with recursion as deep as the chain is long.
		/// </summary>
		public Trigger avz() {
			if (this is null) {
				return null;
			}
			// MemberwiseClone already carries over the strings and bytes avp through avs. The
			// steps below only replace references so that the copy holds its own nested objects.
			Trigger copy = (Trigger)MemberwiseClone();
			if (avt is not null) {
				copy.avt = avt.bzx();
			}
			if (avu is not null) {
				// fb.bdc gives the copy a fresh bcz array, but the fe entries in it are still
				// shared.
				copy.avu = avu.bdc();
			}
			if (avv is not null) {
				copy.avv = avv.byr();
			}
			if (avw is not null) {
				copy.avw = avw.byr();
			}
			if (avx is not null) {
				// TriggerStep.ayd clones only the first step. The copy's ayb and ayc still point
				// at the original's neighbouring steps, and its axv still refers to the original
				// Trigger.
				copy.avx = avx.ayd();
			}
			if (avy is not null) {
				copy.avy = avy.avz();
			}
			return copy;
		}
	}
	public sealed class dt {
		public int awa;
		public jn awb;
		public js awc;
		public me awd;
		public ll awe;
		public lk awf;
		public ca awg;
		public ei awh;
		public ln awi;
		public jm awj;
		public bu awk;
		public jx awl;
		public lh awm;
		public kr awn;
		public kp awo;
		public ko awp;
		public kq awq;
		/// <summary>
		/// Stores each argument, in order, into awa through awq. Note that parameter kr2 lands in
		/// awn.
		/// </summary>
		public dt(int e, jn i, js s, me b, ll l, lk lo, ca ca, ei ei, ln ln, jm jm, bu bu, jx jx, lh lh, kr kr2, kp kp, ko ko, kq kq) {
			awa = e;
			awb = i;
			awc = s;
			awd = b;
			awe = l;
			awf = lo;
			awg = ca;
			awh = ei;
			awi = ln;
			awj = jm;
			awk = bu;
			awl = jx;
			awm = lh;
			awn = kr2;
			awo = kp;
			awp = ko;
			awq = kq;
		}
	}
	/// <summary>
	/// awv refers to another du, so instances can be linked into a chain. awu starts as two zeroed
	/// slots.
	/// </summary>
	public sealed class du {
		public Trigger awr;
		public int aws;
		public uint[] awu = new uint[2];
		public mp awt;
		public du awv;
	}
	public sealed class Vfs {
		public int aww;
		public int awx;
		public int awy;
		public Vfs awz;
		public string axa;
		public object axb;
		public hx axc;
		public lf axd;
		public ir axe;
		public eh axf;
		public ly axg;
		public lx axh;
		public ma axi;
		public lw axj;
		public jd axk;
		public kt axl;
		public km axm;
		public en axn;
		public lb axo;
		public kn axp;
		public dr axq;
		public hg axr;
		/// <summary>
		/// Leaves every field null or zero. Callers fill it later, for example through axs from
		/// another Vfs.
		/// </summary>
		public Vfs() {
		}
		/// <summary>
		/// Stores each argument in order: next goes to awz, expr to axa, pExpr to axb, and the
		/// remaining parameters fill axc through axr.
		/// </summary>
		public Vfs(int e, int i, int s, Vfs next, string expr, object pExpr, hx hx, lf lf, ir ir, eh eh, ly ly, lx lx, ma ma, lw lw, jd jd, kt kt, km km, en en, lb lb, kn kn, dr dr, hg hg) {
			aww = e;
			awx = i;
			awy = s;
			awz = next;
			axa = expr;
			axb = pExpr;
			axc = hx;
			axd = lf;
			axe = ir;
			axf = eh;
			axg = ly;
			axh = lx;
			axi = ma;
			axj = lw;
			axk = jd;
			axl = kt;
			axm = km;
			axn = en;
			axo = lb;
			axp = kn;
			axq = dr;
			axr = hg;
		}
		/// <summary>
		/// Copies fields into target only up to axo. target keeps its own values for axp, axq and axr.
		/// </summary>
		public void axs(Vfs target) {
			// target must be non-null. Only references are copied, so target shares awz and every
			// object-valued field with this instance.
			target.aww = aww;
			target.awx = awx;
			target.awy = awy;
			target.awz = awz;
			target.axa = axa;
			target.axb = axb;
			target.axc = axc;
			target.axd = axd;
			target.axe = axe;
			target.axf = axf;
			target.axg = axg;
			target.axh = axh;
			target.axi = axi;
			target.axj = axj;
			target.axk = axk;
			target.axl = axl;
			target.axm = axm;
			target.axn = axn;
			target.axo = axo;
		}
	}
	public sealed class TriggerStep {
		public byte axt;
		public byte axu;
		public Trigger axv;
		public kc axw;
		/// <summary>
		/// axx is allocated per instance here, but an ayd clone shares it with its source instead
		/// of getting a new one.
		/// </summary>
		public cc axx = new();
		public SelectStatement axy;
		public mi axz;
		public fb aya;
		public TriggerStep ayb;
		public TriggerStep ayc;
		/// <summary>
		/// A plain MemberwiseClone. The copy shares axv, axw, axx, axy, axz, aya and the linked
		/// steps ayb and ayc with the original.
		/// </summary>
		public TriggerStep ayd() {
			if (this is null) {
				return null;
			}
			return (TriggerStep)MemberwiseClone();
		}
	}
	public sealed class VirtualTable {
		public gl aye;
		public int ayf;
		public string ayg;
	}
	public sealed class ec {
		public ev ayh;
		public ushort ayi;
		public ushort ayj;
		public long ayk;
		public SqlValue[] ayl;
	}
	public sealed class VirtualTableCursor {
		public VirtualTable aym;
	}
	public sealed class eg {
		public int ayn;
		public object ayo;
		public string ayp;
		public long ayq;
		public double ayr;
		public FunctionDefinition ays;
		public cb ayt;
		public db ayu;
		public SqlValue ayv;
		public fp ayw;
		public ev ayx;
		public int[] ayy;
		public mp ayz;
		public lc aza;
	}
	[DefaultMember("Item")]
	private sealed class ek {
		/// <summary>
		/// The int is narrowed to char, so only its low 16 bits are tested. For example, 65 ('A')
		/// gives 97, 97 comes back as is, and 48 ('0') stays 48. For input above 0xFFFF, 0x10041
		/// gives 97, while 0x10061 passes the lowercase test and returns 0x10061 unchanged.
		/// </summary>
		public int azb(int i) {
			char c = (char)i;
			if (char.IsLower(c)) {
				return i;
			}
			// char.ToLower(char) follows the current culture, so results for some letters depend
			// on the thread's culture.
			return char.ToLower(c);
		}
		/// <summary>
		/// Same rule as the int overload. The lowercase branch casts j to int, so 0x80000061 (low
		/// char 'a') comes back as a negative number.
		/// </summary>
		public int azb(uint j) {
			char c = (char)j;
			if (char.IsLower(c)) {
				return (int)j;
			}
			return char.ToLower(c);
		}
	}
	public sealed class ep {
		public int[] baq = new int[3];
		public Connection azc;
		public ce[] azd;
		public SqlValue[] aze;
		public SqlValue[] azf;
		public SqlValue[] azg;
		public SqlValue[] azh;
		public int azi;
		public int azj;
		public int azk;
		public int azl;
		public int azm;
		public int[] azn;
		public ushort azo;
		public ushort azp;
		public uint azq;
		public string azr;
		/// <summary>
		/// bau starts as an empty string rather than null on a new instance.
		/// </summary>
		public string bau = string.Empty;
		public ep azs;
		public ep azt;
		public bq[] azu;
		public SqlValue[] azv;
		public string[] azw;
		public short azx;
		public short azy;
		public uint azz;
		public int baa;
		public int bab;
		public byte bac;
		public int bad;
		public bool bae;
		public bool baf;
		public byte bag;
		public int bah;
		public int bai;
		public bool baj;
		public bool bak;
		public int bal;
		public bool bam;
		public int ban;
		public int bao;
		public int bap;
		public long bar;
		public long bas;
		public long bat;
		public object bav;
		public TextWriter baw;
		public bt bax;
		public bt bay;
		public int baz;
		public uint bba;
		public mp bbb;
		/// <summary>
		/// Shallow clone: baq and every other array or object field are shared with the original,
		/// so writing baq[0] through the copy changes the source too.
		/// </summary>
		public ep bbc() {
			return (ep)MemberwiseClone();
		}
		/// <summary>
		/// Copies state into an existing e rather than allocating one. e keeps its own values for
		/// bag and bay, which this method does not copy.
		/// </summary>
		public void bbc(ep e) {
			e.azc = azc;
			e.azs = azs;
			e.azt = azt;
			e.azj = azj;
			e.azk = azk;
			e.azd = azd;
			e.azl = azl;
			e.azm = azm;
			e.azn = azn;
			e.azf = azf;
			e.azg = azg;
			e.azp = azp;
			e.azu = azu;
			e.azv = azv;
			e.azw = azw;
			e.azx = azx;
			e.azy = azy;
			e.azq = azq;
			e.azi = azi;
			e.aze = aze;
			e.azz = azz;
			e.baa = baa;
			e.bab = bab;
			e.bac = bac;
			e.azo = azo;
			e.azr = azr;
			e.azh = azh;
			e.bad = bad;
			e.bae = bae;
			e.baf = baf;
			e.bah = bah;
			e.bai = bai;
			e.baj = baj;
			e.bak = bak;
			e.bal = bal;
			e.bam = bam;
			e.bar = bar;
			e.ban = ban;
			e.bao = bao;
			// baq is copied element by element into e's own array, so the two stay independent.
			// e.baq needs at least as many slots as baq (3 on a fresh instance), or CopyTo throws
			// ArgumentException.
			baq.CopyTo(e.baq, 0);
			e.bau = bau;
			e.bav = bav;
			e.baw = baw;
			e.bas = bas;
			e.bat = bat;
			e.bap = bap;
			e.bax = bax;
			e.baz = baz;
			e.bba = bba;
			e.bbb = bbb;
		}
	}
	public sealed class eq {
		public bo bbd;
		public fp bbe;
	}
	public class FunctionDefinition {
		public FunctionDefinition() {
		}
		/// <summary>
		/// Full form: each argument goes to the field of the same position, with argumentCount in
		/// bbf, next in bbj and hashNext in bbo.
		/// </summary>
		public FunctionDefinition(short argumentCount, byte encoding, byte flags, object userData, FunctionDefinition next, ScalarFunction scalar, StepFunction step, FinalFunction final, string name, FunctionDefinition hashNext, FunctionDestructor destructor) {
			bbf = argumentCount;
			bbg = encoding;
			bbh = flags;
			bbi = userData;
			bbj = next;
			bbk = scalar;
			bbl = step;
			bbm = final;
			bbn = name;
			bbo = hashNext;
			bbp = destructor;
		}
		/// <summary>
		/// Scalar form: bbk is set, while bbl, bbm and bbj are null and bbo and bbp keep their
		/// default null. The int i is boxed into bbi.
		/// </summary>
		public FunctionDefinition(string z, byte e, short b, int i, byte p, ScalarFunction d) {
			bbf = b;
			bbg = e;
			bbh = p;
			bbi = i;
			bbj = null;
			bbk = d;
			bbl = null;
			bbm = null;
			bbn = z;
		}
		/// <summary>
		/// Step/final form: bbl and bbm are set and bbk is null. The other fields follow the scalar
		/// form, with i boxed into bbi.
		/// </summary>
		public FunctionDefinition(string z, byte e, short b, int i, byte p, StepFunction l, FinalFunction o) {
			bbf = b;
			bbg = e;
			bbh = p;
			bbi = i;
			bbj = null;
			bbk = null;
			bbl = l;
			bbm = o;
			bbn = z;
		}
		/// <summary>
		/// Same layout as the scalar form, but with a different parameter order: user data arrives
		/// as an object o, and the flags byte l comes last and goes to bbh.
		/// </summary>
		public FunctionDefinition(string z, byte e, short b, object o, ScalarFunction p, byte l) {
			bbf = b;
			bbg = e;
			bbh = l;
			bbi = o;
			bbj = null;
			bbk = p;
			bbl = null;
			bbm = null;
			bbn = z;
		}
		public short bbf;
		public byte bbg;
		public byte bbh;
		public object bbi;
		public FunctionDefinition bbj;
		public ScalarFunction bbk;
		public StepFunction bbl;
		public FinalFunction bbm;
		public string bbn;
		public FunctionDefinition bbo;
		public FunctionDestructor bbp;
		/// <summary>
		/// Field-by-field shallow copy. The linked definitions bbj and bbo stay shared, so editing
		/// them through the copy also changes the original.
		/// </summary>
		public FunctionDefinition bbq() {
			return new() {
				bbf = bbf,
				bbg = bbg,
				bbh = bbh,
				bbi = bbi,
				bbj = bbj,
				bbk = bbk,
				bbl = bbl,
				bbm = bbm,
				bbn = bbn,
				bbo = bbo,
				bbp = bbp
			};
		}
	}
	public sealed class es {
		public int bbr;
		public int bbs;
	}
	public sealed class et {
		public SharedBtree bbt;
		public ij bbu;
		public uint bbv;
		public int[] bbw;
		public int bbx;
		public int bby;
		public ba bbz = new(100);
	}
	public sealed class FunctionTable {
		/// <summary>
		/// A fixed 23-slot array whose entries are all null until filled.
		/// </summary>
		public FunctionDefinition[] bca = new FunctionDefinition[23];
	}
	public sealed class ev {
		public Connection bcb;
		public byte bcc;
		public ushort bcd;
		public byte[] bce;
		public db[] bcf = new db[1];
		/// <summary>
		/// Shallow clone: bce and the one-slot bcf array are shared, so writing bcf[0] through the
		/// copy also changes the original.
		/// </summary>
		public ev bcg() {
			return (ev)MemberwiseClone();
		}
	}
	public sealed class FunctionDestructor {
		public int bch;
		public bs bci;
		public object bcj;
	}
	public sealed class ey {
		public ey bcm;
		public ey bcn;
		public object bco;
		public string bcp;
		public int bcq;
	}
	private sealed class ez {
		public byte bcr;
		public byte bcs;
		public byte bct;
		public ez(byte e, byte i, byte s) {
			bcr = e;
			bcs = i;
			bct = s;
		}
	}
	public sealed class fa {
		/// <summary>
		/// bcu starts at 31 on a new instance, while bcv starts at 0.
		/// </summary>
		public uint bcu = 31u;
		public uint bcv;
		public ey bcw;
		public au[] bcx;
		/// <summary>
		/// Shallow clone: bcw and the bcx array stay shared with the original.
		/// </summary>
		public fa bcy() {
			if (this is null) {
				return null;
			}
			return (fa)MemberwiseClone();
		}
	}
	public sealed class fb {
		public fe[] bcz;
		public int bda;
		public int bdb;
		/// <summary>
		/// Gives the copy a new bcz array of the same length, but the fe objects are copied as
		/// references. A null bcz stays null in the copy.
		/// </summary>
		public fb bdc() {
			if (this is null) {
				return null;
			}
			fb copy = (fb)MemberwiseClone();
			if (bcz != null) {
				copy.bcz = new fe[bcz.Length];
				bcz.CopyTo(copy.bcz, 0);
			}
			return copy;
		}
	}
	public sealed class fd {
		public int bdf;
		public byte bdg;
		public bool bdh;
		public int[] bdk = new int[3];
		public int bdi;
		public int bdj;
		public gf bdl;
		public int bdm;
		public int bdn;
	}
	public sealed class fe {
		public string bdo;
		public int bdp;
	}
	public sealed class fh {
		public object bdw;
		public int bdx;
		public string bdy;
		public string bdz;
		public long bea;
		public string beb;
		/// <summary>
		/// bec starts at 1 rather than 0.
		/// </summary>
		public int bec = 1;
	}
	public sealed class DateTimeValue {
		public long bed;
		public int bee;
		public int bef;
		public int beg;
		public int beh;
		public int bei;
		public int bej;
		public double bek;
		public byte bel;
		public byte bem;
		public byte ben;
		public byte beo;
		/// <summary>
		/// o must be non-null. All twelve fields are value types, so o is fully independent of this
		/// instance afterwards.
		/// </summary>
		public void bep(DateTimeValue o) {
			o.bed = bed;
			o.bee = bee;
			o.bef = bef;
			o.beg = beg;
			o.beh = beh;
			o.bei = bei;
			o.bej = bej;
			o.bek = bek;
			o.bel = bel;
			o.bem = bem;
			o.ben = ben;
			o.beo = beo;
		}
	}
	public sealed class DatabaseEntry {
		public string beq;
		public Btree ber;
		public byte bes;
		public byte bet;
		public Schema beu;
	}
	public sealed class fl {
		public ParseContext bev;
		public string bew;
		public string bex;
		public cc bey;
	}
	public sealed class fp {
		public Connection bez;
		public gk bfa;
		public VirtualTable bfb;
		public int bfc;
		public byte bfd;
		public int bfe;
		public fp bff;
	}
	public sealed class fr {
		public struct gc {
			public hl bha;
			public int bhb;
		}
		public lz bfg;
		public jy bfh;
		public ParseContext bfi;
		public gc bfj;
	}
	public sealed class ft {
		public fx bfk = new();
	}
	public sealed class fu {
		public gy bfl = new();
		public double bfm;
		public ulong bfn;

		/// <summary>
		/// Resets in place through gy.bli, keeping the same bfl object, so any holder of bfl sees
		/// the cleared values.
		/// </summary>
		public void bfo() {
			bfl.bli();
			bfm = 0.0;
			bfn = 0uL;
		}
	}
	public sealed class fx {
		public ParseContext bfp;
		public gv bfq;
		public ulong bfr;
		public byte bfs;
		public int bft;
		public int bfu;
		public hd[] bfv;
		public hd[] bfw = new hd[8];

		/// <summary>
		/// Copies into c with bfq, bfv and bfw duplicated. bfq and bfv must be non-null, or the blb
		/// call or Clone throws NullReferenceException. Array Clone is shallow, so the hd entries
		/// stay shared. c keeps its own bfr, which is not copied.
		/// </summary>
		public void bfx(fx c) {
			c.bfp = bfp;
			c.bfq = new();
			// A fresh gv is created first, so blb fills c's own instance rather than one shared
			// with this fx.
			bfq.blb(c.bfq);
			c.bfs = bfs;
			c.bft = bft;
			c.bfu = bfu;
			c.bfv = (hd[])bfv.Clone();
			c.bfw = (hd[])bfw.Clone();
		}
	}
	public sealed class fy {
		/// <summary>
		/// bgk starts with one allocated gb, so bgk[0] is usable on a new instance.
		/// </summary>
		public gb[] bgk = new gb[] {
			new gb()
		};
		public ParseContext bfy;
		public ushort bfz;
		public byte bga;
		public byte bgb;
		public cv bgc;
		public int bgd;
		public int bge;
		public int bgf;
		public int bgg;
		public fx bgh;
		public double bgi;
		public double bgj;
	}
	public sealed class gb {
		public gy bgl = new();
		public int bgm;
		public int bgn;
		public int bgo;
		public int bgp;
		public int bgq;
		public int bgr;
		public int bgs;
		public byte bgt;
		public byte bgu;
		public byte bgv;
		public int bgw;
		public int bgx;
		public gd bgy = new();
		public cm bgz;
		public sealed class gd {
			public ge bhc = new();
			public sealed class ge {
				public int bhd;
				public es[] bhe;
			}
		}
	}
	public sealed class gf {
		public gf bhf;
	}
	public sealed class gg {
		public struct gm {
			public int bku;
			public int bkv;
			public int bkw;
			public int bkx;
			public int bky;
		}
		public int bhg;
		public int bhh;
		public hj bhi;
		public long bhj;
		public iu bhk;
		public object bhl;
		public bool bhm;
		public gm bht;
		public gm bhu;
		public gm bhv;
		public gm bhw;
		public byte[][][] bhn;
		public int[] bho;
		public int[] bhp;
		public int[][] bhq;
		public SqlValue[] bhr;
		public az[] bhs;
		/// <summary>
		/// Leaves every array null and every bkx at 0. The other constructor sets these up.
		/// </summary>
		public gg() {
		}
		public gg(int e, int i, hj s, long b, iu l, object o, int slotCount, int listCount, int cursorCount, int tableCount) {
			bhg = e;
			bhh = i;
			bhi = s;
			bhj = b;
			bhk = l;
			bhl = o;
			// bht, bhu and bhv get bkx = -1, while bhw keeps 0.
			bht.bkx = -1;
			bhu.bkx = -1;
			bhv.bkx = -1;
			// bho has six entries, the last being 0, while bhp has five entries of -1. bhn below
			// gets one row per bho entry.
			bho = new int[] { 32, 256, 1024, 4096, 8192, 0 };
			bhp = new int[] { -1, -1, -1, -1, -1 };
			bhn = new byte[bho.Length][][];
			for (int n = 0; n < bho.Length; n++) {
				// Each row holds slotCount null slots. A negative slotCount or listCount makes the
				// array allocation throw OverflowException.
				bhn[n] = new byte[slotCount][];
			}
			bhq = new int[listCount][];
			// Both arrays get at least 4 slots. For example, cursorCount 2 gives 4 slots and
			// cursorCount 10 gives 10, and a negative count still yields 4.
			bhr = new SqlValue[Math.Max(cursorCount, 4)];
			bhs = new az[Math.Max(tableCount, 4)];
			bhm = false;
		}
	}
	public sealed class gh {
		public eo bhx;
		public fo bhy;
		public fq bhz;
		public cf bia;
		public ds bib;
		public dv bic;
		public jt bid;
		public ks bie;
		public jv bif;
		public fs big;
		public fw bih;
		public object bii;
		public gh() {
		}
		public gh(eo eo, fo fo, fq fq, cf cf, ds ds, dv dv, jt jt, ks ks, jv jv, fs fs, fw fw, object o) {
			bhx = eo;
			bhy = fo;
			bhz = fq;
			bia = cf;
			bib = ds;
			bic = dv;
			bid = jt;
			bie = ks;
			bif = jv;
			big = fs;
			bih = fw;
			bii = o;
		}
	}
	public sealed class gi {
		public bh[] biw = new bh[5];
		public byte bij;
		public byte bik;
		public byte bil;
		public byte bim;
		public byte bin;
		public byte bio;
		public byte bip;
		public ushort biq;
		public ushort bir;
		public ushort bis;
		public ushort bit;
		public ushort biu;
		public ushort biv;
		public SharedBtree bix;
		public byte[] biy;
		public ih biz;
		public uint bja;
		/// <summary>
		/// Clones this gi and gives the copy its own biw and biy arrays. Every biw entry must be
		/// set before calling, since agm is called on each one. A new gi starts with five null
		/// entries.
		/// </summary>
		public gi bjb() {
			gi copy = (gi)MemberwiseClone();
			if (biw is not null) {
				copy.biw = new bh[biw.Length];
				for (int i = 0; i < biw.Length; i++) {
					copy.biw[i] = biw[i].agm();
				}
			}
			if (biy is not null) {
				// The buffer comes from cfh with biy's length. BlockCopy then fills it and throws
				// ArgumentException if that buffer is shorter than biy.
				copy.biy = cfh(biy.Length);
				Buffer.BlockCopy(biy, 0, copy.biy, 0, biy.Length);
			}
			return copy;
		}
	}
	public sealed class OsFile {
		public dt bjc;
		public dt bjd;
		public cn bje;
		public cp bjf;
		public cp bjg;
		public Vfs bjh;
		public FileStream bji;
		public int bjj;
		public int bjk;
		public ulong bjl;
		public ulong bjm;
		public MemoryStream bjn;
		public string bjo;
		public object bjp;
		public string bjq;
		public int bjr;
		/// <summary>
		/// Clears only bjc, bji and the four counters. bjd, bje, bjf, bjg, bjh, bjn and the string
		/// fields keep their values.
		/// </summary>
		public void bjs() {
			bjc = null;
			bji = null;
			bjj = 0;
			bjk = 0;
			bjl = 0uL;
			bjm = 0uL;
		}
	}
	public sealed class gk {
		public gl bjt;
		public string bju;
		public object bjv;
		public kx bjw;
	}
	public sealed class gl {
		public int bjx;
		public ky bjy;
		public ky bjz;
		public ku bka;
		public kz bkb;
		public kx bkc;
		public lu bkd;
		public kv bke;
		public lp bkf;
		public ls bkg;
		public la bkh;
		public kw bki;
		public mm bkj;
		public mn bkk;
		public lr bkl;
		public lr bkm;
		public lr bkn;
		public lr bko;
		public lq bkp;
		public lv bkq;
		public lt bkr;
		public lt bks;
		public lt bkt;
		/// <summary>
		/// Short form: bkr, bks and bkt are left null. The longer constructor below also sets them.
		/// </summary>
		public gl(int i, ky b, ky j, ku k, kz z, kx l, lu lu, kv m, lp lp, ls ls, la la, kw n, mm mm, mn mn, lr a, lr c, lr d, lr e, lq lq2, lv lv) {
			bjx = i;
			bjy = b;
			bjz = j;
			bka = k;
			bkb = z;
			bkc = l;
			bkd = lu;
			bke = m;
			bkf = lp;
			bkg = ls;
			bkh = la;
			bki = n;
			bkj = mm;
			bkk = mn;
			bkl = a;
			bkm = c;
			bkn = d;
			bko = e;
			bkp = lq2;
			bkq = lv;
		}
		public gl(int i, ky b, ky j, ku k, kz z, kx l, lu lu, kv m, lp lp, ls ls, la la, kw n, mm mm, mn mn, lr a, lr c, lr d, lr e, lq lq2, lv lv, lt f, lt g, lt t) {
			bjx = i;
			bjy = b;
			bjz = j;
			bka = k;
			bkb = z;
			bkc = l;
			bkd = lu;
			bke = m;
			bkf = lp;
			bkg = ls;
			bkh = la;
			bki = n;
			bkj = mm;
			bkk = mn;
			bkl = a;
			bkm = c;
			bkn = d;
			bko = e;
			bkp = lq2;
			bkq = lv;
			bkr = f;
			bks = g;
			bkt = t;
		}
	}
	public sealed class gv {
		public int bkz;
		public int[] bla = new int[64];
		/// <summary>
		/// o must be non-null. It gets a cloned bla, so later writes to either array don't reach
		/// the other.
		/// </summary>
		public void blb(gv o) {
			o.bkz = bkz;
			o.bla = (int[])bla.Clone();
		}
	}
	public sealed class gx {
		public fx blc = new();
		public ulong bld;
	}
	public sealed class gy {
		public hh blh = new();
		public uint ble;
		public uint blf;
		public double blg;
		/// <summary>
		/// Zeroes the counters and nulls the three fields of blh while keeping the same hh object.
		/// </summary>
		public void bli() {
			ble = 0u;
			blf = 0u;
			blg = 0.0;
			blh.bmc = null;
			blh.bmd = null;
			blh.bme = null;
		}

		public sealed class hh {
			public ck bmc;
			public hd bmd;
			public cm bme;
		}
	}
	public sealed class ha {
		public int blj;
		public int blk;
		public byte bll;
		public int blm;
		public int bln;
		public int blo;
	}
	public sealed class hd {
		public SelectStatement blp;
		public int blq;
		public int blr;
		public hi bls = new();
		public ushort blt;
		public byte blu;
		public byte blv;
		public fx blw;
		public ulong blx;
		public ulong bly;

		public sealed class hi {
			public int bmf;
			public gx bmg;
			public ft bmh;
		}
	}
	[DefaultMember("Item")]
	public sealed class hf {
		public je blz;
		public int bma;
		public hf(ref je j, int i) {
			blz = j;
			bma = i;
		}
		/// <summary>
		/// Reads relative to the offset bma. For example, with bma = 3, bmb(2) returns blz.bvt[5].
		/// </summary>
		public jf bmb(int i) {
			return blz.bvt[bma + i];
		}
	}
	public sealed class hj {
		public object bmi;
		public int bmj;
		public int bmk;
		public int bml;
		public int bmm;
		/// <summary>
		/// bmi gets a new plain object, so it is never null on a default instance.
		/// </summary>
		public hj() {
			bmi = new();
		}
		/// <summary>
		/// Stores mutex in bmi and the three counts in bmj, bmk and bml. bmm starts at 0.
		/// </summary>
		public hj(Mutex mutex, int iSpinCount, int iCount, int iLimit, int mutexId) {
			bmi = mutex;
			bmj = iSpinCount;
			bmk = iCount;
			bml = iLimit;
			bmm = 0;
		}
	}
	public sealed partial class hk {
		public gz bmn;
		public fz bmo;
		public fv bmp;
		public gu bmq;
		public ga bmr;
		public he bms;
		public hc bmt;
		public gw bmu;
		public hb bmv;
	}
}
