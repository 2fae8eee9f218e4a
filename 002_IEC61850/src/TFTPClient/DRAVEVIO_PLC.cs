/*
 * Turns the operand and result selections made on a form into a text instruction for a small PLC.
 * Signal strings are first split into Descriptor records by LoadInputList and LoadOutputList.
 * DRAVEVIO_PLC then builds a fixed set of operators: AND, OR, three breaker-position tests,
 * OR_MASK and AND_MASK. Each operator's CreateInstruction reads combo boxes and check boxes named
 * by slot number, looks up their text in the descriptor lists, and appends comma-separated tokens
 * ending in an operator code and an optional store token. Operator indexes come from a static
 * counter shared by every operator instance. TransferOptions separately holds the four settings of
 * one TFTP transfer.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System;

namespace TFTPClient
{
    /// <summary>
    /// Holds the action, the local and remote file names and the host of one transfer. Being a
    /// struct, it is copied on assignment, so a setter called on a copy leaves the original
    /// unchanged.
    /// </summary>
    public struct TransferOptions
    {
        private TFTPClient.TransferType _action;
        private string _localFilename;
        private string _remoteFilename;
        private string _host;

        public TFTPClient.TransferType Action
        {
            get { return _action; }
            set { _action = value; }
        }

        public string LocalFilename
        {
            get { return _localFilename; }
            set { _localFilename = value; }
        }

        public string RemoteFilename
        {
            get { return _remoteFilename; }
            set { _remoteFilename = value; }
        }

        public string Host
        {
            get { return _host; }
            set { _host = value; }
        }
    }
}

namespace IEC61850
{
    /// <summary>
    /// One parsed signal string. Label keeps the full text, and fields holds the pieces that
    /// CreateInstruction matches against combo box text and writes into the instruction.
    /// </summary>
    public class Descriptor
    {
        public String Label;    // Complete: LDeviceName/LPHD0.FeederProt.LPHD0$ST$PhyNam$vendorAlt
        /// <summary>
        /// For inputs, fields[0] + "/" + fields[1] is the text a combo box must show to match, and
        /// fields[3] is the number written after "I". For outputs, fields[0] is the matched name
        /// and fields[2] is the code that is written.
        /// </summary>
        public String[] fields;
        /// <summary>
        /// Both loaders set this to false.
        /// </summary>
        public bool used;
    };

    /// <summary>
    /// Owns the parsed input and output signal lists and the fixed set of operators that a form can
    /// offer, each operator identified by its position in the operators list.
    /// </summary>
    public class DRAVEVIO_PLC
    {
        /// <summary>
        /// Each entry has the shape name_TYPE_code. Passed through LoadOutputList, "Temporary
        /// 1_BOOLEAN_B40" splits into fields "Temporary 1", "BOOLEAN" and "B40". A combo box
        /// showing "Temporary 1" therefore matches it, and "B40" is written into the instruction.
        /// Names must not contain "/" or "_", because either one would shift the fields.
        /// </summary>
        public static readonly List<string> outputReferences = new List<string> {
"ZS In Remote - S timing_BOOLEAN_B11",
"ZS In Remote - S2 timing_BOOLEAN_B12",
"ZS In Remote - G timing_BOOLEAN_B13",
"ZS In Remote - Gext timing_BOOLEAN_B14",
"ZS In Remote - D bk timing_BOOLEAN_B15",
"ZS In Remote - D fw timing_BOOLEAN_B16",
"ZS In Remote - D timing_BOOLEAN_B17",
"Remote Programmable Status E_BOOLEAN_B24",
"Remote Programmable Status F_BOOLEAN_B25",
"Remote Programmable Status G_BOOLEAN_B26",
"Remote Programmable Status H_BOOLEAN_B27",
"Remote Programmable Status I_BOOLEAN_B30",
"Remote Programmable Status L_BOOLEAN_B31",
"Remote Programmable Status M_BOOLEAN_B32",
"Remote Programmable Status N_BOOLEAN_B33",
"Remote Programmable Status O_BOOLEAN_B34",
"Remote Programmable Status P_BOOLEAN_B35",
"Remote Programmable Status Q_BOOLEAN_B36",
"Remote Programmable Status R_BOOLEAN_B37",
"Temporary 1_BOOLEAN_B40",
"Temporary 2_BOOLEAN_B41",
"Temporary 3_BOOLEAN_B42",
"Temporary 4_BOOLEAN_B43",
"Temporary 5_BOOLEAN_B44",
"Temporary 6_BOOLEAN_B45",
"Temporary 7_BOOLEAN_B46",
"Temporary 8_BOOLEAN_B47"
        };

        /// <summary>
        /// Filled by LoadInputList. Each load clears it first, so a second call replaces the list
        /// rather than appending to it.
        /// </summary>
        public List<Descriptor> inputList;  // id Descriptor
        public List<Descriptor> outputList; // id Descriptor

        /// <summary>
        /// The list order matches each operator's index, as long as the static counter was reset
        /// just before they were built.
        /// </summary>
        public List<DRAVEVIO_PLC_Operator> operators;

        public DRAVEVIO_PLC()
        {
            inputList = new List<Descriptor>();
            outputList = new List<Descriptor>();

            // The counter is static and each operator constructor takes its index from it.
            // Resetting it here, before any operator is built, makes each index equal the
            // operator's position in the list: AND 0, OR 1, CB on 2, CB off 3, CB bad-state 4,
            // OR_MASK 5, AND_MASK 6. Creating another DRAVEVIO_PLC, or any other operator, moves
            // the counter for every later operator.
            DRAVEVIO_PLC_Operator.nOperators = 0;
            operators = new List<DRAVEVIO_PLC_Operator>();
            // Declares eight operand slots, so maxInputs becomes 8. The AND and OR
            // CreateInstruction loops are bounded by MAX_OPERANDS rather than maxInputs, so they
            // read comboBox1 to comboBox8 either way.
            DRAVEVIO_PLC_Operator operator1 = new DRAVEVIO_PLC_AND_Operator("AND", DRAVEVIO_PLC_Types.PLC_BOOLEAN, DRAVEVIO_PLC_Types.PLC_BOOLEAN);
            operator1.AddInput(DRAVEVIO_PLC_Types.PLC_BOOLEAN, "operator 1");
            operator1.AddInput(DRAVEVIO_PLC_Types.PLC_BOOLEAN, "operator 2");
            operator1.AddInput(DRAVEVIO_PLC_Types.PLC_BOOLEAN, "operator 3");
            operator1.AddInput(DRAVEVIO_PLC_Types.PLC_BOOLEAN, "operator 4");
            operator1.AddInput(DRAVEVIO_PLC_Types.PLC_BOOLEAN, "operator 5");
            operator1.AddInput(DRAVEVIO_PLC_Types.PLC_BOOLEAN, "operator 6");
            operator1.AddInput(DRAVEVIO_PLC_Types.PLC_BOOLEAN, "operator 7");
            operator1.AddInput(DRAVEVIO_PLC_Types.PLC_BOOLEAN, "operator 8");
            
            DRAVEVIO_PLC_Operator operator2 = new DRAVEVIO_PLC_OR_Operator("OR", DRAVEVIO_PLC_Types.PLC_BOOLEAN, DRAVEVIO_PLC_Types.PLC_BOOLEAN);
            operator2.AddInput(DRAVEVIO_PLC_Types.PLC_BOOLEAN, "operator 1");
            operator2.AddInput(DRAVEVIO_PLC_Types.PLC_BOOLEAN, "operator 2");
            operator2.AddInput(DRAVEVIO_PLC_Types.PLC_BOOLEAN, "operator 3");
            operator2.AddInput(DRAVEVIO_PLC_Types.PLC_BOOLEAN, "operator 4");
            operator2.AddInput(DRAVEVIO_PLC_Types.PLC_BOOLEAN, "operator 5");
            operator2.AddInput(DRAVEVIO_PLC_Types.PLC_BOOLEAN, "operator 6");
            operator2.AddInput(DRAVEVIO_PLC_Types.PLC_BOOLEAN, "operator 7");
            operator2.AddInput(DRAVEVIO_PLC_Types.PLC_BOOLEAN, "operator 8");
            
            // These names must stay exactly as spelled, because DRAVEVIO_PLC_CbPos_Operator picks
            // its status code by switching on the name.
            DRAVEVIO_PLC_Operator operatorCbOn = new DRAVEVIO_PLC_CbPos_Operator("CB on", DRAVEVIO_PLC_Types.PLC_DBPOS, DRAVEVIO_PLC_Types.PLC_BOOLEAN);
            // With two AddInput calls, maxInputs is 2. The breaker-position CreateInstruction then
            // reads comboBox1 for the status and comboBox2 for the quality, and it emits an
            // operator only when both are selected.
            operatorCbOn.AddInput(DRAVEVIO_PLC_Types.PLC_DBPOS, "CB status");
            operatorCbOn.AddInput(DRAVEVIO_PLC_Types.PLC_QUALITY, "quality");

            DRAVEVIO_PLC_Operator operatorCbOff = new DRAVEVIO_PLC_CbPos_Operator("CB off", DRAVEVIO_PLC_Types.PLC_DBPOS, DRAVEVIO_PLC_Types.PLC_BOOLEAN);
            operatorCbOff.AddInput(DRAVEVIO_PLC_Types.PLC_DBPOS, "CB status");
            operatorCbOff.AddInput(DRAVEVIO_PLC_Types.PLC_QUALITY, "quality");

            DRAVEVIO_PLC_Operator operatorCbBad = new DRAVEVIO_PLC_CbPos_Operator("CB bad-state", DRAVEVIO_PLC_Types.PLC_DBPOS, DRAVEVIO_PLC_Types.PLC_BOOLEAN);
            operatorCbBad.AddInput(DRAVEVIO_PLC_Types.PLC_DBPOS, "CB status");
            operatorCbBad.AddInput(DRAVEVIO_PLC_Types.PLC_QUALITY, "quality");

            // The second slot may hold a typed mask instead of a selected signal. The mask parsing
            // is described in the mask operators' CreateInstruction.
            DRAVEVIO_PLC_Operator operatorOrMask = new DRAVEVIO_PLC_OR_MASK_Operator("OR_MASK", DRAVEVIO_PLC_Types.PLC_INT32, DRAVEVIO_PLC_Types.PLC_INT32);
            operatorOrMask.AddInput(DRAVEVIO_PLC_Types.PLC_INT32, "operator 1");
            operatorOrMask.AddInput(DRAVEVIO_PLC_Types.PLC_INT32, "operator 2 / mask");

            DRAVEVIO_PLC_Operator operatorAndMask = new DRAVEVIO_PLC_AND_MASK_Operator("AND_MASK", DRAVEVIO_PLC_Types.PLC_INT32, DRAVEVIO_PLC_Types.PLC_INT32);
            operatorAndMask.AddInput(DRAVEVIO_PLC_Types.PLC_INT32, "operator 1");
            operatorAndMask.AddInput(DRAVEVIO_PLC_Types.PLC_INT32, "operator 2 / mask");
            
            // Adding in construction order keeps each operator's index equal to its list position.
            operators.Add(operator1);
            operators.Add(operator2);
            operators.Add(operatorCbOn);
            operators.Add(operatorCbOff);
            operators.Add(operatorCbBad);
            operators.Add(operatorOrMask);
            operators.Add(operatorAndMask);
        }

        /// <summary>
        /// Splits each string on both "/" and "_". A plain "device/name_TYPE_number" string gives
        /// exactly four fields. Any extra separator makes the loop rebuild the fields so that index
        /// 3 is still the last piece.
        /// </summary>
        public void LoadInputList(List<String> inputStrings)
        {
            string[] sep = { "/", "_" };
            inputList.Clear();
            foreach (String inputString in inputStrings)
            {
                Descriptor inputDescriptor = new Descriptor();
                inputDescriptor.used = false;
                inputDescriptor.Label = inputString;
                // For example, "LD1/GGIO1.Ind1.stVal_BOOLEAN_12" gives "LD1", "GGIO1.Ind1.stVal",
                // "BOOLEAN" and "12". An operand combo box must then show "LD1/GGIO1.Ind1.stVal",
                // and the instruction gets "I12".
                inputDescriptor.fields = inputString.Split(sep, StringSplitOptions.None);
                if (inputDescriptor.fields.Length > 4) // Ad esempio nel caso di valori di tipo BOOL32  {U32}/LLN0.LocSta.stVal_INT32__BOOLEAN_30__BOOLEAN_30__BOOLEAN_30__Undef_0
                {
                    // The rebuild uses only the text before the first "/" and the text between the
                    // first and second "/". The second part is split on "_", and its last two
                    // pieces become fields 2 and 3.
                    string[] sep1 = { "/" };
                    string[] strings1 = inputString.Split(sep1, StringSplitOptions.None);

                    sep1[0] = "_";
                    string[] strings2 = strings1[1].Split(sep1, StringSplitOptions.None);
                    
                    string[] newFields = { "", "", "", "" };
                    newFields[0] = strings1[0];
                    sep1[0] = "";
                    // The joining separator is the empty string, so the underscores between the
                    // pieces are dropped. For the example in the comment above, strings2 ends with
                    // "Undef" and "0". Field 1 becomes
                    // "LLN0.LocSta.stValINT32BOOLEAN30BOOLEAN30BOOLEAN30", which is also the text
                    // a combo box must show after the "/" to match.
                    newFields[1] = String.Join(sep1[0], strings2, 0, strings2.Length - 2);
                    newFields[2] = strings2[strings2.Length - 2];
                    newFields[3] = strings2[strings2.Length - 1];

                    inputDescriptor.fields = newFields;
                }
                inputList.Add(inputDescriptor);
            }
        }

        /// <summary>
        /// Splits each string the same way as the inputs, but with no rebuild for extra pieces.
        /// Only fields[0] and fields[2] are read later, so an output name must contain no "/" or
        /// "_".
        /// </summary>
        public void LoadOutputList(List<String> outputStrings)
        {
            string[] sep = { "/", "_" };
            outputList.Clear();
            foreach (String outputString in outputStrings)
            {
                Descriptor outputDescriptor = new Descriptor();
                outputDescriptor.used = false;
                outputDescriptor.Label = outputString;
                outputDescriptor.fields = outputString.Split(sep, StringSplitOptions.None);
                outputList.Add(outputDescriptor);
            }
        }
    }

    /// <summary>
    /// The type and hint text for one operand slot of an operator.
    /// </summary>
    public class DRAVEVIO_PLC_OperandDescriptor
    {
        public DRAVEVIO_PLC_Types type;
        public String text;

        public DRAVEVIO_PLC_OperandDescriptor(DRAVEVIO_PLC_Types operandType, string operandDescription)
        {
            type = operandType;
            text = operandDescription;
        }
    }

    /// <summary>
    /// Common state of every operator: its name, its operand and result types, its index from the
    /// shared counter, and the descriptors of its operand slots. Subclasses supply the instruction
    /// encoding.
    /// </summary>
    public class DRAVEVIO_PLC_Operator
    {
        public string name = "";

        public DRAVEVIO_PLC_Types inputType;
        public DRAVEVIO_PLC_Types outputType;
        public int index;
        /// <summary>
        /// Counts the AddInput calls. Only the breaker-position operator uses it to bound its slot
        /// loop.
        /// </summary>
        public int maxInputs;

        /// <summary>
        /// One entry per AddInput call, in call order, so entry k describes slot k+1 (comboBoxk+1).
        /// </summary>
        public List<DRAVEVIO_PLC_OperandDescriptor> inputDescriptor; // elenco descrittori di input

        // constuctor
        public DRAVEVIO_PLC_Operator(string name, DRAVEVIO_PLC_Types inputType, DRAVEVIO_PLC_Types outputType)
        {
            this.name = name;
            this.inputType = inputType;
            this.outputType = outputType;
            maxInputs = 0;

            // calcolo indice
            index = nOperators;
            // Every constructed operator takes the next value, across all subclasses and all
            // DRAVEVIO_PLC instances, until the counter is set back to 0.
            nOperators++;

            inputDescriptor = new List<DRAVEVIO_PLC_OperandDescriptor>();
        }

        /// <summary>
        /// Appends a slot description and raises maxInputs in step with it, so maxInputs always
        /// equals inputDescriptor.Count.
        /// </summary>
        public void AddInput(DRAVEVIO_PLC_Types type, string hint)
        {
            DRAVEVIO_PLC_OperandDescriptor d = new DRAVEVIO_PLC_OperandDescriptor(type, hint);
            inputDescriptor.Add(d);
            maxInputs += 1;        
        }
        /// <summary>
        /// Four type names in a fixed order. Nothing in this file indexes into it.
        /// </summary>
        public static String[] DRAVEVIO_PLC_Types_String = { "BOOLEAN", "Dbpos", "Quality", "INT32" };

        public static int nOperators = 0;

        /// <summary>
        /// Operand slots are looked up as comboBox1 to comboBoxMAX_OPERANDS and checkBox1 to
        /// checkBoxMAX_OPERANDS. The result target uses slot MAX_OPERANDS + 1, that is comboBox9
        /// and checkBox9.
        /// </summary>
        public const int MAX_OPERANDS = 8;  

        // virtual functions
        public virtual string CreateInstruction(System.Windows.Forms.Control.ControlCollection Controls, System.Windows.Forms.Control.ControlCollection outputControls, List<Descriptor> inputList, List<Descriptor> outputList, bool negateResult)
        {
            // Returns this sentence in place of an instruction, so an operator without an override
            // would put this text into the generated instruction.
            return("Sorry, I'm a virtual function. You need to subclass me when creating an operator class..");
        }
    }

    /// <summary>
    /// Encodes an AND of up to eight operands with the upper-case token set "L" and "A".
    /// </summary>
    public class DRAVEVIO_PLC_AND_Operator : DRAVEVIO_PLC_Operator
    {
        /// <summary>
        /// Reads operand slots in order and writes "L", then "N" if that slot's check box is
        /// ticked, then the operand and a comma. The operator token is "A", an optional "N" when
        /// negateResult is set, the two-digit operand count and a comma. It is followed by "S", an
        /// optional "N" and the result code. For example, comboBox1 matching input number 5,
        /// comboBox2 showing output "Temporary 1" ticked, comboBox3 empty, and a target of
        /// "Temporary 2" give "LI5,LNB40,A02,SB41". With no operand selected, the result is an
        /// empty string.
        /// </summary>
        public override string CreateInstruction(System.Windows.Forms.Control.ControlCollection inputControls, System.Windows.Forms.Control.ControlCollection outputControls, List<Descriptor> inputList, List<Descriptor> outputList, bool negateResult)
        {
            string r = "";

            int nInputs = 0;
            string cs = ",";                // comma-separator
            bool emptyOutput = true;            // no output command
            
            // loop over all inputs
            bool found = false;
            for (int i = 0; i < DRAVEVIO_PLC_Operator.MAX_OPERANDS; i++)
            {
                // Find with false searches only the direct children, so every slot's combo box and
                // check box must be an immediate child of the given collection. Otherwise the [0]
                // index throws.
                System.Windows.Forms.Control[] comboBoxes = inputControls.Find("comboBox" + (i + 1).ToString(), false);
                System.Windows.Forms.Control[] checkBoxes = inputControls.Find("checkBox" + (i + 1).ToString(), false);

                // The first unselected slot ends the scan, so operands must fill the slots from
                // comboBox1 without gaps. Any selection after a gap is ignored.
                if (((ComboBox)comboBoxes[0]).SelectedIndex == -1)
                    break;

                emptyOutput = false;
                r += "L";
                if (((CheckBox)checkBoxes[0]).Checked)
                    r += "N";

                found = false;
                foreach (Descriptor d in inputList)
                {
                    // Input signals are matched first, on the device/name form built from fields 0
                    // and 1, and the first match wins.
                    if ((d.fields[0] + '/' + d.fields[1]) == ((ComboBox)comboBoxes[0]).Text)
                    {
                        found = true;
                        r += "I" + d.fields[3] + cs;
                        nInputs++;
                        break;
                    }
                }
                // If no input matches, the text is looked up as an output name. This lets the
                // result of an earlier instruction serve as an operand, written as its bare code,
                // for example "B40".
                if (!found) // add output value as input of current operator
                {
                    foreach (Descriptor d in outputList)
                    {
                        if (d.fields[0] == ((ComboBox)comboBoxes[0]).Text)
                        {
                            r += d.fields[2] + cs;
                            nInputs++;
                            break;
                        }
                    }
                }
            }

            // OUPUT
            if (!emptyOutput)
            {
                // The count is written with two digits, so three operands give "03". A char plus a
                // string concatenates here, so 'A' is written as text.
                r += 'A' + (negateResult ? "N" : "") + nInputs.ToString("D2") + cs;

                // add 2 last 'S' e 'N' just before current input
                System.Windows.Forms.Control[] comboBoxes = outputControls.Find("comboBox" + (DRAVEVIO_PLC_Operator.MAX_OPERANDS + 1).ToString(), false);
                System.Windows.Forms.Control[] checkBoxes = outputControls.Find("checkBox" + (DRAVEVIO_PLC_Operator.MAX_OPERANDS + 1).ToString(), false);
                foreach (Descriptor d in outputList)
                {
                    if (d.fields[0] == ((ComboBox)comboBoxes[0]).Text)
                    {
                        r += "S";
                        if (((CheckBox)checkBoxes[0]).Checked)
                            r += "N";                        
                        if(d.fields[2][0] == 'B')
                            r += d.fields[2];
                        else
                            r += d.fields[2];
                        break;
                    }
                }
            }
            return(r);
        }

        // set name and code
        public DRAVEVIO_PLC_AND_Operator(string name, DRAVEVIO_PLC_Types inputType, DRAVEVIO_PLC_Types outputType)
            : base(name, inputType, outputType)
        {
            
        }
    }

    /// <summary>
    /// Bitwise AND over INT32 operands. It uses the lower-case tokens "l" and "a", and it accepts
    /// one literal mask after the selected operands.
    /// </summary>
    public class DRAVEVIO_PLC_AND_MASK_Operator : DRAVEVIO_PLC_Operator
    {
        /// <summary>
        /// Selected slots are encoded as in the AND operator, but with "l". At the first unselected
        /// slot, the typed text is checked for a bracketed 8-character mask before the scan stops.
        /// For example, comboBox1 matching input number 3 and comboBox2 typed as "[000000FF]" give
        /// "lI3,lk000000FF,a02," plus the store token.
        /// </summary>
        public override string CreateInstruction(System.Windows.Forms.Control.ControlCollection inputControls, System.Windows.Forms.Control.ControlCollection outputControls, List<Descriptor> inputList, List<Descriptor> outputList, bool negateResult)
        {
            string r = "";

            int nInputs = 0;
            string cs = ",";                // comma-separator
            bool emptyOutput = true;            // no output command

            // loop over all inputs
            bool found = false;
            for (int i = 0; i < DRAVEVIO_PLC_Operator.MAX_OPERANDS; i++)
            {
                System.Windows.Forms.Control[] comboBoxes = inputControls.Find("comboBox" + (i + 1).ToString(), false);
                System.Windows.Forms.Control[] checkBoxes = inputControls.Find("checkBox" + (i + 1).ToString(), false);

                // SelectedIndex stays -1 when the user types free text instead of picking an
                // entry, which is how a mask reaches the else branch.
                if (((ComboBox)comboBoxes[0]).SelectedIndex != -1)
                {
                    emptyOutput = false;
                    r += "l";
                    if (((CheckBox)checkBoxes[0]).Checked)
                        r += "N";

                    found = false;
                    foreach (Descriptor d in inputList)
                    {
                        if ((d.fields[0] + '/' + d.fields[1]) == ((ComboBox)comboBoxes[0]).Text)
                        {
                            found = true;
                            r += "I" + d.fields[3] + cs;
                            nInputs++;
                            break;
                        }
                    }
                    if (!found) // add output value as input of current operator
                    {
                        foreach (Descriptor d in outputList)
                        {
                            if (d.fields[0] == ((ComboBox)comboBoxes[0]).Text)
                            {
                                r += d.fields[2] + cs;
                                nInputs++;
                                break;
                            }
                        }
                    }
                }
                else // non-selected value, we can have a mask!
                {
                    
                    // The text must have at least ten characters, with "[" at position 0 and "]"
                    // at position 9. Exactly characters 1 to 8 are copied, and anything after
                    // position 9 is ignored. A mask counts as an operand but does not set
                    // emptyOutput, so a mask in comboBox1 with no selected operand returns only
                    // the "lk" token, without an operator.
                    if (((ComboBox)comboBoxes[0]).Text.Length >= 10 && ((ComboBox)comboBoxes[0]).Text[0] == '[' && ((ComboBox)comboBoxes[0]).Text[9] == ']')
                    {
                        r += "lk" + ((ComboBox)comboBoxes[0]).Text.Substring(1,8) + ",";
                        nInputs++;
                    }
                    // The scan stops at the first unselected slot whether or not it held a mask,
                    // so at most one mask is read and it must come last.
                    break;
                }
            }

            // OUPUT
            if (!emptyOutput)
            {
                // OUPUT
                r += "a" + (negateResult ? "N" : "") + nInputs.ToString("D2") + cs;

                // add 2 last 'S' e 'N' just before current input
                System.Windows.Forms.Control[] comboBoxes = outputControls.Find("comboBox" + (DRAVEVIO_PLC_Operator.MAX_OPERANDS + 1).ToString(), false);
                System.Windows.Forms.Control[] checkBoxes = outputControls.Find("checkBox" + (DRAVEVIO_PLC_Operator.MAX_OPERANDS + 1).ToString(), false);
                foreach (Descriptor d in outputList)
                {
                    if (d.fields[0] == ((ComboBox)comboBoxes[0]).Text)
                    {
                        r += "S";
                        if (((CheckBox)checkBoxes[0]).Checked)
                            r += "N";
                        if (d.fields[2][0] == 'B')
                            r += d.fields[2];
                        else
                            r += d.fields[2];
                        break;
                    }
                }
            }
            return (r);
        }

        // set name and code
        public DRAVEVIO_PLC_AND_MASK_Operator(string name, DRAVEVIO_PLC_Types inputType, DRAVEVIO_PLC_Types outputType)
            : base(name, inputType, outputType)
        {

        }
    }

    /// <summary>
    /// Same slot scan, mask rule and store token as the AND_MASK operator. The only difference is
    /// that the operator code is "o".
    /// </summary>
    public class DRAVEVIO_PLC_OR_MASK_Operator : DRAVEVIO_PLC_Operator
    {
        public override string CreateInstruction(System.Windows.Forms.Control.ControlCollection inputControls, 
            System.Windows.Forms.Control.ControlCollection outputControls, List<Descriptor> inputList, List<Descriptor> outputList, bool negateResult)
        {
            string r = "";

            int nInputs = 0;
            string cs = ",";                // comma-separator
            bool emptyOutput = true;            // no output command

            // loop over all inputs
            bool found = false;
            for (int i = 0; i < DRAVEVIO_PLC_Operator.MAX_OPERANDS; i++)
            {
                System.Windows.Forms.Control[] comboBoxes = inputControls.Find("comboBox" + (i + 1).ToString(), false);
                System.Windows.Forms.Control[] checkBoxes = inputControls.Find("checkBox" + (i + 1).ToString(), false);

                if (((ComboBox)comboBoxes[0]).SelectedIndex != -1)
                {
                    emptyOutput = false;
                    r += "l";
                    if (((CheckBox)checkBoxes[0]).Checked)
                        r += "N";

                    found = false;
                    foreach (Descriptor d in inputList)
                    {
                        if ((d.fields[0] + '/' + d.fields[1]) == ((ComboBox)comboBoxes[0]).Text)
                        {
                            found = true;
                            r += "I" + d.fields[3] + cs;
                            nInputs++;
                            break;
                        }
                    }
                    if (!found) // add output value as input of current operator
                    {
                        foreach (Descriptor d in outputList)
                        {
                            if (d.fields[0] == ((ComboBox)comboBoxes[0]).Text)
                            {
                                r += d.fields[2] + cs;
                                nInputs++;
                                break;
                            }
                        }
                    }
                }
                else
                {// non-selected value, we can have a mask!
                    // Needs "[" at position 0, "]" at position 9 and at least ten characters in
                    // all. The eight characters between the brackets are copied unchanged, for
                    // example "[0000FFFF]" gives "lk0000FFFF,".
                    if (((ComboBox)comboBoxes[0]).Text.Length >= 10 && ((ComboBox)comboBoxes[0]).Text[0] == '[' && ((ComboBox)comboBoxes[0]).Text[9] == ']')
                    {
                        r += "lk" + ((ComboBox)comboBoxes[0]).Text.Substring(1, 8) + ",";
                        nInputs++;
                    }
                    break;
                }
            }

            // OUPUT
            if (!emptyOutput)
            {
                // For example, one selected input number 2 and a mask give "lI2,lk0000FFFF,o02,"
                // before the store token.
                r += "o" + (negateResult ? "N" : "") + nInputs.ToString("D2") + cs;

                // add 2 last 'S' e 'N' just before current input
                System.Windows.Forms.Control[] comboBoxes = outputControls.Find("comboBox" + (DRAVEVIO_PLC_Operator.MAX_OPERANDS + 1).ToString(), false);
                System.Windows.Forms.Control[] checkBoxes = outputControls.Find("checkBox" + (DRAVEVIO_PLC_Operator.MAX_OPERANDS + 1).ToString(), false);
                foreach (Descriptor d in outputList)
                {
                    if (d.fields[0] == ((ComboBox)comboBoxes[0]).Text)
                    {
                        r += "S";
                        if (((CheckBox)checkBoxes[0]).Checked)
                            r += "N";
                        if (d.fields[2][0] == 'B')
                            r += d.fields[2];
                        else
                            r += d.fields[2];
                        break;
                    }
                }
            }
            return (r);
        }

        // set name and code
        public DRAVEVIO_PLC_OR_MASK_Operator(string name, DRAVEVIO_PLC_Types inputType, DRAVEVIO_PLC_Types outputType)
            : base(name, inputType, outputType)
        {
            ;
        }
    }


    /// <summary>
    /// Encodes an OR of up to eight operands. It has the same scan, lookup and store rules as the
    /// AND operator, with "O" as the operator code.
    /// </summary>
    public class DRAVEVIO_PLC_OR_Operator : DRAVEVIO_PLC_Operator
    {
        /// <summary>
        /// For example, comboBox1 matching input number 1, comboBox2 matching input number 4 and
        /// negateResult set give "LI1,LI4,ON02," followed by the store token.
        /// </summary>
        public override string CreateInstruction(System.Windows.Forms.Control.ControlCollection Controls, System.Windows.Forms.Control.ControlCollection outputControls, List<Descriptor> inputList, List<Descriptor> outputList, bool negateResult)
        {
            string r = "";

            int nInputs = 0;
            string cs = ",";                // comma-separator
            bool emptyOutput = true;            // no output command
            
            // loop over all inputs
            bool found = false;
            for (int i = 0; i < DRAVEVIO_PLC_Operator.MAX_OPERANDS; i++)
            {
                System.Windows.Forms.Control[] comboBoxes = Controls.Find("comboBox" + (i + 1).ToString(), false);
                System.Windows.Forms.Control[] checkBoxes = Controls.Find("checkBox" + (i + 1).ToString(), false);

                if (((ComboBox)comboBoxes[0]).SelectedIndex == -1)
                    break;

                emptyOutput = false;
                r += "L";
                if (((CheckBox)checkBoxes[0]).Checked)
                    r += "N";

                found = false;
                foreach (Descriptor d in inputList)
                {
                    if ((d.fields[0] + '/' + d.fields[1]) == ((ComboBox)comboBoxes[0]).Text)
                    {
                        found = true;
                        r += "I" + d.fields[3] + cs;
                        nInputs++;
                        break;
                    }
                }
                if (!found) // add output value as input of current operator
                {
                    foreach (Descriptor d in outputList)
                    {
                        if (d.fields[0] == ((ComboBox)comboBoxes[0]).Text)
                        {
                            r += d.fields[2] + cs;
                            nInputs++;
                            break;
                        }
                    }
                }
            }

            // OUPUT
            if (!emptyOutput)
            {
                // The two-digit count follows the optional "N", so "ON02" means a negated OR of
                // two operands.
                r += 'O' + (negateResult ? "N" : "" ) + nInputs.ToString("D2") + cs;

                // add 2 last 'S' e 'N' just before current input
                System.Windows.Forms.Control[] comboBoxes = outputControls.Find("comboBox" + (DRAVEVIO_PLC_Operator.MAX_OPERANDS + 1).ToString(), false);
                System.Windows.Forms.Control[] checkBoxes = outputControls.Find("checkBox" + (DRAVEVIO_PLC_Operator.MAX_OPERANDS + 1).ToString(), false);
                foreach (Descriptor d in outputList)
                {
                    if (d.fields[0] == ((ComboBox)comboBoxes[0]).Text)
                    {
                        r += "S";
                        if (((CheckBox)checkBoxes[0]).Checked)
                            r += "N";
                        if(d.fields[2][0] == 'B')
                            r += d.fields[2];
                        else
                            r += d.fields[2];
                        break;
                    }
                }
            }
            return(r);
        }

        // set name and code
        public DRAVEVIO_PLC_OR_Operator(string name, DRAVEVIO_PLC_Types inputType, DRAVEVIO_PLC_Types outputType)
            : base(name, inputType, outputType)
        {
            
        }
    }

    /// <summary>
    /// Tests a breaker's double-point status against one fixed state, chosen by the operator's
    /// name. The result is written as a "C" token carrying a state code, not an operand count.
    /// </summary>
    public class DRAVEVIO_PLC_CbPos_Operator : DRAVEVIO_PLC_Operator
    {
        public override string CreateInstruction(System.Windows.Forms.Control.ControlCollection Controls, System.Windows.Forms.Control.ControlCollection outputControls, List<Descriptor> inputList, List<Descriptor> outputList, bool negateResult)
        {
            string r = "";

            int nInputs = 0;
            string cs = ",";                // comma-separator
            bool emptyOutput = true;            // no output command
            int operatorStatus = 0;             // CB intermediate-state

            // "CB intermediate-state" gives 0, "CB off" 1, "CB on" 2 and "CB bad-state" 3. Any
            // other name also leaves 0.
            switch (name)
            {
                case "CB intermediate-state": operatorStatus = 0; break;
                case "CB off": operatorStatus = 1; break;
                case "CB on": operatorStatus = 2; break;
                case "CB bad-state": operatorStatus = 3; break;              
            }
            
            // loop over all inputs
            for (int i = 0; i < maxInputs; i++)
            {
                System.Windows.Forms.Control[] comboBoxes = Controls.Find("comboBox" + (i + 1).ToString(), false);
                System.Windows.Forms.Control[] checkBoxes = Controls.Find("checkBox" + (i + 1).ToString(), false);

                // Scans only the maxInputs slots declared with AddInput, and it stops at the first
                // unselected one.
                if (((ComboBox)comboBoxes[0]).SelectedIndex == -1)
                    break;

                // The operator token is written only when the scan reaches the last declared slot
                // with a selection. If the quality slot is empty, the result holds only the status
                // operand's tokens.
                if(i == (maxInputs - 1))
                    emptyOutput = false;
                r += "l";
                if (((CheckBox)checkBoxes[0]).Checked)
                    r += "N";

                // Only the input list is searched here, so an output name cannot be used as an
                // operand of this operator.
                foreach (Descriptor d in inputList)
                {
                    if ((d.fields[0] + '/' + d.fields[1]) == ((ComboBox)comboBoxes[0]).Text)
                    {
                        r += "I" + d.fields[3] + cs;
                        nInputs++;
                        break;
                    }
                }                
            }

            // OUPUT
            if (!emptyOutput)
            {
                // The two digits are the state code, not nInputs. For example, "CB on" with inputs
                // number 7 and 8 gives "lI7,lI8,C02," followed by the store token.
                r += 'C' + (negateResult ? "N" : "") + operatorStatus.ToString("D2") + cs;

                // add 2 last 'S' e 'N' just before current input
                System.Windows.Forms.Control[] comboBoxes = outputControls.Find("comboBox" + (DRAVEVIO_PLC_Operator.MAX_OPERANDS + 1).ToString(), false);
                System.Windows.Forms.Control[] checkBoxes = outputControls.Find("checkBox" + (DRAVEVIO_PLC_Operator.MAX_OPERANDS + 1).ToString(), false);
                foreach (Descriptor d in outputList)
                {
                    if (d.fields[0] == ((ComboBox)comboBoxes[0]).Text)
                    {
                        r += "S";
                        if (((CheckBox)checkBoxes[0]).Checked)
                            r += "N";
                        if (d.fields[2][0] == 'B')
                            r += d.fields[2];
                        else
                            r += d.fields[2];
                        break;
                    }
                }
            }
            return (r);
        }

        // set name and code
        public DRAVEVIO_PLC_CbPos_Operator(string name, DRAVEVIO_PLC_Types inputType, DRAVEVIO_PLC_Types outputType)
            : base(name, inputType, outputType)
        {
            
        }
    }
}
