/*
 * Compares CHK values recorded per section and per table in two snapshot versions of an XML file,
 * for a tree view, for yes/no checks and for an HTML report. SetCHKList must run first: it parses
 * each version's file into a list of XMLCHK entries held in al1 and al2. The tree-view method, the
 * two-argument CompareVersions and the HTML report only search those lists. The static
 * four-argument CompareVersions and its GetCHK helper read the files directly on every call. All
 * parsing uses the same depth-tracking walk over XmlTextReader, and messages come from the
 * ResourceManager that GetResource builds.
 */
using System;
using System.Xml;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Globalization;
using System.Threading;
using Evritra.TELREVEX.IA.Pub;
using Source.Provider;

namespace Evritra.TELREVEX.IA.XML
{
	public class XMLCompare
	{
		/// <summary>
		/// Entries from the base version, filled by SetCHKList. Until then the list is empty, so
		/// the list-based methods find nothing.
		/// </summary>
		private ArrayList al1;
		/// <summary>
		/// Entries from the compared version, matched with al1 by section and table name.
		/// </summary>
		private ArrayList al2;
		public XMLCompare()
		{
			al1 = new ArrayList();
			al2 = new ArrayList();
		}
		/// <summary>
		/// Set al1 and al2 value get from xml file.
		/// </summary>
		/// <param name="intVersion1">Base version.</param>
		/// <param name="intVersion2">More latest version.</param>
		public void SetCHKList(int intVersion1, int intVersion2)
		{
			al1 = GetCHKList(intVersion1);
			al2 = GetCHKList(intVersion2);
		}
		/// <summary>
		/// Get XMLCHK object from XML FILE.
		/// </summary>
		/// <param name="intVersion">Base version.</param>
		/// <returns>ArrayList object.</returns>
		private ArrayList GetCHKList(int intVersion)
		{
			// Reads the file once and keeps the current section and table as depths. It adds one
			// XMLCHK for each non-empty CHK text that sits directly in a section, with an empty
			// table name, or directly in a table of that section. Entries keep document order, and
			// duplicates are kept.
			XmlTextReader tr = null;
			ArrayList alTemp = new ArrayList();
			int intSectionDepth = 0;
			int intTableDepth = 0;
			string strType = "";
			string strClosingNode = "";
			string strAttributeName = "";
			string strCHK = "";
			int intDepth = 0;
			string strTBName = "";
			string strSCName = "";
			XmlNodeType nt = XmlNodeType.None;
			// GetResource runs before the try, so a missing culture setting or resource assembly
			// propagates to the caller instead of being logged.
			ResourceManager rm = GetResource();
			try
			{
				SnapshotManager sntMgr = SnapshotManager.Instance();
				string strFileName = sntMgr.GetPath(intVersion);
				tr = new XmlTextReader(strFileName);
				tr.Read();
				while(tr.Read())
				{
					nt = tr.NodeType;
					if(nt == XmlNodeType.Element
						||nt == XmlNodeType.Text
						||nt == XmlNodeType.EndElement)
					{
						// strCHK is cleared on every node, so only a Text node can carry a CHK
						// value into the checks below. strType, strAttributeName and
						// strClosingNode keep their last values from node to node.
						strCHK = "";
						if(nt == XmlNodeType.Element)
						{
							strType = tr.Name.Trim();
							// GetAttribute(0) takes the first attribute's value, whatever that
							// attribute is called. MoveToFirstAttribute also leaves the reader on
							// that attribute, so the Depth read below is one more than the
							// element's own depth, and the depth checks rely on this.
							if(tr.MoveToFirstAttribute())
							{
								strAttributeName = tr.GetAttribute(0).Trim();
							}
						}
						else if(nt == XmlNodeType.Text)
						{
							strCHK = tr.Value;
						}
						else if(nt == XmlNodeType.EndElement)
						{
							strClosingNode = tr.Name;
						}
						// Example: a SECTION at depth 1 is read from its attribute at depth 2, so
						// intSectionDepth becomes 2. A TABLE at depth 2 gives 3, which equals 2+1,
						// so intTableDepth becomes 3. A CHK at depth 3 has its text at depth 4,
						// which equals 3+1, so its value is stored.
						intDepth = tr.Depth;

						// Closing a SECTION or TABLE resets its depth to 0, which means "not
						// inside one", so the next opening tag of that kind can be captured.
						if(strClosingNode=="SECTION"&&nt==XmlNodeType.EndElement)
						{
							intSectionDepth = 0;
						}
						else if(strClosingNode=="TABLE"&&nt==XmlNodeType.EndElement)
						{
							intTableDepth = 0;
						}
						else
						{
							if(intSectionDepth==0)
							{
								if(strType=="SECTION"&&strAttributeName!="")
								{
									strSCName=strAttributeName;
									intSectionDepth = intDepth;
								}
							}
							else if(intTableDepth==0&&intSectionDepth>0)
							{
								if(strType=="TABLE"&&strAttributeName!=""&&intDepth==intSectionDepth+1)
								{
									strTBName=strAttributeName;
									intTableDepth = intDepth;
								}
								else if(strType=="CHK"&&intDepth==intSectionDepth+1&&strCHK!="")
								{
									// A CHK directly in the section, outside any table, is stored
									// with an empty TableName. The comparison methods use that
									// empty name to pick out section-level values.
									XMLCHK xmlChk = new XMLCHK();
									xmlChk.SectionName = strSCName;
									xmlChk.TableName = "";
									xmlChk.CHK = strCHK;
									alTemp.Add(xmlChk);
								}
							}
							else if(intTableDepth>0&&intSectionDepth>0)
							{
								if(strType=="CHK"&&intDepth==intTableDepth+1&&strCHK!="")
								{
									XMLCHK xmlChk = new XMLCHK();
									xmlChk.SectionName = strSCName;
									xmlChk.TableName = strTBName;
									xmlChk.CHK = strCHK;
									alTemp.Add(xmlChk);
								}
							}
						}
					}
				}
				tr.Close();
			}
			catch(OverflowException)
			{
				// An overflow is rethrown to the caller as a plain Exception with a localized
				// message.
				throw new Exception(rm.GetString("MSG_003"));
			}
			catch(Exception ex)
			{				
				// Any other exception is only logged, and the entries collected before the failure
				// are still returned.
				Console.WriteLine(rm.GetString("MSG_040")+ex.Message+ex.GetType());
			}

			finally
			{
				if(tr!=null)
				{
					tr.Close();
				}
			}
			return alTemp;
		}

		/// <summary>
		/// Compare param section and param tableName chks in different file and returns result.
		/// </summary>
		/// <param name="strSectionName">Param section name</param>
		/// <param name="strTableName">Param table name</param>
		/// <returns>Result value,ex:0,1,2,4</returns>
		public int CompareVersionsForTreeViewDisplay(string strSectionName, string strTableName)
		{
			// Returns the CompareCHKs code for the first al1 entry and the first al2 entry whose
			// section, and table when one is given, match without regard to case. A blank table
			// name selects only section-level entries. Example: CHK "A" in al1 with no al2 match
			// gives 2, a match only in al2 gives 1, and no match in either gives 4.
			for(int i=0; i<al1.Count; i++)
			{
				XMLCHK xmlChk1 = (XMLCHK)al1[i];
				if(strTableName.Trim()=="")
				{
					if(xmlChk1.SectionName.ToLower()==strSectionName.Trim().ToLower()&&xmlChk1.TableName.Trim()=="")
					{
						for(int j=0; j<al2.Count; j++)
						{
							XMLCHK xmlChk2 = (XMLCHK)al2[j];
							if(xmlChk2.SectionName.ToLower()==strSectionName.Trim().ToLower()&&xmlChk2.TableName.Trim()=="")
							{
								return CompareCHKs(xmlChk1, xmlChk2);
							}
						}
						// With no counterpart in al2, comparing against an empty XMLCHK gives 2
						// when chk1 has a value and 4 when it is blank.
						return CompareCHKs(xmlChk1, new XMLCHK());
					}
					continue;
				}
				else
				{
					if(xmlChk1.SectionName.ToLower()==strSectionName.Trim().ToLower()
						&&xmlChk1.TableName.ToLower()==strTableName.Trim().ToLower())
					{
						for(int j=0; j<al2.Count; j++)
						{
							XMLCHK xmlChk2 = (XMLCHK)al2[j];
							if(xmlChk2.SectionName.ToLower()==strSectionName.Trim().ToLower()
								&&xmlChk2.TableName.ToLower()==strTableName.Trim().ToLower())
							{
								return CompareCHKs(xmlChk1, xmlChk2);
							}
						}
						return CompareCHKs(xmlChk1, new XMLCHK());
					}
				}
			}
			// Reached only when nothing in al1 matched. A blank table name still works here
			// because section-level entries have an empty TableName.
			for(int j=0; j<al2.Count; j++)
			{
				XMLCHK xmlChk2 = (XMLCHK)al2[j];
				if(xmlChk2.SectionName.ToLower()==strSectionName.Trim().ToLower()
					&&xmlChk2.TableName.ToLower()==strTableName.Trim().ToLower())
				{
					return CompareCHKs(new XMLCHK(), xmlChk2);
				}
			}
			return 4;
		}
		/// <summary>
		/// Compare chk1 and chk2.
		/// </summary>
		/// <param name="chk1">XMLChk object 1.</param>
		/// <param name="chk2">XMLChk object 2.</param>
		/// <returns>Result value.
		/// 0: chk1 != chk2.
		/// 1: chk1 not exist, but chk2 exist.
		/// 2: chk1 exist, but chk2 not exist.
		/// 4: chk1 == chk2, or chk1 &amp; chk2 unknown.
		/// </returns>
		private int CompareCHKs(XMLCHK chk1, XMLCHK chk2)
		{
			// Blankness is tested after trimming, but equality ignores case without trimming, so
			// "ab " against "ab" gives 0. Two blank values give 4.
			if(chk1.CHK.Trim()!=""&&chk2.CHK.Trim()!=""&&chk1.CHK.ToLower()!=chk2.CHK.ToLower())
			{
				return 0;
			}
			else if(chk1.CHK.Trim()==""&&chk2.CHK.Trim()!="")
			{
				return 1;
			}
			else if(chk1.CHK.Trim()!=""&&chk2.CHK.Trim()=="")
			{
				return 2;
			}
			else if(chk1.CHK.Trim()!=""&&chk2.CHK.Trim()!=""&&chk1.CHK.ToLower()==chk2.CHK.ToLower())
			{
				return 4;
			}
			return 4;
		}
		/// <summary>
		/// Compare param section and param table chk in different files and returns result. 
		/// </summary>
		/// <param name="strSectionName">Param section name.</param>
		/// <param name="strTableName">Param table name.</param>
		/// <returns>If true, the chk value 1 equal chk value 2.</returns>
		public bool CompareVersions(string strSectionName, string strTableName)
		{
			// With a table name, the result is whether the first matching entries in the two lists
			// are equal ignoring case, and false if either list lacks one. With a blank table
			// name, every al1 entry of the section needs at least one al2 entry with the same
			// table name, every such al2 entry must hold the same CHK, and both lists must hold
			// the same number of entries for the section.
			bool blnReturn = false;
			int intCount = 0;
			for(int i=0; i<al1.Count; i++)
			{
				XMLCHK xmlChk1 = (XMLCHK)al1[i];
				if(strTableName.Trim()=="")
				{
					if(xmlChk1.SectionName.ToLower()==strSectionName.Trim().ToLower())
					{
						// intCount counts the section's entries in al1, and the loop after the
						// main loop subtracts its entries in al2. Example: three entries in al1
						// and four in al2 leave -1, so the result is false even when all three
						// matched.
						intCount++;
						blnReturn = false;
						for(int j=0; j<al2.Count; j++)
						{
							XMLCHK xmlChk2 = (XMLCHK)al2[j];
							if(
								xmlChk2.SectionName.ToLower()
								==strSectionName.Trim().ToLower()
								&&xmlChk2.TableName.ToLower()
								==xmlChk1.TableName.ToLower())
							{
								if(xmlChk1.CHK.ToLower()==xmlChk2.CHK.ToLower())
								{
									blnReturn = true;
								}
								else
								{
									return false;
								}
							}
						}
						if(!blnReturn)
						{
							return false;
						}
					}
					continue;
				}
				else
				{
					if(xmlChk1.SectionName.ToLower()==strSectionName.Trim().ToLower()
						&&xmlChk1.TableName.ToLower()==strTableName.Trim().ToLower())
					{
						for(int j=0; j<al2.Count; j++)
						{
							XMLCHK xmlChk2 = (XMLCHK)al2[j];
							if(xmlChk2.SectionName.ToLower()==strSectionName.Trim().ToLower()
								&&xmlChk2.TableName.ToLower()==strTableName.Trim().ToLower())
							{
								if(xmlChk1.CHK.ToLower()==xmlChk2.CHK.ToLower())
								{
									return true;
								}
								else
								{
									return false;
								}
							}
						}
					}
				}
			}
			for(int j=0; j<al2.Count&&strTableName.Trim()==""; j++)
			{
				if(((XMLCHK)al2[j]).SectionName.ToLower()==strSectionName.Trim().ToLower())
				{
					intCount--;
				}
			}
			// When the section is absent from al1, blnReturn stays false, so the result is false
			// even if al2 lacks the section too.
			return blnReturn&&intCount==0;
		}

		#region   比较两个版本中指定节点和表的CHK值

		#region   比较两个不同版本中指定节点和表的CHK值
		/// <summary>
		/// 比较两个、不同版本中指定节点和表的CHK值
		/// </summary>
		/// <param name="strSectionName">节点名称</param>
		/// <param name="strTableName">表名称</param>
		/// <param name="intVersion1">基本版本号</param>
		/// <param name="intVersion2">以基本版本比较的版本号</param>
		/// <returns>返回值（false：不相同；true：相同）</returns>		
		public static bool CompareVersions(string strSectionName, string strTableName, 
			int intVersion1,int intVersion2)
		{
			// Reads the base file and finds the SECTION whose first attribute equals
			// strSectionName ignoring case. It compares each CHK directly under the named table,
			// or under every table when no table is named, with GetCHK's trimmed value from the
			// other version. Any mismatch returns false at once; true needs at least one compared
			// CHK, with all of them equal. Section-level CHKs are not compared, and reading stops
			// at the end of the matched section.
			XmlTextReader tr = null;
			bool blnReturn = false;
			int intSectionDepth = 0;
			int intTableDepth = 0;
			string strType = "";
			string strClosingNode = "";
			string strAttributeName = "";
			string strCHK = "";
			int intDepth = 0;
			string strTBName = "";
			XmlNodeType nt = XmlNodeType.None;
			ResourceManager rm = GetResource();

			try
			{
				SnapshotManager sntMgr = SnapshotManager.Instance();
				string strFileName = sntMgr.GetPath(intVersion1);
				tr = new XmlTextReader(strFileName);
				tr.Read();
				// The finally block closes the reader on this early return as well.
				if(strSectionName.Trim()=="")
				{
					return false;
				}
				while(tr.Read())
				{
					nt = tr.NodeType;
					if(nt == XmlNodeType.Element
						||nt == XmlNodeType.Text
						||nt == XmlNodeType.EndElement)
					{
						strCHK = "";
						if(nt == XmlNodeType.Element)
						{
							strType = tr.Name.Trim();
							if(tr.MoveToFirstAttribute())
							{
								strAttributeName = tr.GetAttribute(0).Trim();
							}
						}
						else if(nt == XmlNodeType.Text)
						{
							strCHK = tr.Value;
						}
						else if(nt == XmlNodeType.EndElement)
						{							
							strClosingNode = tr.Name;
						}
						intDepth = tr.Depth;
						if(intSectionDepth==0)
						{
							if(strType.ToUpper()=="SECTION"&&strAttributeName.ToLower()==strSectionName.ToLower())
							{
								intSectionDepth = intDepth;
							}
							else if(strType.ToUpper()=="SECTION"&&nt==XmlNodeType.Element)
							{
								// A non-matching section is passed over whole, so its TABLE and
								// CHK elements never reach the depth checks.
								tr.Skip();//移到与当前节点同级的下一结点
							}
						}
						else if(intTableDepth==0&&intSectionDepth>0)
						{
							if(strClosingNode.ToUpper()=="SECTION"&&nt==XmlNodeType.EndElement)
							{
								tr.Close();
								break;
							}

							if(strTableName.Trim()!="")
							{
								if(strType.ToUpper()=="TABLE"&&strAttributeName.ToLower()==strTableName.Trim().ToLower()&&intDepth==intSectionDepth+1)
								{
									intTableDepth = intDepth;
								}
							}
							else
							{
								if(strClosingNode.ToUpper()=="TABLE"&&nt==XmlNodeType.EndElement)
								{
									intTableDepth = 0;
								}
								if(strType.ToUpper()=="TABLE"&&strAttributeName!=""&&intDepth==intSectionDepth+1)
								{
									//select chk value by table
									strTBName=strAttributeName;
									intTableDepth = intDepth;
								}
							}
						}
						else if(intTableDepth>0&&intSectionDepth>0)
						{
							if(strClosingNode.ToUpper()=="SECTION"&&nt==XmlNodeType.EndElement)
							{
								tr.Close();
								break;
							}

							// Leaving a table goes back to searching for a table. With a named
							// table, a later TABLE of the same name in the section is checked too;
							// with no name, each table is checked in turn.
							if(strClosingNode.ToUpper()=="TABLE"&&nt==XmlNodeType.EndElement)
							{
								intTableDepth = 0;
							}

							if(strTableName.Trim()!="")
							{
								if(strType.ToUpper()=="CHK"&&intDepth==intTableDepth+1&&strCHK!="")
								{
									// GetCHK rescans the other version's file from the start on
									// each call and returns an empty string when it finds nothing,
									// so a non-blank CHK missing from that version counts as a
									// mismatch.
									string strCHK1 = GetCHK(strSectionName, strTableName, intVersion2);				

									if(strCHK.Trim()==strCHK1)
									{
										blnReturn = true;
									}
									else
									{
										return false;
									}
								}
							}
							else
							{
								if(strType.ToUpper()=="CHK"&&intDepth==intTableDepth+1&&strCHK!="")
								{
									// strTBName holds the table currently being read, so each
									// table is looked up in the other version under its own name.
									string strCHK2 = GetCHK(strSectionName, strTBName, intVersion2);
									if(strCHK.Trim()==strCHK2)
									{
										blnReturn = true;
									}
									else
									{
										return false;
									}
								}
							}
						}
					}
				}
				tr.Close();			
				return blnReturn;
			}
			catch(Exception ex)
			{
				Console.WriteLine(rm.GetString("MSG_040")+ex.Message);
			}
			finally
			{
				if(tr!=null)
				{
					tr.Close();
				}			
			}
			return false;
		}
		#endregion

		/// <summary>
		/// Finds the section, then the TABLE directly inside it whose first attribute equals
		/// strTableName ignoring case, passing over other sections and tables whole. It returns the
		/// first non-empty CHK text directly in that table, trimmed. It returns an empty string
		/// when the section or table is missing, when no CHK is found, or when an exception occurs.
		/// </summary>
		private static string GetCHK(string strSectionName, string strTableName, int intVersion)
		{
			XmlTextReader tr = null;			
			int intSectionDepth = 0;
			int intTableDepth = 0;
			string strType = "";
			string strClosingNode = "";
			string strAttributeName = "";
			string strCHK = "";
			int intDepth = 0;
			XmlNodeType nt = XmlNodeType.None;
			ResourceManager rm = GetResource();
			try
			{
				SnapshotManager sntMgr = SnapshotManager.Instance();
				string strFileName = sntMgr.GetPath(intVersion);
				tr = new XmlTextReader(strFileName);
				tr.Read();
				while(tr.Read())
				{
					nt = tr.NodeType;
					if(nt == XmlNodeType.Element
						||nt == XmlNodeType.Text
						||nt == XmlNodeType.EndElement)
					{
						strCHK = "";
						if(nt == XmlNodeType.Element)
						{
							strType = tr.Name.Trim();
							if(tr.MoveToFirstAttribute())
							{
								strAttributeName = tr.GetAttribute(0).Trim();
							}
						}
						else if(nt == XmlNodeType.Text)
						{
							strCHK = tr.Value;
						}
						else if(nt == XmlNodeType.EndElement)
						{							
							strClosingNode = tr.Name;
						}
						intDepth = tr.Depth;
						if(intSectionDepth==0)
						{
							if(strType.ToUpper()=="SECTION"&&strAttributeName.ToLower()==strSectionName.ToLower())
							{
								intSectionDepth = intDepth;								
							}
							else if(strType.ToUpper()=="SECTION"&&nt==XmlNodeType.Element)
							{
								tr.Skip();//移到与当前节点同级的下一结点
							}
						}
						else if(intTableDepth==0&&intSectionDepth>0)
						{
							if(strClosingNode.ToUpper()=="SECTION"&&nt==XmlNodeType.EndElement)
							{
								tr.Close();
								break;
							}
							if(strType.ToUpper()=="TABLE"&&strAttributeName.ToLower()==strTableName.Trim().ToLower()&&intDepth==intSectionDepth+1)
							{
								intTableDepth = intDepth;								
							}
							else if(strType.ToUpper()=="TABLE"&&nt==XmlNodeType.Element)
							{
								tr.Skip();//移到与当前节点同级的下一结点
							}
						}
						else if(intTableDepth>0&&intSectionDepth>0)
						{
							// Once the matching table has been entered, the search ends with the
							// section, and later tables are not considered.
							if(strClosingNode.ToUpper()=="SECTION"&&nt==XmlNodeType.EndElement)
							{
								tr.Close();
								break;
							}
							if(strType.ToUpper()=="CHK"&&intDepth==intTableDepth+1&&strCHK!="")
							{
								return strCHK.Trim();
							}
						}
					}
				}
				tr.Close();
				return "";
			}
			catch(Exception ex)
			{
				Console.WriteLine(rm.GetString("MSG_040")+ex.Message);
			}
			finally
			{
				if(tr!=null)
				{
					tr.Close();
				}			
			}
			return "";
		}
		#endregion

		#region   Output Html
		/// <summary>
		/// 将Xml文件中指定版本中的指定节点和表的CHK值输出为.html文件
		/// </summary>
		public void CompareVersionsAndOutputHtml()
		{
			// Builds the report from al1 and al2, so SetCHKList must have run first. Sections are
			// grouped by their lowercased names, each listed once in first-seen order.
			TextWriter sw = null;
			string strFileName, strHtmlFileName;
			ResourceManager rm = GetResource();
			string strEqualSecs = "<TR><TD colSpan=\"2\" align=\"center\" class=\"type1\">"+rm.GetString("MSG_019")+"</TD></TR>";
			string strDifferentSecs = "<TR><TD colSpan=\"2\" align=\"center\" class=\"type2\">"+rm.GetString("MSG_020")+"</TD></TR>";
			bool blnAdd = false;
			ArrayList alSecs1 = new ArrayList();
			ArrayList alSecs2 = new ArrayList();
			ArrayList alSecsEqual = new ArrayList();
			try
			{
				for(int i=0; i<al1.Count; i++)
				{
					blnAdd = true;
					XMLCHK xmlChk1 = (XMLCHK)al1[i];
					for(int j=0; j<alSecs1.Count; j++)
					{
						if(xmlChk1.SectionName.ToLower()==alSecs1[j].ToString())
						{
							blnAdd = false;
							break;
						}
					}
					if(blnAdd)
					{
						alSecs1.Add(xmlChk1.SectionName.ToLower());
					}
				}
				for(int i=0; i<al2.Count; i++)
				{
					blnAdd = true;
					XMLCHK xmlChk2 = (XMLCHK)al2[i];
					for(int j=0; j<alSecs2.Count; j++)
					{
						if(xmlChk2.SectionName.ToLower()==alSecs2[j].ToString())
						{
							blnAdd = false;
							break;
						}
					}
					if(blnAdd)
					{
						alSecs2.Add(xmlChk2.SectionName.ToLower());
					}
				}
				strFileName = Evritra.TELREVEX.IA.Pub.Public.GetFileName();
				// The file goes in the working directory, under the folder named by the
				// DirectoryTemp app setting, with the name from GetFileName. An existing file is
				// overwritten, using the system's default encoding.
				strHtmlFileName = System.Environment.CurrentDirectory+ "\\"+System.Configuration.ConfigurationSettings.AppSettings["DirectoryTemp"]+ "\\" + strFileName + ".html";
				sw = new StreamWriter(strHtmlFileName, false, System.Text.Encoding.Default);
				Console.WriteLine("Create HTML Output File ................. OK");
				sw.WriteLine("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.0 Transitional//EN\">");
				sw.WriteLine("<html>");
				sw.WriteLine("<head>");
				sw.WriteLine("<META CONTENT=\"text/html; charset="+rm.GetString("MSG_022")+"\">");
				sw.WriteLine("<title>"+rm.GetString("MSG_023")+"</title>");
				sw.WriteLine("<style> td { font-size:12px; color:#000000; } .title { font-size:16px; color:#00ccff; } .type1 { font-size:14px; color:#0000ff; } .type2 { font-size:14px; color:#ff0000; } </style>");
				sw.WriteLine("</head>");
				sw.WriteLine("<body>");
				sw.WriteLine("<TABLE id=\"Table1\" cellSpacing=\"0\" cellPadding=\"0\" width=\"760\" border=\"1\" align=\"center\">");
				sw.WriteLine("<TR><TD align=\"center\" class=\"title\">"+rm.GetString("MSG_024")+"</TD><TD align=\"center\" class=\"title\">"+rm.GetString("MSG_025")+"</TD></TR>");

				for(int i=0; i<al1.Count; i++)
				{
					XMLCHK xmlChk1 = (XMLCHK)al1[i];
					// CompareVersions runs once per al1 entry, so a section with several entries
					// is checked several times. An equal section is removed from both pending
					// lists, so only differing or one-sided sections remain there.
					if(this.CompareVersions(xmlChk1.SectionName, ""))
					{
						alSecs1.Remove(xmlChk1.SectionName.ToLower());
						alSecs2.Remove(xmlChk1.SectionName.ToLower());
						blnAdd = true;
						for(int j=0; j<alSecsEqual.Count; j++)
						{
							if(xmlChk1.SectionName.ToLower()==alSecsEqual[j].ToString())
							{
								blnAdd = false;
								break;
							}
						}
						if(blnAdd)
						{
							alSecsEqual.Add(xmlChk1.SectionName.ToLower());
						}
					}
				}
				bool blnTemp = true;

				for(int i=0; i<alSecsEqual.Count; i++)
				{
					blnTemp = true;
					for(int j=0; j<al1.Count; j++)
					{
						XMLCHK xmlChk1 = (XMLCHK)al1[j];
						if(xmlChk1.SectionName.ToLower()==alSecsEqual[i].ToString())
						{
							if(blnTemp)
							{
								strEqualSecs = strEqualSecs+"<tr><td>"+xmlChk1.SectionName+"</td><td>"+xmlChk1.SectionName+"</td></tr>";
								blnTemp = false;
							}
							strEqualSecs = strEqualSecs+"<tr><td>&nbsp;&nbsp;&nbsp;&nbsp;"+xmlChk1.TableName+"</td><td>&nbsp;&nbsp;&nbsp;&nbsp;"+xmlChk1.TableName+"</td></tr>";
							strEqualSecs = strEqualSecs+"<tr><td>&nbsp;&nbsp;&nbsp;&nbsp;CHK: "+xmlChk1.CHK+"</td><td>&nbsp;&nbsp;&nbsp;&nbsp;CHK: "+xmlChk1.CHK+"</td></tr>";
						}
					}
				}
				// The differing part is a single row holding two nested tables: sections left from
				// the base version on the left and from the other version on the right, including
				// sections found in only one of them.
				strDifferentSecs = strDifferentSecs+"<tr><td width = \"50%\"><table cellSpacing=\"0\" cellPadding=\"0\" border=\"1\" width = \"100%\">";
				for(int i=0; i<alSecs1.Count; i++)
				{
					blnTemp = true;
					for(int j=0; j<al1.Count; j++)
					{
						XMLCHK xmlChk1 = (XMLCHK)al1[j];
						if(xmlChk1.SectionName.ToLower()==alSecs1[i].ToString())
						{
							if(blnTemp)
							{
								strDifferentSecs = strDifferentSecs+"<tr><td>"+xmlChk1.SectionName+"</td></tr>";
								blnTemp = false;
							}
							strDifferentSecs = strDifferentSecs+"<tr><td>&nbsp;&nbsp;&nbsp;&nbsp;"+xmlChk1.TableName+"</td></tr>";
							strDifferentSecs = strDifferentSecs+"<tr><td>&nbsp;&nbsp;&nbsp;&nbsp;CHK: "+xmlChk1.CHK+"</td></tr>";
						}
					}
				}
				strDifferentSecs = strDifferentSecs+"</table></td>";
				strDifferentSecs = strDifferentSecs+"<td width = \"50%\"><table cellSpacing=\"0\" cellPadding=\"0\" border=\"1\" width = \"100%\">";
				for(int i=0; i<alSecs2.Count; i++)
				{
					blnTemp = true;
					for(int j=0; j<al2.Count; j++)
					{
						XMLCHK xmlChk2 = (XMLCHK)al2[j];
						if(xmlChk2.SectionName.ToLower()==alSecs2[i].ToString())
						{
							if(blnTemp)
							{
								strDifferentSecs = strDifferentSecs+"<tr><td>"+xmlChk2.SectionName+"</td></tr>";
								blnTemp = false;
							}
							strDifferentSecs = strDifferentSecs+"<tr><td>&nbsp;&nbsp;&nbsp;&nbsp;"+xmlChk2.TableName+"</td></tr>";
							strDifferentSecs = strDifferentSecs+"<tr><td>&nbsp;&nbsp;&nbsp;&nbsp;CHK: "+xmlChk2.CHK+"</td></tr>";
						}
					}
				}
				strDifferentSecs = strDifferentSecs+"</table></td></tr>";
				sw.WriteLine(strEqualSecs);
				sw.WriteLine(strDifferentSecs);
				sw.WriteLine("</TABLE>");
				sw.WriteLine("</body>");
				sw.WriteLine("</html>");
				sw.Close();
				Console.WriteLine("Close HTML Output File .................. "+strFileName+".html");
				Console.WriteLine("Run complete, rc = 0");
			}
			catch(Exception ex)
			{
				Console.WriteLine(rm.GetString("MSG_040")+ex.Message);
			}
			finally
			{
				if(sw!=null)
				{
					sw.Close();
				}
			}
		}
		#endregion

        /// <summary>
        /// Reads the Culture app setting and uses it to set both the UI culture and the formatting
        /// culture of the calling thread. It then builds a ResourceManager over Resource.Strings in
        /// Resource.dll, loaded by a path relative to the working directory. Every call repeats all
        /// of this, and a missing setting or file throws.
        /// </summary>
        private static System.Resources.ResourceManager GetResource()
        {
            System.Resources.ResourceManager rm;
            string language = System.Configuration.ConfigurationSettings.AppSettings["Culture"];
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(language);
            Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(language);
            Assembly assembly = Assembly.LoadFrom("Resource.dll");
            rm = new ResourceManager("Resource.Strings", assembly);
            return rm;
        }

	}
}
