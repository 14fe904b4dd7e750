using codBgtOriginT.DAT;

namespace codBgtOriginT.Biz
{
    public class codBgtOriginTBase01
    {
        /// <summary>
        /// Pass-through: the data layer computes the number, and it is returned unchanged.
        /// </summary>
        public int getSystemNo(int tmpDefault_Year, string tmpConnectionTxt)
        {
            // A new data-layer object is created on every call.
            codBgtOriginT.DAT.codBgtOriginT01 tmpcodBgtOriginT01 = new codBgtOriginT.DAT.codBgtOriginT01();
            return tmpcodBgtOriginT01.getSystemNo(tmpDefault_Year, tmpConnectionTxt);
        }
    }
}
