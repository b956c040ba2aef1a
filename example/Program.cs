// Plays the API's caller and, through the stand-in in stubs/, the application's part for each job.
using System;
using System.Collections.Generic;
using Autodesk.Revit.Proxy.Exceptions;
using Autodesk.Revit.Proxy.UI;
using Autodesk.Revit.Proxy.UI.Events;
using Autodesk.Revit.Proxy.UI.Selection;
using static Autodesk.Revit.InternalStaticConverters;

/// <summary>
/// Runs each job against the native core in turn and prints what it sees.
/// </summary>
internal static unsafe class Program
{
    /// <summary>
    /// Turns an InvalidObjectExceptionProxy into text, so a job that expects access to fail can
    /// still print its line.
    /// </summary>
    private static string Access(Action access)
    {
        try
        {
            access();
            return "no exception";
        }
        catch (InvalidObjectExceptionProxy e)
        {
            return "InvalidObjectExceptionProxy: " + e.Message;
        }
    }

    private static void Main()
    {
        // Job 1: borrow objects that the application owns.
        UIView* view = newNative<UIView>();
        // The second argument false makes the wrapper borrow the view, so the application remains
        // responsible for it.
        var viewProxy = new UIViewProxy(view, false);
        Console.WriteLine($"1. UIViewProxy borrows: valid {viewProxy.IsValidObject}, same pointer {viewProxy.getNativeObjectAsUIView() == view}");
        int blocks = blockCount();
        viewProxy.Dispose();
        // A borrowing wrapper's Dispose should leave the view allocated and undisposed; the
        // printed block counts show what it released instead.
        Console.WriteLine($"1. UIViewProxy disposed: view still allocated {isAllocated(view)}, disposed {isDisposed(view)}, blocks {blocks} -> {blockCount()}");
        // The program, acting as the application, still owes the native dispose and the sized
        // delete; 24 matches UIView's declared size.
        APIUIView_realDispose(view);
        delete(view, 24uL);

        ModScope* scope = newNative<ModScope>();
        var selectionProxy = new SelectionProxy(scope, false);
        Console.WriteLine($"1. SelectionProxy borrows: valid {selectionProxy.IsValidObject}, same pointer {selectionProxy.getNativeObjectAsModScope() == scope}");
        APIModScope_realDispose(scope);
        delete(scope, 112uL);
        // realDispose nulled every weak pointer linked to the ModScope, so the wrapper now reports
        // invalid and access throws.
        Console.WriteLine($"1. application deleted the ModScope: valid {selectionProxy.IsValidObject}, access: {Access(() => selectionProxy.getNativeObjectAsModScope())}");
        // The wrapper is disposed only after its object is gone, which must still succeed.
        selectionProxy.Dispose();

        // Job 2: own an object.
        MacroManagerUI* macros = newNative<MacroManagerUI>();
        // With true the wrapper owns the object and must dispose and free it itself.
        var macrosProxy = new MacroManagerUIProxy(macros, true);
        macrosProxy.Dispose();
        Console.WriteLine($"2. MacroManagerUIProxy disposed: native dispose ran {isDisposed(macros)}, block still allocated {isAllocated(macros)}");
        // A second Dispose must not free the block again, because the sized delete throws on a
        // block it no longer has.
        macrosProxy.Dispose();
        Console.WriteLine($"2. disposed again: valid {macrosProxy.IsValidObject}, access: {Access(() => macrosProxy.getNativeObjectAsMacroManagerUI())}");

        // Job 3: release on the finalizer path.
        var hospice = new Queue<IntPtr>();
        // A hospice installed by the application makes the finalizer path queue the pointer
        // instead of freeing it.
        gcHospiceSet(hospice);
        PlugInManagerUI* plugIns = newNative<PlugInManagerUI>();
        // Passing false takes the finalizer path, not the Dispose path.
        new PlugInManagerUIProxy(plugIns, true).ReleaseUnmanagedResources(false);
        // The hospice is removed at once so the later jobs run without one.
        gcHospiceSet(null);
        Console.WriteLine($"3. with a hospice: queued there {hospice.Contains((IntPtr)plugIns)}, still allocated {isAllocated(plugIns)}");
        // The queued object is still the application's to dispose and delete, at its 16-byte size.
        APIPlugInManagerUI_realDispose(plugIns);
        delete(plugIns, 16uL);

        SelectionUIOptions* options = newNative<SelectionUIOptions>();
        new SelectionUIOptionsProxy(options, true).ReleaseUnmanagedResources(false);
        // With no hospice and no exit in progress, the object should be both disposed and freed.
        Console.WriteLine($"3. with none: disposed {isDisposed(options)}, still allocated {isAllocated(options)}");

        // The exit flag is set only around this one release.
        exitWithoutAtExitSet(true);
        ThinLinesOptions* thinLines = newNative<ThinLinesOptions>();
        new ThinLinesOptionsProxy(thinLines, true).ReleaseUnmanagedResources(false);
        exitWithoutAtExitSet(false);
        Console.WriteLine($"3. with none, exiting without at-exit handlers: still allocated {isAllocated(thinLines)}, disposed {isDisposed(thinLines)}");
        APIThinLinesOptions_realDispose(thinLines);
        delete(thinLines, 24uL);

        // Job 4: default save-as options.
        var saveAs = new UISaveAsOptionsProxy();
        // The default constructor allocates its own object; the pointer is kept to check the block
        // after Dispose.
        UISaveAsOptions* saveAsOptions = saveAs.getNativeObjectAsUISaveAsOptions();
        Console.WriteLine($"4. UISaveAsOptionsProxy created: allocated {isAllocated(saveAsOptions)}");
        saveAs.Dispose();
        // Disposing twice must neither free twice nor throw.
        saveAs.Dispose();
        Console.WriteLine($"4. disposed twice: allocated {isAllocated(saveAsOptions)}, access: {Access(() => saveAs.getNativeObjectAsUISaveAsOptions())}");

        // Job 5: event data.
        new MacroUpdatedEventArgsProxy().Dispose();
        new SelectionChangedEventArgsProxy().Dispose();
        Console.WriteLine("5. MacroUpdatedEventArgsProxy and SelectionChangedEventArgsProxy disposed");
    }
}
