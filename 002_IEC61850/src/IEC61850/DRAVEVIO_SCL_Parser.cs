/*
 * Prunes an IEC 61850 SCL file down to one IED to be configured, plus the parts of other IEDs that
 * send GOOSE data to it, and then completes the ExtRef inputs. Parse loads the file into root and
 * picks the configured IED: the first IED with an Inputs element, or else the last IED. It swaps
 * that IED with the first IED so it comes first. For every other IED it removes GSEControls, GSE
 * addresses, LDevices, LN0 data sets and LNs that the configured IED does not receive, then drops
 * type templates that nothing left refers to. An ExtRef pass sets serviceType and, unless fileid
 * is 2, source and address attributes; a last pass, skipped when isEkipRelay is set, appends a
 * data type and running tag number to each resolvable intAddr.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace IEC61850
{
    /// <summary>
    /// Holds the state of one Parse call: the loaded and pruned document, its namespace prefix and
    /// the name of the IED whose inputs are configured. Each call reloads root and resets the IED
    /// fields, so nothing from an earlier file carries over once loading succeeds.
    /// </summary>
    public class DRAVEVIO_SCL_Parser
    {
        #region XML parsing stuff

        /// <summary>
        /// The SCL document as loaded by Parse and then edited in place; it is null until the first
        /// call and afterwards holds the pruned tree with the updated ExtRefs, ready for the caller
        /// to read or save.
        /// </summary>
        public XElement root;
        /// <summary>
        /// The root element's namespace wrapped in braces, put in front of every element name
        /// looked up, so ns + "IED" finds IED elements in that namespace; attributes are read
        /// without it.
        /// </summary>
        public string ns = "";
        /// <summary>
        /// Name of the IED whose inputs are configured; each IED-level pruning step compares
        /// against it and leaves that IED untouched, editing only the others.
        /// </summary>
        public string iedToBeConfiguredName = "";
        private string iedToBeConfiguredType = "";
        private string iedToBeConfiguredConfig = "";


        /// <summary>
        /// Returns false only when the tagging pass meets an ExtRef whose doName has a nested part
        /// such as "A.B"; an element lacking an attribute read through .Value, such as an LDevice
        /// without inst, throws a NullReferenceException instead. fileid 2 limits the ExtRef pass
        /// to adding serviceType, and the file is loaded from disk on every call.
        /// </summary>
        public bool Parse(string fileName, int fileid)
        {
            bool status = true;
            // Set to 1 when a Private element of the kept type is found or an ExtRef already
            // carries serviceType; any 1 skips the final intAddr tagging pass for the whole
            // document.
            int isEkipRelay = 0;
            #region Basic initial parsing
            // XElement.Load throws on an unreadable or malformed file, and root is only assigned
            // once loading has succeeded.
            root = XElement.Load(fileName);
            ns = "{" + (string)root.Attribute("xmlns") + "}";

            // Substation sections are dropped first and no later step reads them. ToList takes a
            // snapshot, so removing elements does not disturb the enumeration; the same pattern is
            // used wherever this method removes while looping.
            foreach (XElement element in root.Elements(ns + "Substation").ToList())
            {
                element.Remove();
            }

            // Every Private element anywhere in the document is removed unless its type attribute
            // equals the one kept value; keeping even one marks the file through isEkipRelay.
            foreach (XElement element in root.Descendants(ns + "Private").ToList())
            {
                if("Ekip IEC 61850 - PLC" != (string)element.Attribute("type"))
                {
                    element.Remove();
                }
                else
                {
                    isEkipRelay = 1;
                }
            }
           
           // Reset so that a second Parse call on the same object cannot keep the previous file's
           // IED when this file yields none.
           iedToBeConfiguredName = "";
           iedToBeConfiguredType = "";
           iedToBeConfiguredConfig = "";
           bool foundIED = false;

            // The first IED in document order that has any Inputs element below it is chosen. The
            // inner loop only needs one Inputs to exist, so it reads the IED's attributes and
            // breaks at once, and foundIED carries that break out to this loop.
            foreach (XElement ied in root.Descendants(ns + "IED"))
            {
                foreach (XElement inp in ied.Descendants(ns + "Inputs"))
                {
                    iedToBeConfiguredName = (string)ied.Attribute("name");
                    iedToBeConfiguredType = (string)ied.Attribute("type");
                    iedToBeConfiguredConfig = (string)ied.Attribute("configVersion");
                    foundIED = true;
                    break;
                }
                if (foundIED)
                    break;
            }
            

            //If there is no IED to be configured, use the last IED as the IED to be configured
            if (foundIED == false)
            {
                // Each iteration overwrites the fields, which is how the last IED ends up
                // selected; with no IED in the document the fields keep their reset values.
                foreach (XElement ied in root.Descendants(ns + "IED"))
                {
                    iedToBeConfiguredName = (string)ied.Attribute("name");
                    iedToBeConfiguredType = (string)ied.Attribute("type");
                    iedToBeConfiguredConfig = (string)ied.Attribute("configVersion");
                }
            }

            // The first IED in document order decides the case: if it is the configured one
            // nothing moves, otherwise it is swapped with the configured IED when that one turns
            // up later in the scan.
            bool check = true;
            XElement temp = null;
            //make the ied to be configured the first IED in the hierarchy
            foreach (XElement element in root.Descendants(ns + "IED"))
            {
                if (check)
                {
                    if (iedToBeConfiguredName != (string)element.Attribute("name"))
                    {
                        //storing the name of first IED
                        temp = element;
                        //true till first IED found
                        check = false;
                    }
                    else
                    {
                        //IED to subscribe name already first
                        break;
                    }
                }
                else
                {
                    if (iedToBeConfiguredName == (string)element.Attribute("name"))
                    {
                        // temp is still attached to the tree, so LINQ to XML inserts a copy of it
                        // where the configured IED stood and detaches the configured IED. Example:
                        // IEDs in the order B, C, A with A configured end up as A, C, B.
                        element.ReplaceWith(temp);
                        // The now detached configured IED takes the first IED's old place; break
                        // is required because the tree under the running Descendants enumeration
                        // has just changed.
                        temp.ReplaceWith(element);
                        break;
                    }
                }
            }
            // For every other IED, a GSEControl survives only if one of its direct IEDName
            // children names the configured IED, so only control blocks that publish to it remain
            // for the later steps to rely on.
            foreach (XElement ied in root.Descendants(ns + "IED"))
            {
                if (iedToBeConfiguredName != (string)ied.Attribute("name"))
                {
                    foreach (XElement GSEControl in ied.Descendants(ns + "GSEControl").ToList())
                    {
                        bool subscribed = false;
                        foreach (XElement iedName in GSEControl.Elements(ns + "IEDName"))
                        {
                            if (iedName.Value.ToString() == iedToBeConfiguredName)
                            {
                                subscribed = true;
                                break;
                            }
                        }
                        if (!subscribed)
                        {
                            GSEControl.Remove();
                        }
                    }
                }
            }

            // GSE address entries on other IEDs' access points stay only when the IED named by
            // iedName still has a GSEControl whose name equals the entry's cbName. Because this
            // runs after the GSEControl pruning, addresses of removed blocks go too, and an access
            // point whose iedName matches no IED loses every GSE entry.
            foreach (XElement element in root.Elements(ns + "Communication").Descendants(ns + "ConnectedAP"))
            {
                string iedToBeProc = (string)element.Attribute("iedName");

                if (iedToBeConfiguredName != iedToBeProc)
                {
                    foreach (XElement GSEElement in element.Elements(ns + "GSE").ToList())
                    {
                        bool controlFound = false;
                        // IEDs are looked up here among the root's direct children only, and the
                        // break below stops at the first IED with the matching name.
                        foreach (XElement secondIED in root.Elements(ns + "IED"))
                        {
                            if (iedToBeProc == (string)secondIED.Attribute("name"))
                            {
                                foreach (XElement desc in secondIED.Descendants(ns + "GSEControl"))
                                {
                                    if (desc.Attribute("name").Value.ToString() == GSEElement.Attribute("cbName").Value.ToString())
                                    {
                                        controlFound = true;
                                    }
                                }
                                break;
                            }
                        }
                        if (!controlFound)
                        {
                            GSEElement.Remove();
                        }
                    }
                }
            }

            #region Remove LDs/LN0s and Datasets
            // For other IEDs, an LDevice stays if its inst is LD0, if it holds a GSEControl, or if
            // an FCDA in a data set named by one of the IED's GSEControls has ldInst equal to its
            // inst; anything else is removed. This runs after GSEControl pruning, so only control
            // blocks that publish to the configured IED can keep an LDevice.
            foreach (XElement ied in root.Descendants(ns + "IED"))
            {
                if (iedToBeConfiguredName != (string)ied.Attribute("name"))
                {
                    foreach (XElement LD in ied.Descendants(ns + "LDevice").ToList())
                    {
                        bool flag = true;
                        // An LDevice with inst LD0 is kept whatever it contains, and the search
                        // below is skipped for it.
                        if (LD.Attribute("inst").Value.ToString() != "LD0")
                        {
                            flag = false;
                            foreach (XElement GSE in LD.Descendants(ns + "GSEControl"))
                            {
                                flag = true;
                                break;
                            }

                            if (flag == false)
                            {
                                // GSEControls and DataSets are searched across the whole IED, not
                                // just this LDevice, so a data set in one LDevice can keep
                                // another. Example: a GSEControl with datSet DS1, where DS1 holds
                                // an FCDA with ldInst PROT, keeps LDevice PROT.
                                foreach (XElement gooseTag in ied.Descendants(ns + "GSEControl"))
                                {
                                    foreach (XElement dataSetTag in ied.Descendants(ns + "DataSet"))
                                    {
                                        if (dataSetTag.Attribute("name").Value.ToString() == gooseTag.Attribute("datSet").Value.ToString())
                                        {
                                            foreach (XElement fcdaTag in dataSetTag.Descendants(ns + "FCDA"))
                                            {
                                                if (fcdaTag.Attribute("ldInst").Value.ToString() == LD.Attribute("inst").Value.ToString())
                                                {
                                                    flag = true;
                                                    break;
                                                }
                                            }
                                        }
                                        // A matching FCDA sets flag, which ends the DataSet loop
                                        // here and the GSEControl loop below; otherwise every
                                        // GSEControl and DataSet pair is tried.
                                        if (flag == true)
                                            break;
                                    }
                                    if (flag == true)
                                        break;
                                }
                            }
                        }

                        if (flag == false)
                        {
                            // Removing the LDevice also takes its LN0, LNs and data sets out of
                            // the tree, so later LDevices of the same IED are checked against the
                            // reduced tree.
                            LD.Remove();
                        }
                    }
                }
            }
            #endregion

            #region Remove LN0 datasets that are not used in GSE Control
            // Within each LN0 of the other IEDs, a DataSet survives only when a GSEControl in that
            // same LN0 names it through datSet; every other data set there is removed, whatever
            // else might refer to it.
            foreach (XElement ied in root.Descendants(ns + "IED"))
            {
                if (iedToBeConfiguredName != (string)ied.Attribute("name"))
                {
                    foreach (XElement logicalNodeZeroTag in ied.Descendants(ns + "LN0"))
                    {
                        foreach (XElement dataSetTag in logicalNodeZeroTag.Elements(ns + "DataSet").ToList())
                        {
                            bool addDataset = false;
                            foreach (XElement gooseTag in logicalNodeZeroTag.Elements(ns + "GSEControl"))
                            {
                                //determining the dataset to which GOOSE control is linked
                                if (dataSetTag.Attribute("name").Value.ToString() == gooseTag.Attribute("datSet").Value.ToString())
                                {
                                    //if linked, do not remove
                                    addDataset = true;
                                    break;
                                }
                            }
                            if (addDataset == false)
                            {
                                dataSetTag.Remove();
                            }
                        }

                    }
                }
            }
            #endregion

            #region Remove LN that serve no Purpose
            // A logical node of another IED stays only when an FCDA in a remaining LN0 data set of
            // the same IED names it. It relies on the data sets pruned just above, so only nodes
            // whose data is sent by a control block addressed to the configured IED are kept; LN0
            // elements have a different element name and are never removed here.
            foreach (XElement ied in root.Descendants(ns + "IED"))
            {
                if (iedToBeConfiguredName != (string)ied.Attribute("name"))
                {
                    //determine if LN belongs to protection or not
                    foreach (XElement LN in ied.Descendants(ns + "LN").ToList())
                    {
                        bool LNFound = false;
                        foreach (XElement LN0 in ied.Descendants(ns + "LN0"))
                        {
                            foreach (XElement DS in LN0.Elements(ns + "DataSet"))
                            {
                                foreach (XElement FCDA in DS.Elements(ns + "FCDA"))
                                {
                                    //if LN consists of logical class, prefix and instance
                                    if (FCDA.Attribute("lnClass").Value.ToString() == LN.Attribute("lnClass").Value.ToString())
                                    {
                                        // Both names are built as prefix + lnClass + instance,
                                        // skipping absent parts. Example: an FCDA with prefix "P",
                                        // lnClass "PTOC" and lnInst "1" gives "PPTOC1", which
                                        // equals the name of an LN with prefix "P", lnClass "PTOC"
                                        // and inst "1".
                                        string fcdaLNName = "";
                                        string lnName = "";
                                        if (FCDA.Attribute("prefix") != null)
                                        {
                                            fcdaLNName += FCDA.Attribute("prefix").Value.ToString();
                                        }
                                        if (FCDA.Attribute("lnClass") != null)
                                        {
                                            fcdaLNName += FCDA.Attribute("lnClass").Value.ToString();
                                        }
                                        if (FCDA.Attribute("lnInst") != null)
                                        {
                                            fcdaLNName += FCDA.Attribute("lnInst").Value.ToString();
                                        }
                                        if (LN.Attribute("prefix") != null)
                                        {
                                            lnName += LN.Attribute("prefix").Value.ToString();
                                        }
                                        if (LN.Attribute("lnClass") != null)
                                        {
                                            lnName += LN.Attribute("lnClass").Value.ToString();
                                        }
                                        if (LN.Attribute("inst") != null)
                                        {
                                            lnName += LN.Attribute("inst").Value.ToString();
                                        }
                                        // The FCDA's ldInst takes no part in the comparison, so a
                                        // matching FCDA in any LDevice of the IED keeps the node.
                                        if (fcdaLNName == lnName)
                                        {
                                            LNFound = true;
                                            break;
                                        }
                                    }
                                }
                                if (LNFound == true)
                                    break;
                            }
                            if (LNFound == true)
                                break;
                        }

                        //If LN does not belong to protection, it will be removed
                        if (LNFound == false)
                        {
                            LN.Remove();
                        }
                    }
                }
            }
            #endregion
            #endregion

            #region remove unused LNode
            //remove LNode Type
            foreach (XElement DTT in root.Elements(ns + "DataTypeTemplates").Elements(ns + "LNodeType").ToList())
            {
                // An LNodeType stays when its id equals the lnType of any LN0 or LN left in any
                // IED, the configured one included. It runs after the LN pruning, so the types of
                // removed nodes are dropped.
                bool lnodeUsed = false;
                foreach (XElement ied in root.Descendants(ns + "IED"))
                {
                    foreach (XElement LN0 in ied.Descendants(ns + "LN0"))
                    {
                        // Every LN0 and LN is read through .Value for lnType, so one without
                        // lnType throws here.
                        if (DTT.Attribute("id").Value.ToString() == LN0.Attribute("lnType").Value.ToString())
                        {
                            lnodeUsed = true;
                            break;
                        }
                    }
                    if (lnodeUsed)
                        break;

                    foreach (XElement LN in ied.Descendants(ns + "LN"))
                    {
                        if (DTT.Attribute("id").Value.ToString() == LN.Attribute("lnType").Value.ToString())
                        {
                            lnodeUsed = true;
                            break;
                        }
                    }
                    if (lnodeUsed)
                        break;
                }
                if (!lnodeUsed)
                    DTT.Remove();
            }
            #endregion

            #region remove unused DO child - do/sdo
            //Parsing twice to account for nested DOType
            for (int i = 0; i < 2; i++)
            {
                // Each pass keeps a DOType that a DO of a remaining LNodeType or an SDO of a
                // remaining DOType names in type. Example: DOType A is used by no DO, and only A's
                // SDO uses DOType B. If B comes first, pass one keeps B while A still exists and
                // removes A, and pass two removes B; if A comes first, both go in pass one. Either
                // way a chain of two unused types is cleared.
                foreach (XElement DOType in root.Elements(ns + "DataTypeTemplates").Elements(ns + "DOType").ToList())
                {
                    // 0 for not found, 1 for child found and 2 for parent found
                    int removalDecide = 0;
                    //target node found in part of that LN instance
                    //look in lnode sdo
                    foreach (XElement DO in root.Elements(ns + "DataTypeTemplates").Elements(ns + "LNodeType").Elements(ns + "DO"))
                    {
                        if (DOType.Attribute("id").Value.ToString() == DO.Attribute("type").Value.ToString())
                        {
                            removalDecide = 2;
                            break;
                        }
                    }

                    if (removalDecide == 0)
                    {
                        //target node found in part of that DO instance
                        //look in dotype do
                        foreach (XElement SDO in root.Elements(ns + "DataTypeTemplates").Elements(ns + "DOType").Elements(ns + "SDO"))
                        {
                            if (DOType.Attribute("id").Value.ToString() == SDO.Attribute("type").Value.ToString())
                            {
                                removalDecide = 1;
                                break;
                            }
                        }
                    }

                    //if something found, then take no action
                    //if not found in any ref, DOType is unused
                    //if not found remove
                    if (removalDecide == 0)
                    {
                        DOType.Remove();
                    }
                }
            }
            #endregion

            #region remove unused DAType
            // Same two-pass rule as for DOType: a DAType stays when a BDA in any remaining DAType
            // or a DA in any remaining DOType names it in type. It runs after DOType removal, so
            // DATypes used only by removed DOTypes go; BDAs and DAs without a type attribute are
            // skipped rather than read.
            for (int i = 0; i < 2; i++)
            {
                foreach (XElement DAType in root.Elements(ns + "DataTypeTemplates").Elements(ns + "DAType").ToList())
                {
                    int removalDecide = 0;
                    foreach (XElement BDA in root.Elements(ns + "DataTypeTemplates").Elements(ns + "DAType").Elements(ns + "BDA"))
                    {
                        //target node found in part of that BDA instance
                        if (BDA.Attribute("type") != null && DAType.Attribute("id").Value.ToString() == BDA.Attribute("type").Value.ToString())
                        {
                            removalDecide = 1;
                            break;
                        }
                    }
                    if (removalDecide == 0)
                    {
                        foreach (XElement DA in root.Elements(ns + "DataTypeTemplates").Elements(ns + "DOType").Elements(ns + "DA"))
                        {
                            //target node found in part of that DA instance
                            if (DA.Attribute("type") != null && DAType.Attribute("id").Value.ToString() == DA.Attribute("type").Value.ToString())
                            {
                                removalDecide = 2;
                                break;
                            }
                        }
                    }
                    if (removalDecide == 0)
                    {
                        DAType.Remove();
                    }
                }
            }
            #endregion

            #region remove unused Enumtype
            // EnumTypes get a single pass after the DAType passes and stay only when a remaining
            // BDA or DA names them in type, so enums used only by removed DATypes or DOTypes are
            // dropped as well.
            foreach (XElement EnumType in root.Elements(ns + "DataTypeTemplates").Elements(ns + "EnumType").ToList())
            {
                int removalDecide = 0;
                foreach (XElement BDA in root.Elements(ns + "DataTypeTemplates").Elements(ns + "DAType").Elements(ns + "BDA"))
                {
                    //target node found in part of that BDA instance
                    if (BDA.Attribute("type") != null && EnumType.Attribute("id").Value.ToString() == BDA.Attribute("type").Value.ToString())
                    {
                        removalDecide = 1;
                        break;
                    }
                }
                if (removalDecide == 0)
                {
                    foreach (XElement DA in root.Elements(ns + "DataTypeTemplates").Elements(ns + "DOType").Elements(ns + "DA"))
                    {
                        if (DA.Attribute("type") != null && EnumType.Attribute("id").Value.ToString() == DA.Attribute("type").Value.ToString())
                        {
                            removalDecide = 2;
                            break;
                        }
                    }
                }
                if (removalDecide == 0)
                {
                    EnumType.Remove();
                }
            }
            #endregion

            #region ExtRef update
            // ExtRef inputs under every IED, not only the configured one, are processed here. For
            // each Inputs element, control block names and LDevice instances are collected from
            // the publishing IED and handed out front first, one pair per ExtRef.
            foreach (XElement IED in root.Descendants(ns + "IED"))
            {
                foreach (XElement inputs in IED.Descendants(ns + "Inputs"))
                {
                    // currentIED and both lists start empty, so the first ExtRef of each Inputs
                    // element always triggers a search.
                    string currentIED = "";

                    string selGseName = "";
                    string selLDName = "";

                    // gseNameList holds control block names and ldNameList the matching LDevice
                    // instances for successive ExtRefs; each ExtRef takes the front entry of each.
                    IList<string> gseNameList = new List<string>();
                    IList<string> ldNameList = new List<string>();

                    foreach (XElement extRef in inputs.Descendants(ns + "ExtRef"))
                    {
                        // Lists are rebuilt when the ExtRef names a different IED than the
                        // previous one or when the entries are used up; otherwise consecutive
                        // ExtRefs to the same IED consume entries built for the first of them.
                        // With fileid 2 nothing is consumed, so a rebuild happens only on a change
                        // of IED or while the lists stay empty.
                        if ((currentIED != extRef.Attribute("iedName").Value) || (gseNameList.Count == 0))
                        {
                            bool flag = false;
                            gseNameList.Clear();
                            ldNameList.Clear();
                            currentIED = extRef.Attribute("iedName").Value;
                            // Up to three searches run in turn, each only if the previous one
                            // added nothing: by ldInst with lnClass and lnInst matched, by
                            // srcLDInst or ldInst with the same match, then by srcLDInst or ldInst
                            // with data sets taken from anywhere in the IED and lnClass alone.
                            foreach (XElement ied in root.Descendants(ns + "IED"))
                            {
                                if (ied.Attribute("name").Value == extRef.Attribute("iedName").Value)
                                {
                                    foreach (XElement ld in ied.Descendants(ns + "LDevice"))
                                    {
                                        if (ld.Attribute("inst").Value == extRef.Attribute("ldInst").Value)
                                        {
                                            // Only GSEControls that list the configured IED in an
                                            // IEDName are considered; GSEControls anywhere in the
                                            // IED are tried against the data sets of the selected
                                            // LDevice.
                                            foreach (XElement pubBlk in ied.Descendants(ns + "GSEControl"))
                                            {
                                                foreach (XElement peer in pubBlk.Descendants(ns + "IEDName"))
                                                {
                                                    if (peer.Value == iedToBeConfiguredName)
                                                    {
                                                        foreach (XElement dataSet in ld.Descendants(ns + "DataSet"))
                                                        {
                                                            if (dataSet.Attribute("name").Value == pubBlk.Attribute("datSet").Value)
                                                            {
                                                                bool found = false;
                                                                foreach (XElement datasetElement in dataSet.Descendants(ns + "FCDA"))
                                                                {

                                                                    // A missing lnInst matches a missing or empty one.
                                                                    // Once an FCDA matches, found makes every later FCDA
                                                                    // of the data set add an entry too. Example: FCDAs
                                                                    // for GGIO1, GGIO2 and GGIO3 and an ExtRef for GGIO2
                                                                    // add two entries, for GGIO2 and GGIO3; this ExtRef
                                                                    // takes the first, and the next ExtRef to the same
                                                                    // IED takes the second.
                                                                    if ((datasetElement.Attribute("lnClass").Value == extRef.Attribute("lnClass").Value && ((string)datasetElement.Attribute("lnInst") ?? "") == ((string)extRef.Attribute("lnInst") ?? "")) || found)
                                                                    {
                                                                        gseNameList.Add(pubBlk.Attribute("name").Value);
                                                                        ldNameList.Add(ld.Attribute("inst").Value);
                                                                        found = true;
                                                                        flag = true;
                                                                    }
                                                                }
                                                            }

                                                            // Once flag is set, this ends the DataSet loop and
                                                            // the check below ends the IEDName loop; the
                                                            // GSEControl loop has no such check and moves on to
                                                            // the next control block.
                                                            if (flag)
                                                                break;
                                                        }

                                                    }
                                                    if (flag)
                                                        break;
                                                }
                                            }
                                        }
                                    }

                                    // Second search: when the ExtRef has srcLDInst, it selects the
                                    // LDevice instead of ldInst; the FCDA match is the same as in
                                    // the first search.
                                    if (!flag)
                                    {
                                        string selLDInst = extRef.Attribute("ldInst").Value;
                                        if (extRef.Attribute("srcLDInst") != null)
                                        {
                                            selLDInst = extRef.Attribute("srcLDInst").Value;
                                        }
                                        foreach (XElement ld in ied.Descendants(ns + "LDevice"))
                                        {
                                            if (ld.Attribute("inst").Value == selLDInst)
                                            {
                                                foreach (XElement pubBlk in ied.Descendants(ns + "GSEControl"))
                                                {
                                                    foreach (XElement peer in pubBlk.Descendants(ns + "IEDName"))
                                                    {
                                                        if (peer.Value == iedToBeConfiguredName)
                                                        {
                                                            foreach (XElement dataSet in ld.Descendants(ns + "DataSet"))
                                                            {
                                                                if (dataSet.Attribute("name").Value == pubBlk.Attribute("datSet").Value)
                                                                {
                                                                    bool datasetFound = false;
                                                                    foreach (XElement datasetElement in dataSet.Descendants(ns + "FCDA"))
                                                                    {
                                                                        if ((datasetElement.Attribute("lnClass").Value == extRef.Attribute("lnClass").Value && ((string)datasetElement.Attribute("lnInst") ?? "") == ((string)extRef.Attribute("lnInst") ?? "")) || datasetFound)
                                                                        {
                                                                            gseNameList.Add(pubBlk.Attribute("name").Value);
                                                                            ldNameList.Add(ld.Attribute("inst").Value);
                                                                            datasetFound = true;
                                                                            flag = true;
                                                                        }
                                                                    }
                                                                }

                                                                if (flag)
                                                                    break;
                                                            }

                                                        }
                                                        if (flag)
                                                            break;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // Third search: data sets come from anywhere in the IED, FCDAs
                                    // match on lnClass alone with lnInst ignored, and the LDevice
                                    // entry is the one enclosing the GSEControl rather than the
                                    // one selected by inst.
                                    if (!flag)
                                    {
                                        string selLDInst = extRef.Attribute("ldInst").Value;
                                        if (extRef.Attribute("srcLDInst") != null)
                                        {
                                            selLDInst = extRef.Attribute("srcLDInst").Value;
                                        }
                                        foreach (XElement ld in ied.Descendants(ns + "LDevice"))
                                        {
                                            if (ld.Attribute("inst").Value == selLDInst)
                                            {
                                                foreach (XElement pubBlk in ied.Descendants(ns + "GSEControl"))
                                                {
                                                    foreach (XElement peer in pubBlk.Descendants(ns + "IEDName"))
                                                    {
                                                        if (peer.Value == iedToBeConfiguredName)
                                                        {
                                                            foreach (XElement dataSet in ied.Descendants(ns + "DataSet"))
                                                            {
                                                                if (dataSet.Attribute("name").Value == pubBlk.Attribute("datSet").Value)
                                                                {
                                                                    bool datasetFound = false;
                                                                    foreach (XElement datasetElement in dataSet.Descendants(ns + "FCDA"))
                                                                    {
                                                                        if (datasetElement.Attribute("lnClass").Value == extRef.Attribute("lnClass").Value || datasetFound)
                                                                        {
                                                                            gseNameList.Add(pubBlk.Attribute("name").Value);

                                                                            // Walks up from the GSEControl to its enclosing
                                                                            // LDevice; the loop starts at the direct parent and
                                                                            // ends with null at the top of the tree when no
                                                                            // LDevice encloses it, in which case no LDevice
                                                                            // entry is added and flag stays as it was.
                                                                            XElement parent = pubBlk;
                                                                            do
                                                                            {
                                                                                parent = parent.Parent;
                                                                            }
                                                                            while (parent != null && parent.Name != ns + "LDevice");

                                                                            if (parent != null)
                                                                            {
                                                                                ldNameList.Add(parent.Attribute("inst").Value);
                                                                                datasetFound = true;
                                                                                flag = true;
                                                                            }
                                                                        }
                                                                    }
                                                                }

                                                                if (flag)
                                                                    break;
                                                            }

                                                        }
                                                        if (flag)
                                                            break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                //first break if found
                                if (flag)
                                {
                                    // Once an IED with the ExtRef's name has produced entries, the
                                    // IED search stops; an IED that produced none lets the scan go
                                    // on through the remaining IEDs.
                                    break;
                                }
                            }
                        }
                        //making subscriber as GOOSE
                        if (extRef.Attribute("serviceType") == null)
                        {
                            extRef.Add(new XAttribute("serviceType", "GOOSE"));
                        }
                        else
                        {
                            // An ExtRef that already had serviceType marks the file just as a kept
                            // Private element does, so the final tagging pass is skipped for the
                            // whole document.
                            isEkipRelay = 1;
                        }
                        // With fileid 2 the ExtRefs receive only serviceType; srcCBName,
                        // srcLDInst, srcLNClass and intAddr are left as they are.
                        if (fileid != 2)
                        {
                            // With no entries, srcCBName and srcLDInst are not added to this
                            // ExtRef, though srcLNClass and intAddr still are.
                            if (gseNameList.Count == 0 || ldNameList.Count == 0)
                            {
                                selGseName = null;
                                selLDName = null;
                            }
                            else
                            {
                                // The front pair is consumed even when the ExtRef already has
                                // srcCBName or srcLDInst, so each ExtRef uses up one entry whether
                                // or not it writes it.
                                selGseName = gseNameList[0];
                                gseNameList.Remove(gseNameList[0]);
                                selLDName = ldNameList[0];
                                ldNameList.Remove(ldNameList[0]);
                            }

                            if (extRef.Attribute("srcCBName") == null && selGseName != null)
                            {
                                extRef.Add(new XAttribute("srcCBName", selGseName));
                            }
                            if (extRef.Attribute("srcLDInst") == null && selLDName != null)
                            {
                                extRef.Add(new XAttribute("srcLDInst", selLDName));
                            }
                            // srcLNClass defaults to LLN0 on every ExtRef without one, whether or
                            // not a control block was found.
                            if (extRef.Attribute("srcLNClass") == null)
                            {
                                extRef.Add(new XAttribute("srcLNClass", "LLN0"));
                            }
                            if (extRef.Attribute("intAddr") == null)
                            {
                                // Built as iedName + ldInst + "/" + prefix + lnClass + lnInst +
                                // "$" + doName + "$" + daName. An absent attribute, such as the
                                // optional prefix, adds nothing.
                                extRef.Add(new XAttribute("intAddr", (string)extRef.Attribute("iedName") + (string)extRef.Attribute("ldInst") + "/" + (string)extRef.Attribute("prefix") + (string)extRef.Attribute("lnClass") + (string)extRef.Attribute("lnInst") + "$" + (string)extRef.Attribute("doName") + "$" + (string)extRef.Attribute("daName")));
                            }
                        }
                        // To differentiate serviceTypes: // 1. Extref element of IEC 61850-7-4 Tag is not present by default [1] // 2. For GOOSE I/Os, serviceType is “GOOSE” [2] // 3. For Sampled value I/Os (we currently don’t have it in custom logic), serviceType, “SMV” [2] // 4. Custom logic currently might not have any I/Os which can be polled thru reporting, // so we don’t have to worry about this this being set as “report” [2]
                    }
                }
            }

            //condition to avoid Industrial panel logic checkin errors while we figure out why this function is throwing the address mismatch error
            if (isEkipRelay == 0)
            {
                // Runs over every ExtRef in document order and appends "_" + bType + "_" + a
                // three-digit SOETag to each one whose data attribute can be resolved. SOETag
                // starts at 0 on each call and counts across all IEDs and Inputs elements.
                int SOETag = 0;
                foreach (XElement ExtRef in root.Descendants(ns + "ExtRef"))
                {
                    bool ExtRefFound = false;

                    // Only ExtRefs that already have intAddr, from the file or from the step
                    // above, are examined; others are skipped and take no tag number.
                    if (ExtRef.Attribute("intAddr") != null)
                    {
                        foreach (XElement selIED in root.Descendants(ns + "IED"))
                        {
                            if ((string)selIED.Attribute("name") == (string)ExtRef.Attribute("iedName"))
                            {
                                foreach (XElement selLN in selIED.Descendants(ns + "LN"))
                                {
                                    if (selLN.Attribute("lnClass") != null && (string)selLN.Attribute("lnClass") == (string)ExtRef.Attribute("lnClass"))
                                    {
                                        // lnClass must match, while an LN without prefix or
                                        // without inst matches whatever the ExtRef gives for that
                                        // part.
                                        if (selLN.Attribute("prefix") == null || (string)selLN.Attribute("prefix") == (string)ExtRef.Attribute("prefix"))
                                        {
                                            //Added - EKIP has Empty Inst
                                            if (selLN.Attribute("inst") == null || (string)selLN.Attribute("inst") == (string)ExtRef.Attribute("lnInst"))
                                            {
                                         
                                                //Procedure to Identify the LNodeType
                                                foreach (XElement selLNT in root.Descendants(ns + "LNodeType"))
                                                {
                                                    // The LN's lnType selects the LNodeType whose DOs
                                                    // are searched for the ExtRef's doName.
                                                    if ((string)selLNT.Attribute("id") == (string)selLN.Attribute("lnType"))
                                                    {
                                                        foreach (XElement selDO in selLNT.Descendants(ns + "DO"))
                                                        {
                                                            XElement selDOTemp = selDO;

                                                            // Splitting on '.' gives one part for a plain name
                                                            // and more parts for a nested one reached through
                                                            // SDOs.
                                                            string[] DONodeParts = ((string)ExtRef.Attribute("doName")).Split(new Char[] { '.' });
                                                            bool addInt = false;

                                                            // A nested doName shows a modal error box, which
                                                            // blocks until dismissed, and marks the result
                                                            // false, yet is still resolved one level down: the
                                                            // DO named by the first part, its DOType, then the
                                                            // SDO named by the second part. Parts after the
                                                            // second are not read.
                                                            if (DONodeParts.Length > 1)
                                                            {
                                                                System.Windows.Forms.MessageBox.Show("External Reference DO \"" + ExtRef.Attribute("doName").Value + "\" has a nested structure", "Error: nested DO in ExtRef", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                                                                // The nested lookup does not depend on the DO the
                                                                // loop visits, so the loop ends after it and the
                                                                // message is shown once for the ExtRef.
                                                                status = false;

                                                                foreach (XElement parentElement in selLNT.Descendants(ns + "DO"))
                                                                {
                                                                    if ((string)parentElement.Attribute("name") == DONodeParts[0])
                                                                    {
                                                                        foreach (XElement selDOType in root.Descendants(ns + "DOType"))
                                                                        {
                                                                            if ((string)selDOType.Attribute("id") == (string)parentElement.Attribute("type"))
                                                                            {
                                                                                foreach (XElement childElement in selDOType.Descendants(ns + "SDO"))
                                                                                {
                                                                                    if ((string)childElement.Attribute("name") == DONodeParts[1])
                                                                                    {
                                                                                        selDOTemp = childElement;
                                                                                        addInt = true;
                                                                                    }

                                                                                    if (addInt)
                                                                                        break;
                                                                                }
                                                                            }
                                                                            if (addInt)
                                                                                break;
                                                                        }
                                                                    }

                                                                    if (addInt)
                                                                        break;
                                                                }


                                                            }

                                                            // Either the SDO found through a nested name or a DO
                                                            // whose name equals the whole doName leads on to the
                                                            // data attributes of its DOType.
                                                            if (addInt || (string)selDOTemp.Attribute("name") == (string)ExtRef.Attribute("doName"))
                                                            {

                                                                foreach (XElement selDOType in root.Descendants(ns + "DOType"))
                                                                {
                                                                    if ((string)selDOType.Attribute("id") == (string)selDOTemp.Attribute("type"))
                                                                    {
                                                                        string[] DANodeParts = ((string)ExtRef.Attribute("daName")).Split(new Char[] { '.' });
                                                                        foreach (XElement selDA in selDOType.Descendants(ns + "DA"))
                                                                        {
                                                                            XElement selDATemp = selDA;
                                                                            bool daFound = false;
                                                                            // A nested daName shows an error box when the DA
                                                                            // named by its first part is reached, leaving status
                                                                            // unchanged, then follows each later part through
                                                                            // the BDAs of the DAType named by the current
                                                                            // element's type.
                                                                            if (DANodeParts.Length > 1 && (string)selDA.Attribute("name") == DANodeParts[0])
                                                                            {
                                                                                System.Windows.Forms.MessageBox.Show("External Reference DA \"" + ExtRef.Attribute("daName").Value + "\" has a nested structure", "Error: nested DA in ExtRef", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error, System.Windows.Forms.MessageBoxDefaultButton.Button1);

                                                                                for (int j = 1; j < DANodeParts.Length; ++j)
                                                                                {
                                                                                    bool childContainerFound = false;
                                                                                    //Special condition, to handled nested SDO under SDO case. Some level of recursion would be best
                                                                                    foreach (XElement selDAType in root.Descendants(ns + "DAType"))
                                                                                    {
                                                                                        // Each level looks up the DAType whose id equals the
                                                                                        // current element's type and takes its BDA named by
                                                                                        // the next part.
                                                                                        if ((string)selDAType.Attribute("id") == (string)selDATemp.Attribute("type"))
                                                                                        {
                                                                                            foreach (XElement childElement in selDAType.Descendants(ns + "BDA"))
                                                                                            {
                                                                                                if ((string)childElement.Attribute("name") == DANodeParts[j])
                                                                                                {
                                                                                                    selDATemp = childElement;
                                                                                                    // daFound is set only when the last part of daName
                                                                                                    // is matched as a BDA.
                                                                                                    if (j == DANodeParts.Length - 1)
                                                                                                    {
                                                                                                        daFound = true;
                                                                                                    }
                                                                                                    childContainerFound = true;
                                                                                                }

                                                                                                if (childContainerFound)
                                                                                                    break;
                                                                                            }
                                                                                        }
                                                                                        if (childContainerFound)
                                                                                            break;
                                                                                    }
                                                                                }
                                                                            }

                                                                            // A plain daName matches when the DA's name equals
                                                                            // it; a nested one is accepted through daFound.
                                                                            if (daFound || (string)selDATemp.Attribute("name") == (string)ExtRef.Attribute("daName"))
                                                                            {
                                                                                ExtRefFound = true;
                                                                                // D3 pads SOETag to three digits, so 7 becomes
                                                                                // "007". Example: intAddr "IED1LD1/GGIO1$Ind1$stVal"
                                                                                // on a DA of bType BOOLEAN with SOETag 0 becomes
                                                                                // "IED1LD1/GGIO1$Ind1$stVal_BOOLEAN_000".
                                                                                ExtRef.Attribute("intAddr").Value = (string)ExtRef.Attribute("intAddr") + "_" + (string)selDATemp.Attribute("bType") + "_" + SOETag.ToString("D3");

                                                                                //Since We put two bits for DataType Enum, increase the SOETag by 2. Use the if condition if more DataTypes are found
                                                                                if ((string)selDATemp.Attribute("bType") == "Enum" || (string)selDATemp.Attribute("bType") == "INT32" || (string)selDATemp.Attribute("bType") == "FLOAT32")
                                                                                {
                                                                                    // Example: a BOOLEAN takes tag 000, an Enum then
                                                                                    // takes 001, and the next ExtRef gets 003. The break
                                                                                    // skips the single step below.
                                                                                    SOETag += 2;
                                                                                    break;
                                                                                }

                                                                                // Reached only for the other bTypes, which advance
                                                                                // the tag by one.
                                                                                SOETag += 1;

                                                                                break;
                                                                            }
                                                                        }
                                                                    }


                                                                    if (ExtRefFound)
                                                                        break;
                                                                }
                                                            }

                                                            // For a plain doName the DO loop goes on until some
                                                            // DO yields a tagged data attribute.
                                                            if (ExtRefFound || DONodeParts.Length > 1)
                                                                break;
                                                        }
                                                    }

                                                    if (ExtRefFound)
                                                        break;
                                                }
                                            }
                                        }
                                    }

                                    // Stops trying further LNs of this IED once the ExtRef has
                                    // been tagged.
                                    if (ExtRefFound)
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            // status is true unless a nested doName was met in the tagging pass; the pruned and
            // updated document is left in root.
            return status;
        }

        #endregion

    }
}
