// Stand-in for LibSassHost, written from the project's calls: the project only imports this namespace.
namespace LibSassHost;

internal static class LibSassHostNamespace { }
