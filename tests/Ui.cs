/*
 * Test helpers that drive the program's Windows Forms windows from code. Modal runs a call that
 * blocks on modal windows while a 50 ms timer hands each new modal form, once, to an answer
 * callback. Boxes builds such a callback, and reflection reads private fields and calls a
 * non-public FileDialog handler. Start, Viewer, Readable, Raw and Menu locate the program's form,
 * its viewer and named controls. Tests run one at a time because Modal scans every open form of
 * the application.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using IEC61850;
using IEC61850_Standalone;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the program's windows as a user would: modal windows are answered by a timer while the
/// call that opened them waits.
/// </summary>
static class Ui
{
    /// <summary>
    /// Returns the message text, or else the title, of each modal form answered, in the order they
    /// were met; the timer ticks while the action's modal loop pumps messages.
    /// </summary>
    public static List<string> Modal(Action action, Action<Form> answer)
    {
        List<string> seen = new List<string>();
        // A form stays open across ticks until answered, so this set keeps it from being answered
        // twice.
        HashSet<Form> answered = new HashSet<Form>();
        Timer timer = new Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            // ToList takes a snapshot because the answer may close forms and change OpenForms
            // during the loop.
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!f.Modal || !answered.Add(f))
                    continue;
                seen.Add(MessageText(f) ?? f.Text);
                answer(f);
            }
        };
        timer.Start();
        // The timer is stopped even if the action throws, so it cannot answer windows of a later
        // test.
        try { action(); }
        finally { timer.Stop(); timer.Dispose(); }
        return seen;
    }

    /// <summary>Answers every message box with OK; other windows get the given answer.</summary>
    public static Action<Form> Boxes(Action<Form> other = null)
    {
        return f =>
        {
            // Only message boxes carry the field that MessageText reads, so a non-null text
            // identifies one.
            if (MessageText(f) != null)
                f.Close();
            else if (other != null)
                other(f);
        };
    }

    /// <summary>Types a full path into the viewer's file dialog and confirms it.</summary>
    public static void ChooseFile(iec61850viewer viewer, string dialogName, string path)
    {
        FileDialog dialog = Field<FileDialog>(viewer, dialogName);
        Field<ComboBox>(dialog, "fileNameComboBox").Text = path;
        // Calls the dialog's non-public button handler with a null sender, as a click on the open
        // or save button would.
        typeof(FileDialog).GetMethod("OnClickOpenSaveButton", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { null, EventArgs.Empty });
    }

    /// <summary>
    /// Returns null for forms that lack the field.
    /// </summary>
    public static string MessageText(Form f)
    {
        FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
        return text == null ? null : (string)text.GetValue(f);
    }

    public static T Field<T>(object o, string name)
    {
        // Walks up the base types until one declares the field; if none does, the type becomes
        // null and GetField throws.
        for (Type type = o.GetType(); ; type = type.BaseType)
        {
            FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if (field != null)
                return (T)field.GetValue(o);
        }
    }

    public static T Find<T>(Control parent, string name) where T : Control
    {
        // Searches all descendants and takes the first match; throws if there is none.
        return (T)parent.Controls.Find(name, true)[0];
    }

    public static string Copy(string dataFile, string extension = null)
    {
        // A random name avoids clashes between copies; the extension override presents the same
        // data under another type, e.g. Copy("a.icd", ".cid") gives a .cid file in the temp
        // folder.
        string target = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + (extension ?? Path.GetExtension(dataFile)));
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", dataFile), target);
        return target;
    }

    /// <summary>The program's window, started as Program.Main starts it, and shown.</summary>
    public static iec61850 Start(params string[] args)
    {
        iec61850 form = new iec61850(args);
        form.Show();
        // Processes pending messages so the shown form is ready before the test uses it.
        Application.DoEvents();
        return form;
    }

    public static iec61850viewer Viewer(iec61850 form)
    {
        return (iec61850viewer)form.Controls["iec61850viewer1"];
    }

    public static TextBox Readable(iec61850 form) { return Find<TextBox>(form, "textEditFormulaChiaro"); }

    public static TextBox Raw(iec61850 form) { return Find<TextBox>(form, "textEditFormula"); }

    public static MenuItem Menu(iec61850 form, string caption)
    {
        // Only the items of the first top-level menu are searched; First throws if no caption
        // matches.
        return form.Menu.MenuItems[0].MenuItems.Cast<MenuItem>().First(m => m.Text == caption);
    }
}
