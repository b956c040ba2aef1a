/*
 * Checks the disposal rules of proxy wrappers around native objects. A save-as options proxy
 * allocates its native object on construction and frees it on the first Dispose. A second Dispose
 * must not free it again, and later access must throw. Two event-data proxies are subclassed so
 * that their release hook records each call's disposing flag, which lets the test count the calls.
 */
using System.Collections.Generic;
using Autodesk.Revit.Proxy.Exceptions;
using Autodesk.Revit.Proxy.UI;
using Autodesk.Revit.Proxy.UI.Events;
using Xunit;
using static Autodesk.Revit.InternalStaticConverters;

namespace Proxies.Tests
{
    public class SaveAsOptionsAndEventDataTests
    {
        /// <summary>
        /// Records the flag instead of freeing anything, so the test can see how often and how
        /// release ran.
        /// </summary>
        private class MacroUpdated : MacroUpdatedEventArgsProxy
        {
            internal readonly List<bool> m_releases = new List<bool>();

            internal override void ReleaseUnmanagedResources(bool disposing)
            {
                m_releases.Add(disposing);
            }
        }

        private class SelectionChanged : SelectionChangedEventArgsProxy
        {
            internal readonly List<bool> m_releases = new List<bool>();

            internal override void ReleaseUnmanagedResources(bool disposing)
            {
                m_releases.Add(disposing);
            }
        }

        [Fact]
        public unsafe void DefaultSaveAsOptionsAreOwnedAndDeletedOnce()
        {
            var proxy = new UISaveAsOptionsProxy();
            UISaveAsOptions* p = proxy.getNativeObjectAsUISaveAsOptions();
            // The default constructor must have allocated the native block the proxy hands out.
            Assert.True(isAllocated(p));

            proxy.Dispose();
            Assert.False(isAllocated(p));
            // The stand-in's delete throws on a block that is already freed.
            proxy.Dispose();
            // Once disposed, the getter throws rather than returning the freed pointer.
            var e = Assert.Throws<InvalidObjectExceptionProxy>(() => { proxy.getNativeObjectAsUISaveAsOptions(); });
            Assert.Equal("Cannot access disposed object of type UISaveAsOptions.", e.Message);
        }

        [Fact]
        public void DisposingEventDataRunsItsOwnRelease()
        {
            var macroUpdated = new MacroUpdated();
            var selectionChanged = new SelectionChanged();
            macroUpdated.Dispose();
            selectionChanged.Dispose();
            // Exactly one true entry means Dispose called release once, on the disposing path.
            Assert.Equal(new[] { true }, macroUpdated.m_releases);
            Assert.Equal(new[] { true }, selectionChanged.m_releases);
        }
    }
}
