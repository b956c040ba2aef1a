/*
 * Checks both ownership modes of the wrappers against the native core's bookkeeping. Borrowing
 * wrappers, built with false, must leave the object to the application and throw
 * InvalidObjectExceptionProxy once it is disposed. Owning wrappers, built with true, must dispose
 * and free it exactly once. blockCount, isAllocated and isDisposed read static state shared by
 * every test, so each test frees whatever it leaves allocated and resets the hospice and exit flag
 * it sets.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.Proxy.Exceptions;
using Autodesk.Revit.Proxy.UI;
using Autodesk.Revit.Proxy.UI.Selection;
using Xunit;
using static Autodesk.Revit.InternalStaticConverters;

namespace Proxies.Tests
{
    public class BorrowAndOwnTests
    {
        /// <summary>
        /// Job 1 for one wrapper type: two wrappers borrow one object; the first is disposed while
        /// the object lives, the second sees the application dispose and delete it.
        /// </summary>
        private static unsafe void AssertBorrows<T, TProxy>(Func<IntPtr, TProxy> borrow, Func<TProxy, bool> isValid, Func<TProxy, IntPtr> get, Action<IntPtr> realDispose)
            where T : unmanaged
            where TProxy : IDisposable
        {
            T* p = newNative<T>();
            TProxy first = borrow((IntPtr)p);
            // Two wrappers on one object give it two weak pointers, so the second can observe what
            // happens after the first is disposed.
            TProxy second = borrow((IntPtr)p);
            Assert.True(isValid(second));
            Assert.Equal((IntPtr)p, get(second));

            // Counted once both wrappers exist, so the later expectations measure only releases.
            int blocks = blockCount();
            first.Dispose();
            Assert.True(isAllocated(p));
            Assert.False(isDisposed(p));
            // Exactly one block goes, the first wrapper's weak pointer, since blockCount includes
            // weak pointers and the object itself stays allocated.
            Assert.Equal(blocks - 1, blockCount());

            // realDispose nulls every weak pointer still linked to the object, so the second
            // wrapper must report invalid and throw rather than return the freed address.
            realDispose((IntPtr)p);
            // The sized delete accepts sizeof(T) because newNative recorded that same size.
            delete(p, (ulong)sizeof(T));
            Assert.False(isValid(second));
            Assert.Throws<InvalidObjectExceptionProxy>(() => get(second));
            second.Dispose();
            // Three fewer than the count: the first weak pointer, the object, then the second weak
            // pointer.
            Assert.Equal(blocks - 3, blockCount());
        }

        [Fact]
        public unsafe void EachWeakReferenceProxyBorrowsUntilTheApplicationDeletesTheObject()
        {
            // Covers every borrowing wrapper type, each paired with its native type and the core's
            // dispose call for it.
            AssertBorrows<PlugInManagerUI, PlugInManagerUIProxy>(p => new PlugInManagerUIProxy((PlugInManagerUI*)p, false),
                x => x.IsValidObject, x => (IntPtr)x.getNativeObjectAsPlugInManagerUI(), p => APIPlugInManagerUI_realDispose((PlugInManagerUI*)p));
            AssertBorrows<MacroManagerUI, MacroManagerUIProxy>(p => new MacroManagerUIProxy((MacroManagerUI*)p, false),
                x => x.IsValidObject, x => (IntPtr)x.getNativeObjectAsMacroManagerUI(), p => APIMacroManagerUI_realDispose((MacroManagerUI*)p));
            AssertBorrows<UIView, UIViewProxy>(p => new UIViewProxy((UIView*)p, false),
                x => x.IsValidObject, x => (IntPtr)x.getNativeObjectAsUIView(), p => APIUIView_realDispose((UIView*)p));
            AssertBorrows<ModScope, SelectionProxy>(p => new SelectionProxy((ModScope*)p, false),
                x => x.IsValidObject, x => (IntPtr)x.getNativeObjectAsModScope(), p => APIModScope_realDispose((ModScope*)p));
            AssertBorrows<SelectionUIOptions, SelectionUIOptionsProxy>(p => new SelectionUIOptionsProxy((SelectionUIOptions*)p, false),
                x => x.IsValidObject, x => (IntPtr)x.getNativeObjectAsSelectionUIOptions(), p => APISelectionUIOptions_realDispose((SelectionUIOptions*)p));
            AssertBorrows<ThinLinesOptions, ThinLinesOptionsProxy>(p => new ThinLinesOptionsProxy((ThinLinesOptions*)p, false),
                x => x.IsValidObject, x => (IntPtr)x.getNativeObjectAsThinLinesOptions(), p => APIThinLinesOptions_realDispose((ThinLinesOptions*)p));
        }

        [Fact]
        public unsafe void OwningProxyDisposesAndFreesItsObjectOnce()
        {
            ThinLinesOptions* p = newNative<ThinLinesOptions>();
            // With true the wrapper owns the object, so the test never deletes it itself.
            var proxy = new ThinLinesOptionsProxy(p, true);
            Assert.True(proxy.IsValidObject);
            Assert.Equal((IntPtr)p, (IntPtr)proxy.getNativeObjectAsThinLinesOptions());

            int blocks = blockCount();
            proxy.Dispose();
            Assert.True(isDisposed(p));
            Assert.False(isAllocated(p));
            // Two blocks go, one of them the 24-byte object itself.
            Assert.Equal(blocks - 2, blockCount());

            // The stand-in's delete throws on a block that is already freed.
            proxy.Dispose();
            // After the second Dispose the wrapper must report invalid and refuse access rather
            // than return the freed pointer.
            Assert.False(proxy.IsValidObject);
            Assert.Throws<InvalidObjectExceptionProxy>(() => { proxy.getNativeObjectAsThinLinesOptions(); });
        }

        [Theory]
        [InlineData(true, false)]
        [InlineData(false, false)]
        [InlineData(false, true)]
        public unsafe void FinalizerPathHandsOnFreesOrLeavesTheOwnedObject(bool hospiceInstalled, bool exitingWithoutAtExit)
        {
            // Null means no hospice is installed.
            Queue<IntPtr> hospice = hospiceInstalled ? new Queue<IntPtr>() : null;
            ModScope* p = newNative<ModScope>();
            var proxy = new SelectionProxy(p, true);
            // Set after the wrapper is built, so only the release below runs under this hospice
            // and exit flag.
            gcHospiceSet(hospice);
            exitWithoutAtExitSet(exitingWithoutAtExit);
            try
            {
                // Passing false takes the finalizer path.
                proxy.ReleaseUnmanagedResources(false);
            }
            finally
            {
                // Reset even when the release throws, because this static state would otherwise
                // carry into the next test.
                gcHospiceSet(null);
                exitWithoutAtExitSet(false);
            }

            // The proxy no longer owns the object, so Dispose frees nothing more of it.
            proxy.Dispose();
            // Freed only when neither a hospice nor an exit is in play. With a hospice the pointer
            // is queued instead; during an exit without at-exit handlers the object is left
            // untouched.
            bool freed = !hospiceInstalled && !exitingWithoutAtExit;
            Assert.Equal(freed, !isAllocated(p));
            Assert.Equal(freed, isDisposed(p));
            if (hospiceInstalled)
            {
                // The hospice must hold exactly the object's address, once.
                Assert.Equal(new[] { (IntPtr)p }, hospice);
            }
            if (!freed)
            {
                // A queued or untouched object still needs the application's dispose and delete,
                // at ModScope's 112-byte size.
                APIModScope_realDispose(p);
                delete(p, 112uL);
            }
        }
    }
}
