/*
 * Tests the plug-in library's SCL file recognizer and SCL reducer on copied fixtures, some of
 * which are first altered with LINQ to XML. The recognizer must tell ICD, IID and CID apart,
 * counting a single IED that subscribes as configured. The reducer must keep the configured IED
 * first, keep the IEDs it subscribes to and only the control blocks it uses, and drop Private
 * elements. The altered fixture checks the choice of configured IED and the source logical device
 * when a publisher has two logical devices.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DRAVEVIO.ELVAVEX.EMax2ConnPack.IEC61850Recognizer;
using DRAVEVIO.ELVAVEX.EMax2ConnPack.SclParser;
using Xunit;

/// <summary>P7: the plug-in's SCL file recognizer and SCL reducer.</summary>
public class PlugInLibraryTests
{
    /// <summary>
    /// Elements are looked up in the SCL namespace, as the fixtures use it.
    /// </summary>
    private static readonly XNamespace Scl = "http://www.iec.ch/61850/2003/SCL";

    [Fact]
    public void P7_RecognizeTypeTellsIcdIidAndCid()
    {
        // The ICD comes from the connection pack project, four directories above the test output
        // folder.
        string packIcd = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../001_DRAVEVIOELVAVEXEMax2ConnPack/ICDs/Edition2/EMax2_Ed2.icd");
        Iec61850FileRecognizer recognizer = new Iec61850FileRecognizer();
        Assert.Equal(Iec61850FileType.ICD, recognizer.RecognizeType(packIcd));
        Assert.Equal(Iec61850FileType.IID, recognizer.RecognizeType(Ui.Copy("Single.iid")));
        Assert.Equal(Iec61850FileType.CID, recognizer.RecognizeType(Ui.Copy("ThreeIeds.cid")));

        // One IED that subscribes to something is configured too.
        string subscribing = Ui.Copy("Single.iid");
        XElement single = XElement.Load(subscribing);
        // An empty Inputs under the single IED's LN0 makes it count as CID.
        single.Descendants(Scl + "LN0").Single().Add(new XElement(Scl + "Inputs"));
        single.Save(subscribing);
        Assert.Equal(Iec61850FileType.CID, recognizer.RecognizeType(subscribing));
    }

    [Fact]
    public void P7_ReduceComplexityKeepsWhatTheConfiguredIedSubscribes()
    {
        DRAVEVIOSclParser parser = new DRAVEVIOSclParser();
        parser.ReduceComplexity(Ui.Copy("ThreeIeds.cid"));
        string saved = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".cid");
        parser.Save(saved);

        XElement root = XElement.Load(saved);
        Assert.Equal("E1", parser.iedToBeConfiguredName);
        // The configured IED comes first, then IED3, then IED2.
        Assert.Equal(new[] { "E1", "IED3", "IED2" }, root.Elements(Scl + "IED").Select(e => (string)e.Attribute("name")));
        // Only GCB1 remains as both a control block and its GSE entry.
        Assert.Equal(new[] { "GCB1" }, root.Descendants(Scl + "GSEControl").Select(e => (string)e.Attribute("name")));
        Assert.Equal(new[] { "GCB1" }, root.Descendants(Scl + "GSE").Select(e => (string)e.Attribute("cbName")));
        Assert.Empty(root.Descendants(Scl + "Private"));
        XElement ied3 = root.Elements(Scl + "IED").Single(e => (string)e.Attribute("name") == "IED3");
        // IED3 keeps only its LD0.
        Assert.Equal(new[] { "LD0" }, ied3.Descendants(Scl + "LDevice").Select(e => (string)e.Attribute("inst")));
        // All five ExtRefs are kept.
        Assert.Equal(5, root.Descendants(Scl + "ExtRef").Count());
    }

    [Fact]
    public void P7_ReduceComplexityTakesTheFirstIedWithInputsAndEachBlocksOwnDevice()
    {
        string file = Ui.Copy("ThreeIeds.cid");
        XElement scl = XElement.Load(file);
        // IED2's control block moves to its second logical device.
        XElement publisher = scl.Descendants(Scl + "LDevice").First();
        // Every FCDA under it and every ExtRef in the file now point at LD1; a new LD0 holding
        // only LLN0 is inserted before it.
        publisher.SetAttributeValue("inst", "LD1");
        foreach (XElement reference in publisher.Descendants(Scl + "FCDA").Concat(scl.Descendants(Scl + "ExtRef")))
            reference.SetAttributeValue("ldInst", "LD1");
        publisher.AddBeforeSelf(new XElement(Scl + "LDevice", new XAttribute("inst", "LD0"), new XElement(Scl + "LN0", new XAttribute("lnClass", "LLN0"), new XAttribute("inst", ""), new XAttribute("lnType", "LLN0_T"))));
        XElement inputs = scl.Descendants(Scl + "Inputs").Single();
        // The first ExtRef loses its prefix attribute, so the reducer must cope with it missing.
        inputs.Elements(Scl + "ExtRef").First().Attribute("prefix").Remove();
        // A sixth ExtRef names IED3's LD1 GGIO3.
        inputs.Add(new XElement(Scl + "ExtRef", new XAttribute("iedName", "IED3"), new XAttribute("ldInst", "LD1"), new XAttribute("prefix", ""), new XAttribute("lnClass", "GGIO"), new XAttribute("lnInst", "3"), new XAttribute("doName", "Ind1"), new XAttribute("daName", "stVal")));
        // A copy of the last IED is appended as IED9; E1 must still be chosen.
        XElement later = new XElement(scl.Elements(Scl + "IED").Last());
        later.SetAttributeValue("name", "IED9");
        scl.Add(later);
        scl.Save(file);

        DRAVEVIOSclParser parser = new DRAVEVIOSclParser();
        parser.ReduceComplexity(file);
        string saved = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".cid");
        parser.Save(saved);
        Assert.Equal("E1", parser.iedToBeConfiguredName);
        XElement[] extRefs = XElement.Load(saved).Elements(Scl + "IED").First().Descendants(Scl + "ExtRef").ToArray();
        // Splitting on '_' drops the type suffix; the reference now names LD1.
        Assert.Equal("IED2LD1/GGIO1$Ind1$stVal", ((string)extRefs[0].Attribute("intAddr")).Split('_')[0]);
        // The first five ExtRefs take LD1 as their source device.
        Assert.All(extRefs.Take(5), e => Assert.Equal("LD1", (string)e.Attribute("srcLDInst")));
        // The sixth ExtRef gets no source control block.
        Assert.Null(extRefs[5].Attribute("srcCBName"));
    }
}
