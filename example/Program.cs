/*
 * Console walk-through that builds a codBgtOriginService over a SqlClient repository from the
 * connection string in args[0], calls each operation once and prints every result. AutoMapper is
 * initialised with codBgtOriginProfile before the first service call. The calls depend on their
 * order: A002 is inserted before it is edited, and only A001 is deleted at the end, so A002 stays
 * in the table afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using codBgtOriginT.Biz;
using codBgtOriginT.Domain.DTOs;
using codBgtOriginT.Interface.AutoMapperProfile;
using codBgtOriginT.Repository;
using codBgtOriginT.Service;

namespace codBgtOriginT.Example
{
    /// <summary>
    /// 以連線字串執行每項工作一次，並印出結果
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // With no arguments this throws IndexOutOfRangeException.
            string connectionString = args[0];
            Mapper.Initialize(cfg => cfg.AddProfile<codBgtOriginProfile>());
            var service = new codBgtOriginService(new codBgtOriginRepository(connectionString, "System.Data.SqlClient"));

            // Each run advances the counter for the current year by one, as the year-counter test
            // shows (1, 2, 3 for repeated calls).
            Console.WriteLine("getSystemNo: " + new codBgtOriginTBase01().getSystemNo(DateTime.Now.Year, connectionString));
            Console.WriteLine("NewData: " + service.NewData(new codBgtOriginDTO { codCodeVer = 1, orgCode = "A001", orgName = "Plan A", orgCreateDate = DateTime.Today }));
            Console.WriteLine("NewData: " + service.NewData(new codBgtOriginDTO { codCodeVer = 1, orgCode = "A002", orgName = "Plan B" }));
            // The last argument is the code of the row to change, and the DTO holds its new
            // values.
            Console.WriteLine("EditData: " + service.EditData(new codBgtOriginDTO { codCodeVer = 2, orgCode = "A002", orgName = "Plan B, edited" }, "A002"));
            int total;
            // Asks for page 0 of size 10 with a partial name filter; total receives the count of
            // all matches, not the page length.
            var page = service.SelectDataWithSearchByPage(new Dictionary<string, string> { { "orgName", "Plan" } }, 0, 10, out total);
            Console.WriteLine("SelectDataWithSearchByPage: " + total + " found: " + Show(page));
            Console.WriteLine("SelectAllData: " + Show(service.SelectAllData()));
            Console.WriteLine("SelectDataByKeys: " + Show(service.SelectDataByKeys("A002")));
            Console.WriteLine("DeleteDataByKeys: " + service.DeleteDataByKeys("A001"));
        }

        private static string Show(IEnumerable<codBgtOriginDTO> pRows)
        {
            return string.Join("; ", pRows.Select(r => r.orgCode + " " + r.orgName + " (" + r.codCodeVer + ")"));
        }
    }
}
