/*
 * Holds shared constants and static helpers for the tool: XML node names for metadata, print,
 * level and output files, list view column titles, system type and culture names, plus routines
 * that format text and read values. Collected file paths are split on '_', and the date and time
 * are taken from the last two segments. Output file names are built from the current clock plus
 * two random digits. GetOrderByItemNames streams an XML file named in the application settings to
 * find an item name for a section and table, and loads its error text through GetResource, which
 * also resets the current thread's cultures.
 */
using System;
using System.Text;
using System.IO;
using System.Resources;
using System.Xml;
using System.Threading;
using System.Reflection;

namespace Evritra.TELREVEX.IA.Pub
{
	public class Public
	{
		#region METADATA_NODE_NAME
		/// <summary>
		/// Element names for metadata XML; GetOrderByItemNames compares upper-cased node names
		/// against SECTION, TABLE and ITEM.
		/// </summary>
		public const string METADATA_NODE_NAME_META = "META";
		public const string METADATA_NODE_NAME_SECTION = "SECTION";
		public const string METADATA_NODE_NAME_TABLE = "TABLE";
		public const string METADATA_NODE_NAME_ITEM = "ITEM";
		public const string METADATA_NODE_NAME_CHK = "CHK";
		public const string METADATA_NODE_NAME_ROW = "ROW";
		#endregion METADATA_NODE_NAME

		#region PRINT_NODE_NAME
		/// <summary>
		/// Mixed-case counterparts of the upper-case metadata names above.
		/// </summary>
		public const string PRINT_NODE_NAME_SECTION = "Section";
		public const string PRINT_NODE_NAME_TABLE = "Table";
		public const string PRINT_NODE_NAME_ITEM = "Item";
		public const string PRINT_NODE_NAME_ROW = "Row";
		#endregion PRINT_NODE_NAME

		#region LEVEL_NODE_NAME
		public const string LEVEL_NODE_NAME_LEVEL = "LEVEL";
		public const string LEVEL_NODE_NAME_SECTION = "SECTION";
		#endregion LEVEL_NODE_NAME

		#region OUTPUT_FILE_NODE_NAME
		public const string CCD_NODE_NAME_CCD_NAME = "CCD_NAME";
		public const string CCD_NODE_NAME_FILE = "FILE";
		public const string OUTPUT_FILE_ROOT_NODE_NAME = "GATHERED_DATA";
		#endregion OUTPUT_FILE_NODE_NAME

		#region LISTVIEW_COLUMN_TITLE
		public const string LISTVIEW_COLUMN_TITLE_FIRST_COLUMN = "";
		public const string LISTVIEW_COLUMN_TITLE_NAME = "Name";
		public const string LISTVIEW_COLUMN_TITLE_VALUE = "Value";
		public const string LISTVIEW_COLUMN_TITLE_BASELINE_VALUE = "Baseline Value";
		#endregion LISTVIEW_COLUMN_TITLE

		#region SYSTEMTYPE
		public const string SYSTEM_TYPE_THINK = "Think";
		public const string SYSTEM_TYPE_TURIN = "Turin";
		#endregion SYSTEMTYPE

		#region CULTURENAME
		public const string CULTURE_NAME_ZH_CN = "zh-CN";
		#endregion CULTURENAME

		public Public()
		{
		}

		/*[se] 文化コード取得
		 * 
		 * 機能：文化コードを取得する。
		 * 
		 * 引　数：無
		 * 戻り値：文化コード
		 * 
		 * */
		public static  string GetCultureName()
		{
			// The current culture name is reformatted by the next two steps, for example "zh-CN"
			// becomes "ZH_CN".
			string strCultureName = Thread.CurrentThread.CurrentCulture.Name;

			strCultureName = strCultureName.Replace("-", "_");
			strCultureName = strCultureName.ToUpper();
			strCultureName = "EN_US";
			return strCultureName;
		}

		/*[se] ファイル名取得
		 * 
		 * 機能：パスから指定されたファイルのファイル名を取得する。
		 * 
		 * 引　数：収集ファイルのパス
		 * 戻り値：ファイル名
		 * 
		 * */
		public static string GetFileNameFromPath(string strPath)
		{
			// Backslashes become forward slashes first, so paths with either separator split the
			// same way; the last segment is the file name, and a path ending in a separator gives
			// an empty string.
			strPath = strPath.Replace("\\", "/");
			string[] arrFiles = strPath.Split('/');

			return arrFiles[arrFiles.Length - 1];
		}

		/*[se] 取得日
		 * 
		 * 機能：パスから指定されたファイルの取得日を取得する。
		 * 
		 * 引数：収集ファイルのパス
		 * 戻り値：取得日
		 * 
		 * */
		public static string GetDateFromPath(string strPath)
		{
			string strFileName = GetFileNameFromPath(strPath);
			// The name needs at least two '_'-separated segments, and the second-to-last must
			// start with eight digits read as yyyyMMdd; otherwise indexing, Substring or Convert
			// throws.
			string[] arrStrRet = strFileName.Split('_');

			int iYear = Convert.ToInt32(arrStrRet[arrStrRet.Length-2].Substring(0,4));
			int iMonth = Convert.ToInt32(arrStrRet[arrStrRet.Length-2].Substring(4,2));
			int iDay = Convert.ToInt32(arrStrRet[arrStrRet.Length-2].Substring(6,2));

			// The parsed parts are rebuilt as year-month-day text and returned in the current
			// culture's short date format.
			DateTime dt = Convert.ToDateTime(iYear.ToString() + "-" + iMonth.ToString() + "-" + iDay.ToString());

			return dt.ToShortDateString();
		}

		/*[se] 取得時間
		 * 
		 * 機能：パスから指定されたファイルの取得時間を取得する。
		 * 
		 * 引　数：収集ファイルのパス
		 * 戻り値：取得時間
		 * 
		 * */
		public static string GetTimeFromPath(string strPath)
		{
			string strFileName = GetFileNameFromPath(strPath);
			// The time comes from the last '_' segment, whose first six characters are read as
			// HHmmss and returned as text without numeric conversion; for example a last segment
			// "134501.xml" yields "13:45:01".
			string[] arrStrRet = strFileName.Split('_');
			string strHour;
			string strMinite;
			string strSecond;

			strHour = arrStrRet[arrStrRet.Length - 1].Substring(0, 2);
			strMinite = arrStrRet[arrStrRet.Length - 1].Substring(2, 2);
			strSecond = arrStrRet[arrStrRet.Length - 1].Substring(4, 2);


			return strHour + ":" + strMinite + ":" + strSecond;
		}

		#region Show Help File
		public static void ShowHelp()
		{
		}
		#endregion
		/*[se] 文件名
		 * 
		 * 机能：输出文件的文件名组合
		 * 
		 * 引数：无
		 * 戻り値：输出文件的文件名
		 * 
		 * */
		public static string GetFileName()
		{
			StringBuilder strBuilder = new StringBuilder();

			// Builds yyMMddHHmmss from the current local time, each field two digits, then a
			// hyphen and two random digits.
			DateTime dTime = DateTime.Now;
			strBuilder.Append(dTime.Year.ToString().Substring(2,2));
			strBuilder.Append(GetTwoDigitString(dTime.Month));
			strBuilder.Append(GetTwoDigitString(dTime.Day));
			strBuilder.Append(GetTwoDigitString(dTime.Hour));
			strBuilder.Append(GetTwoDigitString(dTime.Minute));
			strBuilder.Append(GetTwoDigitString(dTime.Second));
			strBuilder.Append("-");
			Random rdForLastLetters = new Random();
			
            double doubleLetter;
            
            // NextDouble lies in [0,1), so ten times it lies in [0,10) and its first character is
            // a single digit; for example 0.374 gives 3.74, giving "3".
            doubleLetter = 10 * rdForLastLetters.NextDouble();
            string strLetter =  doubleLetter.ToString().Substring(0,1);
            doubleLetter =  10 * rdForLastLetters.NextDouble();
            strLetter = strLetter + doubleLetter.ToString().Substring(0,1);
            strBuilder.Append(strLetter);
			return strBuilder.ToString();
		}

		/*[se] 两位数字串
		 * 
		 * 机能：将数字转换为两位数字串
		 * 
		 * 引数：数字
		 * 戻り値：两位数字串
		 * 
		 * */
		public static string GetTwoDigitString(int intNumber)
		{
			// Values under 10 get a leading zero, so 7 becomes "07" while 12 stays "12".
			if(intNumber < 10)
				return "0" +  intNumber.ToString();
			else
				return intNumber.ToString();
		}

		#region GetDots

		/// <summary>
		/// 根据项目名，获取点数字串
		/// </summary>
		/// <param name="strName">项目名</param>
		/// <returns>点数字串</returns>
		public static string GetDots(string strName)
		{
            // Pads a name with dots up to 39 characters in total: a 10-character name gets 29
            // dots, and a name of 39 or more characters gets an empty string because the loop does
            // not run.
            int iLenth = 39 - strName.Length;

            string strDots = "";
            for (int i = 0; i < iLenth; i++)
            {
                strDots += ".";
            }
            return strDots;
		}
		#endregion GetDots

		#region ReplaceName
		public static string ReplaceName(string name)
		{
			// Spaces, hyphens, slashes and parentheses each become '_', so "A (B)" becomes
			// "A__B_".
			return (name.Replace(' ', '_').Replace('-', '_').Replace('/', '_').Replace('(', '_').Replace(')', '_'));
		}
		#endregion ReplaceName

		/// <summary>
		/// 根据数量，拿到每个为两格的空格串
		/// </summary>
		/// <param name="intLength">数量</param>
		/// <returns></returns>
		public static string GetBlanks(int intLength)
		{
			string strRet = "";
			// Two spaces per level: 3 gives six spaces, and zero or a negative count gives an
			// empty string.
			for (int i = 0; i < intLength; i++)
			{
				strRet += "  ";
			}
			return strRet;
		}

        /// <summary>
        /// 根据Section Name、Table Name得到是否按Item名称排序
        /// </summary>
        /// <param name="strSectionName">Section名称</param>
        /// <param name="strTableName">Table名称</param>
        /// <returns>按Item名称排序的Item名称</returns>
        public static string GetOrderByItemNames(string strSectionName, string strTableName)
        {
            XmlTextReader tReaderFile = null;
            int iSectioinDepth = 0;
            int iTableDepth = 0;
            string strNodeName = "";
            string strClosingNode = "";
            string strNodeText = "";
            string strTextValue;
            int iDepth = 0;
            XmlNodeType nType = XmlNodeType.None;
            // The resource manager is created before the try block, so a failure in GetResource
            // reaches the caller instead of being printed; the call also changes the current
            // thread's cultures.
            ResourceManager rb = GetResource();

            try
            {
				// The XML path comes from the OrderByItemFileName application setting; setting
				// XmlResolver to null stops the reader from resolving external resources such as
				// DTDs.
				string strFilePath = System.Configuration.ConfigurationSettings.AppSettings["OrderByItemFileName"];
				tReaderFile = new XmlTextReader(strFilePath);
				tReaderFile.XmlResolver = null;

                tReaderFile.Read();
                while (tReaderFile.Read())
                {
                    nType = tReaderFile.NodeType;

                    // Only element, text and end-element nodes are processed. strNodeName is
                    // updated only on elements, and strNodeText only on elements that have an
                    // attribute, so text and end nodes are judged with the values of the last
                    // element read.
                    if (nType == XmlNodeType.Element || nType == XmlNodeType.Text || nType == XmlNodeType.EndElement)
                    {
                        if (nType == XmlNodeType.Element)
                        {
                            strNodeName = tReaderFile.Name.Trim();
                            if (tReaderFile.MoveToFirstAttribute())
                            {
                                // The first attribute's value, whatever its name, is taken as the
                                // node's identifying name.
                                strNodeText = tReaderFile.GetAttribute(0).Trim();

                            }
                        }
                        else if (nType == XmlNodeType.Text)
                        {
                            strTextValue = tReaderFile.Value;
                        }
                        else if (nType == XmlNodeType.EndElement)
                        {
                            strClosingNode = tReaderFile.Name;
                        }
                        iDepth = tReaderFile.Depth;
                        // The search runs in three phases tracked by depth: find the section, then
                        // the table directly below it, then an item directly below the table. A
                        // depth of 0 means that level has not been found yet.
                        if (iSectioinDepth == 0)
                        {
                            if (strNodeName.ToUpper() == Public.METADATA_NODE_NAME_SECTION && strNodeText.ToLower() == strSectionName.ToLower())
                            {
                                iSectioinDepth = iDepth;
                            }
                            else if (strNodeName.ToUpper() == Public.METADATA_NODE_NAME_SECTION && nType == XmlNodeType.Element)
                            {
                                // Skip moves the reader past the whole non-matching SECTION
                                // subtree, so its tables are not examined.
                                tReaderFile.Skip();
                            }
                        }
                        else if (iTableDepth == 0 && iSectioinDepth > 0)
                        {
                            // Reaching the end of a SECTION element before the table is found ends
                            // the search with an empty result.
                            if (strClosingNode.ToUpper() == Public.METADATA_NODE_NAME_SECTION && nType == XmlNodeType.EndElement)
                            {
                                tReaderFile.Close();
                                break;
                            }
                            else if (strNodeName.ToUpper() == Public.METADATA_NODE_NAME_TABLE && strNodeText.ToLower() == strTableName.Trim().ToLower() && iDepth == iSectioinDepth + 1)
                            {
                                iTableDepth = iDepth;
                            }
                            else if (strNodeName.ToUpper() == Public.METADATA_NODE_NAME_TABLE && nType == XmlNodeType.Element)
                            {
                                tReaderFile.Skip();
                            }
                        }
                        else if (iTableDepth > 0 && iSectioinDepth > 0)
                        {
                            if (strClosingNode.ToUpper() == Public.METADATA_NODE_NAME_SECTION && nType == XmlNodeType.EndElement)
                            {
                                tReaderFile.Close();
                                break;
                            }
                            else if (strNodeName.ToUpper() == Public.METADATA_NODE_NAME_ITEM && iDepth == iTableDepth + 1 && strNodeText != "")
                            {
                                // The first ITEM directly under the matched table with a non-empty
                                // first attribute wins, returned trimmed; for example an attribute
                                // value " Code " returns "Code".
                                return strNodeText.Trim();
                            }
                        }
                    }

                }
                tReaderFile.Close();
                return "";
            }
            catch (Exception e)
            {
                // A read or parse error is printed after the MSG_040 resource text, and the method
                // then falls through to return an empty string.
                Console.WriteLine(rb.GetString("MSG_040") + e.Message);
            }
            finally
            {
                if (tReaderFile != null)
                {
                    tReaderFile.Close();
                }
            }
            return "";

        }

        /// <summary>
        /// Reads the Culture application setting and applies it to both the UI and formatting
        /// culture of the current thread. It then loads the Strings resources from Resource.dll, a
        /// relative path that LoadFrom resolves against the current directory.
        /// </summary>
        private static ResourceManager GetResource()
        {
            string strCulture = System.Configuration.ConfigurationSettings.AppSettings["Culture"];
			System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(strCulture);
			System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(strCulture);
            Assembly ra = System.Reflection.Assembly.LoadFrom("Resource.dll");
            ResourceManager rb = new ResourceManager("Resource.Strings", ra);
            return rb;
        }


	}
}
