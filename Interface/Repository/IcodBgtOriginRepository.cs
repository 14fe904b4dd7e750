/*
 * Contract for reading and changing codBgtOrigin records, where each write method returns an int.
 */
using System.Collections.Generic;
using codBgtOriginT.Domain;

namespace codBgtOriginT.Interface.Repository
{
    /// <summary>
    /// 預算來源資料存取，codBgtOriginService 所呼叫的成員
    /// </summary>
    public interface IcodBgtOriginRepository
    {
        IEnumerable<codBgtOrigin> SelectData(codBgtOrigin pDataModel);
        /// <summary>
        /// Takes SQL text for the selected columns, the filter and the ordering instead of an
        /// entity.
        /// </summary>
        IEnumerable<codBgtOrigin> SelectAnyData(string pSELECT, string pWHERE, string pORDER);
        int InsertData(codBgtOrigin pDataModel);
        int UpdateData(codBgtOrigin pDataModel);
        int DeleteData(codBgtOrigin pDataModel);
    }
}
