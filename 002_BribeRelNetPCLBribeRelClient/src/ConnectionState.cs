namespace BribeRel.Net.PCL.BribeRelClient
{
    // Summary:
    //     Describes the current state of the connection to a data source.
    public enum ConnectionState
    {
        // Summary:
        //     The connection is open.
        Open = 0,
        //
        // Summary:
        //     The connection is closed.
        Closed = 1,
        //
        // Summary:
        //     The connection is open, but the data source is not available.
        Broken = 2,
        //
        // Summary:
        //     The connection is opening.
        Connecting = 3,
        //
        // Summary:
        //     The connection is open and the data source is executing a command.
        Executing = 4,
        //
        // Summary:
        //     The connection is open and the data source is retrieving a result set.
        Fetching = 5
    }
}
