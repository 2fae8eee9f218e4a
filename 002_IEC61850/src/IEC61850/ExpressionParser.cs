/*
 * Translates logic expressions between a readable infix text and a comma-separated code list in
 * which each group lists its operands and then its operator, using the plc's output list to map
 * output names to codes. The text-to-code direction is sintaxNatural. isExpr descends the text
 * while the is* recognizers push operand tokens onto values and operator codes onto op through
 * op_add_operation_logical. genoperation turns the top operator and its operands into one group
 * appended to fwlang, at each closing parenthesis and again for every operator still left after
 * parsing. The code-to-text direction, parserFwToNatural, splits the list onto the st stack,
 * rebuilds the text from the last token backwards and then reverses it word by word.
 */
using System.Collections;
using System;
using System.Text;

namespace IEC61850
{
    public class ExpressionParser
    {
        /// <summary>
        /// Tokens of the code list being turned back into text: they are pushed in list order and
        /// popped last first, and each parserFwToNatural call pops until the stack is empty.
        /// </summary>
        private Stack st;
        /// <summary>
        /// Operand tokens recognized while parsing text, plus a "pa" marker pushed at each opening
        /// parenthesis; genoperation pops them, and a popped marker uses up one operand slot but
        /// writes nothing.
        /// </summary>
        private Stack values;
        /// <summary>
        /// Operator codes waiting to be written: A/AN/O/ON plus a two-digit operand count for AND,
        /// NAND, OR and NOR; a02, aN02, o02 and oN02 for masks; C01 to CN03 for breaker states; and
        /// S or SN plus an output code.
        /// </summary>
        private Stack op;
        /// <summary>
        /// Code list built by sintaxNatural; every group ends with a comma, for example
        /// "LI001,LI002,A02,".
        /// </summary>
        public string fwlang;
        /// <summary>
        /// Set to 1 when an opening parenthesis is read, so the next operator is pushed as a new op
        /// entry instead of being merged into an equal operator on top; op_add_operation_logical
        /// resets it to 0.
        /// </summary>
        private int newop = 0;
        /// <summary>
        /// Supplies outputList: a Descriptor's fields[0] is matched against names in the text and
        /// its fields[2] is the code written after S or SN.
        /// </summary>
        public DRAVEVIO_PLC plc;

        /// <summary>
        /// The stacks start empty; plcext has to be non-null before isOutput or the output case of
        /// parserFwToNatural reads its outputList.
        /// </summary>
        public ExpressionParser(DRAVEVIO_PLC plcext)
        {
            st = new Stack();
            values = new Stack();
            op = new Stack();
            plc = plcext;
        }

        /// <summary>
        /// Example: with an output whose fields[0] is Out1 and fields[2] is 7,
        /// "LI001,LI002,A02,S7," pops S7 first and sets os to " -&gt; (Out1)". A02 then pops LI002
        /// and LI001, giving res "( LI002 AND LI001 )", and the result is "( LI001 AND LI002 )
        /// -&gt; (Out1)".
        /// </summary>
        public string parserFwToNatural(string Fw)
        {
            string linha="";
            string res="";
            string os = "";
            int number=0,j=0;
            int i=0;
            byte[] b = ASCIIEncoding.ASCII.GetBytes(Fw);
            // number indexes linhachar directly, so each token between commas has to fit in these
            // 80 bytes.
            byte[] linhachar=new byte[80],linhacharcopia=new byte[80];
            // indexlevelminus counts the operand slots an OR group had left when a nested group
            // interrupted it; n1 marks where a word starts during the final reversal.
            int indexlevelminus = 0, n1;
            // found and found2 suppress the joiner on the pass right after an AND or OR group's
            // own token; VSQ is the operand count of the current AND group.
            int NSQ = 0, VSQ = 0, found = 0, found2 = 0;
            // Number of groups interrupted by a nested group; each one gets its ")" appended after
            // the loop.
            int indmask = 0;
            // Operand slots an interrupted AND group had left; while this is positive and found is
            // 0, each later token gets an AND or NAND joiner after it.
            int strcnt = 0;
            // 1 when the interrupted AND group is a NAND group, so the joiner added later is NAND.
            int NSQ1 = 0;
            // 1 when the interrupted OR group is a NOR group, so the joiner added later is NOR.
            int NSQ2 = 0;
            Array.Clear(linhachar, 0, 80);
            Array.Clear(linhacharcopia, 0, 80);
            // Splits on commas (byte 44). Each finished token is pushed, so the list's last token
            // ends up on top of st.
            foreach (Byte c in b)
            {
                if (c == 44)
                {
                    st.Push(System.Text.Encoding.UTF8.GetString(linhachar, 0, number));
                    number = 0;
                    Array.Clear(linhachar, 0, 80);
                }
                else
                {
                    linhachar[number] = c;
                    number++;
                }
                i++;
            }
            // The buffer length is always 80, so this always runs. The last token is pushed with
            // all 80 bytes, and its trailing NUL padding is removed later, in the 'S' case and in
            // the returned text.
            if (linhachar.Length != 0) // se nao terminou colocar mais este pedacho
            {
                st.Push(System.Text.Encoding.UTF8.GetString(linhachar, 0, linhachar.Length));
            }
            if (st.Count != 0)
            {
                // Tokens are handled from the last one back, so an operator is met before its
                // operands and pops them itself. The text therefore comes out in reverse order and
                // is flipped after the loop.
                while (st.Count > 0)
                {
                    linha = (String)st.Pop();
                    linhachar = ASCIIEncoding.ASCII.GetBytes(linha);
                    // The first byte picks the token kind. Any other first byte, such as the NUL
                    // tail left by a final comma, adds nothing but still counts strcnt and
                    // indexlevelminus down.
                    switch (linhachar[0])
                    {
                        // Breaker-state test "C<n>" or "CN<n>": it pops the two tokens below it as
                        // operands, second operand first. Example: "lI001,lI002,C02" gives "(
                        // lI002 CB%on  lI001 )", and the '%' keeps "CB on" as one word through the
                        // reversal.
                        case (byte)'C':
                            string tmpstr = "";
                            int CN = 0, i2;
                            string linhac = "";
                            if (linhachar[1] == (byte)'N')
                            {
                                CN = 1;
                                linhac = linha.Substring(2, linha.Length - 2);
                            }
                            else
                            {
                                linhac = linha.Substring(1, linha.Length - 1);
                            }
                            // The text after C or CN has to parse as an int; a value other than 1,
                            // 2 or 3 adds no state words.
                            i2 = int.Parse(linhac);
                            res += "( ";
                            tmpstr = (String)st.Pop();
                            linhac = tmpstr.Substring(0, tmpstr.Length);
                            res += linhac + " ";
                            if (CN == 1)
                            {
                                // Joined to the state word by '%', so "Not CB on" moves as a
                                // single word during the reversal.
                                res += " Not%";
                            }
                            switch (i2)
                            {
                                case 2: res += "CB%on "; break;
                                case 1: res += "CB%off "; break;
                                case 3: res += "CB%bad-state "; break;
                            }
                            tmpstr = (String)st.Pop();
                            linhac = tmpstr.Substring(0, tmpstr.Length);
                            res += " " + linhac;
                            res += " )";
                            break;
                        // Mask operation "a02" or "aN02": the token just below it is the mask,
                        // written by genoperation with an "lk" prefix that is cut off here. The
                        // token below that is the integer input.
                        case (byte)'a':
                            string tmpstr2 = "";
                            int AN=0;
                            string linhac2 = "";
                            if (linhachar[1] == (byte)'N')
                            {
                                AN = 1;
                            }
                            res += "( ";      // mais um parenteses de fecho pois pertencem a expressoes distintas
                            tmpstr2 = (string)st.Pop();
                            // Drops the first two characters, the "lk" prefix, leaving only the
                            // mask digits.
                            linhac2 = tmpstr2.Substring(2, tmpstr2.Length-2);
                            if (AN == 0)
                            {
                                res += linhac2+" AND_MASK ";
                            }
                            else
                            {
                                res += linhac2 + " NAND_MASK ";
                            }
                            tmpstr2 = (String)st.Pop();
                            linhac2 = tmpstr2.Substring(0, tmpstr2.Length);   //nome
                            res += linhac2;
                            res += " )";
                            break;
                        // OR-mask operation "o02" or "oN02", built the same way as the AND-mask
                        // case with OR_MASK or NOR_MASK.
                        case (byte)'o':
                            string tmpstr3 = "";
                            int ON=0;
                            string linhac3 = "";
                            if (linhachar[1] == (byte)'N')
                            {
                                ON = 1;
                            }
                            res += "( ";    // mais um parenteses de fecho pois pertencem a expressoes distintas
                            tmpstr3 = (string)st.Pop();
                            linhac3 = tmpstr3.Substring(2, tmpstr3.Length - 2);
                            if (ON == 0)
                            {
                                res += linhac3 + " OR_MASK ";
                            }
                            else
                            {
                                res += linhac3 + " NOR_MASK ";
                            }
                            tmpstr3 = (String)st.Pop();
                            linhac3 = tmpstr3.Substring(0, tmpstr3.Length);   //nome
                            res += linhac3;
                            res += " )";
                            break;
                        // Output token "S<code>" or "SN<code>". NUL bytes are removed from the
                        // code because a list without a trailing comma leaves its last token as
                        // the full 80-byte buffer. Its text goes into os, which is appended after
                        // the reversal and so is written here in reading order.
                        case (byte)'S':
                            string tmpstr5 = "";
                            int SN = 0;
                            string linhacs = "";
                            if (linhachar[1] == (byte)'N')
                            {
                                SN = 1;
                                linhacs = linha.Substring(2, linha.Length - 2);
                            }
                            else
                            {
                                linhacs = linha.Substring(1, linha.Length - 1);
                            }
                            linhacs = linhacs.Replace("\0", string.Empty);
                            // Looks at the token before the output. An input token (first byte
                            // 'L') is the whole left side and is consumed; any other token is
                            // pushed back so its own case handles it.
                            tmpstr5 = (string)st.Pop();
                            linhachar = ASCIIEncoding.ASCII.GetBytes(tmpstr5);
                            if (linhachar[0] == (byte)'L')
                            {
                                tmpstr5 = res + tmpstr5;
                            }
                            else
                            {
                                st.Push(tmpstr5);
                                tmpstr5 = "";
                            }
                            // Every Descriptor whose fields[2] text equals the code overwrites os,
                            // so the last match wins; with no match os keeps its earlier value.
                            foreach (Descriptor var in this.plc.outputList)
                            {
                                if (var.fields[2].ToString().Equals(linhacs))
                                {
                                    if (SN == 1)
                                    {
                                        os = tmpstr5 + res + " -> Not(" + var.fields[0].ToString() + ")";
                                    }
                                    else
                                    {
                                        os = tmpstr5 + res + " -> (" + var.fields[0].ToString() + ")";
                                    }
                                }
                            }
                            break;
                        // AND group "A<nn>" or "AN<nn>": it pops up to nn operands and joins
                        // tokens starting with 'L' or 'l' by AND or NAND. A token of any other
                        // kind is a nested group: it is pushed back, strcnt keeps the slots left
                        // and indmask grows. Example: "LI002,LI003,O02,LI001,A02" takes LI001 and
                        // then meets O02 in slot 2, so strcnt becomes 1.
                        case (byte)'A':
                            string tmpstr4 = "";
                            
                            NSQ1 = 0;
                            NSQ = 0;
                            if (linhachar[1] == (byte)'N')
                            {
                                NSQ = 1;
                                NSQ1=1;
                                VSQ = int.Parse(linha.Substring(2, linha.Length - 2));
                            }
                            else
                            {
                                VSQ = int.Parse(linha.Substring(1, linha.Length - 1));
                            }
                            for(i=0;i<VSQ;i++)
                            {
                                // Stops when the list runs out of tokens; the ")" after the last
                                // operand is then not added.
                                if (st.Count == 0)
                                {
                                    break;
                                }
                                if(i==0)
                                {
                                    res += "( ";
                                }
                                tmpstr4 = (string)st.Pop();
                                linhacharcopia = ASCIIEncoding.ASCII.GetBytes(tmpstr4);
                                if ((linhacharcopia[0] == (byte)'L' || (linhacharcopia[0] == (byte)'l')))
                                {
                                    res += tmpstr4;
                                    // A joiner is added after every operand except the nn-th,
                                    // which is followed by ")".
                                    if (i < VSQ - 1)
                                    {
                                        if (NSQ == 0)
                                        {
                                            res += " AND ";
                                        }
                                        else
                                        {
                                            res += " NAND ";
                                        }
                                        found = 1;      // nao inserir o (
                                    }

                                    if (i == VSQ - 1)
                                    {
                                        res += " )";
                                    }
                                }
                                else
                                {
                                    // A nested group in the first slot leaves "( " open and sets
                                    // found, so the next pass does not add a joiner.
                                    if (i == 0)
                                    {
                                        found = 1;      //nao inserir o )
                                    }
                                    strcnt = VSQ-i;
                                    indmask++;
                                    st.Push(tmpstr4);
                                    break;
                                }
                            }
                            break;
                        // OR group "O<nn>" or "ON<nn>", handled like the AND case but using
                        // indexlevelminus, found2 and NSQ2.
                        case (byte)'O':
                            string tmpstr6 = "";
                            int OSQ;
                            
                            NSQ2 = 0;
                            NSQ = 0;
                            if (linhachar[1] == (byte)'N')
                            {
                                NSQ = 1;
                                NSQ2 = 1;
                                OSQ = int.Parse(linha.Substring(2, linha.Length - 2));
                            }
                            else
                            {
                                OSQ = int.Parse(linha.Substring(1, linha.Length - 1));
                            }
                            for (i = 0; i < OSQ; i++)
                            {
                                if (st.Count == 0)
                                {
                                    break;
                                }
                                if (i == 0)
                                {
                                    res += "( ";
                                }
                                tmpstr6 = (String)st.Pop();
                                linhacharcopia = ASCIIEncoding.ASCII.GetBytes(tmpstr6);
                                if (linhacharcopia[0] == (byte)'L' || (linhacharcopia[0] == (byte)'l'))
                                {
                                    res += tmpstr6;
                                    if (i < OSQ - 1)
                                    {
                                        if (NSQ == 0)
                                        {
                                            res += " OR ";
                                        }
                                        else
                                        {
                                            res += " NOR ";
                                        }
                                        found2 = 1;
                                    }
                                    if (i == OSQ - 1)
                                    {
                                        res += " )";
                                    }
                                }
                                else
                                {
                                    indexlevelminus = OSQ - i;
                                    if (i == 0)
                                    {
                                        found2 = 1;
                                    }
                                    indmask++;
                                    st.Push(tmpstr6);
                                    break;
                                }
                            }
                            break;
                    }
                    // After each token an interrupted AND group gets its joiner. The pass that
                    // handled the group's own token only clears found; later passes add AND or
                    // NAND while strcnt is positive. Both branches count strcnt down, so it goes
                    // negative once used up.
                    if ((strcnt>0) && (found == 0))
                    {
                        if (NSQ1 == 0)
                        {
                            res += " AND ";
                        }
                        else
                        {
                            res += " NAND ";
                        }
                        strcnt--;
                    }
                    else
                    {
                        strcnt--;
                        found = 0;
                    }
                    // The same joiner bookkeeping for an interrupted OR group, using
                    // indexlevelminus and found2.
                    if ((indexlevelminus > 0) && (found2 == 0))
                    {
                        if (NSQ2 == 0)
                        {
                            res += " OR ";
                        }
                        else
                        {
                            res += " NOR ";
                        }
                        indexlevelminus--;
                    }
                    else
                    {
                        indexlevelminus--;
                        found2 = 0;
                    }
                }
                // Closes each group that a nested group interrupted; after the reversal these
                // closings sit at the start of the text, as opening brackets.
                for (int j2 = 0; j2 < indmask; j2++)
                {
                    res += " )";
                }
            }

            // Reverses res so operands come back in list order. Characters are walked from the
            // end: '(' and ')' are swapped, spaces are copied, and each word is copied in its own
            // forward order with '%' turned into a space. Example: "( LI002 AND LI001 )" becomes
            // "( LI001 AND LI002 )".
            byte[] linhac4 = ASCIIEncoding.ASCII.GetBytes(res);
            // res has to fit in 4096 bytes; bytes that are never written stay 0 until the final
            // Replace.
            byte[] linhacc4 = new byte[4096];
            int LBcnt = 0;
            for (i = (linhac4.Length - 1), j = 0; i >= 0; i--, j++)
            {
                if (linhac4[i] == (byte)'(')
                {
                    linhacc4[j] = (byte)')';
                }
                else if (linhac4[i] == (byte)')')
                {
                    linhacc4[j] = (byte)'(';
                }
                else if (linhac4[i] == (byte)' ')
                {
                    linhacc4[j] = (byte)' ';
                }
                else
                {
                    // Walks back to the start of the word: n1 stops on the space or '(' before it,
                    // or at -1 when the word starts res.
                    n1 = i;

                    while (n1 >= 0)
                    {
                        if ((linhac4[n1] == (byte)' ') || (linhac4[n1] == (byte)'('))
                        {
                            break;
                        }
                        n1--;
                    }

                    LBcnt = 0;

                    // Copies the LBcnt = i - n1 characters of the word forward, with '%' written
                    // as a space.
                    while (LBcnt< (i - n1)) //respeitar as letras que pertecem as mascaras e estao ao contrario
                    {
                        if (linhac4[n1 + LBcnt + 1] == (byte)'%')
                        {
                            linhacc4[j + LBcnt] = (byte)' ';
                        }
                        else
                        {
                            linhacc4[j + LBcnt] = linhac4[n1 + LBcnt + 1];
                        }
                        LBcnt++;
                    }
                    // i now sits on the separator at n1, which the loop's i-- skips. j also skips
                    // one slot that stays 0 and later becomes a space, so that separator is not
                    // lost.
                    i -= LBcnt;//avancar
                    j += LBcnt;//recuar
                }
                //ciclo for i--	
            }
            // NUL bytes, including skipped slots and the unused tail, become spaces and the ends
            // are trimmed. os comes last so the output part stays at the end.
            return Encoding.Default.GetString(linhacc4).Replace((char)0, ' ').Trim() + os;
        }

        // função para detectar operador binario
        public int isOperatorMask(string fw)
        {
            // Matches OR_MASK, NOR_MASK, AND_MASK or NAND_MASK at the start of fw, ignoring case
            // and leading spaces. On a match it records the matching o/a code and returns the name
            // length plus the leading spaces, else 0. Example: "  and_mask x" returns 8 + 2 = 10.
            string str = new string(fw.ToCharArray());
            int c=0;
            char[] charstr = str.ToCharArray();
            // c counts the leading spaces; every match adds it to the return value so the caller
            // can move past them.
            for (c = 0; c < charstr.Length; c++)
            {
                if (charstr[c] != ' ') break;
            }
            str = str.Trim();
            str = str.ToUpper();
            // Only the leading letters are compared, and a text too short for a name returns 0
            // before any longer name is tried.
            if (str.Length < 7)
                return 0;
            if (str.Substring(0, 7).Equals("OR_MASK"))
            {
                op_add_operation_logical("o02");
                return 7+c;
            }
            if (str.Length < 8)
                return 0;
            if (str.Substring(0, 8).Equals("NOR_MASK"))
            {
                op_add_operation_logical("oN02");
                return 8+c;
            }
            if (str.Length < 8)
                return 0;
            if (str.Substring(0, 8).Equals("AND_MASK"))
            {
                op_add_operation_logical("a02");
                return 8+c;
            }
            if (str.Length < 9)
                return 0;
            if (str.Substring(0, 9).Equals("NAND_MASK"))
            {
                op_add_operation_logical("aN02");
                return 9+c;
            }
            return 0;
        }


        public int isOperatorLogic(string fw)
        {
            // Matches OR, NOR, AND or NAND at the start of fw, ignoring case and leading spaces.
            // It records O02, ON02, A02 or AN02 and returns the word length plus the leading
            // spaces, else 0; nothing after the word is checked.
            string str = new string(fw.ToCharArray());
            int c = 0;
            char[] charstr = str.ToCharArray();
            for (c = 0; c < charstr.Length; c++)
            {
                if (charstr[c] != ' ') break;
            }
            str = str.Trim();
            str = str.ToUpper();

            // No longer name starts with a shorter one (NOR, AND and NAND do not begin with OR or
            // AND), so testing OR first cannot hide another match.
            if (str.Length < 2)
                return 0;
            if (str.Substring(0, 2).Equals("OR"))
            {
                op_add_operation_logical("O02");
                return 2+c;
            }
            if (str.Length < 3)
                return 0;
            if (str.Substring(0, 3).Equals("NOR"))
            {
                op_add_operation_logical("ON02");
                return 3+c;
            }
            if (str.Length < 3)
                return 0;
            if (str.Substring(0, 3).Equals("AND"))
            {
                op_add_operation_logical("A02");
                return 3+c;
            }
            if (str.Length < 4)
                return 0;
            if (str.Substring(0, 4).Equals("NAND"))
            {
                op_add_operation_logical("AN02");
                return 4+c;
            }
            return 0;
        }

        public int isOperatorQuality(string fw)
        {
            // Matches the breaker-state phrases, case-sensitive and with single spaces: CB on
            // records C02, CB off C01 and CB bad-state C03, and the Not forms record CN with the
            // same digit. These are the digits parserFwToNatural turns back into words.
            string str = new string(fw.ToCharArray());
            int c = 0;
            char[] charstr = str.ToCharArray();
            for (c = 0; c < charstr.Length; c++)
            {
                if (charstr[c] != ' ') break;
            }
            str = str.Trim();
            if (str.Length < 5)
                return 0;
            if (str.Substring(0, 5).Equals("CB on"))
            {
                op_add_operation_logical("C02");
                return 5+c;
            }
            if (str.Length < 6)
                return 0;
            if (str.Substring(0, 6).Equals("CB off"))
            {
                op_add_operation_logical("C01");
                return 6+c;
            }
            if (str.Length < 9)
                return 0;
            if (str.Substring(0, 9).Equals("Not CB on"))
            {
                op_add_operation_logical("CN02");
                return 9+c;
            }
            if (str.Length < 10)
                return 0;
            if (str.Substring(0, 10).Equals("Not CB off"))
            {
                op_add_operation_logical("CN01");
                return 10+c;
            }
            // A text shorter than 12 characters returns 0 here, before the bad-state phrases are
            // tried.
            if (str.Length < 12)
                return 0;
            if (str.Substring(0, 12).Equals("CB bad-state"))
            {
                op_add_operation_logical("C03");
                return 12+c;
            }
                
            if (str.Length < 16)
                return 0;
            if (str.Substring(0, 16).Equals("Not CB bad-state"))
            {
                op_add_operation_logical("CN03");
                return 16+c;
            }     
            return 0;
        }

        // função para detectar esa (hexadecimal)
        public int isEsa(string fw)
        {
            // verificar se "a" e indica como letra ou numero esa
            if ((fw.Substring(0, 1).Equals("0")) || (fw.Substring(0, 1).Equals("1")) || (fw.Substring(0, 1).Equals("2")) || (fw.Substring(0, 1).Equals("3")) || (fw.Substring(0, 1).Equals("4")) || (fw.Substring(0, 1).Equals("5")) || (fw.Substring(0, 1).Equals("6")) || (fw.Substring(0, 1).Equals("7")) || (fw.Substring(0, 1).Equals("8")) || (fw.Substring(0, 1).Equals("9")) || (fw.Substring(0, 1).Equals("A")) || (fw.Substring(0, 1).Equals("B")) || (fw.Substring(0, 1).Equals("C")) || (fw.Substring(0, 1).Equals("D")) || (fw.Substring(0, 1).Equals("E")) || (fw.Substring(0, 1).Equals("F")))
                return 1;
            // Reached when the first character is neither 0-9 nor an uppercase A-F; lowercase hex
            // letters also end here.
            return 0;
        }

        /// <summary>
        /// Returns 1 when the first character of fw is 0-9, else 0; an empty fw throws from
        /// Substring(0, 1).
        /// </summary>
        public int isDigit(string fw)
        {
            // verificar se "a" e indica como letra ou numero esa
            if ((fw.Substring(0, 1).Equals("0")) || (fw.Substring(0, 1).Equals("1")) || (fw.Substring(0, 1).Equals("2")) || (fw.Substring(0, 1).Equals("3")) || (fw.Substring(0, 1).Equals("4")) || (fw.Substring(0, 1).Equals("5")) || (fw.Substring(0, 1).Equals("6")) || (fw.Substring(0, 1).Equals("7")) || (fw.Substring(0, 1).Equals("8")) || (fw.Substring(0, 1).Equals("9")))
                return 1;
            return 0;
        }

        // função para detectar letra maiusculas e minusculas
        public int isLetter(string fw)
        {
            // verificar se "a" e indica como letra ou numero esa
            char[] lt = fw.Substring(0, 1).ToCharArray();
            // Only ASCII letters count; any other character returns 0.
            if (((lt[0] >= 'a') && (lt[0] <= 'z')) || ((lt[0] >= 'A') && (lt[0] <= 'Z')))
                return 1;
            return 0;
        }
        // função para detetar número
        public int isNumber(string fw)
        {
            // Returns the index, in the trimmed text, of the first non-digit after position 0, or
            // 0 when none is found; the first character is never tested. Example: "123ab" returns
            // 3 and "1234" returns 0.
            fw = fw.Trim();
            char[] linhachar = fw.ToCharArray();
            int i = 0;
            foreach (char c in linhachar)
            {
                if ((isDigit(fw.Substring(i, 1)) == 0) && (i > 0))
                    return i;
                else
                    i++;
            }
            return 0;
        }

        // função para detetar input boolean
        public int isInputBoolean(string fw)
        {
            // Matches a boolean input: "LI" plus three digits or "LNI" plus three digits. It
            // pushes that token onto values and returns its length plus the leading spaces.
            // Example: " LI042 AND" pushes "LI042" and returns 6.
            string str = new string(fw.ToCharArray());
            int c = 0;
            char[] charstr = str.ToCharArray();
            for (c = 0; c < charstr.Length; c++)
            {
                if (charstr[c] != ' ') break;
            }
            str = str.Trim();

            // The length check makes sure the three digit positions exist before they are read.
            if ((str.Length > 4) && ((str.Substring(0, 2).Equals("LI"))))
                if ((isDigit(str.Substring(2, 1)) > 0) && (isDigit(str.Substring(3, 1)) > 0) && (isDigit(str.Substring(4, 1)) > 0))
                {
                    values.Push(str.Substring(0, 5));
                    return 5+c;
                }
            if ((str.Length > 5) && ((str.Substring(0, 3).Equals("LNI"))))
            {
                if ((isDigit(str.Substring(3, 1)) > 0) && (isDigit(str.Substring(4, 1)) > 0) && (isDigit(str.Substring(5, 1)) > 0))
                {
                    values.Push(str.Substring(0, 6));
                    return 6+c;
                }
            }
            return 0;
        }

        // função para detetar input integer
        public int isInputInteger(string fw)
        {
            // Matches an integer input, lowercase 'l', uppercase 'I' and three digits; it pushes
            // the 5-character token and returns 5 plus the leading spaces, else 0.
            string str = new string(fw.ToCharArray());
            int c = 0;
            char[] charstr = str.ToCharArray();
            for (c = 0; c < charstr.Length; c++)
            {
                if (charstr[c] != ' ') break;
            }
            str = str.Trim();

            if ((str.Length > 4) && ((str.Substring(0, 2).Equals("lI"))))
                if ((isDigit(str.Substring(2, 1)) > 0) && (isDigit(str.Substring(3, 1)) > 0) && (isDigit(str.Substring(4, 1)) > 0))
                {
                    values.Push(str.Substring(0, 5));
                    return 5+c;
                }
            return 0;
        }
        // Mask com 8 caraters esa
        public int isMask(string fw)
        {
            // Matches a mask: "LK" plus eight uppercase hex digits (10 characters pushed) or eight
            // bare hex digits (8 pushed). It returns the pushed length plus the leading spaces,
            // else 0.
            string str = new string(fw.ToCharArray());
            int c = 0;
            char[] charstr = str.ToCharArray();
            for (c = 0; c < charstr.Length; c++)
            {
                if (charstr[c] != ' ') break;
            }
            str = str.Trim();
            if ((str.Length > 9) && ((str.Substring(0, 2).Equals("LK"))))
            {
                if ((isEsa(str.Substring(2, 1)) > 0) && (isEsa(str.Substring(3, 1)) > 0) && (isEsa(str.Substring(4, 1)) > 0) && (isEsa(str.Substring(5, 1)) > 0) && (isEsa(str.Substring(6, 1)) > 0) && (isEsa(str.Substring(7, 1)) > 0) && (isEsa(str.Substring(8, 1)) > 0) && (isEsa(str.Substring(9, 1)) > 0))
                {
                    values.Push(str.Substring(0, 10));
                    return 10+c;
                }
            }
            else
            {
                if ((str.Length > 7) && (isEsa(str.Substring(0, 1)) > 0) && (isEsa(str.Substring(1, 1)) > 0) && (isEsa(str.Substring(2, 1)) > 0) && (isEsa(str.Substring(3, 1)) > 0) && (isEsa(str.Substring(4, 1)) > 0) && (isEsa(str.Substring(5, 1)) > 0) && (isEsa(str.Substring(6, 1)) > 0) && (isEsa(str.Substring(7, 1)) > 0))
                {
                    values.Push(str.Substring(0, 8));
                    return 8+c;
                }
            }
            return 0;
        }
        // função para detetar um identificador  
        public int isIdentifier(string fw)
        {
            // Returns the position, counting the leading spaces, of the first character after
            // position 0 that is not a letter, digit, space or '-', so names may contain spaces
            // and hyphens. A name that runs to the end of fw returns 0, so something such as ')'
            // has to follow it. Example: " Out-1)" returns 5 + 1 = 6.
            string str = new string(fw.ToCharArray());
            int c = 0;
            char[] charstr = str.ToCharArray();
            for (c = 0; c < charstr.Length; c++)
            {
                if (charstr[c] != ' ') break;
            }
            str = str.Trim();
            fw = fw.Trim();
            char[] linhachar = fw.ToCharArray();
            int i = 0;
            foreach (char c2 in linhachar)
            {
                if (((isLetter(fw.Substring(i, 1)) == 0) && (isDigit(fw.Substring(i, 1)) == 0) &&
                        (c2 != ' ') && (c2 != '-') && (i > 0)))
                    return i+c;
                else
                    i++;
            }
            return 0;
        }
        public int isParOpen(string fw)
        {
            // Returns 1 plus the leading spaces when the first non-space character is '(', else 0;
            // it changes no state, and isExpr pushes the "pa" marker itself.
            string str = new string(fw.ToCharArray());
            int c = 0;
            char[] charstr = str.ToCharArray();
            for (c = 0; c < charstr.Length; c++)
            {
                if (charstr[c] != ' ') break;
            }
            str = str.Trim();
            if (str.Length > 0 && str.ToCharArray()[0] == '(')
                return 1+c;
            else
                return 0;
        }
        public int isParClose(string fw)
        {
            // Returns 1 plus the leading spaces when the first non-space character is ')', else 0.
            string str = new string(fw.ToCharArray());
            int c = 0;
            char[] charstr = str.ToCharArray();
            for (c = 0; c < charstr.Length; c++)
            {
                if (charstr[c] != ' ') break;
            }
            str = str.Trim();
            if (str.Length > 0 && str.ToCharArray()[0] == ')')
                return 1+c;
            else
                return 0;
        }



        /// <summary>
        /// Matches "-&gt; Not(name)" or "-&gt; (name)". It looks the name up in outputList by
        /// fields[0] and pushes "SN" or "S" followed by its fields[2] code; a name not in the list
        /// is no match. The name compared runs to the end of the text minus one character, so the
        /// ')' must be the last character.
        /// </summary>
        public int isOutput(string fw)
        {
            string str = new string(fw.ToCharArray());
            int c = 0;
            char[] charstr = str.ToCharArray();
            for (c = 0; c < charstr.Length; c++)
            {
                if (charstr[c] != ' ') break;
            }
            str = str.Trim();
            char[] charsr;
            int s;
            charsr = str.ToCharArray();
            s = 0;
            if ((str.Length > 7) && ((str.Substring(0, 7).Equals("-> Not("))))
            {
                int i = this.isIdentifier(str.Substring(7, str.Length - 7));
                s = i;
                // The name has to be an existing fields[0] and be followed directly by ')'. The
                // return value counts "-> Not(", the name, ')' and the leading spaces: " ->
                // Not(Out1)" returns 7 + 4 + 1 + 1 = 13.
                if (i > 0 && charsr[7 + s] == ')' && this.plc.outputList.Exists(d => d.fields[0].ToString().Equals(str.Substring(7, s))))
                {
                    foreach (Descriptor var in this.plc.outputList)
                    {
                        if (var.fields[0].ToString().Equals(str.Substring(7, str.Length - 8)))
                        {
                            op_add_operation_logical("SN" + var.fields[2]);
                        }
                    }
                    return 7+s+c+1;
                }
            }
            else if ((str.Length > 4) && ((str.Substring(0, 4).Equals("-> ("))))
            {
                int j = this.isIdentifier(str.Substring(4, str.Length - 4));
                s=j;
                // Same rules without Not: " -> (Out1)" returns 4 + 4 + 1 + 1 = 10.
                if (j > 0 && charsr[4 + s] == ')' && this.plc.outputList.Exists(d => d.fields[0].ToString().Equals(str.Substring(4, s))))
                {
                    foreach (Descriptor var2 in this.plc.outputList)
                    {
                        if (var2.fields[0].ToString().Equals(str.Substring(4, str.Length - 5)))
                        {
                            op_add_operation_logical("S" + var2.fields[2]);
                        }
                    }
                    return 4+s+c+1;
                }
            }
            return 0;
        }


        // função para detetar uma expressao
        public int isExpr(string fw)
        {
            // Recursive descent returning the characters consumed from the start of fw, or 0. In
            // order it tries: a boolean input with an optional logic operator and expression; a
            // bracketed expression with an optional continuation; an integer input with a state
            // test and a second integer input, or with a mask operator and a mask; an output; a
            // logic operator and an expression. Operands and codes are recorded as a side effect,
            // even on a branch that then returns 0.
            int i = 0;
            int r = 0;
            // Texts of two characters or fewer, such as a lone ")", are not parsed.
            if (fw.Length <= 2)
                return 0;

            if ((i = isInputBoolean(fw)) > 0)
            {
                // A boolean input with no logic operator after it ends the expression here, and
                // any text left over is handled by the caller.
                if ((r = isOperatorLogic(fw.Substring(i, fw.Length - i))) > 0)
                {
                    i += r;
                    if ((r = isExpr(fw.Substring(i, fw.Length - i))) > 0)
                    {
                        i += r;
                        return i;
                    }
                    else
                        return 0;
                }
                else
                    return i;
            }
            else if ((r = isParOpen(fw)) > 0)
            {
                int r2 = 0;
                // Marks the start of the group on values and makes the next operator a new op
                // entry, so it is not merged with an equal operator outside the brackets.
                values.Push("pa");
                newop = 1;
                if ((r2 = this.isExpr(fw.Substring(r, fw.Length - r))) > 0)
                {
                    //i empilha qual era o indice na string original, r empilha onde terminou tudo
                    r += i + r2;
                    string str = new string(fw.ToCharArray());
                    // When the inner expression reaches the end of fw, str becomes empty and the
                    // group fails with 0 because its ')' is missing.
                    if (r < str.Length)
                    {
                        str = str.Substring(r, str.Length - r);
                    }
                    else
                    {
                        str = "";
                    }

                    int c = 0;
                    char[] charstr = str.ToCharArray();
                    for (c = 0; c < charstr.Length; c++)
                    {
                        if (charstr[c] != ' ') break;
                    }
                    str = str.Trim();
                    if (str.Length < 1)
                    {
                        return 0;
                    }
                    // Anything other than ')' after the inner expression makes the whole group
                    // fail.
                    if (str.Substring(0, 1).Equals(")"))
                    {
                        // The top operator at this point belongs to the innermost group, so nested
                        // groups are written to fwlang before the groups that contain them.
                        this.genoperation();
                        if (str.Length > 1)
                        {
                            // Text after ')' may continue, for example " -> (Out1)" or " AND
                            // LI003". If it does not parse, only the group is counted and the
                            // caller sees the leftover text.
                            if ((i = isExpr(fw.Substring(c + r + 1, fw.Length - c - r - 1))) > 0)
                            {
                                return i + c + r + 1;
                            }
                            else
                            {
                                return c + r + 1;
                            }
                        }
                        else
                        {
                            return c + r + 1;
                        }

                    }
                    else
                    {
                        return 0;
                    }
                }
                return 0;
            }
            else if ((i = isInputInteger(fw)) > 0)
            {
                // The quality form needs a second integer input after the state phrase; with a
                // missing second input the branch returns 0.
                if ((r = isOperatorQuality(fw.Substring(i, fw.Length - i))) > 0)
                {
                    i += r;
                    if ((r = isInputInteger(fw.Substring(i, fw.Length - i))) > 0)
                    {
                        return i + r;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                    if ((r = isOperatorMask(fw.Substring(i, fw.Length - i))) > 0)
                {
                    // The mask form needs a mask right after the mask operator, otherwise the
                    // branch returns 0.
                    i += r;
                    if ((r = isMask(fw.Substring(i, fw.Length - i))) > 0)
                    {
                        return i + r;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }
            else if ((r = isOutput(fw)) > 0)
            {
                return r;
            }
            else if ((r = this.isOperatorLogic(fw)) > 0)
            {
                i += r;
                if ((r = isExpr(fw.Substring(r, fw.Length - r))) > 0)
                {
                    i += r;
                    return i;
                }
                else
                {
                    return 0;
                }
            }
            else
                return 0;
        }

        public void genoperation()
        {
            // Pops one operator and appends its group to fwlang, taking its operands from values.
            // pilhaaux turns the values order, with the last read on top, back into reading order.
            // When op is empty nothing happens.
            Stack pilhaaux;
            string opname;
            int l = 0;
            string str;
            if (op.Count != 0)
            {
                pilhaaux = new Stack();
                opname = (String)op.Pop();
                str = "";
                l = 0;
                byte[] linhachar = ASCIIEncoding.ASCII.GetBytes(opname);
                if (linhachar[0] == (byte)'O' || linhachar[0] == (byte)'A')
                {
                    if (linhachar[1] == (byte)'N')
                    {
                        // The digits after the letter and the optional N give how many values to
                        // pop; int.Parse throws when they are not a number.
                        l = int.Parse(opname.Substring(2, opname.Length - 2));
                    }
                    else
                    {
                        l = int.Parse(opname.Substring(1, opname.Length - 1));
                    }

                    for (int j = 0; j < l; j++)
                    {
                        // Each "pa" marker popped uses up one slot but is dropped, because that
                        // slot is a nested group whose code was already appended. Example: values
                        // pa, LI001, pa with A02 writes only "LI001,A02,".
                        if (values.Count > 0)
                        {
                            string val = (String)values.Pop();
                            if (!val.Equals("pa"))
                                pilhaaux.Push(val);
                        }

                    }


                    for (int j = 0; j < l; j++)
                    {
                        if (pilhaaux.Count > 0)
                        {
                            str += (String)pilhaaux.Pop() + ",";
                        }

                    }
                    str += opname + ",";
                    fwlang += str;
                }
                else if (linhachar[0] == (byte)'o' || linhachar[0] == (byte)'a')
                {
                    for (int j = 0; j < 2; j++)
                    {
                        if (values.Count > 0)
                        {
                            string val = (String)values.Pop();
                            if (!val.Equals("pa"))
                                pilhaaux.Push(val);
                        }

                    }
                    for (int j = 0; j < 2; j++)
                    {
                        if (pilhaaux.Count > 0)
                        {
                            if (j == 1)
                            {
                                str += "lk";
                            }
                            str += (String)pilhaaux.Pop() + ",";
                        }
                    }
                    str += opname + ",";
                    fwlang += str;
                }
                else if (linhachar[0] == (byte)'C')
                {
                    // State tests take two values, written in reading order before the C code.
                    for (int j = 0; j < 2; j++)
                    {
                        if (values.Count > 0)
                        {
                            string val = (String)values.Pop();
                            if (!val.Equals("pa"))
                                pilhaaux.Push(val);
                        }

                    }
                    for (int j = 0; j < 2; j++)
                    {
                        if (pilhaaux.Count > 0)
                        {
                            str += (String)pilhaaux.Pop() + ",";
                        }
                    }
                    str += opname + ",";
                    fwlang += str;
                }
                else if (linhachar[0] == (byte)'S')
                {
                    // Takes one value, the operand just before the output. When that value is a
                    // "pa" marker only the output code is written, for example "S7,".
                    if (values.Count > 0)
                    {
                        string val = (String)values.Pop();
                        if (!val.Equals("pa"))
                            str += val + ",";
                    }
                    str += opname + ",";
                    fwlang += str;
                }
            }
            return;
        }

        // função para adicionar operadores de negação e entrada ou saida logica
        public int op_add_operation_logical(string opid)
        {
            // Records an operator code. When the same AND/OR operator is already on top, it is
            // widened instead of stacked: A02 then A02 becomes A03, so "LI001 AND LI002 AND LI003"
            // gives one three-operand group. On an empty stack or just after '(' the code is
            // always pushed.
            if ((op.Count == 0) || (newop == 1))
            {
                op.Push(opid);
                newop = 0;
            }
            else
            {
                string opname=(String)op.Pop();
                string opstr = "";
                int VSQ = 0;
                byte[] linhachar=ASCIIEncoding.ASCII.GetBytes(opname);
                // Only entries of the AND/OR family (first byte 'O' or 'A') can be widened; mask,
                // state and output codes on top lead to a plain push.
                if (linhachar[0] == (byte)'O' || linhachar[0] == (byte)'A')
                {
                    if (linhachar[1] == (byte)'N')
                    {
                        opstr = opname.Substring(0, 2);
                        VSQ = int.Parse(opname.Substring(2, opname.Length - 2));
                    }
                    else
                    {
                        opstr = opname.Substring(0, 1);
                        VSQ = int.Parse(opname.Substring(1, opname.Length - 1));
                    }
                    // Compares the whole operator without its count, so "A" does not match "AN02" or "a02".
                    if (opid.Substring(0, opid.Length - 2).Equals(opstr))
                    {
                        VSQ++;
                        // Padded to two digits, so a count of 9 becomes "09"; from 100 on the
                        // count has three digits.
                        string temp = VSQ.ToString("00");
                        opstr += temp;
                        op.Push(opstr);
                    }
                    else
                    {
                        // A different operator keeps both entries, with the newer one on top.
                        op.Push(opname);
                        op.Push(opid);
                    }
                }
                else
                {
                    op.Push(opname);
                    op.Push(opid);
                }
            }
            return 0;
        }


        public int sintaxNatural(string fw)
        {
            // Converts text to code in fwlang and returns the characters consumed, or the negated
            // count when text is left over. Example: "(LI001 AND LI002) -> (Out1)" consumes all 27
            // characters, and fwlang becomes "LI001,LI002,A02," followed by S, Out1's fields[2]
            // and a comma. A parse that matches nothing returns 0, the same as an empty input.
            int r = 0;
            fwlang = "";
            // Clears state from earlier runs so operands and codes do not carry over.
            op.Clear();
            values.Clear();

            r = isExpr(fw);
            // The text is trimmed only after parsing, so trailing spaces are not treated as
            // leftover text.
            fw = fw.TrimEnd();
            if (r < fw.Length)
                return (-r);
            // Operators not yet written, those outside any brackets and any output, are reversed
            // into a new stack so the earliest recorded is written first; each genoperation call
            // pops one.
            if (op.Count > 0)
            {
                int a = op.Count;
                Stack tmp = new Stack();
                for (int i = 0; i < a; i++)
                {
                    tmp.Push(op.Pop());
                }
                op.Clear();
                this.op = tmp;

                for (int j = 0; j < a; j++)
                {
                    this.genoperation();
                }
            }
            return r;
        }

        public String parserNaturalToFw(string Fw)
        {
            return "";
        }
    }
}
