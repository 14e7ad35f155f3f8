namespace BribeRel.Net.PCL.BribeRelClient
{
    //
    // Summary:
    //     Indicates or specifies how the BribeRelCommand.CommandText
    //     property of a Command object is interpreted.
    public enum CommandType
    {
        //
        // Summary:
        //     The SQL text command to execute.
        Text = 1,
    }

}
