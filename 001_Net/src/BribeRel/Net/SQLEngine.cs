namespace BribeRel.Net
{
    using System;
   	using System.IO;
   	using System.Text;
   	using System.Security.Cryptography;
   	
internal sealed partial class SQLEngine
{

/*
** Built-in entries searched when a connection has no matching entry of its own.
*/
private static SQLEngine.FunctionTable ve;

/*
** Check one tree page and all pages below it. Returns the depth of the subtree plus one.
*/
private static int zb(
SQLEngine.et p,
int iPage,
string existingParentKey,
ref long prevParentRid,
ref long prevSibRid,
object curRow, object prevRow
)
{
  SQLEngine.gi pPage = new SQLEngine.gi();
  int rc;
  int iCell;
  int cntCell;
  int childCnt;
  int freeCnt;
  int cellCnt;
  int cellStart;
  int pgIdx;
  int maxLocal;
  byte[] cellData;
  SQLEngine.SharedBtree btr;
  System.Text.StringBuilder zStr = new System.Text.StringBuilder(100);
  byte[] prevCellData = null;
  long firstKey = 0;
  long prevKey = 0;

  zc(200, zStr, "Interpreting pgno={0}", new object[] { iPage });
  btr = p.bbt;
  maxLocal = (int)btr.aga;

  if (iPage == 0)
    return 0;

  if (zb(p, (uint)iPage, existingParentKey) != (uint)0)
    return 0;

  if ((rc = zb(btr, (uint)iPage, ref pPage,0)) != 0)
  {
    zb(p, zStr.ToString(),
            "Could not interpret pgno={0}: Code {1}",
            new object[] { iPage, rc });
    return 0;
  }
  // bij must be cleared before zc initialises the page.
  pPage.bij = 0;
  if ((rc = zc(pPage)) != 0)
  {
    zb(p, zStr.ToString(),
            "Could not init pgno={0}: Code {1}",
            new object[] { iPage, rc });
    // The page fetched at 56 is released on every exit after a successful fetch.
    chh(pPage);
    return 0;
  }
  cntCell = 0;
  /* Check each cell and any overflow pages associated with the cell. */
  for (iCell = 0; iCell < pPage.biu && p.bbx != 0; iCell++)
  {
    SQLEngine.bl cell = default(SQLEngine.bl);
    zc(200, zStr, "Interpreting pgno={0}, cell {1}", new object[] { iPage, iCell });
    int iKey = zb(pPage, iCell);
    uint szCellKeyPayload;

    cellData = pPage.biy;
    zb(pPage, iKey, ref cell);
    szCellKeyPayload = cell.agy;

    // With bil 0 the key size counts as payload. Otherwise keys must rise strictly from cell to
    // cell, and the first key seeds both firstKey and prevKey.
    if (pPage.bil == 0)
      szCellKeyPayload += (uint)cell.agx;
    else if (iCell == 0)
      firstKey = prevKey = cell.agx;
    else
    {
      if (cell.agx <= prevKey)
        zb(p, zStr.ToString(), "key={0} <= prev_sibling_row_id {1} on parent! BTreeError!", new object[] { cell.agx, prevKey });
      prevKey = cell.agx;
    }

    if (szCellKeyPayload > cell.ahb)
    {
      int nPage;
      uint cellLocalTEXT;
      // Each overflow page holds maxLocal-4 bytes after its 4-byte next pointer, so this rounds
      // up. With maxLocal 1024 and 2041 bytes past the local part, (2041+1019)/1020 = 3 pages.
      nPage = (int)((long)(szCellKeyPayload - cell.ahb) + maxLocal - 5) / (maxLocal - 4);
      cellLocalTEXT = cie(cellData, iKey, (int)cell.ahc);
      if (btr.afr)
      {
        zb(p, cellLocalTEXT, (byte)3 /* TYPE_OVERFLOW_BEGIN */,
            (uint)iPage, zStr.ToString());
      }
      zb(p, 0, (int)cellLocalTEXT, nPage, zStr.ToString());
    }
    if (pPage.bim == 0)
    {
      int child;
      child = (int)cgb(cellData, iKey);
      if (btr.afr)
      {
        zb(p, (uint)child, (byte)5 /* TYPE_BTREE */,
            (uint)iPage, zStr.ToString());
      }
      if (iCell == 0)
      {
        childCnt = zb(p, child, zStr.ToString(), ref firstKey, ref ua, (object)p, (object)null);
      }
      else
      {
        childCnt = zb(p, child, zStr.ToString(), ref firstKey, ref prevKey, (object)p, (object)p);
      }
      // Every child of one page must report the same depth. Any child after the first that differs
      // is reported.
      if (iCell > 0 && childCnt != cntCell)
        zb(p, zStr, g.oq(1630842452), new object[0]);
      cntCell = childCnt;
    }
  }
  if (pPage.bim == 0)
  {
    int child;
    // On pages with bim 0 the right-most child number sits at bio+8, after the cells.
    child = (int)cgb(pPage.biy, pPage.bio + 8);
    zc(200, zStr, "Interpreting pgno={0}, right-child", new object[] { iPage });
    if (btr.afr)
    {
      zb(p, (uint)child, (byte)5 /* TYPE_BTREE */,
          (uint)iPage, zStr.ToString());
    }
    if (pPage.biu == 0)
      zb(p, child, zStr.ToString(), ref ua, ref ua, (object)null, (object)null);
    else
    {
      zb(p, child, zStr.ToString(), ref ua, ref prevKey, (object)null, (object)p);
    }
  }

  /* Check the key order of a leaf page against the keys passed in from the parent */
  if (pPage.bim != 0 && pPage.bil != 0)
  {
    if (curRow != null)
    {
      if (prevRow == null)
      {
        if (prevKey > prevParentRid)
          zb(p, zStr, "[1st] prevRid <= prevParentRID failed due to {0} > {1} - skip this subtree", new object[] { prevKey, prevParentRid });
      }
      else
      {
        if (firstKey <= prevParentRid)
          zb(p, zStr, "[2nd] prevRiD <= prevParentRID failed due to {0} <= {1} - skip this subtree", new object[] { firstKey, prevParentRid });
        if (prevKey > prevSibRid)
          zb(p, zStr, "[3rd] prevRid <= prevParentRID failed due to {0} > {1} - skip this subtree", new object[] { prevKey, prevSibRid });
        // The last key of this leaf becomes the lower bound passed on to the next sibling subtree.
        prevParentRid = prevKey;
      }
    }
    else if (prevRow != null && firstKey <= prevSibRid)
    {
      zb(p, zStr, g.oq(1630842716), new object[] { firstKey, prevSibRid });
    }
  }

  cellData = pPage.biy;
  pgIdx = pPage.bio;

  // prevCellData counts how many times each byte of the page is claimed. Bytes before contentStart
  // (header and cell pointer array) start at 1 and the rest at 0. Each cell and freeblock then
  // adds 1 over its span, so a 0 left over is an unclaimed fragment byte and anything above 1 is
  // an overlap.
  prevCellData = cfy(btr.afz);
  int contentStart = cgc(cellData, pgIdx + 5);
  Array.Clear(prevCellData, contentStart, maxLocal - contentStart);

  for (int iAddr = contentStart - 1; iAddr >= 0; iAddr--)
  {
    prevCellData[iAddr] = 1;
  }

  cellCnt = zd(cellData, pgIdx + 3);

  // With bim 0 the cell pointer array starts 12 bytes after pgIdx, with bim 1 it starts 8 bytes
  // after. This assumes bim is only 0 or 1.
  cellStart = pgIdx + 12 - 4 * pPage.bim;
  for (iCell = 0; iCell < cellCnt; iCell++)
  {

    int iKey = zd(cellData, cellStart + iCell * 2);
    // The default 65536 is used when iKey is too near the page end to read a size. It makes the
    // bound check below fail, so the cell is reported instead of read.
    uint szPayload2 = 65536;
    if (iKey <= maxLocal - 4)
      szPayload2 = zb(pPage, cellData, iKey);
    // The sum is done in long so a large size cannot wrap past the end-of-page test.
    if ((int)(iKey + (long)szPayload2 - 1) >= maxLocal)
    {
      zb(p, String.Empty,
              "On tree page, cell {0} whosecell data is corrupt: Is iKey of {1} valid? Cell length is too high, it points past end of page (K)", new object[] { iCell, iPage});
    }
    else
    {
      for (int iAddr = (int)(iKey + (long)szPayload2 - 1); iAddr >= iKey; iAddr--)
        prevCellData[iAddr]++;
    }
  }

  iCell = zd(cellData, pgIdx + 1);
  // Freeblock chain: each block holds the next offset at +0 and its size at +2. Offset 0 ends the
  // chain.
  while (iCell > 0)
  {
    int size = zd(cellData, iCell + 2);
    for (int iAddr = iCell + size - 1; iAddr >= iCell; iAddr--)
      prevCellData[iAddr]++;
    iCell = zd(cellData, iCell);
  }

  freeCnt = 0;
  for (iCell = 0; iCell < maxLocal; iCell++)
  {
    if (prevCellData[iCell] == 0)
      freeCnt++;
    /* Abort the loop if multi ref */
    else if (prevCellData[iCell] > 1)
    {
      zb(p, string.Empty,
              "Multiuse of byte {0} as a single location was detected on page {1}",
              new object[] { iCell, iPage });
      // Only the first overlapping byte is reported. The scan stops there, so freeCnt covers only
      // the bytes before it.
      break;
    }
  }

  // Only the zero bytes counted before any break at 228 are compared with the fragment count in
  // header byte pgIdx+7.
  if (freeCnt != cellData[pgIdx + 7])
  {
    zb(p, String.Empty,
            "Defragmentation count mismatch ({0} != {1}) on page {2}",
            new object[] { freeCnt, cellData[pgIdx + 7], iPage });
  }
  zd(ref prevCellData);

  chh(pPage);

  // A page with no child pages returns 1, so the result is the subtree depth plus one.
  return cntCell + 1;
}

private static string zb(
 SQLEngine.Btree db,
 int[] aRoot, int nRoot,
 int other_cursors,
 ref int pnCell


)
{
  SQLEngine.et p = new SQLEngine.et();

  SQLEngine.SharedBtree btr = db.aeu;

  System.Text.StringBuilder zResult = new System.Text.StringBuilder(100);
  int cellCount;

  cellCount = zq(btr.afi);

  /* Set up parameters for the integrity check. */
  p.bbt = btr;
  p.bbu = btr.afi;
  p.bbv = cgr(p.bbt);
  p.bbx = other_cursors;
  p.bby = 0;
  pnCell = 0;
  if (p.bbv == 0)
  {
    return string.Empty;
  }

  // bbw is sized bbv+1 so page numbers 1..bbv index it directly. Slot 0 is never used.
  p.bbw = zb(p.bbw, (int)p.bbv+1);
  uint freelistbTrunk = cgy(btr);
  // The page from cgy is marked as referenced only when it lies within bbv.
  if (freelistbTrunk <= p.bbv)
  {
    p.bbw[(int)freelistbTrunk] = 1;
  }

  zb(p.bbz, (StringBuilder)null, 1000, 20000);

  // Walks the list whose first page number is stored at byte 32 of btr.afl's data and whose count
  // is at byte 36, both big-endian.
  zb(p, 1,
      (int)cgb(btr.afl.biy, 32),
      (int)cgb(btr.afl.biy, 32 + 4),
      "Pending-byte page");

  for (freelistbTrunk = 0; freelistbTrunk < nRoot && p.bbx != 0; freelistbTrunk++)
  {
    // A root of 0 means no tree and is skipped.
    if (aRoot[(int)freelistbTrunk] == 0)
      continue;

    if (btr.afr && aRoot[(int)freelistbTrunk] > 1)
    {
      zb(p, (uint)aRoot[(int)freelistbTrunk], (byte)1 /* TYPE_btree */,
           0, String.Empty);
    }
    zb(p, aRoot[(int)freelistbTrunk], "List of tables (Or Payload Keys) or indexes", ref ua, ref ua, (object)null, (object)null);
  }

  /* Check that every page is used exactly once */
  for (freelistbTrunk = 1; freelistbTrunk <= p.bbv && p.bbx != 0; freelistbTrunk++)
  {
    if (p.bbw[(int)freelistbTrunk] == 0)
    {
      // When afr is set, a page whose zc value equals its own number may stay unreferenced. Such a
      // page must not also be referenced (checked below).
      if (zc(btr, freelistbTrunk) != freelistbTrunk || !btr.afr)
      {
        zb(p, string.Empty,
          "Page {0} is never used",
           new object[] { freelistbTrunk });
      }
    }
    if (p.bbw[(int)freelistbTrunk] != 0 &&
         zc(btr, freelistbTrunk) == freelistbTrunk &&
         btr.afr
        )
    {
      zb(p, string.Empty,
"Page {0} is wrongly given two independent allocation table entries (Its mapped as already free space?)",
  new object[] { freelistbTrunk });
    }
  }

  // The page count read at 261 is read again here; a change during the check is reported.
  if (zc(!(cellCount == zq(btr.afi))))
  {
    zb(p, String.Empty,
            "Number of pages in roll back supplimental log shows a bit more than actually exists {0} vs {1} : Probably caused by concurrent writes and a 'dirty read', can be okay.",
            new object[] { cellCount, zq(btr.afi) });
  }
  p.bbw = null;
  pnCell = p.bby;
  if (p.bby == 0)
  {
    cqm(p.bbz);
  }
  return zb(p.bbz);
}

private static string cgi(
  SQLEngine.Btree db
)
{
    return cpj(db.aeu.afi);
}

private static string cgl(
 SQLEngine.Btree db
)
{
    return cpn(db.aeu.afi);
}

private static bool cgj(SQLEngine.Btree db)
{
    return ((db) != null && ((db).aev) == 2);
}

private static bool cgm(SQLEngine.Btree db)
{
    return db.aev != 0;
}

private static bool chu(SQLEngine.Btree db)
{
    return db.aez != 0;
}


/*
** Return the shared object of the database, creating it when level is not zero.
*/
private static SQLEngine.Schema zb(
  SQLEngine.Btree db,
  int level,
  SQLEngine.ea xDel)
{
    SQLEngine.SharedBtree em = db.aeu;
    // A Schema is created only when level is non-zero. xDel is stored only together with a newly
    // created Schema.
    if (em.agd == null && level != 0)
    {
        em.agd = new SQLEngine.Schema();
        em.age = xDel;
    }
    return em.agd;
}


private static int zi(SQLEngine.Btree db)
{
    return zb(db, (uint)1, (byte)1);
}

/*
** Set the header bytes 18 and 19 to wrflag if they differ.
*/
private static int zh(
 SQLEngine.Btree db, int wrflag
)
{
    SQLEngine.SharedBtree p = db.aeu;
    p.afu = (wrflag == 1);
    int rc = ze(db, 0);
    if (rc == 0)
    {
        byte[] aData = p.afl.biy;
        // The header is written only when byte 18 or 19 differs. coy must succeed before the bytes
        // change, and afu is cleared on every path.
        if (aData[18] != (byte)wrflag || aData[19] != (byte)wrflag)
        {
            rc = ze(db, 2);
            if (rc == 0)
            {
                rc = coy(p.afl.biz);
                if (rc == 0)
                {
                    aData[18] = (byte)wrflag;
                    aData[19] = (byte)wrflag;
                }
            }
        }
    }
    p.afu = false;
    return rc;
}



private static int chw(
 SQLEngine.SharedBtree em
){
    return (int)em.afz - 8;
}


private static int zg(
 SQLEngine.SharedBtree em
)
{
    // With afz 1024 this gives (1024-8)/6 = 169.
    return (int)(em.afz - 8) / 6;
}


private static uint cgy(
  SQLEngine.SharedBtree em
)
{
    return cin(em.afi);
}

private static uint zc(
  SQLEngine.SharedBtree em,
  uint i
)
{
    return cgv(em, i);
}

private static uint zb(
  uint eff_file_size,
  uint pgno
)
{
    // pgno must exceed eff_file_size, or the uint subtraction wraps. With eff 10 and pgno 12 this
    // gives 5.
    return 5 * (pgno - eff_file_size - 1);
}

private static bool cia(
  SQLEngine.SharedBtree em,
  uint i
){
    return zc(em, i) == i;
}

private static void chv(SQLEngine.Btree db)
{
}

/*
** Get a 16-bit integer from the page pointer p[]. Assumes byte order is BE. */
private static int zd(byte[] p, int i)
{
    // Bytes 0x01, 0x02 give 258.
    return (p[i] << 8 | p[i + 1]);
}

/*
** Write a 16-bit integer x to the page pointer p. Always BE.
*/
private static void zb(byte[] p, int i, uint x)
{
    // Only the low 16 bits of x are stored.
    p[i] = (byte)(x >> 8);
    p[i + 1] = (byte)x;
}


/*
** Write a 16-bit integer x to the page pointer p. Always BE.
*/
private static void zb(byte[] p, int i, int x)
{
    p[i] = (byte)(x >> 8);
    p[i + 1] = (byte)(x);
}

/* Invoke the callback of the connection for a missing entry */
private static void zb(
  SQLEngine.Connection db,
  int pos,
  string len
)
{
    if (db.aug != null)
    {
        string z = len;

        if (z == null)
            return;
        db.aug(db.aui, db, pos, z);
        zb(db, ref z);
    }
}

private static int zb(
  SQLEngine.Connection db, SQLEngine.db ctx
)
{
    SQLEngine.db mem;
    string str = ctx.aqk;
    // Encodings are tried in the order 3, 2, 1. The first entry with aqo set is copied into ctx
    // and aqp is cleared. The result is 0 on success and 1 when none is found.
    byte[] TypeCoerceEnc = { 3, 2, 1 };
    int TypeCoerceEncCnt;

    for (TypeCoerceEncCnt = 0; TypeCoerceEncCnt < 3; TypeCoerceEncCnt++)
    {
        mem = zb(db, TypeCoerceEnc[TypeCoerceEncCnt], str, (byte)0);
        if (mem.aqo != null)
        {
            ctx.aql = mem.aql;
            ctx.aqn = mem.aqn;
            ctx.aqm = mem.aqm;
            ctx.aqo = mem.aqo;
            ctx.aqp = null;

            return 0;
        }
    }
    return 1;
}


private static SQLEngine.db zb(
  SQLEngine.Connection db,
  byte enc,
  SQLEngine.db ctx,
  string str)
{
    SQLEngine.db pRet = ctx;
    if (pRet == null)
    {
        pRet = zb(db, enc, str, (byte)0);
    }
    // When no usable entry exists, the connection callback runs once and the lookup is repeated.
    // After that, other encodings are tried.
    if (pRet == null || pRet.aqo == null)
    {
        zb(db, (int)enc, str);
        pRet = zb(db, enc, str, (byte)0);
    }
    if (pRet != null && pRet.aqo == null && zb(db, pRet) != 0)
    {
        pRet = null;
    }
    return pRet;
}

private static int zb(
  SQLEngine.ParseContext db,
  SQLEngine.db ctx)
{
    if (ctx != null)
    {
        string zPtr = ctx.aqk;
        SQLEngine.Connection file = db.bsi;
        SQLEngine.db pNew = zb(file,
cfq(file),
          ctx,
          zPtr);
        if (pNew == null)
        {
            zc(db, g.oq(1630841292)
            , new object[] { zPtr

            });
            // The error count bsw grows by one for each name that cannot be resolved.
            db.bsw++;

            return 1;
        }
        if (!ReferenceEquals(pNew, ctx))
        {
            ctx.aql = pNew.aql;
            ctx.aqn = pNew.aqn;
            ctx.aqm = pNew.aqm;
            ctx.aqo = pNew.aqo;
            ctx.aqp = pNew.aqp;
        }
    }
    return 0;
}

/*
** Find the three entries with the given name, creating them when createFlag is set.
*/
private static SQLEngine.db[] zb(
 SQLEngine.Connection db,
  string z,
  int createFlag
)
{
    SQLEngine.db[] p;
    int nName = zh(z);

    p = zc<SQLEngine.db[]>(db.aux, z, nName, (SQLEngine.db[])null)
    ;


    // Three entries are made, with aql 1, 2 and 3. zb at 674 indexes them by enc-1, so enc must be
    // 1..3.
    if (p == null && createFlag != 0)
    {/* Create a new entry */
        p = new SQLEngine.db[3];
        if (p != null)
        {
            SQLEngine.db pOther = null;
            p[0] = new SQLEngine.db();
            p[0].aqk = z;
            p[0].aql = 1;

            p[1] = new SQLEngine.db();
            p[1].aqk = z;
            p[1].aql = 2;

            p[2] = new SQLEngine.db();
            p[2].aqk = z;
            p[2].aql = 3;

            SQLEngine.db[] pDel = zd<SQLEngine.db[]>(ref db.aux, p[0].aqk, nName, p

            );
            if (pDel != null)
            {
                pOther = pDel[0];
            }
            // If the insert handed back an existing entry, nothing is returned.
            if (pOther != null)
            {
                pOther = null;
                p = null;
            }
        }
    }
    return p;
}

private static SQLEngine.db zb(
  SQLEngine.Connection db,
  byte enc,
  string z,
  byte create)
{
    SQLEngine.db[] p;
    if (z != null)
    {
        p = zb(db, z, (int)create);
    }
    else
    {
        // With no name, only slot enc-1 is filled, with ati. enc must be at least 1.
        p = new SQLEngine.db[enc];
        p[enc - 1] = db.ati;
    }

    if (p != null)
    {
        enc--;
        return p[enc];
    }

    return null;
}

/*
** Rate how well the entry c matches the argument count pos and the text encoding txt_enc.
*/
private static int zb(
  SQLEngine.FunctionDefinition c,
  int pos,
  int txt_enc
)
{
    // Scoring: an exact argument count, or pos -1, gives 4, and any other count match gives 1. A
    // matching encoding adds 2, and the 2/3 pair adds 1. An exact count with an exact encoding
    // scores 6.
    int match = 0;
    if (c.bbf == -1 || c.bbf == pos
            || pos == -1 && (c.bbk != null || c.bbl != null)
            )
    {
        match = 1;
        if (c.bbf == pos || pos == -1)
        {
            match = 4;
        }

        if (txt_enc == c.bbg)
        {
            match += 2;
        }
        else if ((txt_enc == 2 && c.bbg == 3) ||
                 (txt_enc == 3 && c.bbg == 2))
        {
            match += 1;
        }
    }
    return match;
}

/*
** Search bucket h of the list for an entry named z of length nz.
*/
private static SQLEngine.FunctionDefinition zb(
  SQLEngine.FunctionTable list,
  int h,
  string z,
  int nz
)
{
    for (SQLEngine.FunctionDefinition s = list.bca[h]; s != null; s = s.bbo)
    {
        // Equal length plus a case-insensitive StartsWith amounts to case-insensitive equality.
        if (s.bbn.Length == nz && s.bbn.StartsWith(z, System.StringComparison.OrdinalIgnoreCase))
        {
            return s;
        }
    }
    return null;
}

/*
** Insert the entry into the list, chaining it behind an entry of the same name.
*/
private static void zb(
  SQLEngine.FunctionTable list,
  SQLEngine.FunctionDefinition schema
)
{
    SQLEngine.FunctionDefinition del;
    int nz = zh(schema.bbn);
    byte h = (byte)schema.bbn[0]
    ;
    // The bucket is (azb of the first character + name length) modulo the bucket count. Lookups at
    // 774 use the same formula, so both must change together.
    int pos = (ui.azb(h) + nz) % zg<SQLEngine.FunctionDefinition>(list.bca);
    del = zb(list, pos, schema.bbn, nz);
    if (del != null)
    {
        // An entry with a name already present is chained behind that entry through bbj rather
        // than given a new bucket slot.
        schema.bbj = del.bbj;
        del.bbj = schema;
        return;
    }
    schema.bbj = null;
    schema.bbo = list.bca[pos];
    list.bca[pos] = schema;
}

/*
** Find the best matching entry named z. When create is set, a new entry is
** added if no exact match exists. Return NULL if nothing usable was found.
*/
private static SQLEngine.FunctionDefinition zb(
  SQLEngine.Connection db,
  string z,
  int nz,
  int mask,
  byte txtenc,
  byte create
)
{
    SQLEngine.FunctionDefinition p;
    SQLEngine.FunctionDefinition found_schema = null;
    int match_rate = 0;
    int h = (ui.azb((int)(byte)z[0]) + nz) % zg<SQLEngine.FunctionDefinition>(db.auw.bca)
    ;
    p = zb(db.auw, h, z, nz);
    for (; p != null; p = p.bbj)
    {
        int len;
        len = zb(p, mask, txtenc);
        if (len > match_rate)
        {
            found_schema = p;
            match_rate = len;
        }
    }

    if (create == 0)
    {
        // The built-in table ve is searched when nothing matched, or when bit 0x10000000 of asw is
        // set. match_rate is reset, so any positive built-in score replaces the connection's pick.
        if (found_schema == null || (db.asw & 0x10000000) != 0)
        {
            SQLEngine.FunctionTable pBuiltin = ve;
            match_rate = 0;
            p = zb(pBuiltin, h, z, nz);
            for (; p != null; p = p.bbj)
            {
                int len;
                len = zb(p, mask, txtenc);
                if (len > match_rate)
                {
                    found_schema = p;
                    match_rate = len;
                }
            }
        }
    }

    if (create != 0)
    {
        // Below 6 the match is not exact, so a new entry with this count and encoding is added.
        if (match_rate < 6 || found_schema.bbf != mask)
        {
            if ((found_schema = new SQLEngine.FunctionDefinition()) != null)
            {
                found_schema.bbf = (short)mask;
                found_schema.bbg = txtenc;
                found_schema.bbn = z;

                zb(db.auw, found_schema);
            }
        }
    }

    if (found_schema != null)
    {
        // Without create, an entry with neither bbl nor bbk is not returned.
        if (found_schema.bbl != null || found_schema.bbk != null || (create != 0))
            return found_schema;
    }

    return null;
}


/*
** Get the shared object of r, or a new one if r is NULL, and initialise it on first use.
*/
private static SQLEngine.Schema zb(
  SQLEngine.Connection db,
  SQLEngine.Btree r)
{
    SQLEngine.Schema rptr;
    if (r != null)
    {
        rptr = zb(r, -1,
new SQLEngine.ea(zb));
    }
    else
    {
        rptr = new SQLEngine.Schema();
    }
    // byn 0 marks an uninitialised Schema. The four lists are cleared and byo is set to 0x01.
    if (rptr != null && rptr.byn == 0)
    {
        clg(rptr.byi);
        clg(rptr.byj);
        clg(rptr.byk);
        clg(rptr.byl);
        rptr.byo = 0x01;
    }
    return rptr;
}

/*
** Free the contents of the shared object.
*/
private static void zb(SQLEngine.Schema em)
{
    SQLEngine.fa pBtCursor;
    SQLEngine.fa pOther;
    SQLEngine.ey pWalker;
    SQLEngine.Schema pBt = em;
    pBtCursor = pBt.byi;
    pOther = pBt.byk;

    clg(pBt.byk);
    zc(pBt.byj);
    pWalker = zb(pOther);
    for (; pWalker != null; pWalker = zb(pWalker))
    {
        SQLEngine.Trigger pVar = (SQLEngine.Trigger)clh(pWalker);

        zb((SQLEngine.Connection)null, ref pVar);
    }
    zc(pOther);
    clg(pBt.byk);

    pWalker = pBtCursor.bcw;
    for (; pWalker != null; pWalker = pWalker.bcm)
    {
        SQLEngine.bo pSavepoint = (SQLEngine.bo)pWalker.bco;
        if (pSavepoint != null)
        {
            zb((SQLEngine.Connection)null, ref pSavepoint);
        }
    }
    zc(pBtCursor);

    zc(pBt.byl);
    pBt.bym = null;
    // Bit 0 of byp, when set, bumps byh once and is then cleared.
    if ((pBt.byp & 0x0001) != 0)
    {
        pBt.byh++;
        pBt.byp = (ushort)(pBt.byp & ~(1));
    }
    em.ctp()
    ;
}

private static void zc(string shortreason, object[] msg)
{
}

/*
*** Get the codec of the connection.
*/
private static void zb(
  SQLEngine.ij conn,
  ref SQLEngine.Codec em
){
    em = conn.bse;
}

/*
** Return 0 if page i is not the page reported by cin(conn), otherwise 1.
*/
private static int zb(
  SQLEngine.ij conn,
  uint i
){
    if (cin(conn) != i)
    {
        return 0;
    }
    else
    {
        return 1;
    }
}


private static SQLEngine.OsFile zb(
  SQLEngine.ij conn
){
    if (cog(conn.brf))
    {
        return conn.brf;
    }

    return null;
}

private static void zb(
  SQLEngine.ij conn,
  SQLEngine.jp f1,
  SQLEngine.jq f2,
  SQLEngine.jo f3,
  SQLEngine.Codec f4
){
    zc(conn, f1, f2, f3, f4);
}
/*
** Zero the first n bytes of the array and release it.
*/
private static void zb(
  ref byte[] p,
  int n
){
    // n must not exceed the array length, or Array.Clear throws.
    if (p != null)
    {
        if (n > 0)
        {
            Array.Clear(p, 0, n);
        }
        zb(ref p);
    }
}

/*
** Store the passphrase in the key settings. Return 1 if it is empty.
*/
private static int zb(SQLEngine.dh f, string passphrase, int phrase_len)
{
    // arx is cleared first, so an empty passphrase leaves no passphrase, while ary still takes
    // phrase_len.
    f.arx = null;
    f.ary = phrase_len;
    if (!String.IsNullOrEmpty(passphrase) && phrase_len > 0)
    {
        f.arx = passphrase;
        return 0;
    }
    else
        return 1;
}

/*
** Initialize a settings stream.
*/
private static int zb(
  ref SQLEngine.dh f
)
{
  f = new SQLEngine.dh();
  return 0;
}

/*
** Clear a settings stream.
*/
private static void cix(
  ref SQLEngine.dh f
){
  /* zero the memory. */
  SQLEngine.dh z = f;
  z.arx = null;
  if (z.asa != null)
    Array.Clear(z.asa, 0, z.asa.Length);
  if (z.asc != null)
    Array.Clear(z.asc, 0, z.asc.Length);
  f = new SQLEngine.dh();
}

/* Make a deep copy of orig into copy. */
private static int zb(
  SQLEngine.dh orig,
  SQLEngine.dh copy
){
  copy.asg(orig);
  return 0;
}

/*
** Return 0 if the settings stream f and t have the same contents.
** Return 1 if they are different.
*/
private static int zc(
  SQLEngine.dh f,
  SQLEngine.dh t
){
  // Only asb, ary and the passphrase text are compared; key and IV bytes are not.
  if (f.asb == t.asb &&
      f.ary == t.ary &&
      f.arx == t.arx
  ){
    return 0;
  }
  return 1;
}

/*
** Clear both key settings of the codec.
*/
private static void zb(ref SQLEngine.Codec e)
{
  SQLEngine.Codec n = e;
  cix(ref n.aso);
  cix(ref n.asp);
  e = new SQLEngine.Codec();
}

/*
* Derive the key from the passphrase, or take it as given in hex form, and create the AES transforms.
 */
private static int zb(SQLEngine.dh register)
{
    if (register.arx != null && register.ary > 0)
    {
        // Hex form: the length must be asb*2+3. The first two characters are dropped and cij gets
        // ary-3. With asb 32 that is 67 characters and regCount 64.
        if (register.ary == register.asb * 2 + 3 &&
                                register.arx.StartsWith(g.oq(1630841111),
System.StringComparison.OrdinalIgnoreCase))
        {
            int regCount = (int)register.ary - 3;
            string inputStr = register.arx.Substring(2);
            register.asa = cij((SQLEngine.Connection)null, inputStr, regCount);
        }
        else
        {
            // PBKDF2 uses asc as salt with 2010 iterations and yields a 32-byte key. asc must hold
            // at least 8 bytes or Rfc2898DeriveBytes throws.
            Rfc2898DeriveBytes regTransform = new Rfc2898DeriveBytes(register.arx, register.asc, 2010);
            register.asb = 32;
            register.asa = regTransform.GetBytes(register.asb);
        }
        // asc serves as both the PBKDF2 salt and the cipher IV.
        register.ase = uc.CreateEncryptor(register.asa, register.asc);
        register.asf = uc.CreateDecryptor(register.asa, register.asc);
        return 0;
    }
    return 1;
}

/*
** Encrypt (mode 1) or decrypt src_size bytes of msg into buffer. Without a key the data is copied.
*/
private static int zb(
  SQLEngine.dh f,
  uint pgno,
  int mode,
  int src_size,
  byte[] msg,
  byte[] buffer
){
  // With asb 0 there is no key and msg is copied whole, so buffer must be at least msg.Length
  // long.
  if(f.asb == 0){
    Array.Copy(msg, buffer, msg.Length);
    return 0;
  }else{
    MemoryStream memoryStream = new MemoryStream();
    CryptoStream cryptoStream;
    if(mode == 1){
      cryptoStream = new CryptoStream(memoryStream, f.ase, CryptoStreamMode.Write);
    }else{
      cryptoStream = new CryptoStream(memoryStream, f.asf, CryptoStreamMode.Write);
    }

    // Padding is None (see 1226), so src_size must be a multiple of the 16-byte block or
    // FlushFinalBlock throws.
    cryptoStream.Write(msg,0,src_size);
    cryptoStream.FlushFinalBlock();
    memoryStream.Position = 0L;
    memoryStream.Read( buffer, 0, (int)memoryStream.Length );
    cryptoStream.Close();
    memoryStream.Close();
  }
  return 0;
}

private static int zb(
  SQLEngine.Connection db,
  int nDb,
  string zKey,
  int nKey
){
  SQLEngine.DatabaseEntry pDb = db.asv[nDb];
  if(pDb.ber != null){
    SQLEngine.Codec pCodec = null;
    zb(pDb.ber.aeu.afi, ref pCodec);
    // nKey 0 selects aso and any other value asp. With 2, the chosen key is copied into aso.
    SQLEngine.dh key = nKey != 0 ? pCodec.asp : pCodec.aso;
    key.arz = true;
    if(nKey == 2){
      zb(nKey != 0 ? pCodec.aso : pCodec.asp, key);
    }
    return 0;
  }
  return 1;
}

/*
** Set the key of database nDb.
*/
private static int zb(
  SQLEngine.Connection db,      /* Database handle */
  int nDb,              /* Database number */
  string zKey,          /* Key data */
  int nKey,             /* Key length */
  int cKey
){
  SQLEngine.DatabaseEntry pDb = db.asv[nDb];
  if(pDb.ber != null){
    SQLEngine.Codec pCodec = null;
    zb(pDb.ber.aeu.afi, ref pCodec);
    SQLEngine.dh key = cKey != 0 ? pCodec.asp : pCodec.aso;
    zb(key, zKey, nKey);
    key.arz = true;
    if( cKey == 2 ){
      zb(cKey != 0 ? pCodec.aso : pCodec.asp, key);
    }
    return 0;
  }
  return 1;
}

/*
** Encrypt or decrypt one page. Pending key changes are applied first.
*/
private static byte[] zb(
  SQLEngine.Codec pCodecArg,
  byte[] data,
  uint pgno,
  int mode
){
  SQLEngine.Codec pCodec = pCodecArg;
  int pageSize = cgk(pCodec.asn);
  byte[] pData = data;
  // Key changes are marked by arz and applied lazily on the next page operation. When asp matches
  // aso, asp is copied from aso instead of being derived again.
  if(pCodec.aso.arz){
    zb(pCodec.aso);
    pCodec.aso.arz = false;
  }
  if(pCodec.asp.arz){
    if(zc(pCodec.asp, pCodec.aso) == 0){
      zb(pCodec.asp, pCodec.aso);
    }else{
      zb(pCodec.asp);
      pCodec.asp.arz = false;
    }
  }
  // The work buffer follows the current page size.
  if(pCodec.asm.Length != pageSize){
    pCodec.asm = cmv(pageSize);
  }
  // Mode 3 decrypts with aso in place and returns data. Modes 6 and 7 encrypt with asp or aso into
  // the shared asm buffer, which the next call overwrites.
  switch(mode){
    case 3:
      zb(pCodec.aso, pgno, 0, pageSize, pData, pCodec.asm);
      if(pgno == 1){
        // The encoded text must yield at least 16 bytes, or BlockCopy throws.
        Buffer.BlockCopy(Encoding.UTF8.GetBytes(g.oq(1630846703)),0, pCodec.asm,0, 16);
      }
      Buffer.BlockCopy(pCodec.asm, 0, pData, 0, pageSize);
      return pData;
    case 6:
      if(pgno == 1){
        Buffer.BlockCopy(pCodec.asp.asc, 0, pCodec.asm, 0, 16);
      }
      zb(pCodec.asp, pgno, 1, pageSize, pData, pCodec.asm);
      return pCodec.asm;
    case 7:
      if(pgno == 1){
        Buffer.BlockCopy(pCodec.aso.asc, 0, pCodec.asm, 0, 16);
      }
      zb(pCodec.aso, pgno, 1, pageSize, pData, pCodec.asm);
      return pCodec.asm;
    default:
      return pData;
  }
}

/*
** Attach a new codec with the given key to database nDb.
*/
private static int zc(SQLEngine.Connection db,
int nDb,
string zKey,
int nKey)

{
SQLEngine.DatabaseEntry pDb = db.asv[nDb];
if(zKey != null && pDb.ber != null){
    // uc's key size and padding are shared settings and must be set before any transform is
    // created.
    uc.KeySize = 256;
    uc.Padding = PaddingMode.None;
    SQLEngine.Codec codec = new SQLEngine.Codec();
    codec.asn = pDb.ber;
    int war = zb(ref codec.aso);
    if (war != 0) return war;
    war = zb(ref codec.asp);
    if (war != 0) return war;
    codec.asm = cmv(cgk(codec.asn));

/*
** Set the initialisation vector.
*/
    codec.aso.asd = 16;
    codec.aso.asc = new byte[codec.aso.asd];
    
    Buffer.BlockCopy(Encoding.UTF8.GetBytes(g.oq(1630846703)),0, codec.aso.asc,0, (int)16);

    zb( cgh(pDb.ber), new SQLEngine.jp( zb ),(SQLEngine.jq) null, new SQLEngine.jo(zc), codec );
    // aso is marked pending, given the key, then copied into asp, so both start with the same key.
    zb(db,nDb,g.oq(1630841118),0);
    zb(db,nDb,zKey,nKey,0);
    zb(codec.asp, codec.aso);
  }
  return 0;
}

private static void zc(ref SQLEngine.Codec e)
{
    if (e == null) return;
    zb(ref e);
}

/*
** Set the key of the main database and read the page size and settings from its header.
*/
public static int cih(
  SQLEngine.Connection db,
  string zKey,
  int nKey
){
  if( db != null && zKey != null){
    SQLEngine.DatabaseEntry pDb;
    zc(db, 0, zKey, nKey);
    pDb = db.asv[0];
    SQLEngine.SharedBtree btActual = pDb.ber.aeu;

    byte[] afZero = cmv((int)btActual.afz);
    zb(btActual.afi, afZero.Length,afZero);

    // Page 1 is decrypted only when ciz finds data. Otherwise the page size and flags are left as
    // they were.
    if(ciz(afZero) > 0){
      zb(btActual.afi, afZero,2U,3, ref afZero);
      byte oldNreserve = afZero[20];
      btActual.afz = ( (uint)afZero[16] << 8 | (uint)afZero[17] << 16 );
      // The page size must be a power of two from 512 to 65536. Any other value is stored as 0.
      if(btActual.afz < 512 || btActual.afz > 65536 || (btActual.afz-1 & btActual.afz) != 0){
        btActual.afz = 0;
      }
      btActual.afn = true;
      btActual.afr = (cgb(afZero, 52) != 0);
      btActual.afs = (cgb(afZero, 64) != 0);
      zb(btActual.afi, ref btActual.afz, (int)oldNreserve);
      // Usable size is page size minus the reserve from byte 20; 4096 with 12 reserved gives 4084.
      btActual.aga = (uint)(btActual.afz - oldNreserve);
    }

    return 0;
  }
  return 1;
}


/*
** Change the key of the main database and rewrite every page with it.
*/
private static int zc(
  SQLEngine.Connection db,
  string zKey,
  int nKey
){
  if(db != null && zKey != null){
    SQLEngine.DatabaseEntry pDb = db.asv[0];
    if(pDb.ber != null){
      SQLEngine.Codec pCodec = null;
      int war;
      uint nPage = 0;
      uint pPage;
      SQLEngine.ih pager = null;
      SQLEngine.ij conn = pDb.ber.aeu.afi;

      zb(pDb.ber.aeu.afi, ref pCodec);
      // With no codec yet, one is attached with an empty aso key, so existing pages are read
      // through the plain copy path at 1095.
      if(pCodec == null ){
        zc(db, 0, zKey, nKey);
        zb(pDb.ber.aeu.afi, ref pCodec);
        Buffer.BlockCopy(Encoding.UTF8.GetBytes(g.oq(1630846703)),0, pCodec.aso.asc,0, (int)16);
        pCodec.aso.asb = pCodec.aso.asd = pCodec.aso.ary = 0;
      }
      // The new key goes to asp (cKey 1) while aso still reads the old pages. asl is 1 for the
      // whole rewrite.
      zb(db, 0, zKey, nKey,1);
      pCodec.asl = 1;
      war = ze(pDb.ber,1);
      cqa(conn,out nPage);
      for(pPage=1; war == 0 && pPage <= nPage; pPage++){
        // The page for which zb reports 1 is skipped.
        if(zb(conn, pPage) == 0){
          war = zb(conn, pPage, ref pager);
          if(war == 0){
            war = coy(pager);
            if(war == 0){
              zo(pager);
            }
          }
        }
      }
      if(war == 0){
        db.atg = cgk(pDb.ber);
        war = zg(pDb.ber);
        if(pCodec != null){
          // After a full rewrite, aso takes asp's contents so reads use the new key. asl is reset
          // either way.
          zb(pCodec.aso, pCodec.asp);
        }
      }
      else{
        zh(pDb.ber);
      }
      pCodec.asl = 0;
      return war;
    }
    return 0;
  }
  return 1;
}

/*
** Return the key of database nDb, or NULL if none is set.
*/
private static void zb(
  SQLEngine.Connection db,
  int nDb,
  out string zKey,
  out int nKey
){
  SQLEngine.DatabaseEntry pDb = db.asv[nDb];
  if(pDb.ber != null){
    SQLEngine.Codec pCodec = null;
    zb(pDb.ber.aeu.afi, ref pCodec);
    if(pCodec != null){
      zKey = pCodec.aso.arx;
      nKey = pCodec.aso.ary;
      return;
    }
  }
  zKey = null;
  nKey = 0;
}



/* Return the MD5 hash of source as an uppercase hex string. */
private static void zb(string source, out string result)
 {
   // Empty or null input yields an empty string instead of a hash.
   if( string.IsNullOrEmpty ( source ) )
   {
     result = String.Empty;
     return;
   }
   System.Security.Cryptography.MD5 md5Hash = System.Security.Cryptography.MD5.Create();
  // Convert the input string to a byte array and compute the hash.
   byte[] data = System.Text.Encoding.ASCII.GetBytes(source);
   byte[] hash = md5Hash.ComputeHash(data);
   
    // Create a new Stringbuilder to collect the bytes
    // and create a string.
    System.Text.StringBuilder sBuilder = new System.Text.StringBuilder();

    // Loop through each byte of the hashed data 
    // and format each one as a hexadecimal string.
    for (int i = 0; i < hash.Length; i++)
    {
        sBuilder.Append(hash[i].ToString("X2").ToUpper());
    }

    // Return the hexadecimal string.
    result = sBuilder.ToString();
    data = null;
    hash = null;
    source = null;
    sBuilder = null;
 }
/* Return the SHA-1 hash of source as an uppercase hex string. */
private static void zc(string source, out string result)
 {
   System.Security.Cryptography.SHA1CryptoServiceProvider sha1Hash = new System.Security.Cryptography.SHA1CryptoServiceProvider();
  // Convert the input string to a byte array and compute the hash.
   byte[] data = System.Text.Encoding.ASCII.GetBytes(source);
   byte[] hash = sha1Hash.ComputeHash(data);
   
    // Create a new Stringbuilder to collect the bytes
    // and create a string.
    System.Text.StringBuilder sBuilder = new System.Text.StringBuilder();

    // Loop through each byte of the hashed data 
    // and format each one as a hexadecimal string.
    for (int i = 0; i < hash.Length; i++)
    {
        sBuilder.Append(hash[i].ToString("X2").ToUpper());
    }

    // Return the hexadecimal string.
    result = sBuilder.ToString();
    data = null;
    hash = null;
    source = null;
    sBuilder = null;
 }

/* Return the SHA-256 hash of source as an uppercase hex string. */
private static void zd(string source, out string result)
 {
   System.Security.Cryptography.SHA256CryptoServiceProvider shaHash = new System.Security.Cryptography.SHA256CryptoServiceProvider();
  // Convert the input string to a byte array and compute the hash.
   byte[] data = System.Text.Encoding.ASCII.GetBytes(source);
   byte[] hash = shaHash.ComputeHash(data);
   
    // Create a new Stringbuilder to collect the bytes
    // and create a string.
    System.Text.StringBuilder sBuilder = new System.Text.StringBuilder();

    // Loop through each byte of the hashed data 
    // and format each one as a hexadecimal string.
    for (int i = 0; i < hash.Length; i++)
    {
        sBuilder.Append(hash[i].ToString("X2").ToUpper());
    }

    // Return the hexadecimal string.
    result = sBuilder.ToString();
    data = null;
    hash = null;
    source = null;
    sBuilder = null;
 }

/* Return the SHA-384 hash of source as an uppercase hex string. */
private static void ze(string source, out string result)
 {
   System.Security.Cryptography.SHA384CryptoServiceProvider shaHash = new System.Security.Cryptography.SHA384CryptoServiceProvider();
  // Convert the input string to a byte array and compute the hash.
   byte[] data = System.Text.Encoding.ASCII.GetBytes(source);
   byte[] hash = shaHash.ComputeHash(data);
   
    // Create a new Stringbuilder to collect the bytes
    // and create a string.
    System.Text.StringBuilder sBuilder = new System.Text.StringBuilder();

    // Loop through each byte of the hashed data 
    // and format each one as a hexadecimal string.
    for (int i = 0; i < hash.Length; i++)
    {
        sBuilder.Append(hash[i].ToString("X2").ToUpper());
    }

    // Return the hexadecimal string.
    result = sBuilder.ToString();
    data = null;
    hash = null;
    source = null;
    sBuilder = null;
 }

/* Return the SHA-512 hash of source as an uppercase hex string. */
private static void zf(string source, out string result)
 {
   System.Security.Cryptography.SHA512CryptoServiceProvider shaHash = new System.Security.Cryptography.SHA512CryptoServiceProvider();
  // Convert the input string to a byte array and compute the hash.
   byte[] data = System.Text.Encoding.ASCII.GetBytes(source);
   byte[] hash = shaHash.ComputeHash(data);
   
    // Create a new Stringbuilder to collect the bytes
    // and create a string.
    System.Text.StringBuilder sBuilder = new System.Text.StringBuilder();

    // Loop through each byte of the hashed data 
    // and format each one as a hexadecimal string.
    for (int i = 0; i < hash.Length; i++)
    {
        sBuilder.Append(hash[i].ToString("X2").ToUpper());
    }

    // Return the hexadecimal string.
    result = sBuilder.ToString();
    data = null;
    hash = null;
    source = null;
    sBuilder = null;
 }

}
}
