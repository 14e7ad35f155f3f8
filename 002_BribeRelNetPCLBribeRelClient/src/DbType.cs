/*
 * Type tags that callers attach to a BribeRelParameter through its DbType property.
 */
namespace BribeRel.Net.PCL.BribeRelClient
{
    public enum DbType
    {
        Unknown,
        Null,
        Text,
        Blob,
        Int32,
        Int64,
        Decimal,
        Double,
        DateTime
    }
}
