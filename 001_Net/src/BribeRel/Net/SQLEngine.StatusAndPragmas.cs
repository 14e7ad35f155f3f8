/*
 * Keeps status counters per op, each a current value in ye.cch with a high-water mark in ye.cci,
 * and reads counters for one connection through GetDbStatus. It also turns text settings into
 * level, boolean and mode codes. The add and set helpers raise the mark whenever the current value
 * passes it. GetStatus then reports both values and can reset the mark.
 */
using System;

namespace BribeRel.Net
{
	internal sealed partial class SQLEngine
	{
		/*
		 * Returns the keyword code for the first i characters of z.
		 */
		private static int KeywordCode(string z, int i)
		{
			return cmr(z, 0, i);
		}

		private static void CheckStatusMutex()
		{
		}

		private static int GetStatusValue(int op)
		{
			CheckStatusMutex();
			return ye.cch[op];
		}

		private static void AddStatusValue(int op, int n)
		{
			CheckStatusMutex();
			// The mark only rises here, so a negative n lowers the current value but leaves the
			// recorded peak.
			ye.cch[op] += n;
			if (ye.cch[op] > ye.cci[op])
			{
				ye.cci[op] = ye.cch[op];
			}
		}

		private static void SetStatusValue(int op, int value)
		{
			CheckStatusMutex();
			ye.cch[op] = value;
			if (ye.cch[op] > ye.cci[op])
			{
				ye.cci[op] = ye.cch[op];
			}
		}

		private static int GetStatus(int op, ref int current, ref int highwater, int resetFlag)
		{
			CheckStatusMutex();
			// An op outside the array returns the result of cjo() and leaves current and highwater
			// unchanged. An op in range returns 0.
			if (op < 0 || op >= zg<int>(ye.cch))
				return cjo();
			current = ye.cch[op];
			highwater = ye.cci[op];
			// Resetting moves the mark down to the current value, not to zero, so the next peak is
			// measured from this point.
			if (resetFlag != 0)
			{
				ye.cci[op] = ye.cch[op];
			}
			return 0;
		}

		private static int GetDbStatus(SQLEngine.Connection db, int op, ref int current, ref int highwater, int resetFlag)
		{
			int rc = 0;
			zc(db.atn);
			
			switch (op)
			{
				case 0:
				{
					current = db.aun.bdi;
					highwater = db.aun.bdj;
					if (resetFlag != 0)
					{
						db.aun.bdj = db.aun.bdi;
					}
					break;
				}
				// Ops 4 to 6 index one array at op - 4, so op 4 reads slot 0 and op 6 reads slot
				// 2. They report only a highwater, and a reset clears it to zero.
				case 4:
				case 5:
				case 6:
				{
					current = 0;
					highwater = db.aun.bdk[op - 4];
					if (resetFlag != 0)
					{
						db.aun.bdk[op - 4] = 0;
					}
					break;
				}
				case 1:
				{
					int total = 0;
					// Entries whose ber is null are skipped, so current sums only the remaining
					// entries.
					for (int index=0; index < db.asu ; index++)
					{
						SQLEngine.Btree btree = db.asv[index].ber;
						if (btree != null)
						{
							SQLEngine.ij pager = cgh(btree);
							total += zr(pager);
						}
					}
					current = total;
					highwater = 0;
					
					break;
				}
				case 2:
				{
					int index;
					int bytes = 0;

					for (index=0; index < db.asu; index++)
					{
						SQLEngine.Schema schema = db.asv[index].beu;
						if (zb(schema != null))
						{
							SQLEngine.ey element;

							element = zb(schema.byk);
							for (; element != null; element = zb(element))
							{
								SQLEngine.Trigger trigger;
									
								trigger = (SQLEngine.Trigger)clh(element);

								zb(db, ref trigger);
							}

							element = zb(schema.byi);
							for(; element != null; element = zb(element))
							{
								SQLEngine.bo table;

								table = (SQLEngine.bo)clh(element);
								zb(db, ref table);
							}
						}
					}

					db.avg = 0;
					highwater = 0;
					current = bytes;
					break;
				}
				case 3:
				{
					SQLEngine.ep statement;
					int bytes=0;

					for(statement = db.ats; statement != null; statement = statement.azt)
					{
						zb(db, ref statement);
					}

					db.avg = 0;
					highwater = 0;
					current = bytes;
					break;
				}
				// Any op not listed returns 1 and leaves both outputs unchanged.
				default:
				{
					rc = 1;
					break;
				}
			}
			
			zd(db.atn);
			return rc;
		}


		/*
		 * Interprets a level given by name or by number.
		 * A name that is not known gives 1.
		 */
		private static byte GetSafetyLevel(string text)
		{
			string names = g.oq(1630858802);
			int[] offsets ={0, 1, 2, 4, 9, 12, 16};
			int[] lengths ={2, 2, 3, 5, 3, 4, 4};
			byte[] values ={1, 0, 0, 0, 1, 1, 2};
			int index;
			int length;
			
			if (zd(text[0]))
			{
				return (byte)zi(text);
			}
			
			length = zh(text);
			// Only entries with the same length as text are compared. For a three-character text,
			// entries 2 and 4 are tried at offsets 2 and 9, which give 0 and 1.
			for (index=0; index < zg(lengths); index++)
			{
				if (lengths[index] == length && zc(names.Substring(offsets[index]), text, length) == 0)
				{
					return values[index];
				}
			}
			return 1;
		}

		/*
		 * Interprets a boolean given by name or by number.
		 */
		private static byte GetBoolean(string text)
		{
			// Only the low bit is kept, so the table values 1,0,0,0,1,1,2 become 1,0,0,0,1,1,0,
			// and an unknown name still gives 1.
			return (byte)(GetSafetyLevel(text) & 1);
		}

		/*
		 * Maps a mode name to its code; any other value gives the default code.
		 */
		private static int ParseMode(string name)
		{
			if (name != null)
			{
				// Names are compared ordinally, ignoring case. A null name and any unmatched name
				// both give xd.
				if (name.Equals(g.oq(1630849462), StringComparison.OrdinalIgnoreCase))
				{
					return xf;
				}
				if (name.Equals(g.oq(1630849091), StringComparison.OrdinalIgnoreCase))
				{
					return xe;
				}
			}
			
			return xd;
		}

		
	}
}
