/*
 * Declares the nested field holders, small value structs and delegate types that the rest of
 * SQLEngine builds on. Most classes are plain public field bags whose defaults come from field
 * initializers or constructors. A few also carry reset, copy or clone methods: hk.bmw copies
 * delegates between instances, hm.cto, hp.bop, ie.bow and ih.bpv clear selected fields in place,
 * and kc.byf, mi.cai, jh.bwm, Schema.byr and SelectStatement.bzx build copies that are partly deep
 * and partly shared. ParseContext holds ten save slots indexed by bsp, so buy must run before bux
 * at the same bsp value for the restore to have any effect. The delegate declarations fix the call
 * shapes used for hk and ig slots, Vfs and OsFile operations, virtual table callbacks, Codec hooks
 * and SQL functions.
 */
namespace BribeRel.Net
{
    using System;
    using System.Text;

    internal sealed partial class SQLEngine
    {
        public sealed partial class hk
        {
            /// <summary>
            /// Stores the nine delegate arguments, in order, into bmn through bmv. Nothing is
            /// checked, so a null argument simply leaves that slot null and the failure appears
            /// only when the slot is invoked.
            /// </summary>
            public hk(SQLEngine.gz e, SQLEngine.fz i, SQLEngine.fv @as, SQLEngine.gu by, SQLEngine.ga @do, SQLEngine.he @if, SQLEngine.hc il, SQLEngine.gw @in, SQLEngine.hb @is)
            {
                this.bmn = e;
                this.bmo = i;
                this.bmp = @as;
                this.bmq = by;
                this.bmr = @do;
                this.bms = @if;
                this.bmt = il;
                this.bmu = @in;
                this.bmv = @is;
            }

            /// <summary>
            /// Overwrites all nine delegate slots with the references held by e, so afterwards both
            /// objects invoke the same delegate instances. e must not be null, or the first read
            /// throws NullReferenceException; passing this object itself changes nothing.
            /// </summary>
            public void bmw(SQLEngine.hk e)
            {
                this.bmn = e.bmn;
                this.bmo = e.bmo;
                this.bmp = e.bmp;
                this.bmq = e.bmq;
                this.bmr = e.bmr;
                this.bms = e.bms;
                this.bmt = e.bmt;
                this.bmu = e.bmu;
                this.bmv = e.bmv;
            }
        }

        /// <summary>
        /// Plain holder whose fields all start at null or zero through explicit initializers.
        /// </summary>
        public sealed class hl
        {
            public SQLEngine.ParseContext bmx = null;
            public SQLEngine.cv bmy = null;
            public SQLEngine.mi bmz = null;
            public int bna = 0;
            public int bnb = 0;
            public byte bnc = 0;
            public byte bnd = 0;
            public byte bne = 0;
            public int bnf = 0;
            public SQLEngine.bc bng = null;
            /// <summary>
            /// bnh references another hl, so instances can be strung into a chain that is followed
            /// through this field.
            /// </summary>
            public SQLEngine.hl bnh = null;
        }

        /// <summary>
        /// Groups three ih references with a counter bnl that is read and written through the two
        /// bnu overloads.
        /// </summary>
        public sealed class hm
        {
            public SQLEngine.ih bni = null;
            public SQLEngine.ih bnj = null;
            public SQLEngine.ih bnk = null;
            public int bnl;
            public int bnm;
            public int bnn;
            public int bno;
            public bool bnp;
            public SQLEngine.lj bnq = null;
            public object bnr = null;
            public SQLEngine.hp bns;
            public SQLEngine.ih bnt;

            /// <summary>
            /// bnu() returns bnl and bnu(int) assigns it, so the pair acts as a getter and setter
            /// for the same field.
            /// </summary>
            public int bnu()
            {
                return this.bnl;
            }

            public void bnu(int e)
            {
                this.bnl = e;
            }

            /// <summary>
            /// Drops the three ih links and sets bnl to zero through the setter. bnm, bnn, bno,
            /// bnp, bnq, bnr, bns and bnt keep their values, so a caller needing a full reset must
            /// clear those separately.
            /// </summary>
            public void cto()
            {
                this.bni = null;
                this.bnj = null;
                this.bnk = null;
                this.bnu(0);
            }
        }

        /// <summary>
        /// Pairs a string with an int set once by the constructor; both fields stay public and can
        /// still be reassigned later.
        /// </summary>
        private sealed class OpenMode
        {
            public string bnv;
            public int bnw;

            public OpenMode(string e, int i)
            {
                this.bnv = e;
                this.bnw = i;
            }
        }

        /// <summary>
        /// The constructor always allocates a fresh hj for bnx, so a newly built ho never has a
        /// null bnx; boc and bod start as null.
        /// </summary>
        public sealed class ho
        {
            public SQLEngine.hj bnx;
            public int bny;
            public int bnz;
            public int boa;
            public int bob;
            public SQLEngine.ie boc;
            public SQLEngine.ie bod;

            public ho()
            {
                this.bnx = new SQLEngine.hj();
            }
        }

        /// <summary>
        /// Holds a back reference boe to an ho, an array bon of ie entries and a set of counters.
        /// </summary>
        public sealed class hp
        {
            public SQLEngine.ho boe;
            public int bof;
            public bool bog;
            public int boh;
            public int boi;
            public int boj;
            public int bok;
            public int bol;
            public int bom;
            public SQLEngine.ie[] bon;
            public uint boo;

            /// <summary>
            /// Resets only bok, bol, bom, bon and boo; boe, bof, bog, boh, boi and boj survive.
            /// Setting bon to null releases the array reference only, and the ie objects it held
            /// are not reset by this call.
            /// </summary>
            public void bop()
            {
                this.bok = 0;
                this.bol = 0;
                this.bom = 0;
                this.bon = null;
                this.boo = 0u;
            }

            public hp()
            {
            }
        }

        /// <summary>
        /// Node type with three ie links (bor, bot, bou), a reference bos to an hp and an ih in bov
        /// that each ie owns from construction.
        /// </summary>
        public sealed class ie
        {
            public uint boq;
            public SQLEngine.ie bor;
            public SQLEngine.hp bos;
            public SQLEngine.ie bot;
            public SQLEngine.ie bou;
            /// <summary>
            /// Allocated with the object so bov is never null at first, and bow clears this same ih
            /// in place instead of replacing it.
            /// </summary>
            public SQLEngine.ih bov = new SQLEngine.ih();

            /// <summary>
            /// Clears boq, bor and bos and then empties the owned ih through bpv. bot and bou are
            /// not touched, so links kept in those two fields survive the reset.
            /// </summary>
            public void bow()
            {
                this.boq = 0u;
                this.bor = null;
                this.bos = null;
                this.bov.bpv();
            }

            public ie()
            {
            }
        }

        /// <summary>
        /// Bundles one object reference box with ten delegate slots whose types take or return hp
        /// and ih values.
        /// </summary>
        public sealed class ig
        {
            public object box;
            public SQLEngine.ic boy;
            public SQLEngine.iy boz;
            public SQLEngine.hz bpa;
            public SQLEngine.hy bpb;
            public SQLEngine.id bpc;
            public SQLEngine.ia bpd;
            public SQLEngine.jb bpe;
            public SQLEngine.ix bpf;
            public SQLEngine.iz bpg;
            public SQLEngine.ib bph;

            /// <summary>
            /// Assigns the eleven arguments in order to box through bph with no null checks.
            /// </summary>
            public ig(object e, SQLEngine.ic i, SQLEngine.iy @as, SQLEngine.hz by, SQLEngine.hy @do, SQLEngine.id @if, SQLEngine.ia il, SQLEngine.jb @in, SQLEngine.ix @is, SQLEngine.iz on, SQLEngine.ib @or)
            {
                this.box = e;
                this.boy = i;
                this.boz = @as;
                this.bpa = by;
                this.bpb = @do;
                this.bpc = @if;
                this.bpd = il;
                this.bpe = @in;
                this.bpf = @is;
                this.bpg = on;
                this.bph = @or;
            }

            /// <summary>
            /// Leaves every field null, so each delegate slot must be filled before it is invoked.
            /// </summary>
            public ig()
            {
            }
        }

        /// <summary>
        /// Carries a byte buffer bpi together with links to other ih objects, an hm, an ij, an ie
        /// and several counters and flags.
        /// </summary>
        public sealed class ih
        {
            public byte[] bpi;
            public SQLEngine.gi bpj = null;
            public SQLEngine.ih bpk = null;
            public uint bpl = 0u;
            public SQLEngine.ij bpm = null;
            public int bpn = 0;
            public int bpo = 0;
            public int bpp = 0;
            public SQLEngine.hm bpq = null;
            public bool bpr = false;
            public SQLEngine.ih bps = null;
            public SQLEngine.ih bpt = null;
            public SQLEngine.ie bpu = null;

            /// <summary>
            /// Makes an ih usable directly as a condition: a null reference converts to false and
            /// any instance to true, so if (x) is a null test.
            /// </summary>
            public static implicit operator bool(ih e)
            {
                return e != null;
            }

            /// <summary>
            /// Returns the object to its zeroed state. bpn is not among the cleared fields, so it
            /// keeps whatever value it had.
            /// </summary>
            public void bpv()
            {
                // zb receives the buffer by reference while bpi still holds it; swapping this line
                // with the next would hand zb a null reference instead.
                SQLEngine.zb(ref this.bpi);
                this.bpi = null;
                this.bpj = null;
                this.bpk = null;
                this.bpl = 0u;
                this.bpm = null;
                this.bpo = 0;
                this.bpp = 0;
                this.bpr = false;
                this.bpq = null;
                this.bps = null;
                this.bpt = null;
                this.bpu = null;
            }
        }

        /// <summary>
        /// Same null-test conversion as ih: a null ii reference converts to false and any instance
        /// to true.
        /// </summary>
        public sealed class ii
        {
            public long bpw;
            public long bpx;
            public SQLEngine.dn bpy = null;
            public uint bpz;
            public uint bqa;
            public object bqb = null;

            public static implicit operator bool(ii e)
            {
                return e != null;
            }
        }

        /// <summary>
        /// Large holder whose fields mostly start as zero, false or null; brn and the explicit
        /// initializers are the only values set at construction.
        /// </summary>
        public sealed class ij
        {
            public SQLEngine.Vfs bqc = null;
            public bool bqd;
            public byte bqe;
            public byte bqf;
            public byte bqg = 0;
            public bool bqh = false;
            public bool bqi = false;
            public byte bqj;
            public byte bqk = 0;
            public bool bql;
            public bool bqm;
            public bool bqn;
            public byte bqo;
            public byte bqp;
            public byte bqq = 0;
            public bool bqr = false;
            public int bqs;
            public byte bqt;
            public byte bqu = 0;
            public byte bqv = 0;
            public uint bqw;
            public uint bqx;
            public uint bqy = 0u;
            public uint bqz;
            public int bra;
            public int brb = 0;
            public uint brc = 0u;
            public uint brd = 0u;
            public SQLEngine.dn bre = null;
            public SQLEngine.OsFile brf = null;
            public SQLEngine.OsFile brg = null;
            public SQLEngine.OsFile brh = null;
            public long bri = 0L;
            public long brj = 0L;
            public SQLEngine.dg brk = null;
            /// <summary>
            /// Every instance gets its own 16-byte (0x10) buffer at construction.
            /// </summary>
            public byte[] brn = new byte[0x10];
            public SQLEngine.ii[] brl = null;
            public int brm = 0;
            public ushort bro;
            public short brp;
            public uint brq;
            public uint brr = 0u;
            public int brs;
            public uint brt = 0u;
            public long bru;
            public string brv = null;
            public string brw = null;
            public SQLEngine.iw brx = null;
            public object bry = null;
            public int brz = 0;
            public SQLEngine.ju bsa = null;
            /// <summary>
            /// bsb, bsc and bsd are typed as delegates whose signatures take a Codec, the same type
            /// stored in bse.
            /// </summary>
            public SQLEngine.jp bsb = null;
            public SQLEngine.jq bsc = null;
            public SQLEngine.jo bsd = null;
            public SQLEngine.Codec bse = null;
            public byte[] bsf;
            public SQLEngine.hm bsg = null;
            public SQLEngine.Vfs bsh = null;
        }

        /// <summary>
        /// Holds per-parse state. The constructor pre-allocates several arrays, and buw, buy and
        /// bux reset, save and restore one group of twenty fields.
        /// </summary>
        public sealed class ParseContext
        {
            public SQLEngine.Connection bsi = null;
            public int bsj = 0;
            public string bsk = null;
            public SQLEngine.ep bsl = null;
            public byte bsm = 0;
            public byte bsn = 0;
            public byte bso;
            public byte bsp;
            public byte bsq;
            public byte bsr;
            public byte bss;
            public int[] bst = null;
            public int bsu;
            public int bsv = 0;
            public int bsw = 0;
            public int bsx = 0;
            public int bsy;
            public int bsz;
            public int bta = 0;
            public int btb = 0;
            public int btc = 0;
            public byte btd;
            public byte bte;
            public SQLEngine.ha[] btf;
            public int btg;
            public int bth;
            public byte bti = 0;
            public byte btj;
            public int btk = 0;
            public int[] btl;
            public int btm;
            public int btn;
            public SQLEngine.de bto = null;
            public int btp = 0;
            public SQLEngine.ParseContext btq = null;
            public SQLEngine.bo btr = null;
            public uint bts = 0u;
            public uint btt;
            public byte btu = 0;
            public byte btv;
            public byte btw = 0;
            public double btx = 0.0;
            public int bty;
            public int btz;
            public string[] bua = null;
            public SQLEngine.ep bub = null;
            public int buc;
            public int bud;
            public int[] bue;
            public byte buf = 0;
            public SQLEngine.cc bug;
            public SQLEngine.cc buh;
            public StringBuilder bui = null;
            public SQLEngine.bo buj;
            public SQLEngine.Trigger buk;
            public string bul;
            public SQLEngine.cc bum;
            public byte bun = 0;
            public int buo = 0;
            public SQLEngine.bo[] bup = null;
            public int buq = 0;
            public SQLEngine.bo bur = null;
            public SQLEngine.du bus = null;
            public int but = 0;
            public int buu = 0;
            /// <summary>
            /// Ten save slots indexed by bsp. Because bsp is a byte, any value from 10 upward makes
            /// buy and bux throw IndexOutOfRangeException.
            /// </summary>
            private SQLEngine.ParseContext[] buv = new SQLEngine.ParseContext[10];

            /// <summary>
            /// Allocates bst with 8 ints, btf with 10 ha objects, btl with 64 (0x40) ints and fresh
            /// cc objects for buh and bum. bug and bui are not set here, so bui starts null.
            /// </summary>
            public ParseContext()
            {
                this.bst = new int[8];
                this.btf = new SQLEngine.ha[10];
                // Fills every slot of btf, so later code can index any entry from 0 to 9 without a
                // null check.
                for (int e = 0; e < this.btf.Length; e++)
                {
                    this.btf[e] = new SQLEngine.ha();
                }
                this.btl = new int[0x40];
                this.buh = new SQLEngine.cc();
                this.bum = new SQLEngine.cc();
            }

            /// <summary>
            /// Resets the same twenty fields that buy saves and bux restores. bug, buh and bum get
            /// new cc objects rather than being cleared. bui must already hold a StringBuilder,
            /// because it is truncated in place and a null bui throws NullReferenceException.
            /// </summary>
            public void buw()
            {
                this.bty = 0;
                this.btz = 0;
                this.bua = null;
                this.buc = 0;
                this.bud = 0;
                this.bue = null;
                this.buf = 0;
                this.bug = new SQLEngine.cc();
                this.buh = new SQLEngine.cc();
                // Truncation keeps the same StringBuilder object. A copy saved earlier by buy
                // points at that object too, so its saved text is emptied as well.
                this.bui.Length = 0;
                this.buj = null;
                this.buk = null;
                this.bul = null;
                this.bum = new SQLEngine.cc();
                this.bun = 0;
                this.buo = 0;
                this.bup = null;
                this.buq = 0;
                this.bur = null;
                this.bus = null;
            }

            /// <summary>
            /// Restores the twenty fields from slot bsp and then clears that slot, so a second bux
            /// at the same bsp does nothing. If no save exists there, the method leaves all fields
            /// unchanged. Example: with bsp 2, buy saves bty 5; bty later becomes 9; bux sets bty
            /// back to 5 and sets buv[2] to null.
            /// </summary>
            public void bux()
            {
                if (this.buv[(int)this.bsp] != null)
                {
                    this.bty = this.buv[(int)this.bsp].bty;
                    this.btz = this.buv[(int)this.bsp].btz;
                    this.bua = this.buv[(int)this.bsp].bua;
                    this.buc = this.buv[(int)this.bsp].buc;
                    this.bud = this.buv[(int)this.bsp].bud;
                    this.bue = this.buv[(int)this.bsp].bue;
                    this.buf = this.buv[(int)this.bsp].buf;
                    this.bug = this.buv[(int)this.bsp].bug;
                    this.buh = this.buv[(int)this.bsp].buh;
                    this.bui = this.buv[(int)this.bsp].bui;
                    this.buj = this.buv[(int)this.bsp].buj;
                    this.buk = this.buv[(int)this.bsp].buk;
                    this.bul = this.buv[(int)this.bsp].bul;
                    this.bum = this.buv[(int)this.bsp].bum;
                    this.bun = this.buv[(int)this.bsp].bun;
                    this.buo = this.buv[(int)this.bsp].buo;
                    this.bup = this.buv[(int)this.bsp].bup;
                    this.buq = this.buv[(int)this.bsp].buq;
                    this.bur = this.buv[(int)this.bsp].bur;
                    this.bus = this.buv[(int)this.bsp].bus;
                    // Clearing the slot makes each save usable for only one restore.
                    this.buv[(int)this.bsp] = null;
                }
            }

            /// <summary>
            /// Saves the same twenty fields that bux restores into a new ParseContext kept at slot bsp. An
            /// earlier save at that slot is overwritten, not stacked. Arrays, the StringBuilder and
            /// other object fields are copied as references, so the saved copy and the live fields
            /// point at the same objects until one side is reassigned.
            /// </summary>
            public void buy()
            {
                // Building a full ParseContext here also runs its constructor, which allocates bst, btf with
                // ten ha objects, btl, buh and bum on every save.
                this.buv[(int)this.bsp] = new SQLEngine.ParseContext();
                // The slot is chosen by bsp at call time, so changing bsp between buy and bux
                // makes bux read a different slot. With bsp 3 at save and 4 at restore, the state
                // saved at slot 3 is not restored.
                this.buv[(int)this.bsp].bty = this.bty;
                this.buv[(int)this.bsp].btz = this.btz;
                this.buv[(int)this.bsp].bua = this.bua;
                this.buv[(int)this.bsp].buc = this.buc;
                this.buv[(int)this.bsp].bud = this.bud;
                this.buv[(int)this.bsp].bue = this.bue;
                this.buv[(int)this.bsp].buf = this.buf;
                this.buv[(int)this.bsp].bug = this.bug;
                this.buv[(int)this.bsp].buh = this.buh;
                this.buv[(int)this.bsp].bui = this.bui;
                this.buv[(int)this.bsp].buj = this.buj;
                this.buv[(int)this.bsp].buk = this.buk;
                this.buv[(int)this.bsp].bul = this.bul;
                this.buv[(int)this.bsp].bum = this.bum;
                this.buv[(int)this.bsp].bun = this.bun;
                this.buv[(int)this.bsp].buo = this.buo;
                this.buv[(int)this.bsp].bup = this.bup;
                this.buv[(int)this.bsp].buq = this.buq;
                this.buv[(int)this.bsp].bur = this.bur;
                this.buv[(int)this.bsp].bus = this.bus;
            }
        }

        /// <summary>
        /// Mixed holder: bva and bvd get fresh objects per instance, and bvg starts as a zeroed io
        /// value.
        /// </summary>
        public sealed class im
        {
            public int buz = 0;
            public int bvb = 0;
            public SQLEngine.ch bvc;
            public SQLEngine.TriggerStep bve = null;
            public byte bvf;
            public SQLEngine.im.io bvg = default(im.io);
            public SQLEngine.cv bvh = null;
            public SQLEngine.fc bvi;
            public SQLEngine.SelectStatement bvj = null;
            public SQLEngine.mi bvk = null;
            public SQLEngine.ex bvl;
            public SQLEngine.fb bvm = null;
            public SQLEngine.kc bvn = null;
            public SQLEngine.cc bva = new SQLEngine.cc();
            public SQLEngine.cl bvd = new SQLEngine.cl();

            /// <summary>
            /// Value type, so copying bvg copies both ints instead of sharing them.
            /// </summary>
            public struct io
            {
                public int bvo;
                public int bvp;
            }
        }

        /// <summary>
        /// bvt is created with 100 slots that all start null; the jf entries must be created
        /// separately.
        /// </summary>
        public sealed class je
        {
            public int bvq = 0;
            public int bvr = 0;
            public SQLEngine.ParseContext bvs = null;
            public SQLEngine.jf[] bvt = new SQLEngine.jf[100];
        }

        /// <summary>
        /// Plain holder with two ints and an im reference.
        /// </summary>
        public sealed class jf
        {
            public int bvu;
            public int bvv;
            public SQLEngine.im bvw = null;
        }

        /// <summary>
        /// The constructor allocates an ho, and ho's own constructor allocates an hj, so every new
        /// jg brings two fresh objects with it.
        /// </summary>
        public sealed class jg
        {
            public SQLEngine.ho bvx = null;
            public bool bvy = false;
            public int bvz = 0;
            public int bwa = 0;
            public int bwb = 0;
            public object bwc = null;
            public object bwd = null;
            public SQLEngine.hj bwe = null;
            public int bwf = 0;
            public SQLEngine.ji bwg = null;
            public bool bwh = false;

            public jg()
            {
                this.bvx = new SQLEngine.ho();
            }
        }

        /// <summary>
        /// Holds a 256-byte (0x100) buffer together with a flag and two ints.
        /// </summary>
        public sealed class jh
        {
            public bool bwi;
            public int bwj = 0;
            public int bwk = 0;
            public byte[] bwl = new byte[0x100];

            /// <summary>
            /// MemberwiseClone copies bwi, bwj, bwk and the bwl reference; bwl is then replaced by
            /// a new array of the same length with the same bytes, so writing to the copy's buffer
            /// leaves the original unchanged. The length follows the current bwl, not the initial
            /// 256.
            /// </summary>
            public SQLEngine.jh bwm()
            {
                SQLEngine.jh e = (SQLEngine.jh)this.MemberwiseClone();
                e.bwl = new byte[this.bwl.Length];
                Array.Copy(this.bwl, e.bwl, this.bwl.Length);
                return e;
            }
        }

        /// <summary>
        /// Linked node: bwn points to the next ji and bwo holds an ih.
        /// </summary>
        public sealed class ji
        {
            public SQLEngine.ji bwn = null;
            public SQLEngine.ih bwo = null;
        }

        /// <summary>
        /// The constructor sets the Connection and sizes bwt, starting the other fields at null,
        /// true and 0.
        /// </summary>
        public sealed class jj
        {
            public SQLEngine.jk bwp = null;
            public SQLEngine.Connection bwq;
            public SQLEngine.jz bwr;
            public SQLEngine.jz bws;
            public SQLEngine.jz[] bwt;
            public SQLEngine.jz bwu;
            public int bwv;
            public bool bww;
            public byte bwx;

            /// <summary>
            /// bwt gets exactly i slots, all null, and bwv records i. i equal to 0 gives an empty
            /// array, and a negative i makes the array allocation throw OverflowException.
            /// </summary>
            public jj(SQLEngine.Connection e, int i)
            {
                this.bwq = e;
                this.bwr = null;
                this.bws = null;
                this.bwt = new SQLEngine.jz[i];
                this.bwu = null;
                this.bwv = i;
                this.bww = true;
                this.bwx = 0;
            }
        }

        /// <summary>
        /// Each jk has 63 (0x3f) jz slots and a link bwy to another jk.
        /// </summary>
        public sealed class jk
        {
            public SQLEngine.jk bwy = null;
            public SQLEngine.jz[] bwz = new SQLEngine.jz[0x3f];
        }

        /// <summary>
        /// Holds a long value and two jz links, bxb and bxc.
        /// </summary>
        public sealed class jz
        {
            public long bxa;
            public SQLEngine.jz bxb = null;
            public SQLEngine.jz bxc = null;
        }

        /// <summary>
        /// Value type bundling a name, an sbyte, two bytes and a step and final delegate pair;
        /// copying a ka copies these fields, but both copies point at the same delegates.
        /// </summary>
        public struct ka
        {
            public string bxd;
            public sbyte bxe;
            public byte bxf;
            public byte bxg;
            public SQLEngine.StepFunction bxh;
            public SQLEngine.FinalFunction bxi;

            /// <summary>
            /// Assigns the six arguments in order with no checks.
            /// </summary>
            public ka(string e, sbyte i, byte @as, byte by, SQLEngine.StepFunction @do, SQLEngine.FinalFunction @if)
            {
                this.bxd = e;
                this.bxe = i;
                this.bxf = @as;
                this.bxg = by;
                this.bxh = @do;
                this.bxi = @if;
            }
        }

        /// <summary>
        /// Linked node holding a string and a long, with bxl pointing to the next kb.
        /// </summary>
        public sealed class kb
        {
            public string bxj;
            public long bxk;
            public SQLEngine.kb bxl = null;
        }

        /// <summary>
        /// Holds mi, cv, SelectStatement and kc references plus scalar fields; byf produces a copy
        /// with the reference members cloned.
        /// </summary>
        public sealed class kc
        {
            public SQLEngine.mi bxm = null;
            public byte bxn;
            public char bxo;
            public ushort bxp;
            public SQLEngine.cv bxq = null;
            public SQLEngine.SelectStatement bxr = null;
            public SQLEngine.mi bxs = null;
            public SQLEngine.SelectStatement bxt = null;
            public SQLEngine.mi bxu = null;
            public SQLEngine.kc bxv = null;
            public SQLEngine.kc bxw = null;
            public SQLEngine.kc bxx = null;
            public SQLEngine.SelectStatement bxy = null;
            public SQLEngine.SelectStatement bxz = null;
            public int bya;
            public int byb;
            /// <summary>
            /// Allocated per instance with three ints.
            /// </summary>
            public int[] byc = new int[3];
            public SQLEngine.SelectStatement byd = null;
            public double bye;

            /// <summary>
            /// MemberwiseClone copies the scalar fields. Each non-null mi, cv, SelectStatement and kc member is
            /// then replaced by its own clone, so the copy can be changed without affecting the
            /// source. byc is not replaced, so its int[3] array stays shared between the two
            /// objects.
            /// </summary>
            public SQLEngine.kc byf()
            {
                if (this == null)
                {
                    return null;
                }
                // At this point the copy still shares every reference with the source; the
                // following steps replace them one at a time.
                SQLEngine.kc e = (SQLEngine.kc)this.MemberwiseClone();
                if (this.bxm != null)
                {
                    // cai gives a new mi with its own cah array, but the mj entries inside it stay
                    // shared with the source.
                    e.bxm = this.bxm.cai();
                }
                if (this.bxq != null)
                {
                    e.bxq = this.bxq.apj();
                }
                if (this.bxr != null)
                {
                    // bzx() clones the SelectStatement using the flags in that statement's own
                    // bzh, so how deep the copy goes depends on that value.
                    e.bxr = this.bxr.bzx();
                }
                if (this.bxs != null)
                {
                    e.bxs = this.bxs.cai();
                }
                if (this.bxt != null)
                {
                    e.bxt = this.bxt.bzx();
                }
                if (this.bxu != null)
                {
                    e.bxu = this.bxu.cai();
                }
                // bxv, bxw and bxx are cloned by calling byf again, so a chain of kc objects is
                // copied to its full depth, one recursive call per level.
                if (this.bxv != null)
                {
                    e.bxv = this.bxv.byf();
                }
                if (this.bxw != null)
                {
                    e.bxw = this.bxw.byf();
                }
                if (this.bxx != null)
                {
                    e.bxx = this.bxx.byf();
                }
                if (this.bxy != null)
                {
                    e.bxy = this.bxy.bzx();
                }
                if (this.bxz != null)
                {
                    e.bxz = this.bxz.bzx();
                }
                return e;
            }
        }

        /// <summary>
        /// Each Schema starts with four fresh fa objects and a null bym.
        /// </summary>
        public sealed class Schema
        {
            public int byg;
            public uint byh;
            public SQLEngine.fa byi = new SQLEngine.fa();
            public SQLEngine.fa byj = new SQLEngine.fa();
            public SQLEngine.fa byk = new SQLEngine.fa();
            public SQLEngine.fa byl = new SQLEngine.fa();
            public SQLEngine.bo bym = null;
            public byte byn;
            public byte byo;
            public ushort byp;
            public int byq;

            /// <summary>
            /// Shallow copy: the four fa objects and bym are shared with the original until one
            /// side reassigns them.
            /// </summary>
            public SQLEngine.Schema byr()
            {
                if (this == null)
                {
                    return null;
                }
                return (SQLEngine.Schema)this.MemberwiseClone();
            }

            /// <summary>
            /// Replaces the four fa fields with new objects instead of clearing them, so a copy
            /// taken earlier by byr keeps the old fa contents. byg and bym are reset, while byh,
            /// byn, byo, byp and byq keep their values.
            /// </summary>
            public void ctp()
            {
                if (this != null)
                {
                    this.byg = 0;
                    this.byi = new SQLEngine.fa();
                    this.byj = new SQLEngine.fa();
                    this.byk = new SQLEngine.fa();
                    this.byl = new SQLEngine.fa();
                    this.bym = null;
                }
            }
        }

        /// <summary>
        /// Three constructors set either no fields, the first three, or all five; any fields not
        /// given start at zero or the null character.
        /// </summary>
        public sealed class ke
        {
            public byte bys;
            public char byt;
            public int byu;
            public int byv;
            public int byw;

            public ke()
            {
                this.bys = 0;
                this.byt = '\0';
                this.byu = 0;
                this.byv = 0;
                this.byw = 0;
            }

            public ke(byte e, char i, int @as)
            {
                this.bys = e;
                this.byt = i;
                this.byu = @as;
                this.byv = 0;
                this.byw = 0;
            }

            public ke(byte e, char i, int @as, int by, int @do)
            {
                this.bys = e;
                this.byt = i;
                this.byu = @as;
                this.byv = by;
                this.byw = @do;
            }
        }

        /// <summary>
        /// Value type with a name, an sbyte, three bytes and a ScalarFunction; it has the same
        /// layout as ka except that a single delegate takes the place of the step and final pair.
        /// </summary>
        public struct kf
        {
            public string byx;
            public sbyte byy;
            public byte byz;
            public byte bza;
            public byte bzb;
            public SQLEngine.ScalarFunction bzc;

            public kf(string e, sbyte i, byte @as, byte by, byte @do, SQLEngine.ScalarFunction @if)
            {
                this.byx = e;
                this.byy = i;
                this.byz = @as;
                this.bza = by;
                this.bzb = @do;
                this.bzc = @if;
            }
        }

        /// <summary>
        /// Holds a statement's scalar fields, two SelectStatement links, the structs bzi and bzl
        /// and references to db and bc objects; two bzx overloads create copies.
        /// </summary>
        public sealed class SelectStatement
        {
            public byte bzf = 0;
            public char bzg;
            public ushort bzh;
            /// <summary>
            /// bzi is a struct, so assigning it copies the string reference and the int.
            /// </summary>
            public SQLEngine.SelectStatement.mk bzi = new SelectStatement.mk();
            public SQLEngine.SelectStatement bzj = null;
            public SQLEngine.SelectStatement bzk = null;
            /// <summary>
            /// bzl is a struct that holds references, so copying it copies the references while the
            /// mi and kc objects behind them stay shared.
            /// </summary>
            public SQLEngine.SelectStatement.ml bzl = new SelectStatement.ml();
            public SQLEngine.db bzm = null;
            public int bzn;
            public short bzo;
            public short bzp;
            public short bzq;
            public byte bzr;
            public byte bzs;
            public SQLEngine.bc bzt = null;
            public SQLEngine.bo bzu = null;
            public int bzv;
            public SQLEngine.bo bzw = null;

            /// <summary>
            /// Copies e into this object: bzm and bzt are cloned through aqq and aes, bzj and bzk
            /// through bzx, and bzl.cas and bzl.cat through cai and byf. bzu and bzw keep e's
            /// references. bzs is not copied, so this object keeps its own value.
            /// </summary>
            public void bzx(SQLEngine.SelectStatement e)
            {
                this.bzf = e.bzf;
                this.bzg = e.bzg;
                this.bzh = e.bzh;
                this.bzi = e.bzi;
                this.bzm = ((e.bzm == null) ? null : e.bzm.aqq());
                this.bzn = e.bzn;
                this.bzo = e.bzo;
                this.bzt = ((e.bzt == null) ? null : e.bzt.aes());
                this.bzp = e.bzp;
                this.bzq = e.bzq;
                this.bzr = e.bzr;
                this.bzu = ((e.bzu == null) ? null : e.bzu);
                this.bzv = e.bzv;
                this.bzw = e.bzw;
                this.bzj = ((e.bzj == null) ? null : e.bzj.bzx());
                this.bzk = ((e.bzk == null) ? null : e.bzk.bzx());
                // Because bzl is a struct field of this object, writing bzl.cas and bzl.cat
                // changes this object's own copy directly.
                this.bzl.cas = ((e.bzl.cas == null) ? null : e.bzl.cas.cai());
                this.bzl.cat = ((e.bzl.cat == null) ? null : e.bzl.cat.byf());
            }

            /// <summary>
            /// Uses this statement's own bzh as the flags for the copy.
            /// </summary>
            public SQLEngine.SelectStatement bzx()
            {
                if (this == null)
                {
                    return null;
                }
                return this.bzx((int)this.bzh);
            }

            /// <summary>
            /// Copies in three stages controlled by e. Example: e 0x1000 clones bzj and bzk but
            /// leaves bzn through bzw at zero or null; e 0x3000 contains bit 0x2000, so only bzf,
            /// bzg, bzh and bzi are copied; e 0 copies everything.
            /// </summary>
            public SQLEngine.SelectStatement bzx(int e)
            {
                SQLEngine.SelectStatement i = new SQLEngine.SelectStatement();
                i.bzf = this.bzf;
                i.bzg = this.bzg;
                i.bzh = this.bzh;
                i.bzi = this.bzi;
                // With bit 0x2000 set, the copy has no sub-statements, no bzl and no bzm.
                if ((e & 0x2000) != 0)
                {
                    return i;
                }
                if (this.bzj != null)
                {
                    // Sub-statements are cloned recursively, each one using its own bzh rather
                    // than e.
                    i.bzj = this.bzj.bzx();
                }
                if (this.bzk != null)
                {
                    i.bzk = this.bzk.bzx();
                }
                // Struct copy: the copy gets its own bzl, but cas and cat still point at the same
                // mi and kc objects as this one.
                i.bzl = this.bzl;
                i.bzm = this.bzm;
                // With bit 0x1000 set, the remaining scalar fields and the bzt, bzu and bzw
                // references stay at their defaults.
                if ((e & 0x1000) != 0)
                {
                    return i;
                }
                i.bzn = this.bzn;
                i.bzo = this.bzo;
                i.bzp = this.bzp;
                i.bzq = this.bzq;
                i.bzr = this.bzr;
                i.bzs = this.bzs;
                i.bzt = this.bzt;
                i.bzu = this.bzu;
                i.bzv = this.bzv;
                i.bzw = this.bzw;
                return i;
            }

            public struct mk
            {
                public string caq;
                public int car;
            }

            public struct ml
            {
                public SQLEngine.mi cas;
                public SQLEngine.kc cat;
            }
        }

        /// <summary>
        /// The constructor sets all six fields, so the initializer on cab is always overwritten.
        /// </summary>
        public sealed class mh
        {
            public char bzy;
            public byte bzz;
            public byte caa;
            public byte cab = 0;
            public byte cac;
            public byte cad;

            public mh(char e, byte i, byte @as, byte by, byte @do, byte @if)
            {
                this.bzy = e;
                this.bzz = i;
                this.caa = @as;
                this.cab = by;
                this.cac = @do;
                this.cad = @if;
            }
        }

        /// <summary>
        /// Three ints and an array of mj; cai copies it.
        /// </summary>
        public sealed class mi
        {
            public int cae;
            public int caf;
            public int cag;
            public SQLEngine.mj[] cah;

            /// <summary>
            /// Copies the ints and gives the copy its own cah array of the same length. Example: a
            /// cah of length 3 becomes a new length-3 array pointing at the same three mj objects,
            /// so changing an mj is seen through both arrays. A null cah stays null.
            /// </summary>
            public SQLEngine.mi cai()
            {
                if (this == null)
                {
                    return null;
                }
                SQLEngine.mi e = (SQLEngine.mi)this.MemberwiseClone();
                if (this.cah != null)
                {
                    e.cah = new SQLEngine.mj[this.cah.Length];
                    this.cah.CopyTo(e.cah, 0);
                }
                return e;
            }
        }

        /// <summary>
        /// Plain holder: a SelectStatement reference, two strings, two bytes and two ushorts.
        /// </summary>
        public sealed class mj
        {
            public SQLEngine.SelectStatement caj;
            public string cak;
            public string cal;
            public byte cam;
            public byte can;
            public ushort cao;
            public ushort cap;
        }

        /// <summary>
        /// Large holder whose constructor sets nearly every field from one argument each.
        /// </summary>
        public sealed class mo
        {
            public bool cau = false;
            public bool cav = false;
            public bool caw;
            public bool cax;
            public int cay;
            public int caz;
            public int cba;
            public SQLEngine.gh cbb = null;
            public SQLEngine.hk cbc = null;
            public SQLEngine.ig cbd = null;
            public byte[] cbe = null;
            public int cbf;
            public int cbg;
            public int cbh;
            public byte[][] cbi;
            public byte[][] cbj;
            public int cbk;
            public int cbl;
            public SQLEngine.gi cbm = null;
            public int cbn;
            public int cbo;
            public int cbp;
            public bool cbq;
            public int cbr;
            public int cbs;
            public int cbt;
            public int cbu;
            public int cbv;
            public SQLEngine.hj cbw = null;
            public int cbx;
            public SQLEngine.ed cby;
            public object cbz = null;
            public bool cca;

            /// <summary>
            /// Takes thirty-two arguments, one per field it sets.
            /// </summary>
            public mo(int e, int i, bool @as, bool by, int @do, int @if, int il, SQLEngine.gh @in, SQLEngine.hk @is, SQLEngine.ig on, byte[] @or, int @add, int @and, int ctq, byte[][] ctr, int cts, int ctt, SQLEngine.gi ctu, int ctv, int ctw, int ctx, bool cty, int ctz, int cua, int cub, int cuc, int cud, SQLEngine.hj cue, int cuf, SQLEngine.ed cug, object cuh, bool cui)
            {
                // The int arguments e and i become booleans by testing for non-zero. Example: e 2
                // sets cau true and e 0 sets it false.
                this.cau = (e != 0);
                this.cav = (i != 0);
                this.cax = by;
                this.caw = @as;
                this.cay = @do;
                this.caz = @if;
                this.cba = il;
                this.cbb = @in;
                this.cbc = @is;
                this.cbd = on;
                this.cbe = @or;
                this.cbf = @add;
                this.cbg = @and;
                this.cbh = ctq;
                // ctr is stored in cbj. cbi is not assigned by this constructor, so it starts
                // null.
                this.cbj = ctr;
                this.cbk = cts;
                this.cbl = ctt;
                this.cbm = ctu;
                this.cbn = ctv;
                this.cbo = ctw;
                this.cbp = ctx;
                this.cbq = cty;
                this.cbr = ctz;
                this.cbs = cua;
                this.cbt = cub;
                this.cbu = cuc;
                this.cbv = cud;
                this.cbw = cue;
                this.cbx = cuf;
                this.cby = cug;
                this.cbz = cuh;
                this.cca = cui;
            }
        }

        /// <summary>
        /// Holds a ce array, four ints and a link ccg to another mp.
        /// </summary>
        public sealed class mp
        {
            public SQLEngine.ce[] ccb = null;
            public int ccc;
            public int ccd;
            public int cce;
            public int ccf;
            public SQLEngine.mp ccg = null;
        }

        /// <summary>
        /// Each instance gets two fresh ten-int arrays.
        /// </summary>
        public sealed class mq
        {
            public int[] cch = new int[10];
            public int[] cci = new int[10];
        }

        /// <summary>
        /// Holds numeric fields and a SqlValue; the setter form of ccp keeps cck in step with that
        /// value.
        /// </summary>
        public sealed class mr
        {
            public double ccj;
            public long cck;
            public long ccl;
            public int ccm;
            public bool ccn = false;
            public SQLEngine.SqlValue cco = null;

            /// <summary>
            /// ccp() returns the stored SqlValue, and ccp(SqlValue) stores one and refreshes cck.
            /// </summary>
            public SQLEngine.SqlValue ccp()
            {
                return this.cco;
            }

            /// <summary>
            /// Stores the SqlValue and caches its akx converted to long in cck. A null SqlValue or a null akx
            /// gives 0.
            /// </summary>
            public void ccp(SQLEngine.SqlValue e)
            {
                this.cco = e;
                if ((this.cco == null) || (this.cco.akx == null))
                {
                    this.cck = 0L;
                    return;
                }
                // Convert.ToInt64 throws for values that cannot be converted, parses numeric
                // strings and rounds doubles to the nearest even integer on ties. Example: 3.5
                // gives 4, 2.5 gives 2 and "12" gives 12.
                this.cck = System.Convert.ToInt64(this.cco.akx);
            }
        }

        /// <summary>
        /// Serializable class with one shared instance in ccs and two character tests on it.
        /// </summary>
        [Serializable]
        private sealed class mt
        {
            /// <summary>
            /// Created once when the type is initialized and shared by every reader of ccs.
            /// </summary>
            public static readonly SQLEngine.mt ccs = new SQLEngine.mt();

            /// <summary>
            /// Not assigned here, so cct and ccu stay null until some code sets them.
            /// </summary>
            public static Func<char, bool> cct;

            public static Func<char, bool> ccu;

            /// <summary>
            /// True only for letters or digits whose code is above '/' (0x2F) and below '{' (0x7B).
            /// The codes between 0x3A and 0x40 and between 0x5B and 0x60 are neither letters nor
            /// digits, so only ASCII 0-9, A-Z and a-z pass. Example: '5' gives true, '_' gives
            /// false and 'é' gives false.
            /// </summary>
            internal bool ccv(char e)
            {
                return char.IsLetterOrDigit(e) && ((e > '/') && (e < '{'));
            }

            /// <summary>
            /// True for characters above 0xFF. Example: 'ÿ' (0xFF) gives false and 'Ā' (0x100)
            /// gives true.
            /// </summary>
            internal bool ccw(char e)
            {
                return (e > 0xff);
            }
        }

        /// <summary>
        /// Pairs a string with a byte, both set by the constructor.
        /// </summary>
        private sealed class mf
        {
            public string bzd;
            public byte bze;

            public mf(string e, byte i)
            {
                this.bzd = e;
                this.bze = i;
            }
        }

        /// <summary>
        /// Value type pairing a string with an int, both set by the constructor.
        /// </summary>
        private struct ms
        {
            public string ccq;
            public int ccr;

            public ms(string e, int i)
            {
                this.ccq = e;
                this.ccr = i;
            }
        }

        /// <summary>
        /// Value type pairing a Connection with a string.
        /// </summary>
        public struct bg
        {
            public SQLEngine.Connection agi;
            public string agj;
        }

        public struct bm
        {
            public int ahf;
            public SQLEngine.cc ahg;
        }

        public delegate int bn(object e0, SQLEngine.SelectStatement e1);

        public delegate void bs(object e);

        public delegate int bu(SQLEngine.OsFile e0, int e1, ref long e2);

        public delegate void FinalFunction(SQLEngine.FunctionContext e);

        public delegate int ca(SQLEngine.OsFile e0, ref long e1);

        /// <summary>
        /// ref lets the callee replace or null the caller's byte array.
        /// </summary>
        public delegate void cf(ref byte[] e);

        public delegate void ci(object e);

        public struct cs
        {
            public uint aoz;
            public uint apa;
        }

        public struct ch
        {
            public int amt;
            public SQLEngine.fb amu;
        }

        /// <summary>
        /// ref lets the callee swap in a different int array for the caller.
        /// </summary>
        public delegate void ds(ref int[] e);

        /// <summary>
        /// ref lets the callee replace the caller's SqlValue reference.
        /// </summary>
        public delegate void dv(ref SQLEngine.SqlValue e);

        public delegate void ea(SQLEngine.Schema e);

        public delegate void ScalarFunction(SQLEngine.FunctionContext e0, int e1, SQLEngine.SqlValue[] e2);

        public delegate int eh(SQLEngine.Vfs e0, string e1, int e2, StringBuilder e3);

        public delegate int el(SQLEngine.Btree e);

        public delegate int en(SQLEngine.Vfs e0, int e1, ref string e2);

        public delegate int dr(SQLEngine.Vfs e0, string e1, long e2);

        /// <summary>
        /// ref lets the callee return a string through e1 in addition to the int result.
        /// </summary>
        public delegate int dw(SQLEngine.Connection e0, ref string e1, SQLEngine.bj e2);

        public delegate void dy(SQLEngine.ih e);

        /// <summary>
        /// ed and ej share the same signature, but C# delegate types are distinct, so an ed
        /// instance cannot be assigned to an ej variable without wrapping it.
        /// </summary>
        public delegate void ed(object e0, int e1, string e2);

        public delegate int ei(SQLEngine.OsFile e0, int e1);

        public delegate void ej(object e0, int e1, string e2);

        public delegate byte[] eo(int e);

        public struct ex
        {
            public SQLEngine.cc bck;
            public bool bcl;
        }

        public struct fc
        {
            public SQLEngine.SelectStatement bdd;
            public SQLEngine.SelectStatement bde;
        }

        public delegate void em();

        public delegate int fk(SQLEngine.VirtualTable e);

        /// <summary>
        /// fm and ku share the same signature; ref lets the callee replace the caller's cm value.
        /// </summary>
        public delegate int fm(SQLEngine.VirtualTable e0, ref SQLEngine.cm e1);

        public delegate int fn(SQLEngine.VirtualTableCursor e);

        public delegate int[] fo(int e);

        public delegate SQLEngine.SqlValue fq(SQLEngine.SqlValue e);

        public delegate int fs(object e);

        /// <summary>
        /// fv, gz, fz, gu, ga, he, hc, gw and hb are the parameter types of the hk constructor, so
        /// they fix the shape of each hk slot.
        /// </summary>
        public delegate SQLEngine.hj fv(int e);

        public delegate void fw(object e);

        public delegate int fz();

        public delegate void ga(SQLEngine.hj e);

        public delegate int gn(SQLEngine.VirtualTableCursor e0, SQLEngine.FunctionContext e1, int e2);

        public delegate int go(SQLEngine.VirtualTable e);

        /// <summary>
        /// gp and gr share the same signature but remain separate types.
        /// </summary>
        public delegate int gp(SQLEngine.Connection e0, object e1, int e2, string e3, object e4, SQLEngine.VirtualTable e5, char e6);

        public delegate int gq(SQLEngine.VirtualTable e);

        public delegate int gr(SQLEngine.Connection e0, object e1, int e2, string e3, object e4, SQLEngine.VirtualTable e5, char e6);

        public delegate int gs(SQLEngine.VirtualTable e);

        public delegate int gt(SQLEngine.VirtualTableCursor e);

        public delegate void gu(SQLEngine.hj e);

        public delegate bool gw(SQLEngine.hj e);

        public delegate int gz();

        public delegate bool hb(SQLEngine.hj e);

        public delegate void hc(SQLEngine.hj e);

        public delegate int he(SQLEngine.hj e);

        /// <summary>
        /// hg, dr and kn share the same signature.
        /// </summary>
        public delegate int hg(SQLEngine.Vfs e0, string e1, long e2);

        public delegate int hq(SQLEngine.VirtualTableCursor e0, int e1, string e2, int e3, SQLEngine.SqlValue e4);

        public delegate int hr(SQLEngine.VirtualTable e0, int e1, string e2);

        public delegate int hs(SQLEngine.VirtualTableCursor e);

        public delegate int ht(SQLEngine.VirtualTable e0, string e1);

        public delegate int hu(SQLEngine.VirtualTable e0, SQLEngine.VirtualTableCursor e1);

        public delegate int hv(SQLEngine.VirtualTable e);

        public delegate int hw(SQLEngine.VirtualTableCursor e0, long e1);

        /// <summary>
        /// out means the callee must assign e4 before it returns normally, and the caller's earlier
        /// value is not passed in.
        /// </summary>
        public delegate int hx(SQLEngine.Vfs e0, string e1, SQLEngine.OsFile e2, int e3, out int e4);

        /// <summary>
        /// hy, hz, ia, ib, id, ix, iz and jb are the field types of ig, all built around hp and ih
        /// values.
        /// </summary>
        public delegate void hy(SQLEngine.hp e0, int e1);

        public delegate SQLEngine.hp hz(int e0, bool e1);

        public delegate SQLEngine.ih ia(SQLEngine.hp e0, uint e1, int e2);

        /// <summary>
        /// ref lets the callee replace or clear the caller's hp reference.
        /// </summary>
        public delegate void ib(ref SQLEngine.hp e);

        public delegate int ic(object e);

        public delegate int id(SQLEngine.hp e);

        public delegate int ip(SQLEngine.VirtualTable e);

        public delegate int iq(SQLEngine.VirtualTable e0, int e1, SQLEngine.SqlValue e2, long e3);

        /// <summary>
        /// out means the callee must set e3 before it returns normally.
        /// </summary>
        public delegate int ir(SQLEngine.Vfs e0, string e1, int e2, out int e3);

        public delegate void it(object e0, int e1, string e2, string e3, string e4, string e5);

        public delegate void iu(object e0, long e1, int e2);

        public delegate int iv(object e0, int e1);

        public delegate int iw(object e);

        public delegate void ix(SQLEngine.hp e0, SQLEngine.ih e1, uint e2, uint e3);

        public delegate void iy(object e);

        public delegate void iz(SQLEngine.hp e0, uint e1);

        public delegate void ja(object e0, string e1, long e2);

        public delegate void jb(SQLEngine.hp e0, SQLEngine.ih e1, bool e2);

        public delegate int jc(object e);

        public delegate int jd(SQLEngine.Vfs e0, int e1, byte[] e2);

        public delegate int jl(object e0, long e1, object e2, object e3);

        /// <summary>
        /// ref lets the callee both read and update the caller's int.
        /// </summary>
        public delegate int jm(SQLEngine.OsFile e0, ref int e1);

        public delegate int jn(SQLEngine.OsFile e);

        /// <summary>
        /// ref lets the callee replace or clear the caller's Codec reference.
        /// </summary>
        public delegate void jo(ref SQLEngine.Codec e);

        public delegate byte[] jp(SQLEngine.Codec e0, byte[] e1, uint e2, int e3);

        public delegate void jq(SQLEngine.Codec e0, int e1, short e2);

        public delegate void jr(object e0, SQLEngine.Connection e1, int e2, string e3);

        public delegate int js(SQLEngine.OsFile e0, byte[] e1, int e2, long e3);

        public delegate byte[] jt(byte[] e0, int e1);

        public delegate void ju(SQLEngine.ih e);

        public delegate int jv(int e);

        public delegate void jw(object e);

        public delegate int jx(SQLEngine.OsFile e);

        public delegate int jy(SQLEngine.fr e0, SQLEngine.kc e1);

        public delegate string kg(SQLEngine.SqlValue e);

        public delegate object kh(SQLEngine.ep e0, int e1);

        public delegate int ki(SQLEngine.ep e0, int e1);

        public delegate int kj(object e0, int e1, string e2, int e3, string e4);

        public delegate int kk(object e);

        public delegate bool kl(string e0, int e1, string e2, int e3);

        /// <summary>
        /// ref lets the callee write a double back through e1.
        /// </summary>
        public delegate int km(SQLEngine.Vfs e0, ref double e1);

        public delegate int kn(SQLEngine.Vfs e0, string e1, long e2);

        public delegate void ko(SQLEngine.OsFile e);

        public delegate int kp(SQLEngine.OsFile e0, int e1, int e2, int e3);

        public delegate int kq(SQLEngine.OsFile e0, int e1);

        /// <summary>
        /// out means the callee must assign e4, and the caller receives it as a plain object.
        /// </summary>
        public delegate int kr(SQLEngine.OsFile e0, int e1, int e2, int e3, out object e4);

        public delegate int ks(byte[] e);

        public delegate int kt(SQLEngine.Vfs e0, int e1);

        public delegate int ku(SQLEngine.VirtualTable e0, ref SQLEngine.cm e1);

        /// <summary>
        /// ref lets the callee replace the caller's VirtualTableCursor reference.
        /// </summary>
        public delegate int kv(ref SQLEngine.VirtualTableCursor e);

        /// <summary>
        /// Same signature as gn, but a separate delegate type.
        /// </summary>
        public delegate int kw(SQLEngine.VirtualTableCursor e0, SQLEngine.FunctionContext e1, int e2);
    }
}
