/*
 * Returns the next number for a given year by calling a shared year-increment helper on the actWay
 * table inside its own transaction, then commits before returning the value.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.SessionState;
using System.Data.SqlClient;

namespace codBgtOriginT.DAT
{
    #region codBgtOriginT01
    public class codBgtOriginT01
    {

        #region getSystemNo
        /// <summary>
        /// The helper's result is turned into text and parsed with int.Parse, so a non-numeric
        /// result throws.
        /// </summary>
        public int getSystemNo(int tmpDefault_Year, string tmpConnectionTxt)
        {
            SqlConnection conn = new SqlConnection(tmpConnectionTxt);
            SqlTransaction trans = null;
            conn.Open();
            // The helper receives both the connection and the transaction by ref, so its work runs
            // inside this transaction.
            trans = conn.BeginTransaction();
            try
            {
                //取得系統編號
                int getValue = int.Parse(ToolsFun.MsDbFun.GetDbTableYearInc("actWay"
                   , "acwYear", tmpDefault_Year, "acwNo", 1, false, ref conn, ref trans).ToString());
                //確認沒有問題，進行 Commit()
                trans.Commit();
                //回傳值
                return getValue;
            }
            catch (Exception)
            {
                // The rethrow keeps the original stack trace; closing the connection in finally
                // discards the uncommitted transaction.
                throw;
            }
            finally
            {
                //最後確定關閉連線
                conn.Close();
            }
        }
        #endregion getSystemNo

    }
    #endregion codBgtOriginT01
}
