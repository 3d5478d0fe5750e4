/*
 * Checks whether a CHK value under a named SECTION, and optionally a named TABLE inside it, is the
 * same in two snapshot versions of an XML file. Both methods turn a version number into a file
 * path through SnapshotManager and read the file forward with XmlTextReader. CompareVersions reads
 * the base file once and calls GetCHK for every CHK it meets, and GetCHK reopens the other
 * version's file each time. Errors are written to the console and become false or an empty string.
 */
using System;
using System.Xml;
using System.Resources;

namespace Evritra.TELREVEX.IA.XML
{
	/// <summary>
	/// Compare the chk version between base version and another version.
	/// </summary>
	public class Compare
	{		
		public Compare()
		{
		}

		/// <summary>
		/// Compare param section and param table chk in all versions and the returns result.
		/// </summary>
		/// <param name="strSectionName">Param section name.</param>
		/// <param name="strTableName">Param table name.</param>
		/// <param name="intVersion1">Base version.</param>
		/// <param name="intVersion2">More latest version.</param>
		/// <returns>If true,the two value of chks are equal .</returns>
		public bool CompareVersions(string strSectionName, string strTableName, 
			int intVersion1,int intVersion2)
		{
			// Returns true when at least one CHK found at the chosen place in intVersion1's file
			// equals the value GetCHK reads for the same place from intVersion2's file. A blank
			// section name returns false without opening any file.
			try
			{
				bool blnReturn = false;

				if(strSectionName.Trim()!="")
				{
					string strPath = Source.Provider.SnapshotManager.Instance().GetPath(intVersion1);

					XmlTextReader xtr = new XmlTextReader(strPath);
					// The first node read here is never examined as a SECTION.
					xtr.Read();

					while(xtr.Read())
					{
						// IDs are compared after trimming and are case-sensitive. A SECTION
						// without an ID attribute makes GetAttribute return null, so the Trim call
						// throws and control goes to the catch.
						if(xtr.NodeType==XmlNodeType.Element&&xtr.Name.Trim()=="SECTION"
							&&xtr.GetAttribute("ID").Trim()==strSectionName.Trim())
						{
							if(strTableName.Trim()!="")
							{
								while(xtr.Read())
								{
									if(xtr.NodeType == XmlNodeType.Element)
									{
										// Only the next SECTION start tag ends the table search.
										// End tags are not element nodes, so reading continues
										// past this section's closing tag until another SECTION
										// begins.
										if(xtr.Name.Trim()=="SECTION")
										{
											break;
										}
										else if(xtr.Name.Trim()=="TABLE"
											&&xtr.GetAttribute("ID").Trim()==strTableName.Trim())
										{
											while(xtr.Read())
											{
												if(xtr.NodeType == XmlNodeType.Element)
												{
													// The CHK search inside the table ends the same way,
													// at the next TABLE start tag rather than at this
													// table's end tag.
													if(xtr.Name.Trim()=="TABLE")
													{
														break;
													}
													else if(xtr.Name.Trim()=="CHK")
													{
														// blnReturn is only ever set to true, so one equal
														// CHK gives true even if other CHKs under the same
														// table differ.
														if(xtr.ReadString() == GetCHK(strSectionName, strTableName, intVersion2))
														{
															blnReturn = true;
														}
													}
												}
											}
										}
									}
								}
							}
							else
							{
								while(xtr.Read())
								{
									if(xtr.NodeType == XmlNodeType.Element)
									{
										if(xtr.Name.Trim()=="SECTION")
										{
											break;
										}
										else if(xtr.Name.Trim()=="CHK"&&xtr.Depth==2)
										{
											// Without a table name, only CHK elements at depth 2
											// count. For example, with the root at 0 and SECTION
											// at 1, this means a CHK placed directly inside the
											// section.
											if(xtr.ReadString() == GetCHK(strSectionName, strTableName, intVersion2))
											{
												blnReturn = true;
											}
										}
									}
								}
							}
						}
					}
					xtr.Close();
				}
				return blnReturn;
			}	
			catch(Exception e)
			{
				// Any exception, such as a missing file or a malformed document, is reported here
				// and yields false instead of propagating.
				Console.WriteLine("Error:" + e.Message);
				return false;
			}
		}
		/// <summary>
		/// Uses the same search as CompareVersions but returns the text of the first matching CHK
		/// and closes the reader before it returns. It returns an empty string when the section
		/// name is blank, when nothing matches or when an exception occurs.
		/// </summary>
		private string GetCHK(string strSectionName, string strTableName, int intVersion)
		{
			try
			{
				if(strSectionName.Trim()!="")
				{
					string strPath = Source.Provider.SnapshotManager.Instance().GetPath(intVersion);

					XmlTextReader xtr = new XmlTextReader(strPath);
					xtr.Read();

					while(xtr.Read())
					{
						if(xtr.NodeType==XmlNodeType.Element&&xtr.Name.Trim()=="SECTION"
							&&xtr.GetAttribute("ID").Trim()==strSectionName.Trim())
						{
							if(strTableName.Trim()!="")
							{
								while(xtr.Read())
								{
									if(xtr.NodeType == XmlNodeType.Element)
									{
										if(xtr.Name.Trim()=="SECTION")
										{
											break;
										}
										else if(xtr.Name.Trim()=="TABLE"
											&&xtr.GetAttribute("ID").Trim()==strTableName.Trim())
										{
											while(xtr.Read())
											{
												if(xtr.NodeType == XmlNodeType.Element)
												{
													if(xtr.Name.Trim()=="TABLE")
													{
														break;
													}
													else if(xtr.Name.Trim()=="CHK")
													{
														// ReadString returns the element's text as it
														// stands, without trimming, so CompareVersions
														// compares the raw strings exactly.
														string strCHK = xtr.ReadString();
														xtr.Close();
														return strCHK;
													}
												}
											}
										}
									}
								}
							}
							else
							{
								while(xtr.Read())
								{
									if(xtr.NodeType == XmlNodeType.Element)
									{
										if(xtr.Name.Trim()=="SECTION")
										{
											break;
										}
										else if(xtr.Name.Trim()=="CHK"&&xtr.Depth==2)
										{
											string strCHK = xtr.ReadString();
											xtr.Close();
											return strCHK;
										}
									}
								}
							}
						}
					}
					xtr.Close();
				}
			}	
			catch(Exception e)
			{
				Console.WriteLine("Error:" + e.Message);
			}
			return "";
		}
	}
}
