/*
 * Plain data record with no logic, mirroring codBgtOriginDTO property for property; Serializable
 * lets instances pass through .NET serialization.
 */
using System;

namespace codBgtOriginT.Domain
{
    [Serializable]
    public class codBgtOrigin
    {
        public int codCodeVer { get; set; }   //預算別
        public string orgCode { get; set; }   //計劃代碼
        public string orgName { get;set; }    //計劃名稱
        public string orgAliasNo { get; set; }
        public string orgAliasName { get; set; }
        /// <summary>
        /// Nullable: null means no date, distinct from DateTime.MinValue.
        /// </summary>
        public DateTime? orgCreateDate { get; set; }
        public string orgStopFlag { get; set; }
        public DateTime? orgStopDate { get; set; }
        public string orgKind { get; set; }
    }
}
