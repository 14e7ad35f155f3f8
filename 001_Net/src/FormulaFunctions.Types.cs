/*
 * Declares the record types nested in FormulaFunctions, mostly plain field holders plus copy
 * helpers. Each copy helper decides, field by field, which references it duplicates and which it
 * shares with the original. Copies chain into each other: Pattern.Clone reaches the Choices,
 * Sequence and Symbol clones, Symbol.Clone recurses through Left and Right, and Statement.Clone
 * calls the Declaration, Pattern, Term and section copies. Two classes keep a cached integer in
 * step with an Argument's Value. Encoder2 restores saved fields from a private array indexed by
 * Level, and its Reset needs Output to be assigned first.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

internal partial class FormulaFunctions
{
    public partial struct DataBlock
    {
        /// <summary>
        /// Builds a new block with Flags copied by value and, when Data is set, a buffer of the
        /// same length filled by a byte copy; a null Data stays null in the copy.
        /// </summary>
        public DataBlock Duplicate()
        {
            DataBlock copy = new DataBlock();
            if (this.Data != null)
            {
                // The buffer returned by chs must hold at least Data.Length bytes, because
                // BlockCopy writes that many bytes into it starting at index 0 and throws if it is
                // shorter.
                copy.Data = chs(this.Data.Length);
                Buffer.BlockCopy(this.Data, 0, copy.Data, 0, this.Data.Length);
            }
            copy.Flags = this.Flags;
            return copy;
        }
    }

    /// <summary>
    /// Per-section record with five DataBlock segments, byte and ushort attributes, an optional
    /// Payload, and links to a Frame header and an extra Node.
    /// </summary>
    public class SectionInfo
    {
        public DataBlock[] Segments;
        public byte Kind;
        public byte Major;
        public byte Minor;
        public byte Revision;
        public byte Priority;
        public byte Category;
        public byte Status;
        public ushort Width;
        public ushort Height;
        public ushort Depth;
        public ushort Offset;
        public ushort Count;
        public ushort Limit;
        public Frame Header;
        public byte[] Payload;
        public Node Extra;
        public uint Stamp;

        public SectionInfo()
        {
            // Each section starts with five default segments whose Data is null until assigned, so
            // Duplicate always walks five entries for a new section.
            this.Segments = new DataBlock[5];
        }

        public SectionInfo Duplicate()
        {
            // MemberwiseClone copies every field at once. Header, Extra and the numeric attributes
            // therefore end up shared or copied by value, and only Segments and Payload are
            // replaced below.
            SectionInfo copy = (SectionInfo)base.MemberwiseClone();
            if (this.Segments != null)
            {
                // A new array is needed because the memberwise copy still points at this section's
                // array; duplicating each element also copies each segment's Data bytes.
                copy.Segments = new DataBlock[this.Segments.Length];
                for (int i = 0; i < this.Segments.Length; i++)
                {
                    // DataBlock is a struct, so the element read here is a copy, and Duplicate on
                    // it gives a block with its own byte copy.
                    copy.Segments[i] = this.Segments[i].Duplicate();
                }
            }
            if (this.Payload != null)
            {
                // As in DataBlock.Duplicate, the buffer from chs must be at least Payload.Length
                // bytes long for the BlockCopy that follows.
                copy.Payload = chs(this.Payload.Length);
                Buffer.BlockCopy(this.Payload, 0, copy.Payload, 0, this.Payload.Length);
            }
            return copy;
        }
    }

    public class Edge
    {
        TreeNode Node;
        uint Offset;
        byte Tag;
        Edge Parent;
    }

    public class TreeNode
    {
        public Document Document;
        public Frame Frame;
        public byte Depth;
        public bool IsLeaf;
        public bool IsDirty;
        public int Left;
        public int Right;
        public TreeNode Next;
        public TreeNode Previous;
    }

    public class Frame
    {
        public State2 Table;
        public Document Document;
        public State State;
        public SectionInfo Record;
        public bool IsOpen;
        public bool IsReady;
        public bool IsLocked;
        public bool IsValid;
        public byte Phase;
        public bool IsVisible;
        public bool IsEnabled;
        public byte Step;
        public bool IsDefault;
        public ushort Columns;
        public ushort Rows;
        public ushort Stride;
        public ushort Pitch;
        public uint Size;
        public uint Capacity;
        public int Total;
        public uint Checksum;
        public Walker Cursor;
        public FrameInfo Meta;
        public Gate Source;
        public ChannelEnd Sink;
        public byte[] Buffer;
    }

    /// <summary>
    /// Value record compared field by field through Matches; Bytes together with Index select the
    /// single byte that takes part in the comparison.
    /// </summary>
    public struct Signature
    {
        public int Index;
        public byte[] Bytes;
        public long Timestamp;
        public uint Hash;
        public uint Seed;
        public ushort Left;
        public ushort Top;
        public ushort Right;
        public ushort Bottom;

        /// <summary>
        /// Returns true only when both selected bytes, Timestamp, Hash, Seed and the four edge
        /// values all agree. An Index at or past the end of its own Bytes returns false before any
        /// read, so two signatures that are out of range never match, not even a signature compared
        /// with itself. Example: Bytes {7, 9} at Index 1 against Bytes {9} at Index 0 compares 9
        /// with 9 and moves on to the scalar checks.
        /// </summary>
        public bool Matches(Signature other)
        {
            if ((other.Index >= other.Bytes.Length) || (this.Index >= this.Bytes.Length))
            {
                return false;
            }
            // Only the one byte at each Index is compared; the other bytes and the two array
            // lengths may differ.
            if (other.Bytes[other.Index] != this.Bytes[this.Index])
            {
                return false;
            }
            if (((other.Timestamp != this.Timestamp) || (other.Hash != this.Hash)) || (other.Seed != this.Seed))
            {
                return false;
            }
            if ((other.Left != this.Left) || (other.Top != this.Top))
            {
                return false;
            }
            if ((other.Right != this.Right) || (other.Bottom != this.Bottom))
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Per-step state with Previous and Next links, fixed arrays of counters and section records,
    /// and progress values that Reset clears.
    /// </summary>
    public class State
    {
        public ushort[] Counters;
        public SectionInfo[] Records;
        public TreeNode Node;
        public Frame Frame;
        public State Previous;
        public State Next;
        public Rule Rule;
        public uint Flags;
        public long Position;
        public Signature Signature;
        public byte[] Scratch;
        public long Length;
        public int Attempts;
        public byte Mode;
        public byte Level;
        public bool Done;
        public int Version;
        public short Code;

        public State()
        {
            // Both arrays have 20 fixed entries. Records start out as 20 null references.
            this.Counters = new ushort[20];
            this.Records = new SectionInfo[20];
        }

        /// <summary>
        /// Clears the links, rule, flags, position, signature, scratch buffer and progress values.
        /// Counters, Records, Node and Frame are kept, so a reset state still holds the same arrays
        /// with their old contents.
        /// </summary>
        public void Reset()
        {
            this.Previous = null;
            this.Next = null;
            this.Rule = null;
            this.Flags = 0;
            this.Position = 0L;
            // A default Signature has null Bytes, and Matches reads Bytes.Length, so Bytes has to
            // be assigned before this signature is compared.
            this.Signature = new Signature();
            this.Mode = 0;
            this.Level = 0;
            this.Done = false;
            this.Version = 0;
            this.Scratch = null;
            this.Length = 0L;
            this.Attempts = 0;
            this.Code = 0;
        }

        public State Duplicate()
        {
            // Shallow copy. The duplicate shares Counters, Records, Scratch and the signature's
            // Bytes array with this state, so element changes through either are seen by both;
            // only value fields and the reference slots themselves are separate.
            return (State)base.MemberwiseClone();
        }
    }

    public class Context
    {
        public Frame Frame;
        public State2 Table;
        public uint Seed;
        public int[] Weights;
        public int Used;
        public int Limit;
        /// <summary>
        /// Each Context builds its own Queue with argument 100 at construction, so contexts never
        /// share a queue by default.
        /// </summary>
        public BitBuffer Queue = new BitBuffer(100);
    }

    public class CipherSettings
    {
        public string Name;
        public int Rank;
        public bool IsSigned;
        public byte[] Key;
        public int KeyLength;
        public byte[] Iv;
        public int IvLength;
        public ICryptoTransform Encryptor;
        public ICryptoTransform Decryptor;

        /// <summary>
        /// Key and Iv get new arrays of the same length when they are set. Name is a shared
        /// immutable string. Encryptor and Decryptor are the same transform objects, so the clone
        /// and the original work through one pair of transforms.
        /// </summary>
        public CipherSettings Clone()
        {
            CipherSettings item = new CipherSettings();
            item.IsSigned = this.IsSigned;
            item.Name = this.Name;
            item.Rank = this.Rank;
            if (this.Key != null)
            {
                item.Key = new byte[this.Key.Length];
                this.Key.CopyTo(item.Key, 0);
            }
            // KeyLength and IvLength are copied as stored and are not recomputed from the arrays.
            item.KeyLength = this.KeyLength;
            if (this.Iv != null)
            {
                item.Iv = new byte[this.Iv.Length];
                this.Iv.CopyTo(item.Iv, 0);
            }
            item.IvLength = this.IvLength;
            item.Encryptor = this.Encryptor;
            item.Decryptor = this.Decryptor;
            return item;
        }

        /// <summary>
        /// Writes the same fields as Clone into an existing target. When this Key or Iv is null the
        /// target keeps its previous array, but KeyLength and IvLength are overwritten in every
        /// case.
        /// </summary>
        public void CopyInto(CipherSettings target)
        {
            target.IsSigned = this.IsSigned;
            target.Name = this.Name;
            target.Rank = this.Rank;
            if (this.Key != null)
            {
                target.Key = new byte[this.Key.Length];
                this.Key.CopyTo(target.Key, 0);
            }
            target.KeyLength = this.KeyLength;
            if (this.Iv != null)
            {
                target.Iv = new byte[this.Iv.Length];
                this.Iv.CopyTo(target.Iv, 0);
            }
            target.IvLength = this.IvLength;
            target.Encryptor = this.Encryptor;
            target.Decryptor = this.Decryptor;
        }
    }

    public class Snapshot
    {
        public int Id;
        public byte[] Data;
        public TreeNode Node;
        public CipherSettings Primary;
        public CipherSettings Secondary;

        /// <summary>
        /// Data must be non-null, since its Length is read. The array from civ must have at least
        /// that many elements, or CopyTo throws. Node is shared, while Primary and Secondary are
        /// cloned through CipherSettings.Clone, which gives them their own Key and Iv arrays.
        /// </summary>
        public Snapshot Clone()
        {
            Snapshot item = new Snapshot();
            item.Id = this.Id;
            item.Data = civ(this.Data.Length);
            this.Data.CopyTo(item.Data, 0);
            item.Node = this.Node;
            if (this.Primary != null)
            {
                item.Primary = this.Primary.Clone();
            }
            if (this.Secondary != null)
            {
                item.Secondary = this.Secondary.Clone();
            }
            return item;
        }
    }

    public class Counters
    {
        public int Lo;
        public int Hi;
        public int Min;
        public int Max;
        public int Margin;
        public int Padding;
        public int Spacing;
        public int Offset;
        public int Extent;
    }

    /// <summary>
    /// Maps a character code to its lower-case form. A code that is already lower case comes back
    /// unchanged; anything else goes through char.ToLower, which uses the current culture. Example:
    /// 65 ('A') gives 97, 97 gives 97, and 49 ('1') has no lower-case form and comes back as 49.
    /// </summary>
    class CharMapper
    {
        public int this[int code]
        {
            get
            {
                // The cast keeps only the low 16 bits. For a wider code, the lower-case branch
                // returns the original wide value, while the other branch returns a 16-bit result.
                char c = (char)code;
                if (char.IsLower(c))
                {
                    return code;
                }
                return (int)char.ToLower(c);
            }
        }

        /// <summary>
        /// Same mapping for unsigned codes. A value above int.MaxValue that is already lower case
        /// in its low 16 bits comes back as a negative int through the unchecked cast.
        /// </summary>
        public int this[uint code]
        {
            get
            {
                char c = (char)code;
                if (char.IsLower(c))
                {
                    return (int)code;
                }
                return (int)char.ToLower(c);
            }
        }
    }

    public class Table2
    {
        public bool IsCompressed;
        public byte[] Map;
        public int Position;
        public int Length;

        public Table2()
        {
            // Map starts as 256 zero bytes.
            this.Map = new byte[0x100];
        }

        /// <summary>
        /// The memberwise copy carries Position, Length and IsCompressed. Map is then replaced by a
        /// new array of the current Map's length, so edits to one table's map do not reach the
        /// other; a null Map makes this throw.
        /// </summary>
        public Table2 Clone()
        {
            Table2 item = (Table2)base.MemberwiseClone();
            item.Map = new byte[this.Map.Length];
            Array.Copy(this.Map, item.Map, this.Map.Length);
            return item;
        }
    }

    struct Token
    {
        public char First;
        public char Second;
        public char Third;
        public bool Flag;
        public Token(char first, char second, char third, bool flag)
        {
            this.First = first;
            this.Second = second;
            this.Third = third;
            this.Flag = flag;
        }
    }

    /// <summary>
    /// Numeric cell whose Raw value is refreshed from the linked Argument whenever Link is
    /// assigned. Assigning Content directly skips that refresh.
    /// </summary>
    public class NumericCell
    {
        public Argument Content;
        public double Number;
        public long Raw;
        public long Offset;
        public int Width;
        public bool IsNull;

        public Argument Link
        {
            get
            {
                return this.Content;
            }
            set
            {
                this.Content = value;
                // A missing argument or a null Value gives Raw 0 instead of calling Convert.
                if ((this.Content == null) || (this.Content.Value == null))
                {
                    this.Raw = 0L;
                }
                else
                {
                    // Convert.ToInt64 parses strings with the current culture. For example, "42"
                    // gives 42, and a double 2.5 rounds to the even value 2. Text that is not an
                    // integer throws after Content is already replaced, so Raw keeps its old
                    // value.
                    this.Raw = Convert.ToInt64(this.Content.Value);
                }
            }
        }
    }

    /// <summary>
    /// Keeps a long and an Argument's Value in step in both directions: Target reads the number in,
    /// and Number writes it back out as text.
    /// </summary>
    public class LinkedValue
    {
        private long CachedNumber;
        private Argument Holder;

        public Argument Target
        {
            get
            {
                return this.Holder;
            }
            set
            {
                this.Holder = value;
                if ((this.Holder == null) || (this.Holder.Value == null))
                {
                    this.CachedNumber = 0L;
                }
                else
                {
                    // Same conversion as NumericCell.Link: a null holder or a null Value gives 0,
                    // and non-numeric text throws after Holder has been replaced.
                    this.CachedNumber = Convert.ToInt64(this.Holder.Value);
                }
            }
        }

        public long Number
        {
            get
            {
                return this.CachedNumber;
            }
            set
            {
                // Example: setting Number to -7 stores -7 and writes "-7" into the holder, so
                // assigning that holder to Target later reads -7 back. With no holder, only the
                // cached value changes.
                this.CachedNumber = value;
                if (this.Holder != null)
                {
                    this.Holder.Value = this.CachedNumber.ToString();
                }
            }
        }
    }

    /// <summary>
    /// Immutable-style pairing of a label and small settings with a UnaryOperation target; the
    /// constructor only stores its arguments.
    /// </summary>
    public struct Descriptor
    {
        public string Label;
        public sbyte Weight;
        public byte Kind;
        public byte Priority;
        public byte Mode;
        public UnaryOperation Target;
        public Descriptor(string label, sbyte weight, byte kind, byte priority, byte mode, UnaryOperation target)
        {
            this.Label = label;
            this.Weight = weight;
            this.Kind = kind;
            this.Priority = priority;
            this.Mode = mode;
            this.Target = target;
        }
    }

    /// <summary>
    /// Counterpart of Descriptor for binary entries, carrying a BinaryOperation and a
    /// BinaryFallback side by side.
    /// </summary>
    public struct Binding
    {
        public string Title;
        public sbyte Rank;
        public byte Level;
        public byte Flags;
        public BinaryOperation Primary;
        public BinaryFallback Secondary;
        public Binding(string title, sbyte rank, byte level, byte flags, BinaryOperation primary, BinaryFallback secondary)
        {
            this.Title = title;
            this.Rank = rank;
            this.Level = level;
            this.Flags = flags;
            this.Primary = primary;
            this.Secondary = secondary;
        }
    }

    public class Metrics
    {
        public long Total;
        public int Start;
        public int Length;
        public int Column;
        public int Row;
        public int Line;
        public int Page;
        public double Ratio;
        public byte Mode;
        public byte Style;
        public byte Alignment;
        public byte Decoration;

        /// <summary>
        /// Copies all twelve fields into an existing target, which must be non-null; nothing is
        /// allocated.
        /// </summary>
        public void CopyTo(Metrics target)
        {
            target.Total = this.Total;
            target.Start = this.Start;
            target.Length = this.Length;
            target.Column = this.Column;
            target.Row = this.Row;
            target.Line = this.Line;
            target.Page = this.Page;
            target.Ratio = this.Ratio;
            target.Mode = this.Mode;
            target.Style = this.Style;
            target.Alignment = this.Alignment;
            target.Decoration = this.Decoration;
        }
    }

    public class Link
    {
        public int Index;
        public Scope Target;
    }

    public class Bucket
    {
        /// <summary>
        /// Every new bucket starts with Mask 0x1f.
        /// </summary>
        public uint Mask = 0x1f;
        public uint Key;
        public Scope Root;
        public Link[] Entries;

        /// <summary>
        /// Shallow copy: Root and the Entries array are shared with the original.
        /// </summary>
        public Bucket Clone()
        {
            if (this == null)
            {
                return null;
            }
            return (Bucket)base.MemberwiseClone();
        }
    }

    public class Scope
    {
        public Scope Parent;
        public Scope Sibling;
        public object Value;
        public string Label;
        public int Depth;
    }

    public class Carrier
    {
        public CacheEntry Cache;
        public object Payload;
        public int Index;
    }

    public class Slot
    {
        public string Name;
        public TreeNode Node;
        public byte Mode;
        public byte Flags;
        public Walker Walker;
    }

    /// <summary>
    /// Cursor-like holder with four Bucket objects created per instance and an owning Statement.
    /// </summary>
    public class Walker
    {
        public int Position;
        public uint Length;
        public Bucket First = new Bucket();
        public Bucket Second = new Bucket();
        public Bucket Third = new Bucket();
        public Bucket Fourth = new Bucket();
        public Statement Owner;
        public byte Kind;
        public byte Style;
        public ushort Code;
        public int Level;

        /// <summary>
        /// Shallow copy: the clone shares the four Bucket objects and Owner with the original until
        /// one of them is reset.
        /// </summary>
        public Walker Clone()
        {
            if (this == null)
            {
                return null;
            }
            return (Walker)base.MemberwiseClone();
        }

        /// <summary>
        /// Sets Position to 0, clears Owner and assigns four fresh buckets instead of clearing the
        /// old ones, so a walker cloned earlier keeps the old buckets intact. Length, Kind, Style,
        /// Code and Level are left unchanged.
        /// </summary>
        public void Reset()
        {
            if (this != null)
            {
                this.Position = 0;
                this.First = new Bucket();
                this.Second = new Bucket();
                this.Third = new Bucket();
                this.Fourth = new Bucket();
                this.Owner = null;
            }
        }
    }

    public class Header
    {
        public int Width;
        public byte Flags;
        /// <summary>
        /// Three offsets allocated per header, all starting at zero.
        /// </summary>
        public int[] Offsets = new int[3];
        public bool IsActive;
        public int Base;
        public int Limit;
        public Chain Chain;
        public int Start;
        public int End;
    }

    public class Chain
    {
        public Chain Next;
    }

    public class Bank
    {
        /// <summary>
        /// 0x17 (23) instruction slots per bank, all null until filled.
        /// </summary>
        public Instruction[] Slots = new Instruction[0x17];
    }

    public class Document
    {
        /// <summary>
        /// 62 entry slots, all null at construction, unlike Nodes further down, which starts with
        /// two empty Slot objects.
        /// </summary>
        public Slot[] Entries = new Slot[0x3e];
        public Context2 Loader;
        public int Revision;
        public int Generation;
        public int Width;
        public int Height;
        public int Depth;
        public byte Format;
        public byte Quality;
        public byte Flags;
        public int Offset;
        public byte Phase;
        public byte Mode;
        public int Start;
        public int End;
        public Handle Reference;
        public long Timestamp;
        public uint Checksum;
        /// <summary>
        /// Every document constructs its own Mutex in its field initializer, so two documents never
        /// share this gate.
        /// </summary>
        public Mutex Gate = new Mutex();
        /// <summary>
        /// Eleven counters per document, starting at zero.
        /// </summary>
        public int[] Counts = new int[11];
        public Tuning Options = new Tuning();
        public int Slot;
        public object[] Cells;
        public Setup Schema;
        public int Anchor;
        public int Limit2;
        public int Window;
        public OutputFormatter Formatter;
        public object Tag;
        public NameResolver Resolver;
        public object Context;
        public object Metadata;
        public ValueBinder Binder;
        public object Owner;
        public CallbackHandler Handler;
        public object State;
        public OutputPrinter Printer;
        public Endpoint Primary;
        public Endpoint Secondary;
        public int Attempts;
        public int Retries;
        public Gate Sink;
        public object Argument;
        public Argument Content;
        public string Path;
        public string Title;
        public Measure2 Measure;
        public Header Preamble = new Header();
        public OutputEmitter Emitter;
        public object Pending;
        public int Depth2;
        public Bucket Catalog;
        public Bank Storage = new Bank();
        public Bucket Registry = new Bucket();
        public Carrier Holder = new Carrier();
        /// <summary>
        /// Two Slot objects exist from the start, each with a null Name, Node and Walker.
        /// </summary>
        public Slot[] Nodes = new Slot[]{new Slot(), new Slot()};
        public StatementList Sequence;
        public Probe[] Scanners;
        public int Index;
        public Probe Scanner;
        public int Total;
        public Label Label;
        public int Cursor;
        public int Marker;
        public byte Status;
        public long Size;
        public int Extent;

        public class Tuning
        {
            public int Minimum;
            public int Maximum;
            public byte Mode;
            public byte Flags;
        }

        public struct Measure2
        {
            public bool IsSet;
            public double Value;
        }
    }

    public class Instruction
    {
        public short Code;
        public byte Kind;
        public byte Flags;
        public object Value;
        public Instruction Next;
        public UnaryOperation Target;
        public BinaryOperation Alternate;
        public BinaryFallback Fallback;
        public string Name;
        public Instruction Parent;
        public Operand Operand;
        public Instruction()
        {
        }

        /// <summary>
        /// Sets all eleven fields from the arguments. The shorter constructors below leave Parent
        /// and Operand null.
        /// </summary>
        public Instruction(short code, byte kind, byte flags, object value, Instruction next, UnaryOperation target, BinaryOperation alternate, BinaryFallback fallback, string name, Instruction parent, Operand operand)
        {
            this.Code = code;
            this.Kind = kind;
            this.Flags = flags;
            this.Value = value;
            this.Next = next;
            this.Target = target;
            this.Alternate = alternate;
            this.Fallback = fallback;
            this.Name = name;
            this.Parent = parent;
            this.Operand = operand;
        }

        /// <summary>
        /// Unary form: the int value is boxed into Value, and Next, Alternate and Fallback are
        /// null.
        /// </summary>
        public Instruction(string name, byte kind, short code, int value, byte flags, UnaryOperation target)
        {
            this.Code = code;
            this.Kind = kind;
            this.Flags = flags;
            this.Value = value;
            this.Next = null;
            this.Target = target;
            this.Alternate = null;
            this.Fallback = null;
            this.Name = name;
        }

        /// <summary>
        /// Binary form: Target is null, and Alternate and Fallback carry the two operations.
        /// </summary>
        public Instruction(string name, byte kind, short code, int value, byte flags, BinaryOperation alternate, BinaryFallback fallback)
        {
            this.Code = code;
            this.Kind = kind;
            this.Flags = flags;
            this.Value = value;
            this.Next = null;
            this.Target = null;
            this.Alternate = alternate;
            this.Fallback = fallback;
            this.Name = name;
        }

        /// <summary>
        /// Like the unary form, but Value takes any object, and flags comes after target in the
        /// argument list, so calls to the two unary constructors are not interchangeable.
        /// </summary>
        public Instruction(string name, byte kind, short code, object value, UnaryOperation target, byte flags)
        {
            this.Code = code;
            this.Kind = kind;
            this.Flags = flags;
            this.Value = value;
            this.Next = null;
            this.Target = target;
            this.Alternate = null;
            this.Fallback = null;
            this.Name = name;
        }

        /// <summary>
        /// Copies all eleven fields into a new instruction. Value, Next, Parent and Operand are
        /// shared references, so the clone still belongs to the same chain and parent.
        /// </summary>
        public Instruction Clone()
        {
            return new Instruction()
            {
                Code = this.Code,
                Kind = this.Kind,
                Flags = this.Flags,
                Value = this.Value,
                Next = this.Next,
                Target = this.Target,
                Alternate = this.Alternate,
                Fallback = this.Fallback,
                Name = this.Name,
                Parent = this.Parent,
                Operand = this.Operand
            };
        }
    }

    public class Operand
    {
        public int Opcode;
        public OperandInfo Descriptor;
        public object Payload;
    }

    public class Label
    {
        public string Name;
        public long Offset;
        public Label Next;
    }

    public class Binder
    {
        public Layout Source;
        public string Key;
        public object Value;
        public BindingTarget Target;
    }

    public class Tag
    {
        public string Name;
        public Symbol Symbol;
        public string Prefix;
        public string Suffix;
        public string Text;
        public byte Flags;
        public byte Kind;
        public char Separator;
        public byte Level;

        /// <summary>
        /// After the memberwise copy, only Symbol is replaced, through Symbol.Clone, so how much of
        /// the symbol is copied depends on that symbol's own Flags.
        /// </summary>
        public Tag Clone()
        {
            Tag item = (Tag)base.MemberwiseClone();
            if (item.Symbol != null)
            {
                item.Symbol = this.Symbol.Clone();
            }
            return item;
        }
    }

    public class Handle
    {
        public string Name;
        public object Value;
        public byte Kind;
        public byte Flags;
        public HandleScope Scope;
        public HandleTarget Target;

        /// <summary>
        /// Shallow copy: Value, Scope and Target are shared with the original.
        /// </summary>
        public Handle Clone()
        {
            if (this == null)
            {
                return null;
            }
            return (Handle)base.MemberwiseClone();
        }
    }

    public class Probe
    {
        public Document Document;
        public Binder Binder;
        public BlockHeader Reader;
        public int Index;
        public byte Mode;
        public int Depth;
        public Probe Parent;
    }

    public class Statement
    {
        public string Name;
        public int Line;
        public int Column;
        public Tag[] Attributes;
        public Declaration Spec;
        public int Offset;
        public uint Hash;
        public Pattern Template;
        public ushort Code;
        public byte Kind;
        public byte Flags;
        public Term Expression;
        public string Label;
        public Symbol Symbol;
        public int Count;
        public Probe Scanner;
        public int Depth;
        public string[] Names;
        public Section Target;
        public Walker Cursor;
        public Statement Next;

        /// <summary>
        /// Spec, Template, Target and Expression are replaced by copies. Attributes, Names, Symbol,
        /// Scanner, Cursor and Next stay shared. Declaration.Clone and Term.Clone are themselves
        /// shallow, so the copied Spec and Expression still point at the same nested arrays and
        /// subterms.
        /// </summary>
        public Statement Clone()
        {
            if (this == null)
            {
                return null;
            }
            Statement item = (Statement)base.MemberwiseClone();
            // The tests read item's fields, which after MemberwiseClone hold the same references
            // as this, so the null checks and the clones line up.
            if (item.Spec != null)
            {
                item.Spec = this.Spec.Clone();
            }
            if (item.Template != null)
            {
                item.Template = this.Template.Clone();
            }
            if (item.Target != null)
            {
                item.Target = this.Target.DeepCopy();
            }
            if (item.Expression != null)
            {
                item.Expression = this.Expression.Clone();
            }
            return item;
        }
    }

    public class Term
    {
        public Statement Statement;
        public Term Left;
        public string Text;
        public Term Right;
        public Term Parent;
        public int Precedence;
        public byte Kind;
        public byte[] Prefix = new byte[2];
        public Section[] Targets = new Section[2];
        public Term.Argument[] Arguments;
        /// <summary>
        /// Shallow copy: Left, Right, Parent, Statement and the Prefix, Targets and Arguments
        /// arrays are all shared with the original term.
        /// </summary>
        public Term Clone()
        {
            if (this == null)
            {
                return null;
            }
            return (Term)base.MemberwiseClone();
        }
        public class Argument
        {
            public int Position;
            public string Name;
        }
    }

    public class Rule
    {
        public Document Document;
        public Handle[] References = new Handle[1];
        public byte Flags;
        public ushort Code;
        public byte[] Payload;

        /// <summary>
        /// Shallow copy: the clone shares Document, the References array and Payload.
        /// </summary>
        public Rule Clone()
        {
            return (Rule)base.MemberwiseClone();
        }
    }

    public class Group
    {
        public Rule Rule;
        public ushort First;
        public ushort Last;
        public long Offset;
        public Argument[] Values;
    }

    public class Declaration
    {
        public string Name;
        public int Arity;
        public int[] Lengths;
        public int[] Offsets;
        public Statement Body;
        public int Line;
        public byte Flags;
        public byte Kind;
        public byte Visibility;
        public string Label;
        public Declaration Parent;
        public Walker Walker;
        public byte[] Data;
        public string[] Tags;
        public Repeat[] Clauses;

        /// <summary>
        /// Shallow copy: Lengths, Offsets, Body, Data, Tags, Clauses and Walker are shared with the
        /// original.
        /// </summary>
        public Declaration Clone()
        {
            if (this == null)
            {
                return null;
            }
            return (Declaration)base.MemberwiseClone();
        }
    }

    public class Repeat
    {
        public Repeat.Sample Pattern;
        public byte Min;
        public byte Max;
        public struct Sample
        {
            public string Text;
            public byte[] Bytes;
            public double Weight;
        }
    }

    public class Literal
    {
        public string Text;
        public int Length;

        public Literal()
        {
            this.Text = null;
            this.Length = 0;
        }

        public Literal(string text, int length)
        {
            this.Text = text;
            this.Length = length;
        }

        /// <summary>
        /// Copies the literal and clamps Length to the text. Null or empty text gives 0, and a
        /// Length longer than Text is cut to Text.Length. Example: "abc" with Length 5 gives 3,
        /// with Length 2 keeps 2, and with null text gives 0.
        /// </summary>
        public Literal Clone()
        {
            if (this == null)
            {
                return null;
            }
            Literal item = (Literal)base.MemberwiseClone();
            if ((this.Text == null) || (this.Text.Length == 0))
            {
                item.Length = 0;
            }
            else if (this.Length > this.Text.Length)
            {
                item.Length = this.Text.Length;
            }
            return item;
        }
    }

    public class Assignment
    {
        public Statement Statement;
        public int Line;
        public int Column;
        public int Start;
        public int End;
        public Symbol Symbol;
    }

    public class Branch
    {
        public Symbol Symbol;
        public Instruction Instruction;
        public int Target;
        public int Fallthrough;
    }

    public class Block
    {
        public byte Kind;
        public byte Flags;
        public int Width;
        public Choices Switches;
        public int Count;
        public Assignment[] Assignments;
        public int Top;
        public int Bottom;
        public int Middle;
        public Branch[] Branches;
        public int Depth;
        public int Span;

        /// <summary>
        /// Only Switches is copied, through Choices.Clone; the Assignments and Branches arrays stay
        /// shared with the original block.
        /// </summary>
        public Block Clone()
        {
            if (this == null)
            {
                return null;
            }
            Block item = (Block)base.MemberwiseClone();
            if (item.Switches != null)
            {
                item.Switches = this.Switches.Clone();
            }
            return item;
        }
    }

    public class Symbol
    {
        public byte Kind;
        public char Glyph;
        public ushort Flags;
        public Annotation Note;
        public Symbol Left;
        public Symbol Right;
        public Bindings Binding;
        public Handle Reference;
        public int Rank;
        public short Width;
        public short Height;
        public short Depth;
        public byte Phase;
        public byte Mode;
        public Block Block;
        public Statement Statement;
        public int Offset;
        public Statement Parent;

        /// <summary>
        /// Copies with this symbol's own Flags as the mask, so the 0x2000 and 0x1000 bits stored on
        /// a symbol decide how much of it each clone carries.
        /// </summary>
        public Symbol Clone()
        {
            if (this == null)
            {
                return null;
            }
            return this.CloneMasked((int)this.Flags);
        }

        /// <summary>
        /// Overwrites this symbol from source. Reference, Block, Left, Right and the two binding
        /// members are cloned, while Note, Statement and Parent are shared. Left and Right go
        /// through Clone, so each child is cut down by its own Flags.
        /// </summary>
        public void CopyFrom(Symbol source)
        {
            this.Kind = source.Kind;
            this.Glyph = source.Glyph;
            this.Flags = source.Flags;
            this.Note = source.Note;
            this.Reference = (source.Reference == null) ? null : source.Reference.Clone();
            this.Rank = source.Rank;
            this.Width = source.Width;
            this.Block = (source.Block == null) ? null : source.Block.Clone();
            this.Height = source.Height;
            this.Depth = source.Depth;
            this.Phase = source.Phase;
            this.Statement = (source.Statement == null) ? null : source.Statement;
            this.Offset = source.Offset;
            this.Parent = source.Parent;
            this.Left = (source.Left == null) ? null : source.Left.Clone();
            this.Right = (source.Right == null) ? null : source.Right.Clone();
            // Binding is a struct field, so these assignments change this symbol's own copy in
            // place.
            this.Binding.Cases = (source.Binding.Cases == null) ? null : source.Binding.Cases.Clone();
            this.Binding.Template = (source.Binding.Template == null) ? null : source.Binding.Template.Clone();
        }

        /// <summary>
        /// Always copies Kind, Glyph, Flags and Note. With bit 0x2000 set it stops there. Otherwise
        /// it clones Left and Right and copies Binding and Reference, and with bit 0x1000 set it
        /// stops after that; with neither bit, the rest is copied too. Example: mask 0x3000 has
        /// 0x2000 set, so only the first four fields are copied.
        /// </summary>
        public Symbol CloneMasked(int mask)
        {
            Symbol item = new Symbol();
            item.Kind = this.Kind;
            item.Glyph = this.Glyph;
            item.Flags = this.Flags;
            item.Note = this.Note;
            if ((mask & 0x2000) != 0)
            {
                return item;
            }
            // Each child clones itself with its own Flags, so the recursion follows every Left and
            // Right link until null, and those links need to form a tree without cycles.
            if (this.Left != null)
            {
                item.Left = this.Left.Clone();
            }
            if (this.Right != null)
            {
                item.Right = this.Right.Clone();
            }
            // A struct copy only: the Choices and Pattern inside Binding stay shared, unlike
            // CopyFrom, which clones both.
            item.Binding = this.Binding;
            item.Reference = this.Reference;
            if ((mask & 0x1000) != 0)
            {
                return item;
            }
            item.Rank = this.Rank;
            item.Width = this.Width;
            item.Height = this.Height;
            item.Depth = this.Depth;
            item.Phase = this.Phase;
            item.Mode = this.Mode;
            item.Block = this.Block;
            item.Statement = this.Statement;
            item.Offset = this.Offset;
            item.Parent = this.Parent;
            return item;
        }
        public struct Annotation
        {
            public string Name;
            public int Index;
        }
        public struct Bindings
        {
            public Choices Cases;
            public Pattern Template;
        }
    }

    public class Alias
    {
        public Symbol Symbol;
        public string Name;
        public string Label;
        public byte Kind;
        public byte Flags;
        public ushort First;
        public ushort Last;
    }

    public class Choices
    {
        public int Width;
        public int Height;
        public int Depth;
        public Alias[] Items;

        /// <summary>
        /// Gives the copy its own Items array holding the same Alias objects, so adding or
        /// replacing entries is independent, but edits to a shared Alias are seen by both.
        /// </summary>
        public Choices Clone()
        {
            if (this == null)
            {
                return null;
            }
            Choices item = (Choices)base.MemberwiseClone();
            if (this.Items != null)
            {
                item.Items = new Alias[this.Items.Length];
                this.Items.CopyTo(item.Items, 0);
            }
            return item;
        }
    }

    public class Import
    {
        public Symbol Symbol;
        public string Name;
        public string Path;
    }

    public class Option
    {
        public string Name;
        public int Index;
    }

    public class Arguments
    {
        public Option[] Items;
        public int Count;
        public int Offset;

        /// <summary>
        /// Same array-level copy as Choices.Clone: a new Items array holding the same Option
        /// objects.
        /// </summary>
        public Arguments Clone()
        {
            if (this == null)
            {
                return null;
            }
            Arguments item = (Arguments)base.MemberwiseClone();
            if (this.Items != null)
            {
                item.Items = new Option[this.Items.Length];
                this.Items.CopyTo(item.Items, 0);
            }
            return item;
        }
    }

    public class Routine
    {
        public string Name;
        public string Namespace;
        public string Signature;
        public Statement Body;
        public Pattern Template;
        public byte Flags;
        public byte Kind;
        public byte Visibility;
        public byte Level;
        public int Offset;
        public Symbol Symbol;
        public Arguments Parameters;
        public ulong Token;
        public string Label;
        public Declaration Declaration;
    }

    public class Sequence
    {
        public short Width;
        public short Height;
        public Routine[] Routines;

        /// <summary>
        /// New Routines array over the same Routine objects; a routine's Body, Symbol and
        /// Parameters are not copied.
        /// </summary>
        public Sequence Clone()
        {
            if (this == null)
            {
                return null;
            }
            Sequence item = (Sequence)base.MemberwiseClone();
            if (this.Routines != null)
            {
                item.Routines = new Routine[this.Routines.Length];
                this.Routines.CopyTo(item.Routines, 0);
            }
            return item;
        }
    }

    public class Accumulator
    {
        public uint Low;
        public uint High;
        public double Weight;
        public Workspace Scratch = new Workspace();
        /// <summary>
        /// Clears the numbers and the three workspace references but keeps the same Workspace
        /// object, so anyone holding Scratch sees the cleared fields.
        /// </summary>
        public void Reset()
        {
            this.Low = 0;
            this.High = 0;
            this.Weight = 0.0;
            this.Scratch.Declaration = null;
            this.Scratch.Source = null;
            this.Scratch.Target = null;
        }
        public class Workspace
        {
            public Declaration Declaration;
            public SourceText Source;
            public Header2 Target;
        }
    }

    public class Span
    {
        public int Start;
        public int End;
    }

    public class Unit
    {
        public Accumulator Accumulator = new Accumulator();
        public int Width;
        public int Height;
        public int Depth;
        public int Left;
        public int Right;
        public int Top;
        public int Bottom;
        public byte Flags;
        public byte Kind;
        public byte Mode;
        public int Offset;
        public int Length;
        public Environment Scope = new Environment();
        public Header2 Target;
        /// <summary>
        /// Environment.Bucket is a separate nested type, not the outer Bucket class. Its Slots
        /// array starts null and Count starts at 0.
        /// </summary>
        public class Environment
        {
            public Bucket Lookup = new Bucket();
            public class Bucket
            {
                public int Count;
                public Span[] Slots;
            }
        }
    }

    public class Plan
    {
        public Encoder2 Encoder;
        public ushort Flags;
        public byte Kind;
        public byte Mode;
        public Sequence Sequence;
        public int Width;
        public int Height;
        public int Depth;
        public int Offset;
        public PlanTable Table;
        public double Scale;
        public double Ratio;
        /// <summary>
        /// Every plan starts with one Unit, which in turn creates its own Accumulator and
        /// Environment.
        /// </summary>
        public Unit[] Units = new Unit[]{ new Unit() };
    }

    public class Region
    {
        public Encoder2 Encoder;
        public Sequence Sequence;
        public Choices Alternatives;
        public int Start;
        public int End;
        public byte Style;
        public byte Kind;
        public byte Mode;
        public int Offset;
        public Block Block;
        public Region Next;
    }

    public class Pattern
    {
        public Choices Options;
        public byte Kind;
        public char Separator;
        public ushort Flags;
        public Sequence Sequence;
        public Symbol Symbol;
        public Choices Branches;
        public Symbol Anchor;
        public Choices Fallbacks;
        public Pattern Left;
        public Pattern Right;
        public Pattern Parent;
        public Symbol Opening;
        public Symbol Closing;
        public int Depth;
        public int Width;
        public int[] Offsets = new int[3];
        public Symbol Marker;
        public double Weight;

        /// <summary>
        /// Options, Sequence, the symbols, the choice lists and the Left and Right patterns are
        /// cloned. Parent, Marker and the Offsets array stay shared.
        /// </summary>
        public Pattern Clone()
        {
            if (this == null)
            {
                return null;
            }
            // Every field is first shared with the original; each non-null field that is cloned is
            // then replaced one by one, and a null stays null.
            Pattern item = (Pattern)base.MemberwiseClone();
            if (item.Options != null)
            {
                item.Options = this.Options.Clone();
            }
            if (item.Sequence != null)
            {
                item.Sequence = this.Sequence.Clone();
            }
            if (item.Symbol != null)
            {
                // Each symbol clone is cut down by that symbol's own Flags mask, so Symbol,
                // Anchor, Opening and Closing may carry different amounts of their originals.
                item.Symbol = this.Symbol.Clone();
            }
            if (item.Branches != null)
            {
                item.Branches = this.Branches.Clone();
            }
            if (item.Anchor != null)
            {
                item.Anchor = this.Anchor.Clone();
            }
            if (item.Fallbacks != null)
            {
                item.Fallbacks = this.Fallbacks.Clone();
            }
            // Left and Right recurse into Pattern.Clone, so a pattern tree is copied down every
            // Left and Right link, while each copy's Parent still points into the original tree.
            if (item.Left != null)
            {
                item.Left = this.Left.Clone();
            }
            if (item.Right != null)
            {
                item.Right = this.Right.Clone();
            }
            if (item.Opening != null)
            {
                item.Opening = this.Opening.Clone();
            }
            if (item.Closing != null)
            {
                item.Closing = this.Closing.Clone();
            }
            return item;
        }
    }

    public class Position2
    {
        public byte Kind;
        public char Separator;
        public int Start;
        public int Length;
        public int Depth;

        public Position2()
        {
            this.Kind = 0;
            this.Separator = '\0';
            this.Start = 0;
            this.Length = 0;
            this.Depth = 0;
        }

        /// <summary>
        /// Leaves Length and Depth at zero; the five-argument constructor sets them too.
        /// </summary>
        public Position2(byte kind, char separator, int start)
        {
            this.Kind = kind;
            this.Separator = separator;
            this.Start = start;
            this.Length = 0;
            this.Depth = 0;
        }

        public Position2(byte kind, char separator, int start, int length, int depth)
        {
            this.Kind = kind;
            this.Separator = separator;
            this.Start = start;
            this.Length = length;
            this.Depth = depth;
        }
    }

    public class Sink
    {
        public Sink Parent;
        public Statement Statement;
        public int Offset;
        public int Length;
    }

    public class Reader
    {
        public Section Target;
        public int Index;
        /// <summary>
        /// Two mask words per reader, both zero at construction.
        /// </summary>
        public uint[] Masks = new uint[2];
        public Chain2 Source;
        public Reader Next;
    }

    public class Index2
    {
        public int Start;
        public int End;
        public byte Flags;
        public int Width;
        public int Height;
        public int Depth;
    }

    public partial class Encoder2
    {
        public Document Document;
        public int Position;
        public string Name;
        public Setup Schema;
        public byte Flags;
        public byte Kind;
        public byte Mode;
        public byte Level;
        public byte Phase;
        public byte Style;
        public byte Alignment;
        public int[] Widths;
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
        public int Margin;
        public int Padding;
        public int Spacing;
        public int Indent;
        public int Extent;
        public byte Quality;
        public byte Format;
        public Index2[] Cells;
        public int Rows;
        public int Columns;
        public byte Tag;
        public byte Variant;
        public int Cursor;
        public int[] Buffer;
        public int Used;
        public int Capacity;
        public Sink Sink;
        public int Index;
        public Encoder2 Parent;
        public Statement Statement;
        public uint Hash;
        public uint Seed;
        public byte Code;
        public byte Shift;
        public byte Bias;
        public double Scale;
        public int Start;
        public int End;
        public string[] Names;
        public Setup Context;
        public int Line;
        public int Column;
        public int[] Offsets;
        public byte Status;
        public Literal Current;
        public Literal Previous;
        public StringBuilder Output;
        public Statement Target;
        public Section Section;
        public string Path;
        public Literal Pending;
        public byte Depth;
        public int Limit;
        public Statement[] Statements;
        public int Offset;
        public Statement Owner;
        public Reader Reader;
        public int Total;
        public int Count;

        /// <summary>
        /// Saved encoders indexed by Level, with ten slots. Level is a byte, so any Level of 10 or
        /// more makes PopState throw IndexOutOfRangeException. The array is private, so only
        /// Encoder2's own code can fill it.
        /// </summary>
        private Encoder2[] Stack = new Encoder2[10];

        /// <summary>
        /// Allocates Widths (8), Buffer (64) and ten Index2 cells, each constructed, plus empty
        /// Previous and Pending literals. Current and Output stay null until assigned.
        /// </summary>
        public Encoder2()
        {
            this.Widths = new int[8];
            this.Cells = new Index2[10];
            for (int i = 0; i < this.Cells.Length; i++)
            {
                this.Cells[i] = new Index2();
            }
            this.Buffer = new int[0x40];
            this.Previous = new Literal();
            this.Pending = new Literal();
        }

        /// <summary>
        /// Restores twenty fields from the encoder saved at Stack[Level], then clears that slot, so
        /// a second call at the same Level does nothing. Level itself, Document, layout values,
        /// Hash, Seed and the other fields keep their current values. Output, Names, Offsets and
        /// the literals are taken over by reference, not copied.
        /// </summary>
        public void PopState()
        {
            if (this.Stack[this.Level] != null)
            {
                this.Start = this.Stack[this.Level].Start;
                this.End = this.Stack[this.Level].End;
                this.Names = this.Stack[this.Level].Names;
                this.Line = this.Stack[this.Level].Line;
                this.Column = this.Stack[this.Level].Column;
                this.Offsets = this.Stack[this.Level].Offsets;
                this.Status = this.Stack[this.Level].Status;
                this.Current = this.Stack[this.Level].Current;
                this.Previous = this.Stack[this.Level].Previous;
                this.Output = this.Stack[this.Level].Output;
                this.Target = this.Stack[this.Level].Target;
                this.Section = this.Stack[this.Level].Section;
                this.Path = this.Stack[this.Level].Path;
                this.Pending = this.Stack[this.Level].Pending;
                this.Depth = this.Stack[this.Level].Depth;
                this.Limit = this.Stack[this.Level].Limit;
                this.Statements = this.Stack[this.Level].Statements;
                this.Offset = this.Stack[this.Level].Offset;
                this.Owner = this.Stack[this.Level].Owner;
                this.Reader = this.Stack[this.Level].Reader;
                // Clearing the slot leaves this encoder as the only holder, through the saved
                // entry, of the references restored above.
                this.Stack[this.Level] = null;
            }
        }

        /// <summary>
        /// Clears the same twenty fields that PopState restores. Stack, layout values and Level are
        /// left untouched.
        /// </summary>
        public void Reset()
        {
            this.Start = 0;
            this.End = 0;
            this.Names = null;
            this.Line = 0;
            this.Column = 0;
            this.Offsets = null;
            this.Status = 0;
            // Current, Previous and Pending get new empty literals rather than being emptied, so
            // literals handed out earlier keep their text.
            this.Current = new Literal();
            this.Previous = new Literal();
            // Setting Length to 0 empties the existing StringBuilder and keeps the same instance.
            // Output must already be assigned, because the constructor leaves it null and this
            // line then throws NullReferenceException.
            this.Output.Length = 0;
            this.Target = null;
            this.Section = null;
            this.Path = null;
            this.Pending = new Literal();
            this.Depth = 0;
            this.Limit = 0;
            this.Statements = null;
            this.Offset = 0;
            this.Owner = null;
            this.Reader = null;
        }
    }
}
