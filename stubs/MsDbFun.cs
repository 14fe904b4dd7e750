// Stand-in for the maker's ToolsFun.MsDbFun, which can't be had here: the yearly counter only.
using System.Data.SqlClient;

namespace ToolsFun
{
    public static class MsDbFun
    {
        /// <summary>
        /// 在呼叫者的連線與交易中，將 pTable 裡 pYearField = pYear 那一列的 pNoField 加 pInc，
        /// 該年尚無資料時新增一列，回傳加完的值。pFlag is passed on by the caller; its use is not
        /// known from the callers, so it changes nothing here.
        /// </summary>
        public static object GetDbTableYearInc(string pTable, string pYearField, int pYear, string pNoField,
            int pInc, bool pFlag, ref SqlConnection pConn, ref SqlTransaction pTrans)
        {
            if (Command("UPDATE " + pTable + " SET " + pNoField + " = " + pNoField + " + @inc WHERE "
                + pYearField + " = @year", pYear, pInc, pConn, pTrans).ExecuteNonQuery() == 0)
            {
                Command("INSERT INTO " + pTable + " (" + pYearField + ", " + pNoField + ") VALUES (@year, @inc)",
                    pYear, pInc, pConn, pTrans).ExecuteNonQuery();
            }
            return Command("SELECT " + pNoField + " FROM " + pTable + " WHERE " + pYearField + " = @year",
                pYear, pInc, pConn, pTrans).ExecuteScalar();
        }

        private static SqlCommand Command(string pSQL, int pYear, int pInc, SqlConnection pConn, SqlTransaction pTrans)
        {
            SqlCommand cmd = new SqlCommand(pSQL, pConn, pTrans);
            cmd.Parameters.AddWithValue("@year", pYear);
            cmd.Parameters.AddWithValue("@inc", pInc);
            return cmd;
        }
    }
}
