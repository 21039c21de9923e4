using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using DockForms;
using HMark;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

internal static class Helpers
{
    private const BindingFlags Members = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    /// <summary>The stand-in service's store folder, handed on by tests/run.</summary>
    public static string Store => Environment.GetEnvironmentVariable("HMARK_STORE");

    public static object Call(MainForm form, string method, params object[] args) => typeof(MainForm).GetMethod(method, Members).Invoke(form, args);

    public static T Field<T>(MainForm form, string field) => (T)typeof(MainForm).GetField(field, Members).GetValue(form);

    /// <summary>A main window holding one label that was saved to file, opened as the window's start-up opens its label.</summary>
    public static MainForm WithLabel(string file)
    {
        MainForm form = new MainForm();
        LabelDoc label = new LabelDoc("Label1.HMark");
        label.Show(Field<DockPanel>(form, "dockPanel"), DockState.Document);
        label.UpdateFileName(file);
        return form;
    }

    /// <summary>
    /// Runs a method of the window on a pool thread, as its start-up does, and handles the window's
    /// messages until it ends. The window and the control that the method changes have their
    /// handles, as once shown, and Windows Forms' cross-thread check is on, as under a debugger, so
    /// a control changed from that thread fails.
    /// </summary>
    public static void CallOnPoolThread(MainForm form, Control changed, string method)
    {
        _ = form.Handle;
        _ = changed.Handle;
        Control.CheckForIllegalCrossThreadCalls = true;
        try
        {
            Task task = Task.Run(() => Call(form, method));
            while (!task.Wait(10)) Application.DoEvents();
        }
        finally
        {
            Control.CheckForIllegalCrossThreadCalls = false;
        }
    }

    /// <summary>Runs action and closes every modal dialog that it opens, from a Windows Forms timer.</summary>
    public static void CloseDialogsWhile(Action action)
    {
        using (Timer timer = new Timer { Interval = 300 })
        {
            timer.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList().ForEach(f => f.Close());
            timer.Start();
            action();
        }
    }
}
