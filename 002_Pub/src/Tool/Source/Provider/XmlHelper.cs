using System;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace Provider.Util
{
	/// <summary>
	/// Writes a snapshot file: META / SECTION / TABLE / ROW / ITEM, with a CHK for each table and section.
	/// </summary>
	public class XmlHelper
	{
		private XmlTextWriter xtwFile;
		private StringBuilder sbTableItems = new StringBuilder();
		private StringBuilder sbSectionItems = new StringBuilder();

		/// <summary>
		/// Opens the file and writes the META element.
		/// </summary>
		/// <param name="strFileName">Path of the snapshot file.</param>
		public void CreateXml(string strFileName)
		{
			xtwFile = new XmlTextWriter(strFileName, Encoding.UTF8);
			xtwFile.Formatting = Formatting.Indented;
			xtwFile.WriteStartDocument();
			xtwFile.WriteStartElement("META");
		}

		public void CreateSection(string strName)
		{
			sbSectionItems.Length = 0;
			xtwFile.WriteStartElement("SECTION");
			xtwFile.WriteAttributeString("ID", strName);
		}

		public void CreateTable(string strName)
		{
			sbTableItems.Length = 0;
			xtwFile.WriteStartElement("TABLE");
			xtwFile.WriteAttributeString("ID", strName);
		}

		/// <summary>
		/// Writes the COLS attribute of the table just created.
		/// </summary>
		/// <param name="intCount">Number of items in a row.</param>
		public void InsertCols(int intCount)
		{
			xtwFile.WriteAttributeString("COLS", intCount.ToString());
		}

		public void CreateRow()
		{
			xtwFile.WriteStartElement("ROW");
		}

		public void CreateRow(string strID)
		{
			CreateRow();
			xtwFile.WriteAttributeString("ID", strID);
		}

		public void InsertSTR(string strName, string strValue)
		{
			InsertItem(strName, "STR", strValue);
		}

		public void InsertASC(string strName, string strValue)
		{
			InsertItem(strName, "ASC", strValue);
		}

		public void InsertDEC(string strName, int intValue)
		{
			InsertItem(strName, "DEC", intValue.ToString());
		}

		private void InsertItem(string strName, string strType, string strValue)
		{
			string strItem = strName + "\t" + strValue + "\n";
			sbTableItems.Append(strItem);
			sbSectionItems.Append(strItem);
			xtwFile.WriteStartElement("ITEM");
			xtwFile.WriteAttributeString("ID", strName);
			xtwFile.WriteAttributeString("TYPE", strType);
			xtwFile.WriteString(strValue == null ? "" : strValue);
			xtwFile.WriteEndElement();
		}

		public void CloseRow()
		{
			xtwFile.WriteEndElement();
		}

		/// <summary>
		/// Writes the CHK of the table's items and closes the table.
		/// </summary>
		public void CloseTable()
		{
			xtwFile.WriteElementString("CHK", GetCHK(sbTableItems));
			xtwFile.WriteEndElement();
		}

		/// <summary>
		/// Writes the CHK of the section's items and closes the section.
		/// </summary>
		public void CloseSection()
		{
			xtwFile.WriteElementString("CHK", GetCHK(sbSectionItems));
			xtwFile.WriteEndElement();
		}

		/// <summary>
		/// Closes what is open and the file; does nothing when the file was not created.
		/// </summary>
		public void CloseXml()
		{
			if (xtwFile == null)
			{
				return;
			}
			xtwFile.WriteEndDocument();
			xtwFile.Close();
			xtwFile = null;
		}

		/// <summary>
		/// MD5 of the items' names and values, in hex.
		/// </summary>
		private static string GetCHK(StringBuilder sbItems)
		{
			using (MD5 md5 = MD5.Create())
			{
				byte[] arrHash = md5.ComputeHash(Encoding.UTF8.GetBytes(sbItems.ToString()));
				return BitConverter.ToString(arrHash).Replace("-", "");
			}
		}
	}
}
