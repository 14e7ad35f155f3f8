namespace BribeRel.Net.PCL.BribeRelClient
{
    //
    // Summary:
    //     Specifies the connection mode for the SQLite database object upon opening a
    //     database file. Do note that in certain circumstances the connection mode specified
    //     will be overridden by the file itself should it be either read-only or reside
    //     on a read-only medium such as a CD-ROM, DVD or Blu-ray disc.
    public enum DatabaseMode
    {
        //
        // Summary:
        //     Specifies the connection mode to be read-only.
        ReadOnly = 1,
        //
        // Summary:
        //     Specifies the connection mode to be read/write.
        ReadWrite = 2
    }
}
