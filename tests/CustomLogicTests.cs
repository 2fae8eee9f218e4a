/*
 * Drives the Custom Logic window end to end through the Ui helpers. It starts the window on a
 * copied SCL file, opens files from the menu, builds, edits and removes formulas, saves, and
 * toggles the raw view. Modal dialogs and message boxes are answered by callbacks given to
 * Ui.Modal, which hands back the message box texts for the asserts. Most tests check three things
 * together: the readable lines, the raw text box, and the formulas stored in the file's Private
 * elements. Edits are checked on disk right after the editor closes, with no Save step in between.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using IEC61850;
using IEC61850_Standalone;
using Xunit;

/// <summary>The Custom Logic program's jobs, driven through its window and menu.</summary>
public class CustomLogicTests
{
    /// <summary>
    /// Reads the formulas as stored on disk: the text of every element named Private anywhere in
    /// the file, in document order. Matching is on local name, so the namespace does not matter.
    /// </summary>
    private static string[] SavedFormulas(string file)
    {
        return XElement.Load(file).Descendants().Where(e => e.Name.LocalName == "Private").Select(e => e.Value).ToArray();
    }

    [Fact]
    public void T1_StartOpensTheFileWithMenuAndToolStrip_HelpShowsUsage()
    {
        iec61850 form = Ui.Start(Ui.Copy("Formulas.cid"), "127.0.0.1");
        // The readable box shows each stored formula translated into operator form with its
        // output.
        Assert.Contains("( LI000 AND LNI001 ) -> (Temporary 1)", Ui.Readable(form).Lines);
        Assert.Contains("( lI002 AND_MASK 0000FFFF ) -> (Temporary 3)", Ui.Readable(form).Lines);
        Assert.Equal("127.0.0.1", Ui.Viewer(form).IpAddress);
        // The first menu of the window holds ten items; the host test expects the same count.
        Assert.Equal(10, form.Menu.MenuItems[0].MenuItems.Count);
        Assert.Single(form.Controls.OfType<ToolStrip>());
        form.Close();

        // Main is non-public and static, so it is fetched by reflection. Given "-h", it shows the
        // usage text in one message box, which Ui.Boxes collects while Ui.Modal waits for the call
        // to return.
        MethodInfo main = typeof(iec61850).Assembly.GetType("IEC61850_Standalone.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
        List<string> boxes = Ui.Modal(() => main.Invoke(null, new object[] { new[] { "-h" } }), Ui.Boxes());
        Assert.StartsWith("usage: \"IEC61850 Custom Logic.exe\" filename ipaddress", boxes.Single());
    }

    /// <summary>
    /// Clicks Open and, when the file dialog comes up, chooses the given path in the viewer's
    /// openFileDialog1. Gives back the texts of any message boxes shown along the way.
    /// </summary>
    private static List<string> OpenFromMenu(iec61850 form, string file)
    {
        return Ui.Modal(() => Ui.Menu(form, "Open").PerformClick(), Ui.Boxes(f => Ui.ChooseFile(Ui.Viewer(form), "openFileDialog1", file)));
    }

    [Fact]
    public void T2_OpenTagsExtRefsAndRefusesUnknownOrLockedFiles()
    {
        // Started with no file and no address, so the only content is what Open loads.
        iec61850 form = Ui.Start();
        string plain = Ui.Copy("Plain.cid");
        // Opening a plain file shows exactly one message box.
        Assert.Single(OpenFromMenu(form, plain));

        // Opening writes back to the file: each ExtRef's intAddr gains a suffix with a type and a
        // three-digit index after the first underscore. For example, the first becomes
        // "IED2LD0/GGIO1$Ind1$stVal_BOOLEAN_000".
        XElement[] extRefs = XElement.Load(plain).Descendants().Where(e => e.Name.LocalName == "ExtRef").ToArray();
        Assert.Equal(new[] { "_BOOLEAN_000", "_BOOLEAN_001", "_INT32_002", "_Dbpos_004", "_Quality_005" },
            extRefs.Select(e => ((string)e.Attribute("intAddr")).Substring(((string)e.Attribute("intAddr")).IndexOf('_'))));
        // Every ExtRef also gets GOOSE as its service type and GCB1 as its source control block.
        Assert.All(extRefs, e => Assert.Equal("GOOSE", (string)e.Attribute("serviceType")));
        Assert.All(extRefs, e => Assert.Equal("GCB1", (string)e.Attribute("srcCBName")));
        Assert.Equal("IED2LD0/GGIO1$Ind1$stVal_BOOLEAN_000", (string)extRefs[0].Attribute("intAddr"));

        // The formulas stand under each of two Inputs: listed once, saved once under each.
        string twice = Ui.Copy("Formulas.cid");
        XElement scl = XElement.Load(twice);
        XElement inputs = scl.Descendants().First(e => e.Name.LocalName == "Inputs");
        // Adds a second Inputs to the last element under the first Inputs' grandparent, holding
        // copies of the same Private formulas.
        inputs.Parent.Parent.Elements().Last().Add(new XElement(inputs.Name, inputs.Elements().Where(e => e.Name.LocalName == "Private")));
        scl.Save(twice);
        OpenFromMenu(form, twice);
        Assert.Single(Ui.Readable(form).Lines, "( LI000 AND LNI001 ) -> (Temporary 1)");
        // 2 formulas under each of 2 Inputs gives 4 Private elements.
        Assert.Equal(4, SavedFormulas(twice).Length);

        OpenFromMenu(form, Ui.Copy("Formulas.cid"));
        // Snapshot of the readable text; the failed opens below must leave it unchanged.
        string shown = Ui.Readable(form).Text;
        Assert.Contains("( LI000 AND LNI001 ) -> (Temporary 1)", shown);
        // The raw box holds the stored comma form of the same formula.
        Assert.Contains("LI000,LNI001,A02,SB40", Ui.Raw(form).Text);

        // The same content under a .txt name is refused by its extension, with a message.
        List<string> unknown = OpenFromMenu(form, Ui.Copy("Formulas.cid", ".txt"));
        Assert.Contains("The type of selected file is not PowerManager Configuration.", unknown);
        Assert.Equal(shown, Ui.Readable(form).Text);

        string locked = Ui.Copy("Plain.cid");
        // FileShare.None keeps the file locked while Open is tried, so the program cannot take it
        // and reports that it is in use.
        using (new FileStream(locked, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
        {
            Assert.Contains(string.Format("Configuration .eon file is editing by another application. Please close the file and retry before exiting PowerManager.", locked), OpenFromMenu(form, locked));
        }
        Assert.Equal(shown, Ui.Readable(form).Text);
        form.Close();
    }

    /// <summary>Edits the formula whose readable line holds the caret, answering the editor.</summary>
    private static List<string> Edit(iec61850 form, int caret, Action<functionsEdit> fill)
    {
        // The Edit command acts on the line holding the caret, so the caret is placed before the
        // click.
        Ui.Readable(form).SelectionStart = caret;
        return Ui.Modal(() => Ui.Menu(form, "Edit").PerformClick(), Ui.Boxes(f =>
        {
            // Only the formula editor is filled; other forms, such as message boxes, are only
            // recorded. BeginInvoke queues the fill on the editor's message loop, so it runs once
            // the modal editor is pumping messages.
            if (f is functionsEdit)
                f.BeginInvoke((Action)(() => fill((functionsEdit)f)));
        }));
    }

    private static void Pick(functionsEdit edit, string combo, string item)
    {
        // Selects by item text. If the item is absent, IndexOf gives -1, and setting SelectedIndex
        // to -1 clears the selection instead of throwing.
        ComboBox box = Ui.Find<ComboBox>(edit, combo);
        box.SelectedIndex = box.Items.IndexOf(item);
    }

    [Fact]
    public void T3_NewFormulaBuiltInTheEditorIsSaved()
    {
        string file = Ui.Copy("Formulas.cid");
        iec61850 form = Ui.Start(file, "127.0.0.1");
        // With the caret past the last line, the built formula is added as a third one rather than
        // replacing one.
        Edit(form, Ui.Readable(form).Text.Length, edit =>
        {
            // Operator index 0 is AND, as the created text below shows.
            Ui.Find<ComboBox>(edit, "comboOperator").SelectedIndex = 0;
            Pick(edit, "comboBox1", "IED2LD0/GGIO1$Ind1$stVal");
            Pick(edit, "comboBox2", "IED2LD0/GGIO1$Ind2$stVal");
            Pick(edit, "comboBox9", "Temporary 1");
            // btnCreate only composes the formula text; btnOk accepts it.
            Ui.Find<Button>(edit, "btnCreate").PerformClick();
            Assert.Equal("( LI000 AND LI001 ) -> (Temporary 1)", Ui.Find<TextBox>(edit, "textFormula").Text);
            Ui.Find<Button>(edit, "btnOk").PerformClick();
        });
        // OK alone writes the file: the new formula is stored as a third Private element.
        Assert.Equal(new[] { "LI000,LNI001,A02,SB40", "lI002,lk0000FFFF,a02,SB42", "LI000,LI001,A02,SB40" }, SavedFormulas(file));
        Assert.Contains("( LI000 AND LI001 ) -> (Temporary 1)", Ui.Readable(form).Lines);
        form.Close();
    }

    [Fact]
    public void T3_EditedFormulaReplacesItsLine_InvalidOneShowsWhereAndStaysOpen()
    {
        string file = Ui.Copy("Formulas.cid");
        iec61850 form = Ui.Start(file, "127.0.0.1");
        // The caret at the start of the first formula selects that formula for editing.
        int first = Ui.Readable(form).Text.IndexOf("( LI000 AND LNI001 )");
        bool stayedOpen = false;
        List<string> boxes = Edit(form, first, edit =>
        {
            TextBox text = Ui.Find<TextBox>(edit, "textFormula");
            Assert.Equal("( LI000 AND LNI001 ) -> (Temporary 1)", text.Text);
            // An extra ")" at the end. The first 37 characters, up to and including "(Temporary
            // 1)", are valid, so the error is reported at position 37.
            text.Text = "( LI000 AND LNI001 ) -> (Temporary 1) )";
            Ui.Find<Button>(edit, "btnOk").PerformClick();
            // Read inside the callback right after the failed OK: the editor must still be
            // visible.
            stayedOpen = edit.Visible;
            // A valid second try in the same editor, with OR and another output.
            text.Text = "( LI000 OR LNI001 ) -> (Temporary 2)";
            Ui.Find<Button>(edit, "btnOk").PerformClick();
        });
        Assert.True(stayedOpen);
        Assert.Equal("The formula is not valid at position 37.", boxes.Single(b => b.StartsWith("The formula")));
        // The edited formula is stored after the untouched one, so it is written last rather than
        // in its old place.
        Assert.Equal(new[] { "lI002,lk0000FFFF,a02,SB42", "LI000,LNI001,O02,SB41" }, SavedFormulas(file));
        form.Close();
    }

    [Fact]
    public void T3_CbPositionAndMaskFormulasAreSaved()
    {
        string file = Ui.Copy("Formulas.cid");
        iec61850 form = Ui.Start(file, "127.0.0.1");
        Edit(form, Ui.Readable(form).Text.Length, edit =>
        {
            // Operator index 2 takes the breaker position and its quality as operands.
            Ui.Find<ComboBox>(edit, "comboOperator").SelectedIndex = 2;
            Pick(edit, "comboBox1", "IED2LD0/XCBR1$Pos$stVal");
            Pick(edit, "comboBox2", "IED2LD0/XCBR1$Pos$q");
            Pick(edit, "comboBox9", "Temporary 2");
            Ui.Find<Button>(edit, "btnCreate").PerformClick();
            Ui.Find<Button>(edit, "btnOk").PerformClick();
        });
        iec61850viewer viewer = Ui.Viewer(form);
        // Sets the value on the viewer's mask form before the mask dialog opens, so accepting it
        // carries 0x00FF00FF into the editor.
        Ui.Find<NumericUpDown>(viewer.maskForm, "numericMask").Value = 0x00FF00FF;
        // The caret goes to the empty line that stands for a new formula.
        Edit(form, Ui.Readable(form).Text.IndexOf("\r\n\r\n") + 2, edit =>
        {
            Ui.Find<ComboBox>(edit, "comboOperator").SelectedIndex = 6;
            Pick(edit, "comboBox1", "IED2LD0/GGIO1$IntIn1$stVal");
            Pick(edit, "comboBox9", "Temporary 4");
            // Here the callback answers the mask dialog by setting its DialogResult to OK, which
            // closes it as accepted.
            Ui.Modal(() => Ui.Find<Button>(edit, "btnMask").PerformClick(), f => f.DialogResult = DialogResult.OK);
            // The mask is shown as eight hex digits in brackets in the second operand box.
            Assert.Equal("[00FF00FF]", Ui.Find<ComboBox>(edit, "comboBox2").Text);
            Ui.Find<Button>(edit, "btnCreate").PerformClick();
            Ui.Find<Button>(edit, "btnOk").PerformClick();
        });
        string[] saved = SavedFormulas(file);
        // The breaker formula is stored third and the mask formula fourth, with the mask value
        // carried into the stored text.
        Assert.Equal("lI004,lI005,C02,SB41", saved[2]);
        Assert.Equal("lI002,lk00FF00FF,a02,SB43", saved[3]);
        form.Close();
    }

    [Fact]
    public void T4_RemoveDropsTheFormulaUnderTheCaret()
    {
        string file = Ui.Copy("Formulas.cid");
        iec61850 form = Ui.Start(file, "127.0.0.1");
        Ui.Readable(form).SelectionStart = Ui.Readable(form).Text.IndexOf("( LI000 AND LNI001 )");
        // Remove opens no dialog: it drops the formula under the caret from both boxes and from
        // the file at once.
        Ui.Menu(form, "Remove").PerformClick();
        Assert.DoesNotContain("LI000,LNI001,A02,SB40", Ui.Raw(form).Text);
        Assert.DoesNotContain("( LI000 AND LNI001 )", Ui.Readable(form).Text);
        Assert.Equal(new[] { "lI002,lk0000FFFF,a02,SB42" }, SavedFormulas(file));
        form.Close();
    }

    [Fact]
    public void T5_SaveWritesTheMergedFileToTheChosenName()
    {
        iec61850 form = Ui.Start(Ui.Copy("Formulas.cid"), "127.0.0.1");
        // A unique temp name, so the saved file cannot be an older one.
        string target = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".cid");
        // Save asks for the target through saveFileDialog1; the chosen file receives both
        // formulas.
        Ui.Modal(() => Ui.Menu(form, "Save").PerformClick(), f => Ui.ChooseFile(Ui.Viewer(form), "saveFileDialog1", target));
        Assert.Equal(new[] { "LI000,LNI001,A02,SB40", "lI002,lk0000FFFF,a02,SB42" }, SavedFormulas(target));
        form.Close();
    }

    [Fact]
    public void T6_DisplayDataShowsAndHidesRawFormulas()
    {
        iec61850 form = Ui.Start(Ui.Copy("Formulas.cid"), "127.0.0.1");
        // The raw box starts hidden, and each Display data click flips it.
        Assert.False(Ui.Raw(form).Visible);
        Ui.Menu(form, "Display data").PerformClick();
        Assert.True(Ui.Raw(form).Visible);
        Ui.Menu(form, "Display data").PerformClick();
        Assert.False(Ui.Raw(form).Visible);
        form.Close();
    }
}
