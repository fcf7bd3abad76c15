// Stand-in for the Xbox 360 Microsoft.Xna.Framework.Storage and Microsoft.Xna.Framework.Net
// namespaces. The game only names them in using lines, so each just has to exist. A namespace
// reaches another assembly only through a type in it, hence one internal marker type each.

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// Keeps the namespace in the assembly; not used.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// Keeps the namespace in the assembly; not used.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
