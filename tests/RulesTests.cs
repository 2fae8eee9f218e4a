/*
 * Checks the rules the formula jobs rest on. ExpressionParser and the older parser translate
 * between readable formula text and the raw comma form, and reject bad text with a result of zero
 * or below. Each operator builds its raw instruction from combo boxes laid out like the editor's.
 * The SCL parser keeps the configured IED first and prunes what it does not use. Plc builds the
 * model all of these share: five typed inputs and the standard outputs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using IEC61850;
using Xunit;

/// <summary>The rules the formula jobs rest on: the formula language, the builders, the SCL parser.</summary>
public class RulesTests
{
    private static DRAVEVIO_PLC Plc()
    {
        DRAVEVIO_PLC plc = new DRAVEVIO_PLC();
        // Each input name ends with a type and an index after an underscore, as opening a file
        // writes them.
        plc.LoadInputList(new List<string> { "IED2LD0/GGIO1$Ind1$stVal_BOOLEAN_000", "IED2LD0/GGIO1$Ind2$stVal_BOOLEAN_001",
            "IED2LD0/GGIO1$IntIn1$stVal_INT32_002", "IED2LD0/XCBR1$Pos$stVal_Dbpos_004", "IED2LD0/XCBR1$Pos$q_Quality_005" });
        plc.LoadOutputList(DRAVEVIO_PLC.outputReferences);
        return plc;
    }

    [Fact]
    public void ReadableAndRawFormsRoundTrip_ErrorGivesItsPosition()
    {
        ExpressionParser parser = new ExpressionParser(Plc());
        foreach (string raw in new[] { "LI000,LNI001,A02,SB40", "LI000,LI001,ON02,SNB41", "lI002,lk0000FFFF,a02,SB42", "lI002,lk80000001,o02,SB43", "lI004,lI005,C01,SB44" })
        {
            // For each raw formula: translate to readable text, then parse it back. A result of at
            // least the trimmed length means all of the text was accepted, and fwlang then holds
            // the raw form plus a trailing comma.
            string readable = parser.parserFwToNatural(raw);
            Assert.True(parser.sintaxNatural(readable) >= readable.TrimEnd().Length);
            Assert.Equal(raw + ",", parser.fwlang);
        }
        // The readable text is compared verbatim, including the double space around the breaker
        // operator.
        Assert.Equal("( lI004  CB off lI005 ) -> (Temporary 5)", parser.parserFwToNatural("lI004,lI005,C01,SB44"));
        // A negative result is minus the length of the valid prefix. "( LI000 AND LNI001 )" is 20
        // characters, so the stray ")" after it gives -20.
        Assert.Equal(-20, parser.sintaxNatural("( LI000 AND LNI001 ) ) -> (Temporary 1)"));
    }

    [Fact]
    public void MixedOperatorsKeepTheirNegation_BadTextIsRejectedNotThrown()
    {
        ExpressionParser parser = new ExpressionParser(Plc());
        // AND and NAND mixed in one formula each keep their own negation in fwlang.
        Assert.True(parser.sintaxNatural("( LI000 AND LI001 NAND LI002 ) -> (Temporary 1)") > 0);
        Assert.Contains(",AN02,", parser.fwlang);
        // Truncated operands, short masks, trailing blanks, unknown outputs and junk after the
        // output all give a result of zero or below, not an exception; the case text is the assert
        // message.
        foreach (string bad in new[] { "LI000 AND LI00", "lI002 AND_MASK 0000FF", "LI000 AND   ", "( LI000 AND LI001 ) -> (Nothing)", "( LI000 AND LI001 ) -> Not(Temporary 1)x" })
            Assert.True(parser.sintaxNatural(bad) <= 0, bad);

        // The older parser takes two-digit operand numbers.
        parser old = new parser(Plc());
        Assert.True(old.sintaxNatural("( LI00 OR LI01 NOR LI02 ) -> (Temporary 1)") > 0);
        Assert.Contains(",ON02,", old.fwlang);
        foreach (string bad in new[] { "LI00 AND LI0", "lI02 AND_MASK 0000FF", "( LI00 AND LI01 ) -> Not(Temporary 1)x" })
            Assert.True(old.sintaxNatural(bad) <= 0, bad);
    }

    private static Panel Operands(DRAVEVIO_PLC plc, params string[] texts)
    {
        // Builds nine pairs named comboBox1 to comboBox9 and checkBox1 to checkBox9. Each combo
        // lists the inputs as their first two fields joined by '/', then the outputs by their
        // first field.
        Panel panel = new Panel();
        for (int i = 1; i <= 9; i++)
        {
            ComboBox box = new ComboBox { Name = "comboBox" + i };
            box.Items.AddRange(plc.inputList.Select(d => (object)(d.fields[0] + "/" + d.fields[1])).Concat(plc.outputList.Select(d => (object)d.fields[0])).ToArray());
            CheckBox not = new CheckBox { Name = "checkBox" + i };
            panel.Controls.Add(box);
            panel.Controls.Add(not);
            if (i <= texts.Length && texts[i - 1] != null)
            {
                // A leading "!" is stripped to find the item and ticks the paired check box. Text
                // not in the list, such as a mask, is typed into the box instead.
                box.SelectedIndex = box.Items.IndexOf(texts[i - 1].TrimStart('!'));
                if (box.SelectedIndex == -1)
                    box.Text = texts[i - 1];
                not.Checked = texts[i - 1].StartsWith("!");
            }
        }
        return panel;
    }

    private static string Build(string op, string output, bool negate, params string[] operands)
    {
        DRAVEVIO_PLC plc = Plc();
        Panel inputs = Operands(plc, operands);
        // Only the ninth box is set on the output panel, matching the editor's output combo.
        Panel outputs = Operands(plc, Enumerable.Repeat<string>(null, 8).Concat(new[] { output }).ToArray());
        // The operator is found by name, and its instruction is read from both panels and the
        // negate flag.
        return plc.operators.First(o => o.name == op).CreateInstruction(inputs.Controls, outputs.Controls, plc.inputList, plc.outputList, negate);
    }

    [Fact]
    public void EachOperatorKindBuildsItsInstruction()
    {
        Assert.Equal("LI000,LNI001,A02,SB40", Build("AND", "Temporary 1", false, "IED2LD0/GGIO1$Ind1$stVal", "!IED2LD0/GGIO1$Ind2$stVal"));
        Assert.Equal("LI000,LB40,ON02,SNB41", Build("OR", "!Temporary 2", true, "IED2LD0/GGIO1$Ind1$stVal", "Temporary 1"));
        Assert.Equal("lI004,lI005,C02,SB42", Build("CB on", "Temporary 3", false, "IED2LD0/XCBR1$Pos$stVal", "IED2LD0/XCBR1$Pos$q"));
        // A breaker bad-state instruction uses one operand and yields only that operand and a
        // comma.
        Assert.Equal("lI004,", Build("CB bad-state", "Temporary 3", false, "IED2LD0/XCBR1$Pos$stVal"));
        Assert.Equal("lI002,lk0000FFFF,a02,SB43", Build("AND_MASK", "Temporary 4", false, "IED2LD0/GGIO1$IntIn1$stVal", "[0000FFFF]"));
        Assert.Equal("lI002,lk0000FFFF,oN02,SB43", Build("OR_MASK", "Temporary 4", true, "IED2LD0/GGIO1$IntIn1$stVal", "[0000FFFF]"));
    }

    [Fact]
    public void ParserKeepsTheConfiguredIedFirstAndWhatItSubscribes()
    {
        DRAVEVIO_SCL_Parser parser = new DRAVEVIO_SCL_Parser();
        // Parse reports success on the plain file with 0 as its second argument.
        Assert.True(parser.Parse(Ui.Copy("Plain.cid"), 0));
        XNamespace ns = "http://www.iec.ch/61850/2003/SCL";
        Assert.Equal("E1", parser.iedToBeConfiguredName);
        Assert.Equal(new[] { "E1", "IED2" }, parser.root.Elements(ns + "IED").Select(e => (string)e.Attribute("name")));
        Assert.Equal(new[] { "GCB1" }, parser.root.Descendants(ns + "GSEControl").Select(e => (string)e.Attribute("name")));
        Assert.Equal(new[] { "GCB1" }, parser.root.Descendants(ns + "GSE").Select(e => (string)e.Attribute("cbName")));
        Assert.Empty(parser.root.Descendants(ns + "Private"));
        // Node types that nothing uses are removed.
        Assert.DoesNotContain("UNUSED_T", parser.root.Descendants(ns + "LNodeType").Select(e => (string)e.Attribute("id")));
    }

    [Fact]
    public void ParserTakesTheFirstIedWithInputs_OptionalExtRefAttributesMayBeMissing()
    {
        string file = Ui.Copy("Plain.cid");
        XNamespace ns = "http://www.iec.ch/61850/2003/SCL";
        XElement scl = XElement.Load(file);
        XElement inputs = scl.Descendants(ns + "Inputs").Single();
        // The first ExtRef loses its optional prefix. A new ExtRef with no lnInst is added, along
        // with a matching FCDA in the first DataSet and a copied IED9.
        inputs.Elements(ns + "ExtRef").First().Attribute("prefix").Remove();
        inputs.Add(new XElement(ns + "ExtRef", new XAttribute("iedName", "IED2"), new XAttribute("ldInst", "LD0"), new XAttribute("lnClass", "LLN0"), new XAttribute("doName", "Mod"), new XAttribute("daName", "stVal")));
        scl.Descendants(ns + "DataSet").First().AddFirst(new XElement(ns + "FCDA", new XAttribute("ldInst", "LD0"), new XAttribute("lnClass", "LLN0"), new XAttribute("doName", "Mod"), new XAttribute("daName", "stVal"), new XAttribute("fc", "ST")));
        XElement later = new XElement(scl.Elements(ns + "IED").Last());
        later.SetAttributeValue("name", "IED9");
        scl.Add(later);
        scl.Save(file);

        DRAVEVIO_SCL_Parser parser = new DRAVEVIO_SCL_Parser();
        Assert.True(parser.Parse(file, 0));
        Assert.Equal("E1", parser.iedToBeConfiguredName);
        XElement[] extRefs = parser.root.Elements(ns + "IED").First().Descendants(ns + "ExtRef").ToArray();
        Assert.Equal("IED2LD0/GGIO1$Ind1$stVal_BOOLEAN_000", (string)extRefs[0].Attribute("intAddr"));
        // The added ExtRef, found in the DataSet, gets GCB1 as its source control block.
        Assert.Equal("GCB1", (string)extRefs.Last().Attribute("srcCBName"));
    }
}
