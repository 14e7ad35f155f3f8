// Stand-in for the hidden-string accessors that the parts call as Module.xx<string>(id).
// It decodes nothing and holds no text: each accessor returns its id as decimal text,
// so Module.os<string>(803657955u) gives "803657955".
internal static class Module
{
    private static T Text<T>(uint id)
    {
        return (T)(object)id.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    // 001_Net
    internal static T ne<T>(uint id) { return Text<T>(id); }
    internal static T nf<T>(uint id) { return Text<T>(id); }
    internal static T ng<T>(uint id) { return Text<T>(id); }
    internal static T nh<T>(uint id) { return Text<T>(id); }
    internal static T ni<T>(uint id) { return Text<T>(id); }

    // 002_BribeRelNetPCLBribeRelClient
    internal static T mw<T>(uint id) { return Text<T>(id); }
    internal static T mx<T>(uint id) { return Text<T>(id); }
    internal static T my<T>(uint id) { return Text<T>(id); }
    internal static T mz<T>(uint id) { return Text<T>(id); }
    internal static T na<T>(uint id) { return Text<T>(id); }

    // 003_Server
    internal static T os<T>(uint id) { return Text<T>(id); }
    internal static T ot<T>(uint id) { return Text<T>(id); }
    internal static T ou<T>(uint id) { return Text<T>(id); }
    internal static T ov<T>(uint id) { return Text<T>(id); }
    internal static T ow<T>(uint id) { return Text<T>(id); }
}
