using System;
using System.Collections;
using System.Data.Common;
using Pcl = BribeRel.Net.PCL.BribeRelClient;

namespace BribeRel.Net.BribeRelClient;

/// <summary>
/// A reader over the portable client's reader; SQL NULL reads as DBNull.
/// </summary>
public class BribeRelDataReader : DbDataReader
{
	private readonly Pcl.BribeRelDataReader reader;

	internal BribeRelDataReader(Pcl.BribeRelDataReader reader)
	{
		this.reader = reader;
	}

	public override int Depth => reader.Depth;

	public override int FieldCount => reader.FieldCount;

	public override bool HasRows => reader.HasRows;

	public override bool IsClosed => reader.IsClosed;

	public override int RecordsAffected => reader.RecordsAffected;

	/// <summary>
	/// Both indexers go through GetValue, so they give DBNull where the inner reader gives null.
	/// </summary>
	public override object this[int ordinal] => GetValue(ordinal);

	public override object this[string name] => GetValue(GetOrdinal(name));

	public override void Close()
	{
		reader.Close();
	}

	public override bool Read()
	{
		return reader.Read();
	}

	public override bool NextResult()
	{
		return reader.NextResult();
	}

	public override string GetName(int ordinal)
	{
		return reader.GetName(ordinal);
	}

	public override int GetOrdinal(string name)
	{
		return reader.GetOrdinal(name);
	}

	public override string GetDataTypeName(int ordinal)
	{
		return reader.GetDataTypeName(ordinal);
	}

	public override Type GetFieldType(int ordinal)
	{
		return reader.GetFieldType(ordinal);
	}

	public override object GetValue(int ordinal)
	{
		// This is the one place SQL NULL is mapped; IsDBNull and the typed getters ask the inner
		// reader directly.
		return reader.GetValue(ordinal) ?? DBNull.Value;
	}

	public override int GetValues(object[] values)
	{
		// Copies at most the smaller of the two sizes. With 3 slots and 5 columns it fills 3 and
		// returns 3.
		int count = Math.Min(values.Length, FieldCount);
		for (int i = 0; i < count; i++)
		{
			values[i] = GetValue(i);
		}
		return count;
	}

	public override bool IsDBNull(int ordinal)
	{
		return reader.IsDBNull(ordinal);
	}

	public override bool GetBoolean(int ordinal) => reader.GetBoolean(ordinal);

	public override byte GetByte(int ordinal) => reader.GetByte(ordinal);

	public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => reader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);

	public override char GetChar(int ordinal) => reader.GetChar(ordinal);

	/// <summary>
	/// Character chunks are not supported, though byte chunks are forwarded.
	/// </summary>
	public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => throw new NotSupportedException();

	public override DateTime GetDateTime(int ordinal) => reader.GetDateTime(ordinal);

	public override decimal GetDecimal(int ordinal) => reader.GetDecimal(ordinal);

	public override double GetDouble(int ordinal) => reader.GetDouble(ordinal);

	public override float GetFloat(int ordinal) => reader.GetFloat(ordinal);

	/// <summary>
	/// A GUID is read as text and parsed, so a column whose text is not a GUID throws
	/// FormatException.
	/// </summary>
	public override Guid GetGuid(int ordinal) => Guid.Parse(reader.GetString(ordinal));

	public override short GetInt16(int ordinal) => reader.GetInt16(ordinal);

	public override int GetInt32(int ordinal) => reader.GetInt32(ordinal);

	public override long GetInt64(int ordinal) => reader.GetInt64(ordinal);

	public override string GetString(int ordinal) => reader.GetString(ordinal);

	public override IEnumerator GetEnumerator()
	{
		// DbEnumerator moves through the rows by calling Read on this reader.
		return new DbEnumerator(this);
	}
}
