using System;
using System.Linq;
using System.Reflection;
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
