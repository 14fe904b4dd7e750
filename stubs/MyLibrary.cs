// Stand-in for the maker's MyLibrary SQL-text extensions, which can't be had here.
using System.Text.RegularExpressions;

namespace MyLibrary
{
    public static class SqlStringExtensions
    {
        /// <summary>
        /// pSELECT 取代 *，pWHERE 接在 WHERE 1 = 1 之後，pORDER 取代 ORDER BY 的欄位；空白則不變
        /// </summary>
        public static string SelectExtension(this string pSQL, string pSELECT, string pWHERE, string pORDER)
        {
            if (!string.IsNullOrWhiteSpace(pSELECT))
            {
                pSQL = new Regex(@"\*").Replace(pSQL, pSELECT, 1);
            }
            if (!string.IsNullOrWhiteSpace(pORDER))
            {
                pSQL = new Regex(@"ORDER BY[^\r\n]*").Replace(pSQL, "ORDER BY " + pORDER, 1);
            }
            return pSQL.DeleteSqlExtension(pWHERE);
        }

        public static string DeleteSqlExtension(this string pSQL, string pWHERE)
        {
            if (string.IsNullOrWhiteSpace(pWHERE))
            {
                return pSQL;
            }
            return new Regex(@"WHERE 1 = 1").Replace(pSQL, "WHERE 1 = 1\r\n" + pWHERE, 1);
        }

        /// <summary>
        /// pSET 加在 SET 之後，pWHERE 接在 WHERE 1 = 1 之後
        /// </summary>
        public static string UpdateSqlExtension(this string pSQL, string pSET, string pWHERE)
        {
            if (!string.IsNullOrWhiteSpace(pSET))
            {
                pSQL = new Regex(@"\bSET\s+").Replace(pSQL, "SET " + pSET + ",\r\n", 1);
            }
            return pSQL.DeleteSqlExtension(pWHERE);
        }
    }
}
