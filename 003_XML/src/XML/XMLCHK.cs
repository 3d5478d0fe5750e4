namespace Evritra.TELREVEX.IA.XML
{
	/// <summary>
	/// The class is an implement to manage chk in the XML file
	/// </summary>
	public class XMLCHK
	{
		//Define variables.
		private string strSectionName;
		private string strTableName;
		private string strCHK;
		public XMLCHK()
		{
			strSectionName="";
			strTableName="";
			strCHK="";
		}
		public string SectionName
		{
			get
			{
				return strSectionName;
			}
			set
			{
				strSectionName = value;
			}
		}
		public string TableName
		{
			get
			{
				return strTableName;
			}
			set
			{
				strTableName = value;
			}
		}
		public string CHK
		{
			get
			{
				return strCHK;
			}
			set
			{
				strCHK = value;
			}
		}
	}
}
