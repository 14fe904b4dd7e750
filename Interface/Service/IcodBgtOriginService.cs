/*
 * Declares a service contract with one delete operation keyed by a string.
 */
using codBgtOriginT.Domain.DTOs;
using codBgtOriginT.Domain;

namespace codBgtOriginT.Interface.Service
{
    public interface IcodBgtOriginService
    {
		//刪除一筆資料
        int DeleteDataByKeys(string porgCode);
    }
}
