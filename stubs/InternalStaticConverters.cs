// Stand-in for the host application's native core, which is not rebuilt here: allocation, the
// sized delete, the objects' native dispose, weak pointers, the GC hospice and the exit flag,
// working on native memory and answering from its own state.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Autodesk.Revit
{
    internal static partial class InternalStaticConverters
    {
        /// <summary>
        /// Size of every allocated block, by address.
        /// </summary>
        private static readonly Dictionary<IntPtr, ulong> s_blocks = new Dictionary<IntPtr, ulong>();

        /// <summary>
        /// Objects whose native dispose ran; an address leaves it when it is allocated again.
        /// </summary>
        private static readonly HashSet<IntPtr> s_disposed = new HashSet<IntPtr>();

        /// <summary>
        /// The weak pointers linked to each live object.
        /// </summary>
        private static readonly Dictionary<IntPtr, List<IntPtr>> s_links = new Dictionary<IntPtr, List<IntPtr>>();

        private static Queue<IntPtr> s_hospice;

        private static bool s_exitWithoutAtExit;

        /// <summary>
        /// The application's way to make one of its objects: a zeroed block of the type's size.
        /// </summary>
        internal static unsafe T* newNative<T>() where T : unmanaged
        {
            T* p = (T*)NativeMemory.AllocZeroed((nuint)sizeof(T));
            s_blocks.Add((IntPtr)p, (ulong)sizeof(T));
            s_disposed.Remove((IntPtr)p);
            return p;
        }

        /// <summary>
        /// The sized delete; the block must be allocated, with that size.
        /// </summary>
        internal static unsafe void delete(void* p, ulong size)
        {
            if (!s_blocks.TryGetValue((IntPtr)p, out ulong allocated) || allocated != size)
            {
                throw new InvalidOperationException($"delete of 0x{(ulong)p:x} with size {size}: no such block.");
            }
            s_blocks.Remove((IntPtr)p);
            NativeMemory.Free(p);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool isAllocated(void* p)
        {
            return s_blocks.ContainsKey((IntPtr)p);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool isDisposed(void* p)
        {
            return s_disposed.Contains((IntPtr)p);
        }

        /// <summary>
        /// How many blocks are allocated, weak pointers included.
        /// </summary>
        internal static int blockCount()
        {
            return s_blocks.Count;
        }

        /// <summary>
        /// The native dispose: from here on every weak pointer to the object yields null.
        /// </summary>
        private static unsafe void realDispose(void* p)
        {
            s_disposed.Add((IntPtr)p);
            if (s_links.Remove((IntPtr)p, out List<IntPtr> links))
            {
                foreach (IntPtr weakPtr in links)
                {
                    ((NativeWeakPointer*)weakPtr)->m_link.m_target = null;
                }
            }
        }

        internal static unsafe void APIPlugInManagerUI_realDispose(PlugInManagerUI* p) => realDispose(p);

        internal static unsafe void APIMacroManagerUI_realDispose(MacroManagerUI* p) => realDispose(p);

        internal static unsafe void APIModScope_realDispose(ModScope* p) => realDispose(p);

        internal static unsafe void APISelectionUIOptions_realDispose(SelectionUIOptions* p) => realDispose(p);

        internal static unsafe void APIThinLinesOptions_realDispose(ThinLinesOptions* p) => realDispose(p);

        internal static unsafe void APIUIView_realDispose(UIView* p) => realDispose(p);

        /// <summary>
        /// Default save-as options.
        /// </summary>
        internal static unsafe UISaveAsOptions* APIUISaveAsOptions_UISaveAsOptions()
        {
            return newNative<UISaveAsOptions>();
        }

        internal static unsafe NativeWeakPointer* newNativeWeakPointer(void* target)
        {
            NativeWeakPointer* weakPtr = newNative<NativeWeakPointer>();
            weakPtr->m_link.m_target = target;
            if (!s_links.TryGetValue((IntPtr)target, out List<IntPtr> links))
            {
                s_links.Add((IntPtr)target, links = new List<IntPtr>());
            }
            links.Add((IntPtr)weakPtr);
            return weakPtr;
        }

        /// <summary>
        /// The link's target, or null once the target was disposed.
        /// </summary>
        internal static unsafe void* getProxyLinkTarget(ProxyLink* link)
        {
            return link->m_target;
        }

        /// <summary>
        /// Unlinks the weak pointer, and frees it when bit 1 of flags is set.
        /// </summary>
        internal static unsafe void deleteNativeWeakPointer(NativeWeakPointer* weakPtr, uint flags)
        {
            void* target = weakPtr->m_link.m_target;
            if (target != null && s_links.TryGetValue((IntPtr)target, out List<IntPtr> links))
            {
                links.Remove((IntPtr)weakPtr);
                if (links.Count == 0)
                {
                    s_links.Remove((IntPtr)target);
                }
            }
            weakPtr->m_link.m_target = null;
            if ((flags & 1u) != 0)
            {
                delete(weakPtr, (ulong)sizeof(NativeWeakPointer));
            }
        }

        /// <summary>
        /// The hospice that the application installed, else null.
        /// </summary>
        internal static Queue<IntPtr> gcHospiceGet()
        {
            return s_hospice;
        }

        /// <summary>
        /// Queues a pointer for the application to free later.
        /// </summary>
        internal static void gcHospiceAdd(Queue<IntPtr> hospice, IntPtr p)
        {
            hospice.Enqueue(p);
        }

        /// <summary>
        /// The application installs a hospice, or removes it with null.
        /// </summary>
        internal static void gcHospiceSet(Queue<IntPtr> hospice)
        {
            s_hospice = hospice;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool exitWithoutAtExitGet()
        {
            return s_exitWithoutAtExit;
        }

        /// <summary>
        /// Set by the application while the process exits without at-exit handlers.
        /// </summary>
        internal static void exitWithoutAtExitSet([MarshalAs(UnmanagedType.U1)] bool exiting)
        {
            s_exitWithoutAtExit = exiting;
        }
    }
}
