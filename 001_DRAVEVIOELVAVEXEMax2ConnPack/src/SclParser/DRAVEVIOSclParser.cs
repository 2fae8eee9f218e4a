/*
 * Loads an SCL XML file, picks one IED as the device to configure, and cuts the document down to
 * what that IED needs in order to receive GOOSE data. It then fills in and numbers the subscribing
 * ExtRef entries. ReduceComplexity does all of this as a fixed sequence of stages over the shared
 * root tree. Each pruning stage depends on the ones before it: control blocks are cut first, then
 * the GSE, LDevice, DataSet and LN elements tied to them, and then the type templates nothing
 * refers to any more. Save writes the tree back out and needs ReduceComplexity to have run first,
 * since root is only set there.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using DRAVEVIO.ELVAVEX.EMax2ConnPack.Utilities;

// ReSharper disable once CheckNamespace
namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.SclParser
{
    /// <summary>
    /// Keeps its state in public and private fields between calls: the loaded tree, the namespace
    /// prefix and the chosen IED. Each ReduceComplexity call replaces all of them.
    /// </summary>
    public class DRAVEVIOSclParser
    {
        /// <summary>
        /// The working document. It is null until ReduceComplexity loads a file, and every pruning
        /// stage changes it in place.
        /// </summary>
        public XElement root;

        public void Save(string fileName)
        {
            // Writes the current, possibly pruned, tree. Without a prior ReduceComplexity call
            // root is null, and this throws a NullReferenceException.
            root.Save(fileName);
        }

        /// <summary>
        /// Runs every stage in a fixed order on the file named by fileName. The order matters
        /// because later stages keep an element only when a reference to it survived the earlier
        /// stages. For example, a GSE entry is kept only when a GSEControl of the same name was
        /// left by the stage before.
        /// </summary>
        public void ReduceComplexity(string fileName)
        {
            root = XElement.Load(fileName);
            // Builds a "{uri}" prefix from the root's default namespace declaration, so that ns +
            // "IED" names the namespaced element. Every lookup below uses this prefix and finds
            // nothing if the elements are in another namespace.
            ns = "{" + (string) root.Attribute("xmlns") + "}";

            //Remove all Substations and Private tags
            foreach (var substation in root.Elements(ns + "Substation").ToList())
            {
                // ToList copies the matches before any removal, so the live Elements sequence is
                // not changed while it is being walked. Only Substation elements that are direct
                // children of root are removed.
                substation.Remove();
            }

            // Private elements are removed at any depth, including inside the IEDs that are kept.
            foreach (var privates in root.Descendants(ns + "Private").ToList())
            {
                privates.Remove();
            }

            // Reset so that a second call on the same instance does not keep the previous file's
            // IED.
            iedToBeConfiguredName = "";
            iedToBeConfiguredType = "";
            iedToBeConfiguredConfig = "";

            //Save IED to be configured
            var iedFound = false;
            // The first IED in document order that has any Inputs descendant is chosen.
            foreach (var ied in root.Descendants(ns + "IED"))
            {   
                // Reaching the body of this loop at all means the IED has an Inputs element, so
                // one pass is enough.
                foreach (var ins in ied.Descendants(ns + "Inputs"))
                {
                    iedToBeConfiguredName = (string) ied.Attribute("name");
                    iedToBeConfiguredType = (string) ied.Attribute("type");
                    iedToBeConfiguredConfig = (string) ied.Attribute("configVersion");
                    iedFound = true;
                    break;
                }
                if (iedFound)
                    break;
            }


            // With no IED that has Inputs, the loop below assigns each IED in turn, so the last
            // IED in document order ends up chosen. With no IED at all, the name stays empty and
            // every later stage treats each IED as one to prune.
            if (!iedFound)
            {
                foreach (var ied in root.Descendants(ns + "IED"))
                {   
                    iedToBeConfiguredName = (string) ied.Attribute("name");
                    iedToBeConfiguredType = (string) ied.Attribute("type");
                    iedToBeConfiguredConfig = (string) ied.Attribute("configVersion");
                }
            }




            //Put the iedToBeConfigured first on the list
            var first = true;
            XElement firstIedElement = null;
            foreach (var ied in root.Descendants(ns + "IED"))
            {

                if (first)
                {
                    //Check if the first IED is the one to be configured = cycle not needed
                    if (iedToBeConfiguredName == (string)ied.Attribute("name"))
                    {
                        // The chosen IED is already first, so nothing moves.
                        break;
                    }
                    //otherwise save it
                    firstIedElement = ied;
                    first = false;
                }else
                {
                    //Find the iedToBeConfigured and switch it with the first;
                    if (iedToBeConfiguredName == (string)ied.Attribute("name"))
                    {
                        // When an element that still has a parent is added, LINQ to XML adds a
                        // clone of it. This ReplaceWith therefore puts a copy of the first IED
                        // where the chosen one was and detaches the chosen one. The next line
                        // moves the detached element into the first position, and the loop breaks
                        // because the live Descendants sequence has just changed.
                        ied.ReplaceWith(firstIedElement);
                        firstIedElement.ReplaceWith(ied);
                        break;
                    }
                }
            }


            //Remove all GSE Control if not from iedToBeConfigured
            foreach (var ied in root.Descendants(ns + "IED"))
            {
                // Only the other IEDs are pruned; the chosen IED keeps all of its control blocks.
                if (iedToBeConfiguredName != (string) ied.Attribute("name"))
                {
                    // A GSEControl of another IED survives only when one of its IEDName children
                    // names the chosen IED. ToList is needed because elements are removed inside
                    // the loop.
                    foreach (var gseControl in ied.Descendants( ns + "GSEControl").ToList())
                    {
                        var atLeastOne = false;
                        foreach (var iedName in gseControl.Elements(ns + "IEDName"))
                        {
                            if (iedName.Value.ToString() == iedToBeConfiguredName)
                            {
                                atLeastOne = true;
                                break;
                            }
                        }
                        if (!atLeastOne)
                        {
                            gseControl.Remove();
                        }
                    }
                }
            }


            //Remove unnecessary GSE tags
            foreach (var connectedAp in root.Elements(ns + "Communication").Descendants(ns + "ConnectedAP"))
            {
                // Each ConnectedAP belongs to the IED named in its iedName attribute. All GSE
                // entries of the chosen IED are kept.
                string iedName = (string) connectedAp.Attribute("iedName");
                if (iedToBeConfiguredName != iedName)
                {
                    foreach (var gse in connectedAp.Elements(ns + "GSE").ToList())
                    {
                        bool atLeastOne = false;
                        // Only top-level IED children of root are searched, and only the first one
                        // with a matching name. The GSE stays when that IED still has a GSEControl
                        // whose name equals the GSE cbName. If no IED of that name exists, the GSE
                        // is removed. Since unsubscribed control blocks were removed just before,
                        // their GSE entries go here too.
                        foreach (var iedElement in root.Elements(ns + "IED"))
                        {
                            if (iedName == (string) iedElement.Attribute("name"))
                            {
                                foreach (var gseControl in iedElement.Descendants(ns + "GSEControl"))
                                {
                                    // Both attributes are read through .Value, so every GSEControl
                                    // needs a name and every GSE a cbName.
                                    if (gseControl.Attribute("name").Value.ToString() ==
                                        gse.Attribute("cbName").Value.ToString())
                                    {
                                        atLeastOne = true;
                                    }
                                }
                                break;
                            }
                        }
                        if (!atLeastOne)
                        {
                            gse.Remove();
                        }
                    }
                }
            }

            //Remove all unnecessary LD tags
            foreach (var ied in root.Descendants(ns + "IED"))
            {
                if (iedToBeConfiguredName != (string) ied.Attribute("name"))
                {
                    foreach (var ld in ied.Descendants(ns + "LDevice").ToList())
                    {
                        // LD0 is always kept. Any other LDevice stays only when an FCDA in a
                        // DataSet used by a surviving GSEControl of the same IED refers to it
                        // through ldInst.
                        bool atLeastOne = true;
                        if (ld.Attribute("inst").Value.ToString() != "LD0")
                        {
                            atLeastOne = false;
                            foreach (var gseControl in ied.Descendants(ns + "GSEControl"))
                            {
                                // The DataSet is matched by name anywhere in the IED, not only in
                                // the LDevice holding the GSEControl. For example, a GSEControl
                                // with datSet "DS1" whose DataSet has an FCDA with ldInst "LD2"
                                // keeps LDevice LD2. An LDevice LD3 with no such FCDA is removed
                                // together with everything inside it.
                                foreach (var dataSet in ied.Descendants(ns + "DataSet"))
                                {
                                    if (dataSet.Attribute("name").Value.ToString() ==
                                        gseControl.Attribute("datSet").Value.ToString())
                                    {
                                        foreach (var fcda in dataSet.Descendants(ns + "FCDA"))
                                        {
                                            if (fcda.Attribute("ldInst").Value.ToString() ==
                                                ld.Attribute("inst").Value.ToString())
                                            {
                                                atLeastOne = true;
                                                break;
                                            }
                                        }
                                    }
                                    if (atLeastOne)
                                    {
                                        break;
                                    }
                                }
                                if (atLeastOne)
                                {
                                    break;
                                }
                            }
                        }
                        if (!atLeastOne)
                        {
                            ld.Remove();
                        }
                    }
                }
            }

            //Remove unnecessary DataSet
            foreach (var ied in root.Descendants(ns + "IED"))
            {
                if (iedToBeConfiguredName != (string) ied.Attribute("name"))
                {
                    foreach (var ln0 in ied.Descendants(ns + "LN0"))
                    {
                        // A DataSet stays only when a GSEControl in the same LN0 names it in
                        // datSet, so DataSets that fed only removed control blocks go here.
                        foreach (var dataSet in ln0.Elements(ns + "DataSet").ToList())
                        {
                            bool atLeastOne = false;
                            foreach (var gseControl in ln0.Elements(ns + "GSEControl"))
                            {
                                if (dataSet.Attribute("name").Value.ToString() ==
                                    gseControl.Attribute("datSet").Value.ToString())
                                {
                                    atLeastOne = true;
                                    break;
                                }
                            }
                            if (!atLeastOne)
                            {
                                dataSet.Remove();
                            }
                        }
                    }
                }
            }


            //Remove unnecessary LN
            foreach (var ied in root.Descendants(ns + "IED"))
            {
                // LN0 elements are not part of the LN sequence below, so all LN0 elements remain.
                if (iedToBeConfiguredName != (string) ied.Attribute("name"))
                {
                    // An LN stays only when an FCDA of a DataSet that survived the stage above
                    // refers to it. lnClass is compared first, then prefix, class and instance
                    // joined into one string. ldInst is not compared, so a match from any LDevice
                    // of the IED keeps the LN.
                    foreach (var ln in ied.Descendants(ns + "LN").ToList())
                    {
                        bool atLeastOne = false;
                        foreach (var ln0 in ied.Descendants(ns + "LN0"))
                        {
                            foreach (var dataSet in ln0.Elements(ns + "DataSet"))
                            {
                                foreach (var fcda in dataSet.Elements(ns + "FCDA"))
                                {
                                    if (fcda.Attribute("lnClass").Value.ToString() ==
                                        ln.Attribute("lnClass").Value.ToString())
                                    {
                                        // Example: FCDA prefix "Q0", lnClass "XCBR" and lnInst "1"
                                        // give "Q0XCBR1". That equals an LN with prefix "Q0",
                                        // lnClass "XCBR" and inst "1". A missing attribute adds
                                        // nothing, so an FCDA without a prefix gives "XCBR1".
                                        string fcdaLNName = "";
                                        string lnName = "";
                                        if (fcda.Attribute("prefix") != null)
                                        {
                                            fcdaLNName = fcdaLNName + fcda.Attribute("prefix").Value.ToString();
                                        }


                                        if (fcda.Attribute("lnClass") != null)
                                        {
                                            fcdaLNName = fcdaLNName + fcda.Attribute("lnClass").Value.ToString();
                                        }


                                        if (fcda.Attribute("lnInst") != null)
                                        {
                                            fcdaLNName = fcdaLNName + fcda.Attribute("lnInst").Value.ToString();
                                        }


                                        if (ln.Attribute("prefix") != null)
                                        {
                                            lnName = lnName + ln.Attribute("prefix").Value.ToString();
                                        }


                                        if (ln.Attribute("lnClass") != null)
                                        {
                                            lnName = lnName + ln.Attribute("lnClass").Value.ToString();
                                        }


                                        if (ln.Attribute("inst") != null)
                                        {
                                            lnName = lnName + ln.Attribute("inst").Value.ToString();
                                        }

                                        if (fcdaLNName == lnName)
                                        {
                                            atLeastOne = true;
                                            break;
                                        }
                                    }
                                }
                                if (atLeastOne)
                                {
                                    break;
                                }
                            }
                            if (atLeastOne)
                            {
                                break;
                            }
                        }

                        if (!atLeastOne)
                        {
                            ln.Remove();
                        }
                    }
                }
            }

            //Remove unnecessary LNodeType reference
            foreach (var lNodeType in root.Elements(ns + "DataTypeTemplates").Elements(ns + "LNodeType").ToList())
            {
                // Looks for a reference through lnType on the LN0 and LN elements of every
                // remaining IED, the chosen one included. An LNodeType with no such reference is
                // removed. This relies on the LN stage above having already dropped unused LN
                // elements.
                bool atLeastOne = false;
                foreach (var ied in root.Descendants(ns + "IED"))
                {
                    foreach (var ln0 in ied.Descendants(ns + "LN0"))
                    {
                        if (lNodeType.Attribute("id").Value.ToString() == ln0.Attribute("lnType").Value.ToString())
                        {
                            atLeastOne = true;
                            break;
                        }
                    }
                    if (atLeastOne)
                    {
                        break;
                    }

                    foreach (var ln in ied.Descendants(ns + "LN"))
                    {
                        if (lNodeType.Attribute("id").Value.ToString() == ln.Attribute("lnType").Value.ToString())
                        {
                            atLeastOne = true;
                            break;
                        }
                    }
                    if (atLeastOne)
                    {
                        break;
                    }
                }

                if (!atLeastOne)
                {
                    lNodeType.Remove();
                }
            }

            //Remove unnecessary DO reference
            for (int i = 0; i < 2 ; i++)
            {
                // Each pass removes the DOTypes that no LNodeType DO and no SDO of any DOType
                // refers to at that moment. The second pass catches a DOType whose only referrer
                // was an SDO in another DOType removed in the first pass. For example, DOType A is
                // used only by an SDO of DOType B, and B comes after A and is removed in pass one.
                foreach( var dOType in root.Elements(ns + "DataTypeTemplates").Elements(ns + "DOType").ToList())
                {
                    // The values 2 and 1 record whether a DO or an SDO matched; only zero versus
                    // non-zero is tested.
                    var atLeastOne = 0;
                    
                    foreach (var dO in root.Elements(ns + "DataTypeTemplates").Elements(ns + "LNodeType").Elements(ns + "DO"))
                    {
                        if (dOType.Attribute("id").Value.ToString() == dO.Attribute("type").Value.ToString()) {
                            atLeastOne = 2;
                            break;
                        }
                    }
                    if (atLeastOne == 0)
                    {
                        foreach (var sDO in root.Elements(ns + "DataTypeTemplates").Elements(ns + "DOType").Elements(ns + "SDO"))
                        {
                            if (dOType.Attribute("id").Value.ToString() == sDO.Attribute("type").Value.ToString()) {
                                atLeastOne = 1;
                                break;
                            }
                        }
                    }
                    if (atLeastOne == 0)
                    {
                        dOType.Remove();
                    }
                }
            }

            //Remove unnecessary DA reference
            for (int i = 0; i < 2; i++ )
            {
                // A DAType stays when a BDA in any DAType or a DA in any DOType has a type equal
                // to its id. Elements without a type attribute are skipped. DOTypes were pruned
                // just before, so DAs of removed DOTypes no longer count. The second pass catches
                // DATypes used only through BDAs of DATypes removed in the first pass.
                foreach (var dAType in root.Elements(ns + "DataTypeTemplates").Elements(ns + "DAType").ToList())
                {
                    int atLeastOne = 0;

                    foreach (var bDA in root.Elements(ns + "DataTypeTemplates").Elements(ns + "DAType").Elements(ns + "BDA"))
                    {
                        if (bDA.Attribute("type") != null) {
                            if (dAType.Attribute("id").Value.ToString() == bDA.Attribute("type").Value.ToString()) {
                                atLeastOne = 1;
                                break;
                            }
                        }
                    }
                    if (atLeastOne == 0) {
                        foreach (var dA in root.Elements(ns + "DataTypeTemplates").Elements(ns + "DOType").Elements(ns + "DA")) {
                            if (dA.Attribute("type") != null){ 
                                if (dAType.Attribute("id").Value.ToString() == dA.Attribute("type").Value.ToString()) {
                                    atLeastOne = 2;
                                    break;
                                }
                            }
                        }
                    }
                    if (atLeastOne == 0) {
                        dAType.Remove();
                    }
                }
            }

            //Remove unnecessary EnumType
            foreach (var enumType in root.Elements(ns + "DataTypeTemplates").Elements(ns + "EnumType").ToList()){
                // Runs once, after DOType and DAType pruning, so only type attributes on surviving
                // DA and BDA elements keep an EnumType. The match is on the type string alone;
                // bType is not checked.
                int atLeastOne = 0;

                foreach (var bDA in root.Elements(ns + "DataTypeTemplates").Elements(ns + "DAType").Elements(ns + "BDA"))
                {
                    if (bDA.Attribute("type") != null) { 
                        if (enumType.Attribute("id").Value.ToString() == bDA.Attribute("type").Value.ToString()) {
                            atLeastOne = 1;
                            break;
                        }
                    }
                }


                if (atLeastOne == 0) {
                    foreach (var dA in root.Elements(ns + "DataTypeTemplates").Elements(ns + "DOType").Elements(ns + "DA")) {
                        if (dA.Attribute("type") != null) { 
                            if (enumType.Attribute("id").Value.ToString() == dA.Attribute("type").Value.ToString()) {
                                atLeastOne = 2;
                                break;
                            }
                        }
                    }
                }
                if (atLeastOne == 0) {
                    enumType.Remove();
                }
            }


            //Add missing serviceType, srcCBName, srcLDInst, srcLNclass, intAddr
            foreach (var ied in root.Descendants(ns + "IED")){
                // Every IED is visited, the chosen one included. The lookup state below is reset
                // for each Inputs element.
                foreach (var inputs in ied.Descendants(ns + "Inputs")){
                    var srcIEDName = "";
                    var srcCBName = "";
                    var srcLDInst = "";
                    // These two lists work as a paired queue. Entry k of each gives the control
                    // block name and the LDevice inst for one ExtRef. The lists are filled from
                    // the source IED and consumed from the front, one ExtRef at a time.
                    IList<string> serGseControlSrcCBName = new List<string>();
                    IList<string> serGseControlSrcLDInst = new List<string>();
                    foreach (var extRef in inputs.Descendants(ns + "ExtRef"))
                    {
                        // The queue is rebuilt when the ExtRef names a different source IED from
                        // the previous one, or when the queue has run empty. Later ExtRefs from
                        // the same IED take queued entries without their own lnClass being
                        // checked. Example: control block "gcb1" in LDevice "LD1" has DataSet
                        // FCDAs with lnClass XCBR, XCBR, CSWI, and the first ExtRef has lnClass
                        // XCBR; this fills three entries. That ExtRef and the next two from the
                        // same IED get gcb1 and LD1, and a fourth finds the queue empty and
                        // rebuilds it.
                        if (srcIEDName != extRef.Attribute("iedName").Value || serGseControlSrcCBName.Count == 0) {
                            var fc = false;
                            serGseControlSrcCBName.Clear();
                            serGseControlSrcLDInst.Clear();
                            srcIEDName = extRef.Attribute("iedName").Value;
                            // Searches the IED whose name equals the ExtRef iedName for
                            // GSEControls that list the chosen IED in an IEDName child. It then
                            // reads the DataSet named by the control block's datSet from the same
                            // LDevice.
                            foreach (var iedSrc in root.Descendants(ns + "IED")){
                                
                                if (iedSrc.Attribute("name").Value == extRef.Attribute("iedName").Value){
                                    foreach (var ldeviceSrc in iedSrc.Descendants(ns + "LDevice")) {
                                        foreach (var gseSrc in ldeviceSrc.Descendants(ns + "GSEControl")) {
                                            foreach (var nodeSrc in gseSrc.Descendants(ns + "IEDName")) {
                                                if (nodeSrc.Value == iedToBeConfiguredName) {
                                                    foreach (var dSetSrc in ldeviceSrc.Descendants(ns + "DataSet")) {
                                                        if (dSetSrc.Attribute("name").Value == gseSrc.Attribute("datSet").Value) { 
                                                            var found = false;
                                                            foreach (var fcdaSrc in dSetSrc.Descendants(ns + "FCDA")){
                                                                // The non-short-circuit | with found means that once
                                                                // one FCDA matches the ExtRef lnClass, that FCDA and
                                                                // every later one in the DataSet add an entry. This
                                                                // gives one entry per remaining FCDA.
                                                                if (fcdaSrc.Attribute("lnClass").Value == extRef.Attribute("lnClass").Value | found) {
                                                                    serGseControlSrcCBName.Add(gseSrc.Attribute("name").Value);
                                                                    // The LDevice recorded is the one that holds the
                                                                    // control block and its DataSet.
                                                                    serGseControlSrcLDInst.Add(ldeviceSrc.Attribute("inst").Value);
                                                                    found = true;
                                                                    fc = true;
                                                                }
                                                            }
                                                        }
                                                        // Once fc is set, this ends the DataSet loop. For
                                                        // any later control block, it also ends that loop
                                                        // after the first DataSet of the LDevice. The
                                                        // GSEControl and LDevice loops themselves carry on.
                                                        if (fc) {
                                                            break;
                                                        }
                                                    }
                                                }
                                                if (fc) {
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                                // Stops at the first IED of that name that supplied entries.
                                if (fc) {
                                    break;
                                }
                            }
                        }
                        // These defaults only fill gaps; attributes already present on the ExtRef
                        // are left as they are.
                        if (extRef.Attribute("serviceType") == null) {
                            extRef.Add(new XAttribute("serviceType", "GOOSE"));
                        }

                        // If no control block was found, the queue is empty and both names are null.
                        srcCBName = serGseControlSrcCBName.FirstOrDefault();
                        // List.Remove drops the first equal entry, which is the head just read, so
                        // the next ExtRef gets the next entry. Both lists are trimmed together to
                        // stay paired.
                        serGseControlSrcCBName.Remove(srcCBName);
                        srcLDInst = serGseControlSrcLDInst.FirstOrDefault();
                        serGseControlSrcLDInst.Remove(srcLDInst);

                        // With no queued entry the attribute is not added, so such an ExtRef has
                        // no srcCBName unless the file gave one.
                        if (extRef.Attribute("srcCBName") == null) {
                            if (srcCBName != null) {
                                extRef.Add(new XAttribute("srcCBName", srcCBName));
                            }
                        }

                        if (extRef.Attribute("srcLDInst") == null && srcLDInst != null) {
                            extRef.Add(new XAttribute("srcLDInst", srcLDInst));
                        }

                        // LLN0 is used as srcLNClass whenever none is given, whatever the ExtRef
                        // lnClass is.
                        if (extRef.Attribute("srcLNClass") == null) { 
                            extRef.Add(new XAttribute("srcLNClass", "LLN0"));
                        }

                        // Only added when missing. An intAddr already in the file is kept and
                        // still gets the position suffix in the next stage.
                        if (extRef.Attribute("intAddr") == null) {
                            // This builds a path like the IED name, then ldInst, "/", prefix,
                            // lnClass, lnInst, "$" doName, "$" daName. For example, "P1" "LD1" "/"
                            // "" "XCBR" "1" "$Pos$stVal" gives "P1LD1/XCBR1$Pos$stVal". An absent
                            // attribute, such as the optional prefix, adds nothing.
                            extRef.Add(new XAttribute("intAddr", (string)extRef.Attribute("iedName") + (string)extRef.Attribute("ldInst") + "/" + (string)extRef.Attribute("prefix") + (string)extRef.Attribute("lnClass") + (string)extRef.Attribute("lnInst") + "$" + (string)extRef.Attribute("doName") + "$" + (string)extRef.Attribute("daName")));
                        }
                    }
                }
            }


            //Append intaddress with DA position
            var daPosition = 0;
            // daPosition runs across every ExtRef of the whole document in document order. It is
            // not reset per IED or per Inputs, so the numbers continue from one Inputs block to
            // the next. Only ExtRefs whose data attribute is resolved get a suffix and advance the
            // counter.
            foreach (var extRef in root.Descendants(ns + "ExtRef")) {
                var atLeastOne = false;
                if (extRef.Attribute("intAddr") != null){ 
                    foreach (var ied in root.Descendants(ns + "IED")) {
                        // Resolution works inside the source IED named by the ExtRef. It goes from
                        // an LN with the same lnClass to its LNodeType, then the DO, its DOType
                        // and the DA, following the doName and daName paths.
                        if ((string)ied.Attribute("name") == (string)extRef.Attribute("iedName")){
                            foreach (var logicalNode in ied.Descendants(ns + "LN")) {
                                if (logicalNode.Attribute("lnClass") != null) { 
                                    if ((string)logicalNode.Attribute("lnClass") == (string)extRef.Attribute("lnClass")) {
                                        // An LN without a prefix or inst matches any ExtRef value
                                        // for that part. LN0 is not searched, and ldInst is not
                                        // compared.
                                        if (logicalNode.Attribute("prefix") == null || (string)logicalNode.Attribute("prefix") == (string)extRef.Attribute("prefix")) {
                                            if (logicalNode.Attribute("inst") == null || (string)logicalNode.Attribute("inst") == (string)extRef.Attribute("lnInst")) {
                                                // The LNodeType is looked up anywhere in the
                                                // document by an id equal to the LN lnType.
                                                foreach (var lNodeType in root.Descendants(ns + "LNodeType")) {
                                                    if ((string)lNodeType.Attribute("id") == (string)logicalNode.Attribute("lnType"))
                                                    {
                                                        foreach (var dataObject in lNodeType.Descendants(ns + "DO"))
                                                        {
                                                            var DataObject = dataObject;
                                                            // A dotted doName such as "Pos.sub" is looked up as
                                                            // DO Pos, then SDO sub in Pos's DOType; only the
                                                            // first two parts are used. This lookup, and its
                                                            // warning, repeat for every DO of the LNodeType.
                                                            var doNames = ((string)extRef.Attribute("doName")).Split('.');
                                                            var foundSDO = false;
                                                            if (doNames.Length > 1) {
                                                                PCMUtils.LogWarning("External Reference DO \"{0}\" has a nested structure", extRef.Attribute("doName").Value);
                                                                foreach (var DO in lNodeType.Descendants(ns + "DO")) { 
                                                                    if ((string)DO.Attribute("name") == doNames[0]) { 
                                                                        foreach (var DOType in root.Descendants(ns + "DOType")) {
                                                                            if ((string)DOType.Attribute( "id") == (string)DO.Attribute("type")) { 
                                                                                foreach (var SDO in DOType.Descendants(ns + "SDO")) {
                                                                                    if ((string)SDO.Attribute("name") == doNames[1]) {
                                                                                        DataObject = SDO;
                                                                                        foundSDO = true;
                                                                                    }
                                                                                    if (foundSDO) {
                                                                                        break;
                                                                                    }
                                                                                }
                                                                            }
                                                                            if (foundSDO) {
                                                                                break;
                                                                            }
                                                                        }
                                                                    }
                                                                    if (foundSDO) {
                                                                        break;
                                                                    }
                                                                }                                                                
                                                            }
                                                            // Without a nested match, the DO must carry the full
                                                            // doName. The DOType is then found by the type of
                                                            // the DO or the SDO that was matched.
                                                            if (foundSDO || (string)DataObject.Attribute("name") == (string)extRef.Attribute("doName")){
                                                                foreach (var dotype in root.Descendants(ns + "DOType")) {
                                                                    if ((string)dotype.Attribute("id") == (string)DataObject.Attribute("type")) {
                                                                        var daNames = ((string)extRef.Attribute("daName")).Split('.');
                                                                        foreach (var dataAttribute in dotype.Descendants(ns + "DA")) {
                                                                            var DataAttribute = dataAttribute;
                                                                            var foundBDA = false;
                                                                            // A dotted daName starts at the DA named by its
                                                                            // first part and walks through DAType BDAs, one part
                                                                            // per level. Each BDA's type gives the DAType for
                                                                            // the next level, and foundBDA is set only when the
                                                                            // last part is reached. Example: "cVal.mag.f" goes
                                                                            // from DA cVal to BDA mag in cVal's DAType, then to
                                                                            // BDA f in mag's DAType.
                                                                            if (daNames.Length > 1) {
                                                                                if ((string)dataAttribute.Attribute("name") == daNames[0]) {
                                                                                    PCMUtils.LogWarning("External Reference DA \"{0}\" has a nested structure", extRef.Attribute("daName").Value);                            
                                                                                    for (var j = 1; j < daNames.Length; j++) { 
                                                                                        var found = false;
                                                                                        foreach (var dAType in root.Descendants(ns + "DAType"))
                                                                                        {
                                                                                            if ((string)dAType.Attribute("id") == (string)DataAttribute.Attribute("type"))
                                                                                            {
                                                                                                foreach (var blockDataAttribute in dAType.Descendants(ns + "BDA")) { 
                                                                                                    if ((string)blockDataAttribute.Attribute("name") == daNames[j]) {
                                                                                                        DataAttribute = blockDataAttribute;
                                                                                                        if (j == daNames.Length - 1){ 
                                                                                                            foundBDA = true;
                                                                                                        }
                                                                                                        found = true;
                                                                                                    }
                                                                                                    if (found) {
                                                                                                        break;
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                            if (found) {
                                                                                                break;
                                                                                            }
                                                                                        }
                                                                                    }                                             
                                                                                }
                                                                            }
                                                                            // A plain daName must equal the DA name. On a match
                                                                            // the suffix is appended and the search ends for
                                                                            // this ExtRef.
                                                                            if (foundBDA || (string)DataAttribute.Attribute("name") == (string)extRef.Attribute("daName")) {
                                                                                atLeastOne = true;
                                                                                // Example: intAddr "P1LD1/XCBR1$Pos$stVal" with
                                                                                // bType "Dbpos" and daPosition 0 gives
                                                                                // "P1LD1/XCBR1$Pos$stVal_Dbpos_000". D3 pads to
                                                                                // three digits and prints more once the position
                                                                                // passes 999.
                                                                                extRef.Attribute("intAddr").Value = (string)extRef.Attribute("intAddr") + "_" + (string)DataAttribute.Attribute("bType") + "_" + daPosition.ToString("D3");
                                                                                // Enum, INT32 and FLOAT32 take two positions and
                                                                                // every other bType takes one. After Dbpos at 0, the
                                                                                // next attribute is numbered 001; if that one is
                                                                                // FLOAT32, the one after it is 003.
                                                                                if ((string)DataAttribute.Attribute("bType") == "Enum" || (string)DataAttribute.Attribute("bType") == "INT32" || (string)DataAttribute.Attribute("bType") == "FLOAT32") {
                                                                                    daPosition += 2;
                                                                                }
                                                                                else {
                                                                                    daPosition += 1;
                                                                                }                      
                                                                                break;
                                                                            }                                                            
                                                                        }
                                                                    }
                                                                    if (atLeastOne) {
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                            if (atLeastOne)
                                                            {
                                                                break;
                                                            }
                                                        }                                                   
                                                    }
                                                    if (atLeastOne)
                                                    {
                                                        break;
                                                    }                                                    
                                                }                                                
                                            }
                                        }
                                    }
                                }
                                if (atLeastOne)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }             
        }

        /// <summary>
        /// The namespace prefix in "{uri}" form, set by ReduceComplexity. Joining it with a local
        /// name gives an XName string for this document.
        /// </summary>
        public string ns = "";
        /// <summary>
        /// Name of the IED chosen by ReduceComplexity. It is empty before the call or when the file
        /// has no IED.
        /// </summary>
        public string iedToBeConfiguredName = "";
        /// <summary>
        /// Type and configVersion of the chosen IED, set alongside its name. Each is null when the
        /// IED lacks that attribute, because casting a missing XAttribute to string gives null.
        /// </summary>
        private string iedToBeConfiguredType = "";
        private string iedToBeConfiguredConfig = "";
    }
}
