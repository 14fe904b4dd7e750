/*
 * Forwards a year and connection string to the data layer for a system number.
 */
using codBgtOriginT.DAT;

namespace codBgtOriginT.Biz
{
    public class codBgtOriginTBase01
    {
        public int getSystemNo(int tmpDefault_Year, string tmpConnectionTxt)
        {
            // A fresh data object is made on each call, and nothing is cached here.
            return new codBgtOriginT01().getSystemNo(tmpDefault_Year, tmpConnectionTxt);
        }
    }
}
