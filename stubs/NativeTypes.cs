// Stand-in for the host application's native core, which is not rebuilt here: its object types,
// as opaque blocks of the sizes that the proxies' sized deletes pass, and its weak pointers.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct PlugInManagerUI
{
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct MacroManagerUI
{
}

[StructLayout(LayoutKind.Sequential, Size = 112)]
internal struct ModScope
{
}

[StructLayout(LayoutKind.Sequential, Size = 32)]
internal struct SelectionUIOptions
{
}

[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct ThinLinesOptions
{
}

[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct UIView
{
}

[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct UISaveAsOptions
{
}

/// <summary>
/// A link that holds its target; the core clears it when the target is disposed.
/// </summary>
internal unsafe struct ProxyLink
{
    internal void* m_target;
}

/// <summary>
/// A weak pointer begins with its link, so a pointer to one is also a pointer to the link.
/// </summary>
internal struct NativeWeakPointer
{
    internal ProxyLink m_link;
}
