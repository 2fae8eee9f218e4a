/*
 * Translates logic rules between a readable text form and a comma-separated postfix code form,
 * with output names looked up in a DRAVEVIO_PLC output list. For text to code, sintaxNatural runs
 * the recursive isExpr, whose is* recognizers each return how many characters they consumed (0 for
 * no match), push operand tokens onto values and push operator codes onto op through
 * op_add_operation_logical. genoperation then pops operator entries with their operands and
 * appends them to fwlang. For code to text, parserFwToNatural splits the code on commas and reads
 * the tokens from the end, so each operator is met before its operands, then reverses the built
 * text word by word. The op, values and newop state is shared between calls, so a text conversion
 * must start through sintaxNatural, which clears it.
 */
using System;
using System.Text;
using System.Collections;

namespace IEC61850
{
	/// <summary>
	/// One instance holds the parse stacks and the output list for both directions; it is not reset
	/// between parserFwToNatural calls, only drained.
	/// </summary>
	public class parser
	{
		/* Private variables and Methods */
		private Stack st;
		/// <summary>
		/// Operand stack for text parsing: recognizers push input names and masks here, and each
		/// '(' pushes a "pa" marker; genoperation consumes both.
		/// </summary>
		private Stack values;
		/// <summary>
		/// Pending operator codes such as "A02" or "C01", where the trailing two digits are an
		/// operand count; adjacent logic operators of the same kind are merged into one entry.
		/// </summary>
		private Stack op;

		/// <summary>
		/// Comma-terminated postfix result; sintaxNatural empties it and genoperation only appends.
		/// </summary>
		public string fwlang;
		/// <summary>
		/// Set to 1 right after a '(' so that the next operator starts a new op entry instead of
		/// merging with the operator outside the group; op_add_operation_logical sets it back to 0.
		/// </summary>
		private int newop;
		/// <summary>
		/// Each Descriptor's fields[0] is the output name shown in text and fields[2] is the code
		/// placed after "S" or "SN".
		/// </summary>
		public	DRAVEVIO_PLC plc;
		
		/* <summary>
		*  	parser - Base constructor method
		*  	@param plcext PLC whose output list gives the names of the outputs
		* </summary>
		*/
		public parser(DRAVEVIO_PLC plcext)
                {
                  this.st = new Stack();
		  this.values = new Stack();
		  this.op = new Stack();					
		  plc=plcext;
		}
			
		/* public methods receive a string in the fwectual language */
		public String parserFwToNatural(String Fw)
		{
			// Builds readable text from postfix code: tokens are pushed onto st, popped from the
			// last one, and appended to str in right-to-left order, with multiword operators
			// joined by '%'; the final loop reverses the word order and restores spaces.
			string rstr = "";
			string str = "";
			string operation="";
			int i=0;
			int count=0;
			// Tokens are gathered byte by byte in an 80-byte buffer that is cleared after each
			// comma.
			byte[] bt = System.Text.Encoding.ASCII.GetBytes(Fw);
			byte[] btrstr = new byte[80];
			byte[] btvalues = new byte[80];
			int nop=0;
			int nopOr=0;
			int npar=0;
			int nand=0;
			int logic_count=0;
			int flag=0;
			int flagC=0;
			
			Array.Clear(btrstr, 0, 80);
			Array.Clear(btvalues, 0, 80);
			foreach (byte j in bt)
			{
				if (j == ',')
				{
					// Each comma ends a token; pushing keeps the last token on top, so popping
					// walks the code backwards.
					st.Push(Encoding.UTF8.GetString(btrstr, 0, i));
					i=0;
					Array.Clear(btrstr, 0, 80);
					}else{
					btrstr[i]=(byte)j;
					i++;
					}
				count++;
			}
			// btrstr.Length is always 80, so this always pushes a final token decoded over the
			// whole buffer, padded with NULs; after a trailing comma it is all NULs and its first
			// byte falls to the default case.
			if (btrstr.Length!=0) st.Push(Encoding.UTF8.GetString(btrstr, 0, btrstr.Length));
			
			if (st.Count!=0) //Started by the end
			{
				while(st.Count>0)
				{
				rstr =  (string) st.Pop();
				btrstr = System.Text.Encoding.ASCII.GetBytes(rstr);
					// Dispatch on the first byte: C is a breaker-state compare, a/o are mask
					// operators, S is the output, and A/O are n-ary logic operators; operand
					// tokens are popped by those cases, and any token reaching the switch with
					// another first byte is skipped.
					switch (btrstr[0])
					{
					case (byte)'C':
						string stemp2="";
						int nOperPar=0;
						string rstrOp="";
						int iOper=0;
						// A second byte of 'N' marks the negated form, so the operand count or
						// code starts one character later.
						if (btrstr[1]=='N')
						{							 
							nOperPar=1;
							rstrOp = rstr.Substring(2,rstr.Length-2);
						}
						else
						{
							rstrOp = rstr.Substring(1,rstr.Length-1);
						}
						// 2 maps to on, 1 to off and 3 to bad-state, the same codes
						// isOperatorQuality emits (C02, C01, C03).
						iOper = Int32.Parse(rstrOp);
						str+=("( ");
						// Reading backwards, the first operand popped is the right-hand one. For
						// example, "lI01,lI02,C02," builds "( lI02 CB%on  lI01 )", and the final
						// reversal turns it into "( lI01 CB on lI02 )".
						stemp2 = (string)st.Pop();
						rstrOp = stemp2.Substring(0, stemp2.Length);
						str+=(rstrOp+" ");
						// '%' keeps "Not CB on" as one word during the word reversal; it is turned
						// back into a space there.
						if(nOperPar==1)str+=(" Not%");
						switch(iOper)
						{
						case 2:
							str+=("CB%on ");
							break;
						case 1:
							str+=("CB%off ");
							break;
						case 3:
							 str+=("CB%bad-state ");
							 break;
						}				
						stemp2 = (string)st.Pop();
						rstrOp = stemp2.Substring(0, stemp2.Length);
						str+=(" "+rstrOp);
						str+=(" )");
					break;
					
					case (byte)'a':
						string stemp4   = "";
						int a=0;
						rstrOp = "";
						if (btrstr[1]=='N') a=1;
						str += "( ";
						stemp4 = (string) st.Pop();
						// This token is the mask, which genoperation wrote with an "lk" prefix;
						// Substring(2) removes that prefix again.
						rstrOp = stemp4.Substring(2, stemp4.Length-2);
						if (a==0)
						{
						str +=(rstrOp+" AND_MASK ");
						}else
						{
						str +=(rstrOp+" NAND_MASK ");
						}
						// The next token down is the integer input on the left of the mask
						// operator.
						stemp4 = (string) st.Pop();
						rstrOp = stemp4.Substring(0, stemp4.Length);
						str+=(rstrOp);
						str += " )";
					break;
					
					case (byte)'o':
						string stempO   = "";
						int oo=0;
						rstrOp = "";
						if(btrstr[1]=='N')oo=1;
						str += "( ";
						stempO = (string) st.Pop();
						// Same layout as the AND mask case: mask with "lk" prefix first, then the
						// integer input.
						rstrOp = stempO.Substring(2, stempO.Length-2);
						if(oo == 0)
						{
						str +=(rstrOp+" OR_MASK ");	
						}else
						{
						str +=(rstrOp+" NOR_MASK ");	
						}
						stempO = (string) st.Pop();
						rstrOp = stempO.Substring(0, stempO.Length);
						str += rstrOp;
						str += " )";
					break;
						
					case (byte)'S':
						int iOut = 0;
						string stemp3 = "";
						if (btrstr[1]=='N') 
						  {
							iOut=1;
							stemp3 = rstr.Substring(2, rstr.Length-2);
						  }else{
						    stemp3 = rstr.Substring(1, rstr.Length-1);
						  }
						// The output code may be the final padded token, so its NULs are removed
						// before it is compared with fields[2].
						stemp3=stemp3.Replace("\0", string.Empty);
						// Each output whose code matches overwrites operation. When S is the last
						// token it is read first, while str is still empty, so operation holds
						// only " -> (name)" and is appended after the reversed text.
						foreach(Descriptor dInput in plc.outputList)
							{
								if(dInput.fields[2].ToString().Equals(stemp3))
								   {
									  if (iOut==1)
									     {
										   operation= str+" -> "+"Not("+dInput.fields[0].ToString()+")";
									     }else{
									    	operation= str+" -> "+"("+dInput.fields[0].ToString()+")";
										 }
									}
							}
						break;
						
				     case (byte)'A':
						
						string stempA   = "";
						int Nmode=0;
						rstrOp = "";
						// nand keeps the polarity for separators written on later passes of the
						// while loop, after this case ends; Nmode drives the separators written
						// inside the loop below.
						nand=Nmode;
						if(btrstr[1]=='N')
						{ 	
						nand=1;
						Nmode=1;
						iOper= Int32.Parse(rstr.Substring(2, rstr.Length-2));
						}else
						{
						iOper = Int32.Parse(rstr.Substring(1, rstr.Length-1));
						}
						// Leaf operands, which start with 'L' or 'l', are written with separators
						// between them; the closing ")" is added here only when the last operand
						// is a leaf.
						for (int k=0; k<iOper; k++)
						{
						   if(st.Count == 0)break;
						   if(k==0) str += "( ";
						   stempA = (string) st.Pop();
						   btvalues = System.Text.Encoding.ASCII.GetBytes(stempA);
						 
						   if(btvalues[0]==(byte)'L' || btvalues[0]==(byte)'l'){
							   
						  	 str +=(stempA);
						     /* If not is the last then I have to plat close */
							 if(k<(iOper-1)) 
						    	 {
						        	if(Nmode==0)
						       	    	{
						   		str += " AND ";
						       	    	}else{
						   		str += " NAND ";
						       	    	}
								logic_count=1;
						    	 }
						     if(k==(iOper-1)) str += " )";
						   }
						   else
						   {
						       // The operand is itself an operator token, so it is pushed back and
						       // handled on the next while pass. nop records how many operands are
						       // still owed, so later passes can add the separators between
						       // groups, and npar counts one closing parenthesis to append at the
						       // end. logic_count suppresses a separator on this same pass.
						       if(k==0)logic_count=1;	
						       nop =iOper - k;
						       npar++;
						       st.Push(stempA);	     
						     break;
						   }
						}				
						break;
						
					case (byte)'O':
			
						string stempO1   = "";
						int k1=0;
						rstrOp = "";
						int n=0;
						flag=n;
						if (btrstr[1]=='N')
						{
						 flag=1;
						 k1=1;
						 iOper = Int32.Parse(rstr.Substring(2, rstr.Length-2));
						}else{
						 iOper = Int32.Parse(rstr.Substring(1, rstr.Length-1));
						}
						for (int j1=0; j1<iOper; j1++)
						{
						   if(st.Count == 0)break;
						   if(j1==0)str += "( ";
						   stempO1= (string) st.Pop();
						   btvalues = System.Text.Encoding.ASCII.GetBytes(stempO1);
						   if(btvalues[0]==(byte)'L' || btvalues[0]==(byte)'l'){
						   str +=(stempO1);
						   if(j1<(iOper-1)) 
						   {
							   if(k1==0)
							   {
							   str += " OR ";
							   }else{
							   str += " NOR ";
							   }
							   flagC=1;
						   }
						   if(j1==(iOper-1)) str += " )";
							   
						}else{
						    nopOr =iOper - j1;
						    if(j1==0)flagC=1;
						    npar++;
						    st.Push(stempO1);
						    break;
						    }
						}
						break;
					
					default:
					break;
					}
					// After each token, if operands of a broken-off AND are still owed and no
					// separator was just written, one AND/NAND is appended. nop is decremented on
					// every pass and can go below zero, which disables this branch.
					if ((nop>0) && (logic_count==0))
						   {
						        if(nand==0)
						       	    	{
						   		str += " AND ";
						       	    	}else{
						   		str += " NAND ";
						       	    	}
						     nop--;
						    }else{
						    nop--;
						    logic_count=0;
						    }
						// Same separator logic for OR groups, using nopOr, flagC and flag.
						if ((nopOr>0) && (flagC==0))
						   {
						  	if(flag==0)
						       	    {
						   		str += " OR ";
						       	    }else{
						   		str += " NOR ";
						       	    }
						     nopOr--;
						    }else{
						    nopOr--;
						    flagC=0;
						    }
				}
				/* Close implicit parentheses */
				for (int j3=0; j3<npar; j3++) str += " )";
			}
			
			/* Clean not used characteres from the string */
			string str1=str;
			// Reversal pass: str is scanned from its end and each word is copied forward into btn,
			// so the word order flips. '(' and ')' are swapped so that groups stay balanced, and
			// '%' becomes a space.
			byte[] btstr;
			btstr = System.Text.Encoding.ASCII.GetBytes(str1);
			byte[] btn = new byte [4096];
			int blc = 0;
			int bld=0;
			/* Get the parenteses in inverse way */
			for(int j4 = (btstr.Length-1);j4>=0;j4--)
			{
				if (btstr[j4]=='(')btn[bld]=(byte)')';
				else if (btstr[j4]==')')btn[bld]=(byte)'(';
				else if (btstr[j4]==' ')btn[bld]=(byte)' ';
				else{
				// blc walks back to the space or '(' in front of the current word, so bytes blc+1
				// through j4 form the word.
				blc=j4;
				/* Get the size of char copy */
				while((blc>=0))
				{
						if ((btstr[blc]==' ')||(btstr[blc]=='(')) break;
						blc--;
				}
				/* Copy the characteres in the correct orientation */
				i=0;
				while(i<(j4-blc))
				{
						if (btstr[(blc+i+1)]=='%')btn[bld+i]=(byte)' ';
						else btn[bld+i]=(byte)btstr[(blc+i+1)];
						i++;
				}
				// j4 skips past the copied word; the following bld++ leaves one NUL slot in btn,
				// which becomes the separating space at return.
				j4-=i;
				bld+=i;
				}
				bld++;
			}
			// The unused tail of the 4096-byte btn is NUL; it is turned into spaces and trimmed
			// before the output clause is appended.
			return Encoding.Default.GetString(btn).Replace("\0",	" ").Trim() + operation;
		}//parserFwToNatural
		
		/// <summary>
		/// Returns the length consumed, counting leading spaces, or 0 for no match. Matching is
		/// case-insensitive because of ToUpper, and a match pushes a mask code with count 02. For
		/// example, "  nor_mask LK..." gives ws=2 and returns 10.
		/// </summary>
		public int isOperatorMask(string fw)
		{ 
		   string str = new string(fw.ToCharArray());
		   int ws=0;
		   char[] chs=str.ToCharArray();
		   
		   // ws counts only leading ' ' characters, so the result is an offset into the untrimmed
		   // argument.
		   for(ws=0;ws<chs.Length;ws++)if(chs[ws]!=' ')break;
		   str = (str.Trim());
		   str = str.ToUpper();
		   /*Test isOperatorMaskOr*/
		   if(str.Length<7)return 0;		   
		   if(str.Substring(0,7).Equals("OR_MASK")) 
		       {
		       	op_add_operation_logical("o02");
		        return 7+ws;
		        }
		   /*Test isOperatorMaskNor*/    	
		   if(str.Length<8)return 0;
		   if(str.Substring(0,8).Equals("NOR_MASK"))
		       {
		       	op_add_operation_logical("oN02");
		        return 8+ws;
		        }
		   /*Test isOperatorMaskAnd*/
		   if(str.Length<8)return 0;
		   if(str.Substring(0,8).Equals("AND_MASK"))
		       {
		   	op_add_operation_logical("a02");
		        return 8+ws;
			}
		   /*Test isOperatorMaskNand*/
		   if(str.Length<9)return 0;
		   if(str.Substring(0,9).Equals("NAND_MASK"))
		      { 
			op_add_operation_logical("aN02");
		        return 9+ws;
			}
		   
		    return 0;
		}//isOperatorMask
		
		/// <summary>
		/// Same pattern for the n-ary logic codes O02, ON02, A02 and AN02. Only the prefix is
		/// tested, so the character after "OR" or "AND" is not checked; the count 02 grows when
		/// op_add_operation_logical merges repeats.
		/// </summary>
		public int isOperatorLogic(string fw)
		{ 
		    /* test isOperatorOr */
		    string str = new string(fw.ToCharArray());
		    int ws=0;
		    char[] chs=str.ToCharArray();
		   
		   for(ws=0;ws<chs.Length;ws++)if(chs[ws]!=' ')break;
		    str = (str.Trim());
		    str = str.ToUpper();
		    if(str.Length<2)return 0;
		    if(str.Substring(0,2).Equals("OR"))
		       {
			   op_add_operation_logical("O02");
		           return 2+ws;
		        }
		    if(str.Length<3)return 0;
		    /* test isOperatorNor */    
		    if(str.Substring(0,3).Equals("NOR")) 
		       {
			 op_add_operation_logical("ON02");
		         return 3+ws;
		        }
		    if(str.Length<3)return 0;
		    /* test isOperatorAnd */
		    if(str.Substring(0,3).Equals("AND"))
		       {
		        op_add_operation_logical("A02");
		        return 3+ws;
			}
		    if(str.Length<4)return 0;
		    /* test isOperatorNand */
		    if(str.Substring(0,4).Equals("NAND"))
		      { 
			 op_add_operation_logical("AN02");
		         return 4+ws;
			}
		    return 0;
		}//isOperator
		
		/// <summary>
		/// Case-sensitive (there is no ToUpper). The codes are 02 on, 01 off and 03 bad-state, with
		/// N for negation, as read back by parserFwToNatural. For example, " Not CB off lI02" fails
		/// the first three tests, matches at length 10, pushes CN01 and returns 11.
		/// </summary>
		public int isOperatorQuality(string fw)		{
		    /* test isOperatorCB On */
		    string str = new string(fw.ToCharArray());
		    int ws=0;
		    char[] chs=str.ToCharArray();

		   for(ws=0;ws<chs.Length;ws++)if(chs[ws]!=' ')break;
		    str = (str.Trim());
		    if(str.Length<5)return 0;
		    if(str.Substring(0,5).Equals("CB on"))
		       {
		        op_add_operation_logical("C02");
		        return 5+ws;
		        }
		    /* test isOperatorCB Off */    
		    if(str.Length<6)return 0;
		    if(str.Substring(0, 6).Equals("CB off")) 
		       {
		        op_add_operation_logical("C01");
		        return 6+ws;
		        }
		     /* test isOperatorNot CB On */    
		    if(str.Length<9)return 0;
		    if(str.Substring(0,9).Equals("Not CB on"))
		       {
		        op_add_operation_logical("CN02");
		        return 9+ws;
		        }
		     /* test isOperatorNot CB Off */    
		    if(str.Length<10)return 0;
		    if(str.Substring(0,10).Equals("Not CB off"))
		       {
		        op_add_operation_logical("CN01");
		        return 10+ws;
		    }
		     /* test isOperatorCB Bad-State */    
		    if(str.Length<12)return 0;
		    if(str.Substring(0,12).Equals("CB bad-state"))
		       {
		        op_add_operation_logical("C03");
		        return 12+ws;
		        }
		     /* test isOperatorCB Not Bad-State */    
		    if(str.Length<16)return 0;
		    if(str.Substring(0,16).Equals("Not CB bad-state"))
		       {
		        op_add_operation_logical("CN03");
		        return 16+ws;
		        }
		    
		    return 0;
		}//isOperator
		
/// <summary>
/// Returns 1 when the first character is a digit or an uppercase A-F; lowercase hex letters give 0.
/// </summary>
public int isEsa(string fw)
		{
		    if(fw.Substring(0,1).Equals("0")||fw.Substring(0,1).Equals("1")||fw.Substring(0,1).Equals("2") 
		        || fw.Substring(0,1).Equals("3")||fw.Substring(0,1).Equals("4")||fw.Substring(0,1).Equals("5") 
		        || fw.Substring(0,1).Equals("6")||fw.Substring(0,1).Equals("7")||fw.Substring(0,1).Equals("8") 
		        || fw.Substring(0,1).Equals("9")||fw.Substring(0,1).Equals("A")||fw.Substring(0,1).Equals("B") 
		        || fw.Substring(0,1).Equals("C")||fw.Substring(0,1).Equals("D")||fw.Substring(0,1).Equals("E")   
		        || fw.Substring(0,1).Equals("F"))
		        {
		         return 1;
			}
		     return 0;
		}//isEsa
		
		/// <summary>
		/// Returns 1 only for a leading ASCII digit.
		/// </summary>
		public int isDigit(string fw)
		{      
		    if(fw.Substring(0,1).Equals("0")||fw.Substring(0,1).Equals("1")||fw.Substring(0,1).Equals("2") 
		        || fw.Substring(0,1).Equals("3")||fw.Substring(0,1).Equals("4")||fw.Substring(0,1).Equals("5") 
		        || fw.Substring(0,1).Equals("6")||fw.Substring(0,1).Equals("7")||fw.Substring(0,1).Equals("8") 
		        || fw.Substring(0,1).Equals("9"))
		        {
		         return 1;
		        }
		    return 0;
		}//isDigit
		
		/// <summary>
		/// Returns 1 only for a leading ASCII letter.
		/// </summary>
		public int isLetter(string fw)
		{
		    char[] test=fw.Substring(0,1).ToCharArray();
		    if((test[0]>='a' && test[0]<= 'z')||(test[0]>='A' && test[0]<= 'Z'))
		    {
		          return 1;
		    }else
		    {
		    return 0;
		    }
		}//isLetter
		
		/// <summary>
		/// Returns the index of the first non-digit after position 0 in the trimmed text, or 0 when
		/// no such character exists; the first character is never tested. For example, "12a" gives
		/// 2 and "123" gives 0.
		/// </summary>
		public int isNumber(string fw)
		{
		
		fw = fw.Trim();
		char[] test=fw.ToCharArray();
		int npos=0;
		foreach (char j in test)
			{
			 if(isDigit(fw.Substring(npos,1))==0 && npos>0)
			     {
		    		return npos;	
			      }
		        npos++; 
			}
		return 0;
		}//isNumber
		
		/// <summary>
		/// Accepts "LI" plus two digits (4 characters) or "LNI" plus two digits (5) and pushes that
		/// token onto values; characters after it are not checked. The length guards make sure the
		/// digit positions exist.
		/// </summary>
		public int isInputBoolean(string fw)
		{
		    string str = new string(fw.ToCharArray());
		    int ws=0;
		    char[] chs=str.ToCharArray();
		   
		   for(ws=0;ws<chs.Length;ws++)if(chs[ws]!=' ')break;
		    str = (str.Trim());
		    if(str.Length>3)
			    if(str.Substring(0, 2).Equals("LI")&& (isDigit(str.Substring(2, 1))>0)&&(isDigit(str.Substring(3, 1))>0))
			       {
				    values.Push(str.Substring(0,4));
				    return 4+ws;
			       }
		    if(str.Length>4)
			    if(str.Substring(0, 3).Equals("LNI")&& (isDigit(str.Substring(3, 1))>0)&&(isDigit(str.Substring(4, 1))>0))
			       {
				     values.Push(str.Substring(0,5));
				     return 5+ws;
			       }
		    return 0;
		}//isInputBoolean
		
		/// <summary>
		/// Integer inputs are a lowercase 'l', an uppercase 'I' and two digits; the 4-character
		/// token is pushed onto values.
		/// </summary>
		public int isInputInteger(string fw)
		{
		    string str = new string(fw.ToCharArray());
		    int ws=0;
		    char[] chs=str.ToCharArray();
		   
		   for(ws=0;ws<chs.Length;ws++)if(chs[ws]!=' ')break;
		    str = (str.Trim());
		    if(str.Length>3)
			    if(str.Substring(0,2).Equals("lI")&& (isDigit(str.Substring(2,1))>0)&&(isDigit(str.Substring(3,1))>0))
			       {
				    values.Push(str.Substring(0,4));
				    return 4+ws;
			       }
		    return 0;
		}
		
		/// <summary>
		/// Accepts "LK" plus eight uppercase hex digits (10 characters) or eight bare hex digits
		/// (8), and pushes the token. A text starting with "LK" that fails the hex test is not
		/// retried as a bare mask.
		/// </summary>
		public int isMask(string fw)
		{   
		    string str = new string(fw.ToCharArray());
		    int ws=0;
		    char[] chs=str.ToCharArray();
		   
		   for(ws=0;ws<chs.Length;ws++)if(chs[ws]!=' ')break;
		    str = (str.Trim());
		    if(str.Length>9 && str.Substring(0, 2).Equals("LK"))
			    {
				  if(isEsa(str.Substring(2, 1))>0 && isEsa(str.Substring(3, 1))>0 
				     && isEsa(str.Substring(4, 1))>0 && isEsa(str.Substring(5, 1))>0 
				     && isEsa(str.Substring(6, 1))>0 && isEsa(str.Substring(7, 1))>0
				     && isEsa(str.Substring(8, 1))>0 && isEsa(str.Substring(9, 1))>0 )
				   {
				    values.Push(str.Substring(0,10));
				    return 10+ws;
				   }
			    }else
			    {
			      if(str.Length>7 && isEsa(str.Substring(0, 1))>0 && isEsa(str.Substring(1, 1))>0 
				     && isEsa(str.Substring(2, 1))>0 && isEsa(str.Substring(3, 1))>0 
				     && isEsa(str.Substring(4, 1))>0 && isEsa(str.Substring(5, 1))>0
				     && isEsa(str.Substring(6, 1))>0 && isEsa(str.Substring(7, 1))>0 )
				   {
				    values.Push(str.Substring(0,8));
				    return 8+ws;
				   }
			    }
		    return 0;
		}//isMask
		
		/// <summary>
		/// Returns the offset of the first character after index 0 that is not a letter, digit,
		/// space or '-', plus the leading spaces; it returns 0 if no such character follows. A
		/// terminator such as ')' is therefore required, and names may contain spaces. For example,
		/// "Pump 1)" returns 6.
		/// </summary>
		public int isIdentifier(string fw)
		{
		string str = new string(fw.ToCharArray());
		int ws=0;
		char[] chs=str.ToCharArray();
		   
		   for(ws=0;ws<chs.Length;ws++)if(chs[ws]!=' ')break;
		fw = (fw.Trim());
		char[] test=fw.ToCharArray();
		int npos=0;
		foreach (char j in test)
			{
			 if(isLetter(fw.Substring(npos,1))==0 && isDigit(fw.Substring(npos,1))==0 && j!=' '
			    && j!='-' && npos>0)
			     {
		    		return npos+ws;	
			      }
		        npos++; 
			}
		return 0;
		}//isIdentifier
		
		public int isParOpen(string fw)
		{      
		    string str = new string(fw.ToCharArray());
		    int ws=0;
		    char[] chs=str.ToCharArray();
		   
		   for(ws=0;ws<chs.Length;ws++)if(chs[ws]!=' ')break;
		    str = (str.Trim());
		    if(str.Length>0 && str.ToCharArray()[0]=='(')
		        {
		         return 1+ws;
		        }
		     return 0;
		}//isParOpen
		
		public int isParClose(string fw)
		{ 
		    string str = new string(fw.ToCharArray());
		    int ws=0;
		    char[] chs=str.ToCharArray();
		   
		   for(ws=0;ws<chs.Length;ws++)if(chs[ws]!=' ')break;
		    str = (str.Trim());
		    if(str.Length>0 && str.ToCharArray()[0]==')')
		        {
		         return 1+ws;
		         }
		     return 0;
		}//isParClose
		
		/// <summary>
		/// The name is compared against the whole remainder minus its last character, which assumes
		/// ')' is the final character of the text. The S code carries fields[2] of the matching
		/// output; a name not in the list is no match.
		/// </summary>
		public int isOutput(string fw)
		{
		    string str = new string(fw.ToCharArray());
		    int ws=0;
		    char[] chs=str.ToCharArray();
		   
		   for(ws=0;ws<chs.Length;ws++)if(chs[ws]!=' ')break;
		    str = (str.Trim());
		    char[] test = str.ToCharArray();
		    int ni=0;
		    /*-> Not(id)*/
		    if(str.Length>7 && str.Substring(0,7).Equals("-> Not(")) 
			{
			    // The name must be followed by ')' and must equal some output's fields[0]; the
			    // returned length covers the prefix, the name, the ')' and the leading spaces.
			    if((ni=isIdentifier(str.Substring(7,str.Length-7)))>0 
                                && test[7+ni]==')' && plc.outputList.Exists(d => d.fields[0].ToString().Equals(str.Substring(7,ni))))
		    		{
		    		foreach(Descriptor dOutput in plc.outputList)
		    		{
		    			
		    			if(dOutput.fields[0].ToString().Equals(str.Substring(7,str.Length-8)))
		    			{ op_add_operation_logical("SN"+dOutput.fields[2]);}
		    		}
		    			return 7+ni+ws+1;
		    		}
		    }
		    /*-> (id)*/
		    else if(str.Length>4 && str.Substring(0,4).Equals("-> (")) 
			{
			    // For example, " -> (Pump)" gives ws=1 and ni=4, test[8] is ')', and the method
			    // returns 4+4+1+1=10, the whole text.
			    if((ni=isIdentifier(str.Substring(4,str.Length-4)))>0 
                                && test[4+ni]==')' && plc.outputList.Exists(d => d.fields[0].ToString().Equals(str.Substring(4,ni))))
		    		{
		    		foreach(Descriptor dOutput in plc.outputList)
		    		{
		    			
		    			if(dOutput.fields[0].ToString().Equals(str.Substring(4,str.Length-5)))
		    			{ op_add_operation_logical("S"+dOutput.fields[2]);}
		    		}
		    			return 4+ni+ws+1;
		    		}
		    }
		return 0;
		}//isOutput

		/*----------------------------------------------------------------------------------
		EXPRESSION LANGUAGE FUNCTIONS START HERE !!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!
		-----------------------------------------------------------------------------------*/
		
		public int isExpr(string fw)
		{    
		    // Recursive descent over the remaining text, returning characters consumed or 0. The
		    // alternatives are tried in order: boolean chain, parenthesised group, integer compare
		    // or mask, output clause, and a leading logic operator.
		    int ni=0;
		    int no=0;
		    
		    // Texts of two characters or fewer are rejected, which also stops recursion on empty
		    // or trailing remainders.
		    if(fw.Length<=2)return 0;
		    // A boolean input stands alone or is followed by a logic operator and a further
		    // expression; an operator with nothing valid after it makes the whole branch return 0.
		    if((ni=isInputBoolean(fw))>0) 
		    {
		           if((no=isOperatorLogic(fw.Substring(ni,fw.Length-ni)))>0)
		           {
		    		ni+=no;
		    		if((no=isExpr(fw.Substring(ni,fw.Length-ni)))>0) 
                                {
				    ni+=no; 
		    			return ni;
		    		}
		    		return 0;
		    	}
		    return ni;
		    }
		    // The "pa" marker and newop fence the group. After the inner expression a ')' is
		    // required, and genoperation then emits the group at once, so inner groups appear
		    // first in the postfix code.
		    if((no=isParOpen(fw))>0)
	   	      {
		         int nj=0;
		    	 values.Push("pa");
		         newop=1;
		         if((nj=isExpr(fw.Substring(no,fw.Length-no)))>0) 	         
		          {	    	
		    		// ni is 0 on this branch, so nj is the '(' length plus the inner expression
		    		// length.
		    		nj=nj+ni+no;		    		
	   						  string str = new string(fw.ToCharArray());
							  if(nj<str.Length)
							  str = str.Substring(nj,str.Length - nj);
							  else
							  str="";
							   int ws=0;
							   char[] chs=str.ToCharArray();
		   
						   // ws measures the spaces between the inner expression and the expected
						   // ')'.
						   for(ws=0;ws<chs.Length;ws++)if(chs[ws]!=' ')break;
						    str = (str.Trim());
						    if(str.Length<1)return 0;
		    		if(str.Substring(0, 1).Equals(")")) 
		    		{
		    			// Only the top op entry is emitted here, which is the one the group
		    			// created after newop.
		    			genoperation();				
	                        if(str.Length>1)
				   {
	    			    // ws+nj+1 is the offset just past ')'; a continuation such as " AND LI03"
	    			    // or an output clause is parsed from there, and if it fails the group
	    			    // alone is still counted.
	    			    if((no=isExpr(fw.Substring(ws+nj+1,fw.Length-ws-nj-1)))>0) 
                                    {
					return no+ws+nj+1;
		    			}
		    			return ws+nj+1;
				    }
				return ws+nj+1;
		    		}
		    	  return 0;
		    	  }
		    	 return 0;
		    }
		    // An integer input must be followed by either a quality operator and another integer
		    // input, or a mask operator and a mask; these forms do not chain further.
		    if((ni=isInputInteger(fw))>0) 
		    {
		           if((no=isOperatorQuality(fw.Substring(ni,fw.Length-ni)))>0)
		           {
		    		ni+=no;
		    		if((no=isInputInteger(fw.Substring(ni,fw.Length-ni)))>0) 
                                {
		    			return ni+no;
		    		}
		    		return 0;
		    	}
		    	else if((no=isOperatorMask(fw.Substring(ni,fw.Length-ni)))>0)
		           {
		    		ni+=no;
		    		if((no=isMask(fw.Substring(ni,fw.Length-ni)))>0) 
                                {
		    			return ni+no;
		    		}
		    		return 0;
		    	}
		    	return 0;
		    }
		    if((no=isOutput(fw))>0)
		    {
	   	  	 return no;	
		    }
		    // A leading logic operator lets text continue after a closed group; its code is pushed
		    // before the expression that follows is parsed.
		    if((no=isOperatorLogic(fw))>0)
		     {  
		    	ni+=no;
		    	// Here no is the operator's length, so the expression is parsed from right after
		    	// it.
		    	if((no=isExpr(fw.Substring(no,fw.Length-no)))>0) 
                        {
		    		ni+=no; 
		    		return ni;
		   	} 	  	
		    	return 0;
		     }
		return 0;
		}//isExpr
		
		/// <summary>
		/// Pops one op entry and appends its operands followed by the code, comma-terminated, to
		/// fwlang. For example, values lI01, lI02 with op C02 give "lI01,lI02,C02,". Entries with
		/// any other first byte are discarded.
		/// </summary>
		public void genoperation()
		{
		Stack stemp = new Stack();
		if(op.Count!=0)
		{
		   string stemp1 = (String)op.Pop();
		   string fwlang1 = "";
		   int i=0;
		   byte[] test;
		   test=System.Text.Encoding.ASCII.GetBytes(stemp1);
		   if(test[0]==(byte)'O' || test[0]==(byte)'A')
		   {
		   		if(test[1]=='N')
		   		   {
		   			i= Int32.Parse(stemp1.Substring(2, stemp1.Length-2));
		   		   }else{
		   			i= Int32.Parse(stemp1.Substring(1, stemp1.Length-1));
		   		   }
		   		// The count comes from the code's digits; "pa" markers popped within it are
		   		// dropped but still use up one of the count. stemp restores left-to-right order.
		   		for (int z=0; z<i; z++)
		   		{
		   		   if(values.Count >0 )
		   		   {
		   		   string stemp2 = (string) values.Pop();
		   		   if (stemp2.Equals("pa")==false) 
		   		      {
					stemp.Push(stemp2);
					}
				   }
				}
		   		for(int z=0;z<i;z++)
		   		{ 
		   		  if(stemp.Count>0)
		   		  {
		   		  fwlang1 += (String) stemp.Pop() + ",";
		   		  }
				}
				fwlang1 += stemp1 +",";
		   		fwlang += fwlang1;
		   		return;		   		
		   }
		   else if(test[0]==(byte)'o' || test[0]==(byte)'a')
		  	{
		   	   // Mask operators take two operands; the second one written, which is the mask, gets
		   	   // the "lk" prefix that parserFwToNatural strips.
		   	   for (int z=0; z<2; z++)
		   		{
		   		    if(values.Count >0 )
				    {
		   		    string  stemp2 = (string) values.Pop();
		   		    if (stemp2.Equals("pa")==false) 
		   		      {
					stemp.Push(stemp2);
					}
				    }
				}
		   		for(int z=0;z<2;z++)
		   		{
		   			if(stemp.Count>0)
		   			{
		   			if(z==1)fwlang1+="lk";
		   		 	fwlang1 += (string) stemp.Pop() + ",";
		   		 	}
				}
				fwlang1 += stemp1+ "," ;
		   		fwlang += fwlang1;		   		
				return;
		   }
		   else if(test[0]==(byte)'C')
		   {
		   		for (int z=0; z<2; z++)
		   		{
		   		    if(values.Count >0 )
		   		    {
		   		    string  stemp2 = (string) values.Pop();
		   		    if (stemp2.Equals("pa")==false) 
		   		      {
					stemp.Push(stemp2);
					}
				    }
				}
		   		for(int z=0;z<2;z++)
		   		{
		   		if(stemp.Count>0)
		   			{
		   		 	fwlang1 += (string) stemp.Pop() + ",";
				}
				}
				fwlang1 += stemp1 + ",";
		   		fwlang += fwlang1;
		   }
		   else if(test[0]==(byte)'S')
		   {
		   		// An output code takes no operands and is written alone.
		   		fwlang1 += stemp1 + ",";
		   		fwlang += fwlang1;
		   }
		}
		}//genoperation
		
		/// <summary>
		/// Pushes the code, or merges it into the top entry when both are logic operators of the
		/// same kind; it always returns 0.
		/// </summary>
		public int op_add_operation_logical(string opid)
		{
		string stemp;
		// The first operator, or the first one after '(', always starts a new entry.
		if(op.Count==0 ||  newop==1)
		{
		op.Push(opid);
		newop=0;
		}else
		{
		   stemp = (string) op.Pop();
		   String stemp1="";
		   int ntr=0;
		   byte[] test;
		   test=System.Text.Encoding.ASCII.GetBytes(stemp);
		   // Only O/A entries can merge; their kind is the letter plus an optional N, and the
		   // count follows.
		   if(test[0]==(byte)'O' || test[0]==(byte)'A')
		   {
		   		if(test[1]=='N')
		      		     {
		       			stemp1=stemp.Substring(0,2);
		       			ntr = Int32.Parse(stemp.Substring(2, stemp.Length-2));
		      		     }else{
		       			stemp1=stemp.Substring(0,1);
		       			ntr = Int32.Parse(stemp.Substring(1, stemp.Length-1));
		      		     }
	      		 	// Compares the whole operator without its count, so "A" and "AN" are different
	      		 	// kinds, while "A02" and "A02" merge.
	      		 	if((opid.Substring(0,opid.Length-2).Equals(stemp1))==true)
	      			      {
		       			ntr ++;
		       			// The count stays two digits; merging "A02" into "A02" gives "A03", as in
		       			// "LI01 AND LI02 AND LI03".
		       			String str2 = ntr.ToString("00");
		       			stemp1 = stemp1 + str2;
		       			op.Push(stemp1);		       
	       			      }else{
	       		       		    op.Push(stemp);
		       			    op.Push(opid);
		      			    }
	       		  }else {      			 
	       		       		    op.Push(stemp);
		       			    op.Push(opid);
		      			 }
	      		}
		return 0;
	 }//op_add_operation_logical
		
		/* public methods receive a string in the natural language to fwectual language */
		public int sintaxNatural(string fw)
		{
		    // Returns the consumed length when the whole trimmed text parses, otherwise the
		    // negated stop offset; nothing parsed gives 0. For example, "LI01 AND" fails after its
		    // operator, so isExpr returns 0 and the result is 0.
		    int n=0;
		    fwlang = "";
		    /*clean the structure*/
		    op.Clear();
		    values.Clear();
		    
		    /*call isExpr function*/
		     n=isExpr(fw);
		    /*if do not utilize the entire string return the last position not used*/
		    fw = fw.TrimEnd(null);
		    if(n<fw.Length)
		    {
		    	return -n;
		    }
		    
		    /*if syntax is correct and has any element in stack op*/ 
		    if(op.Count>0)
		    {
		    // Reversing the stack puts the oldest entry on top; each genoperation call drains one
		    // entry, so no calls empty it and complete fwlang.
		    int no=op.Count;
		    Stack stemp = new Stack();
		    for(int i=0;i<no;i++)
		    {
		    	stemp.Push(op.Pop());
		    }
		    op.Clear();
		    op = stemp;
		   
		   for(int i =0;i<no;i++)
		   {
		   	genoperation();
		   }
		   }
		   /* return the size of the correct syntax*/
		return n;
	}//sintaxNatural
		
		/// <summary>
		/// Always returns an empty string; the text-to-code result is produced in fwlang by
		/// sintaxNatural.
		/// </summary>
		public String parserNaturalToFw(String Fw)
		{
			return "";
		}//parserNaturalToFw
		
	}//Class parser

}//namespace IEC61850
