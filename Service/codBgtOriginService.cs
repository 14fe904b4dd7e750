/*
 * Maintains the code-origin records through a repository: it inserts, updates, deletes, looks up
 * by orgCode and runs paged searches, mapping between the DTO and the entity with AutoMapper's
 * static Mapper. Each write runs inside a TransactionScope. The order is validate with
 * CheckDataBeforeSave, map, call the repository, run CheckDataAfterSave, then Complete. An
 * exception at any step skips Complete, so that step's write is rolled back. Searches turn a
 * dictionary of field filters into a SQL condition fragment and check the caller's ORDER BY text
 * against a pattern before the repository runs it.
 */
using codBgtOriginT.Interface.Repository;
using codBgtOriginT.Interface.Service;
using codBgtOriginT.Domain;
using System.Transactions;
using System.Linq;
using codBgtOriginT.Domain.DTOs;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;
using AutoMapper;


namespace codBgtOriginT.Service
{
    public class codBgtOriginService : IcodBgtOriginService
    {
        #region "Local Variable"

        /// <summary>
        /// Set only by the constructor; every read and write in this class goes through this
        /// repository.
        /// </summary>
        private IcodBgtOriginRepository _codBgtOriginRepository;

        #endregion

        #region "Constructor"

        public codBgtOriginService(IcodBgtOriginRepository codBgtOriginRepository)
        {
            this._codBgtOriginRepository = codBgtOriginRepository;
        }

        #endregion

        #region "Method"

        /// <summary>
        /// 新增資料
        /// </summary>
        /// <param name="pDataModel">要新增的資料</param>
        /// <returns>新增的資料筆數</returns>
        public int NewData(codBgtOriginDTO pDataModel)
        {
            // Complete is reached only after validation, the insert and the after-save step all
            // succeed, so a throw from any of them rolls the insert back.
            using (TransactionScope scope = new TransactionScope())
            {
                int rowAffected = 0;
                try
                {
                    // A null model writes nothing: the scope still completes and the method
                    // returns 0.
                    if (pDataModel != null)
                    {
                        // Validation runs before mapping, so an invalid DTO throws before any
                        // entity is built or written.
                        this.CheckDataBeforeSave(pDataModel);

                        codBgtOrigin item = Mapper.Map<codBgtOrigin>(pDataModel);

                        rowAffected += _codBgtOriginRepository.InsertData(item);


                        // This runs inside the same scope after the insert, so anything it throws
                        // also undoes the insert.
                        this.CheckDataAfterSave(pDataModel);
                    }
                    scope.Complete();
                }
                catch (Exception ex)
                {

                    throw;
                }

                return rowAffected;
            }
        }

        /// <summary>
        /// 修改資料
        /// </summary>
        /// <param name="pDataModel">要修改的資料</param>
        /// <returns>修改的資料筆數</returns>
        public int EditData(codBgtOriginDTO pDataModel, string porgCodeOld)
        {
            using (TransactionScope scope = new TransactionScope())
            {
                int rowAffected = 0;
                try
                {
                    // The existing row is found by its old code, which lets the DTO carry a
                    // different orgCode that the update then stores.
                    if (string.IsNullOrEmpty(porgCodeOld))
                    {
                        throw new ArgumentNullException("porgCodeOld");
                    }

                    codBgtOrigin dataitem = _codBgtOriginRepository.SelectData(new codBgtOrigin()
                    {
                        orgCode = porgCodeOld
                    }).FirstOrDefault();

                    // When no row matches porgCodeOld, or the model is null, nothing is updated
                    // and 0 is returned rather than an error.
                    if (pDataModel != null && dataitem != null)
                    {
                        this.CheckDataBeforeSave(pDataModel);

                        // Maps onto the loaded entity instead of creating a new one, so the
                        // repository updates the row that was found.
                        Mapper.Map<codBgtOriginDTO, codBgtOrigin>(pDataModel, dataitem);

                        rowAffected += _codBgtOriginRepository.UpdateData(dataitem);


                        this.CheckDataAfterSave(pDataModel);
                    }
                    scope.Complete();
                }
                catch (Exception ex)
                {

                    throw;
                }

                return rowAffected;
            }
        }


        /// <summary>
        /// 儲存前的檢查動作
        /// </summary>
        /// <param name="pDataModel"></param>
        public void CheckDataBeforeSave(codBgtOriginDTO pDataModel)
        {
            // With the default TransactionScopeOption.Required this scope joins the caller's
            // ambient transaction, so a throw here also rolls back the caller. The model must not
            // be null because its fields are read directly.
            using (TransactionScope scope = new TransactionScope())
            {
                try
                {
                    //檢查填入的資料合不合理
                    string checkMaessage = string.Empty;

                    // Numbers each failed check and separates them with new lines. With the single
                    // check now present, an empty orgCode gives the message "1. orgCode不得為空！".
                    int checkId = 1;
                    //誰誰誰不得為空
                    if (string.IsNullOrEmpty(pDataModel.orgCode))
                    {
                        checkMaessage += (!string.IsNullOrEmpty(checkMaessage) ? Environment.NewLine : string.Empty) + string.Format("{0}. orgCode不得為空！", checkId.ToString());
                        checkId++;
                    }

                    // All collected messages are thrown together as one exception, so Complete is
                    // never reached when a check fails.
                    if (!string.IsNullOrEmpty(checkMaessage))
                    {
                        throw new Exception(checkMaessage);
                    }
                    scope.Complete();
                }
                catch (Exception ex)
                {
                    throw;
                }
            }

        }
        /// <summary>
        /// 儲存後續要處理的業務邏輯
        /// </summary>
        public void CheckDataAfterSave(codBgtOriginDTO pDataModel)
        {

        }


        /// <summary>
        /// 由dictionary取得SQL條件與對應值作搜尋
        /// </summary>
        /// <param name="pORDER">排序條件</param>
        /// <param name="pPageIndex">頁數索引</param>
        /// <param name="pPageSize">頁數大小</param>
        /// <param name="pTotalCount">回傳總共有幾筆</param>
        /// <returns></returns>
        public IEnumerable<codBgtOriginDTO> SelectDataWithSearchByPage(Dictionary<string, string> pSearchValue, string pORDER, int pPageIndex, int pPageSize, out int pTotalCount)
        {
            // The order text is checked before any query is built because it is passed to the
            // repository unchanged.
            if (!IsValidOrderBy(pORDER))
            {
                throw new ArgumentException("排序條件格式不正確", "pORDER");
            }
            var query = GetSearchFilterSQL(pSearchValue);
            var temp = _codBgtOriginRepository.SelectAnyData("", query, pORDER);
            // pTotalCount is the count of all matching rows before paging, so a caller can work
            // out the number of pages.
            pTotalCount = temp.Count();
            // pPageIndex is zero-based. For example, index 2 with size 10 skips 20 rows and takes
            // rows 21 to 30. A page past the end yields an empty sequence.
            temp = temp.Skip(pPageIndex * pPageSize).Take(pPageSize);
            return Mapper.Map<IEnumerable<codBgtOriginDTO>>(temp);
        }

        /// <summary>
        /// 由dictionary取得SQL條件與對應值作搜尋
        /// </summary>
        /// <param name="pPageIndex">頁數索引</param>
        /// <param name="pPageSize">頁數大小</param>
        /// <param name="pTotalCount">回傳總共有幾筆</param>
        /// <returns></returns>
        public IEnumerable<codBgtOriginDTO> SelectDataWithSearchByPage(Dictionary<string, string> pSearchValue, int pPageIndex, int pPageSize, out int pTotalCount)
        {
            // The default order has two spaces, which still passes IsValidOrderBy because its
            // pattern uses \s+ before ASC or DESC.
            return SelectDataWithSearchByPage(pSearchValue, "A.orgCode  DESC", pPageIndex, pPageSize,  out pTotalCount);
        }


        /// <summary>
        /// 由傳入的dictionary組成行號仵的查詢條件
        /// </summary>
        /// <param name="pSearchValue"></param>
        /// <returns></returns>
        private string GetSearchFilterSQL(Dictionary<string, string> pSearchValue)
        {
            // Returns an empty string when the dictionary is null or empty. Keys not listed below
            // are ignored, and so are listed keys whose value is empty.
            string pFilter = "";
            string itemName = "";
            if (pSearchValue != null && pSearchValue.Count > 0)
            {
                itemName = "codCodeVer";
                if (pSearchValue.ContainsKey(itemName) && !string.IsNullOrEmpty(pSearchValue[itemName]))
                {
                    // Each matched key adds one "AND column LIKE '%value%'" line, so several
                    // filters combine with AND. For example, orgCode = O'B gives AND A.orgCode
                    // LIKE '%O''B%'.
                    pFilter += @"AND A.codCodeVer LIKE '%" + EscapeSqlLiteral(pSearchValue[itemName]) + @"%' " + Environment.NewLine;
                }

                itemName = "orgCode";
                if (pSearchValue.ContainsKey(itemName) && !string.IsNullOrEmpty(pSearchValue[itemName]))
                {
                    pFilter += @"AND A.orgCode LIKE '%" + EscapeSqlLiteral(pSearchValue[itemName]) + @"%' " + Environment.NewLine;
                }

                itemName = "orgName";
                if (pSearchValue.ContainsKey(itemName) && !string.IsNullOrEmpty(pSearchValue[itemName]))
                {
                    pFilter += @"AND A.orgName LIKE '%" + EscapeSqlLiteral(pSearchValue[itemName]) + @"%' " + Environment.NewLine;
                }

                itemName = "orgAliasNo";
                if (pSearchValue.ContainsKey(itemName) && !string.IsNullOrEmpty(pSearchValue[itemName]))
                {
                    pFilter += @"AND A.orgAliasNo LIKE '%" + EscapeSqlLiteral(pSearchValue[itemName]) + @"%' " + Environment.NewLine;
                }

                itemName = "orgAliasName";
                if (pSearchValue.ContainsKey(itemName) && !string.IsNullOrEmpty(pSearchValue[itemName]))
                {
                    pFilter += @"AND A.orgAliasName LIKE '%" + EscapeSqlLiteral(pSearchValue[itemName]) + @"%' " + Environment.NewLine;
                }

                itemName = "orgCreateDate";
                if (pSearchValue.ContainsKey(itemName) && !string.IsNullOrEmpty(pSearchValue[itemName]))
                {
                    // Date and flag columns are also matched with LIKE on the text given, the same
                    // way as the name columns.
                    pFilter += @"AND A.orgCreateDate LIKE '%" + EscapeSqlLiteral(pSearchValue[itemName]) + @"%' " + Environment.NewLine;
                }

                itemName = "orgStopFlag";
                if (pSearchValue.ContainsKey(itemName) && !string.IsNullOrEmpty(pSearchValue[itemName]))
                {
                    pFilter += @"AND A.orgStopFlag LIKE '%" + EscapeSqlLiteral(pSearchValue[itemName]) + @"%' " + Environment.NewLine;
                }

                itemName = "orgStopDate";
                if (pSearchValue.ContainsKey(itemName) && !string.IsNullOrEmpty(pSearchValue[itemName]))
                {
                    pFilter += @"AND A.orgStopDate LIKE '%" + EscapeSqlLiteral(pSearchValue[itemName]) + @"%' " + Environment.NewLine;
                }

                itemName = "orgKind";
                if (pSearchValue.ContainsKey(itemName) && !string.IsNullOrEmpty(pSearchValue[itemName]))
                {
                    pFilter += @"AND A.orgKind LIKE '%" + EscapeSqlLiteral(pSearchValue[itemName]) + @"%' " + Environment.NewLine;
                }

            }
            return pFilter;
        }

        /// <summary>
        /// 將字串中的單引號跳脫，避免SQL字串被截斷
        /// </summary>
        private static string EscapeSqlLiteral(string pValue)
        {
            // Doubling each single quote keeps the value inside its quoted SQL literal; a null
            // value is returned unchanged.
            return pValue == null ? pValue : pValue.Replace("'", "''");
        }

        /// <summary>
        /// 檢查排序條件是否只由欄位名稱與ASC/DESC組成
        /// </summary>
        private static bool IsValidOrderBy(string pOrder)
        {
            // Empty or blank order text is accepted and reaches the repository as it is.
            if (string.IsNullOrEmpty(pOrder) || pOrder.Trim().Length == 0)
            {
                return true;
            }
            // Each comma-separated term must be an optional prefix and dot, then a column name,
            // with optional square brackets around either and an optional ASC or DESC. For
            // example, "A.orgCode DESC, orgName" passes, while "LEN(orgName)" fails because
            // parentheses are not allowed.
            foreach (string term in pOrder.Split(','))
            {
                if (!Regex.IsMatch(term, @"^\s*(\[?\w+\]?\.)?\[?\w+\]?(\s+(ASC|DESC))?\s*$", RegexOptions.IgnoreCase))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 取得全部資料
        /// </summary>
        /// <returns></returns>
        public IEnumerable<codBgtOriginDTO> SelectAllData()
        {
            // Empty select, filter and order arguments ask the repository for every row in its
            // default order.
            return Mapper.Map<IEnumerable<codBgtOriginDTO>>(_codBgtOriginRepository.SelectAnyData("", "", ""));
        }

        /// <summary>
        /// 依關連的Key取得要的資料
        /// </summary>
        /// <param name="porgCode">關聯的實體，如資料表的PK</param>
        /// <returns></returns>
        public IEnumerable<codBgtOriginDTO> SelectDataByKeys(string porgCode)
        {
            // An empty or null key throws instead of being passed on as an empty filter.
            if (string.IsNullOrEmpty(porgCode))
            {
                throw new ArgumentNullException("porgCode");
            }
            // Returns a sequence rather than one record. It is empty when no row has this orgCode.
            return Mapper.Map<IEnumerable<codBgtOriginDTO>>(_codBgtOriginRepository.SelectData(new codBgtOrigin()
            {
                orgCode = porgCode
            }));
        }

        /// <summary>
        /// 依刪除的Key取得要的資料
        /// </summary>
        /// <param name="porgCode">關聯的實體，如資料表刪除的PK</param>
        /// <returns>刪除的資料筆數</returns>
        public int DeleteDataByKeys(string porgCode)
        {
            // The key is checked before the scope is opened, so a bad argument starts no
            // transaction.
            if (string.IsNullOrEmpty(porgCode))
            {
                throw new ArgumentNullException("porgCode");
            }

            using (TransactionScope scope = new TransactionScope())
            {
                int rowAffected = 0;
                try
                {
                    rowAffected = _codBgtOriginRepository.DeleteData(new codBgtOrigin()
                    {
                        orgCode = porgCode
                    });
                    // The count comes from the repository's DeleteData, and it is 0 when no row
                    // matched.
                    scope.Complete();
                }
                catch (Exception ex)
                {

                    throw;
                }

                return rowAffected;
            }
        }

        #endregion
    }
}
