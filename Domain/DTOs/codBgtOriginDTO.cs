/*
 * Carries the same nine settable properties as codBgtOrigin, with matching names and types, so
 * values copy across one to one; Serializable marks it for .NET serialization.
 */
using System;

namespace codBgtOriginT.Domain.DTOs
{
    [Serializable()]
    public class codBgtOriginDTO
    {
        public int codCodeVer { get; set; }   //預算別
        public string orgCode { get; set; }   //計劃代碼
        public string orgName { get; set; }    //計劃名稱
        public string orgAliasNo { get; set; }
        public string orgAliasName { get; set; }
        public DateTime? orgCreateDate { get; set; }
        public string orgStopFlag { get; set; }
        /// <summary>
        /// Nullable, so a missing date stays null rather than DateTime.MinValue.
        /// </summary>
        public DateTime? orgStopDate { get; set; }
        public string orgKind { get; set; }
    }
}
