// Stand-ins for third-party namespaces that the app's files only import (a using line, no member used). A namespace reaches
// another assembly only with a type in it, so each holds one internal marker class.

namespace UIWidgets
{
    internal static class NamespaceMarker
    {
    }
}

namespace QFramework
{
    internal static class NamespaceMarker
    {
    }
}

namespace HybridWebSocket
{
    internal static class NamespaceMarker
    {
    }
}

namespace MobileConsoleForUnity
{
    internal static class NamespaceMarker
    {
    }
}

namespace mattatz
{
    internal static class NamespaceMarker
    {
    }
}

namespace LitJson
{
    internal static class NamespaceMarker
    {
    }
}

namespace Pathfinding
{
    internal static class NamespaceMarker
    {
    }
}

namespace Pathfinding.RVO
{
    internal static class NamespaceMarker
    {
    }
}
