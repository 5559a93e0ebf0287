// Stand-in for the node-editor host: namespaces that the plug-in imports but from which it calls
// nothing; each holds one empty marker so that the import resolves.
namespace Grasshopper { internal static class NamespaceMarker { } }
namespace Grasshopper.Plugin { internal static class NamespaceMarker { } }
namespace Grasshopper.GUI.Gradient { internal static class NamespaceMarker { } }
