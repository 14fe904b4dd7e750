/*
 * Runs codBgtOriginService, codBgtOriginTBase01 and codBgtOriginRepository against the database
 * that SqlServerStandIn starts, covering inserts, edits, deletes, key lookups, filtered paging
 * with sort text, and the yearly counter. xUnit makes one SqlServerStandIn for the whole class but
 * a new instance of this class for each test, so all tests share one database. Each test therefore
 * uses its own code prefix and asserts only on its own rows, never on whole-table counts.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using codBgtOriginT.Biz;
using codBgtOriginT.Domain;
using codBgtOriginT.Domain.DTOs;
using codBgtOriginT.Interface.Service;
using codBgtOriginT.Repository;
using codBgtOriginT.Service;
using Xunit;

namespace codBgtOriginT.Tests
{
    public class codBgtOriginServiceTests : IClassFixture<SqlServerStandIn>
    {
        private readonly SqlServerStandIn _db;
        private readonly codBgtOriginService _service;

        public codBgtOriginServiceTests(SqlServerStandIn pDb)
        {
            _db = pDb;
            // A new service for each test over the shared connection string, so rows left by other
            // tests stay visible.
            _service = new codBgtOriginService(new codBgtOriginRepository(pDb.ConnectionString, "System.Data.SqlClient"));
        }

        private void Add(string pCode, string pName = "name", string pKind = "K")
        {
            // Asserts one affected row; later tests rely on the defaults "name" and kind "K" to
            // see whether a field was kept or cleared.
            Assert.Equal(1, _service.NewData(new codBgtOriginDTO { codCodeVer = 1, orgCode = pCode, orgName = pName, orgKind = pKind }));
        }

        private static string[] Codes(IEnumerable<codBgtOriginDTO> pRows)
        {
            return pRows.Select(r => r.orgCode).ToArray();
        }

        [Fact]
        public void GetSystemNo_CountsEachYearOnItsOwn()
        {
            // The counter is kept per year: 2031 goes 1, 2 and then 3 after 2032 starts at its own
            // 1. No other test here uses these years, so they start empty.
            var biz = new codBgtOriginTBase01();
            Assert.Equal(1, biz.getSystemNo(2031, _db.ConnectionString));
            Assert.Equal(2, biz.getSystemNo(2031, _db.ConnectionString));
            Assert.Equal(1, biz.getSystemNo(2032, _db.ConnectionString));
            Assert.Equal(3, biz.getSystemNo(2031, _db.ConnectionString));
        }

        [Fact]
        public void NewData_InsertsTheMappedRecord()
        {
            var created = new DateTime(2024, 5, 6, 7, 8, 9);
            Assert.Equal(1, _service.NewData(new codBgtOriginDTO
            {
                codCodeVer = 7, orgCode = "N1", orgName = "計劃", orgAliasNo = "a1", orgAliasName = "alias",
                orgCreateDate = created, orgStopFlag = "N", orgKind = "B"
            }));
            Add("N2");
            // A null DTO gives 0 instead of an exception.
            Assert.Equal(0, _service.NewData(null));
            var row = _service.SelectDataByKeys("N1").Single();
            // All eight fields read back as sent, and orgStopDate, never set, comes back null.
            Assert.Equal(new object[] { 7, "計劃", "a1", "alias", created, "N", null, "B" }, new object[]
            {
                row.codCodeVer, row.orgName, row.orgAliasNo, row.orgAliasName, row.orgCreateDate, row.orgStopFlag,
                row.orgStopDate, row.orgKind
            });
            Assert.Single(_service.SelectDataByKeys("N2"));
        }

        [Fact]
        public void NewData_EmptyOrgCodeThrowsItsNumberedMessage()
        {
            foreach (string code in new[] { "", null })
            {
                // Both empty and null count as missing, and the result is a plain Exception whose
                // message starts with its rule number.
                var ex = Assert.Throws<Exception>(() => _service.NewData(new codBgtOriginDTO { orgCode = code }));
                Assert.Equal("1. orgCode不得為空！", ex.Message);
            }
        }

        [Fact]
        public void NewData_SameCodeTwiceThrowsAndKeepsTheFirst()
        {
            Add("DUP", "first");
            // The second insert fails in the database as a SqlException and the first row is left
            // unchanged, so orgCode is unique there.
            Assert.Throws<SqlException>(() => _service.NewData(new codBgtOriginDTO { orgCode = "DUP", orgName = "second" }));
            Assert.Equal("first", _service.SelectDataByKeys("DUP").Single().orgName);
        }

        [Fact]
        public void EditData_UpdatesTheRowFoundByItsOldCode()
        {
            Add("E1");
            Add("E2");
            Assert.Equal(1, _service.EditData(new codBgtOriginDTO { codCodeVer = 2, orgCode = "E1", orgName = "edited" }, "E1"));
            var row = _service.SelectDataByKeys("E1").Single();
            Assert.Equal(2, row.codCodeVer);
            Assert.Equal("edited", row.orgName);
            // orgKind was "K" from Add and is now null. A field left unset in the DTO overwrites
            // its column, so an edit replaces the whole record rather than merging.
            Assert.Null(row.orgKind);
            Assert.Equal("name", _service.SelectDataByKeys("E2").Single().orgName);
            // An empty old code is refused with ArgumentNullException even though the DTO carries
            // a code.
            Assert.Throws<ArgumentNullException>(() => _service.EditData(new codBgtOriginDTO { orgCode = "E1" }, ""));
        }

        [Fact]
        public void UnknownCode_EditAndDeleteGiveZero()
        {
            // A code that matches no row reports 0 affected rows rather than an error.
            Assert.Equal(0, _service.EditData(new codBgtOriginDTO { orgCode = "NONE" }, "NONE"));
            Assert.Equal(0, _service.DeleteDataByKeys("NONE"));
        }

        [Fact]
        public void SelectDataWithSearchByPage_FiltersSortsAndPages()
        {
            Add("PG-1");
            Add("PG-2");
            Add("PG-3");
            // The filter value is only part of the code: "PG-" matches PG-1 to PG-3.
            var filter = new Dictionary<string, string> { { "orgCode", "PG-" } };
            int total;
            // The page index is zero-based and counts pages of the given size: index 0 with size 2
            // gives the first two rows, and index 1 gives the third. total is all three matches.
            Assert.Equal(new[] { "PG-1", "PG-2" }, Codes(_service.SelectDataWithSearchByPage(filter, "A.orgCode ASC", 0, 2, out total)));
            Assert.Equal(3, total);
            Assert.Equal(new[] { "PG-3" }, Codes(_service.SelectDataWithSearchByPage(filter, "A.orgCode ASC", 1, 2, out total)));
            // Without sort text this overload returns these codes in descending order, PG-3 before
            // PG-2.
            Assert.Equal(new[] { "PG-3", "PG-2" }, Codes(_service.SelectDataWithSearchByPage(filter, 0, 2, out total)));
            // Index 2 starts past the third row and returns nothing, yet total still reports 3.
            Assert.Empty(_service.SelectDataWithSearchByPage(filter, 2, 2, out total));
            Assert.Equal(3, total);
        }

        [Fact]
        public void Search_CombinesFiltersWithAndAndKeepsQuotesInTheValue()
        {
            Add("QT-1", "O'Neil", "X");
            Add("QT-2", "O'Neil", "Y");
            Add("QT-3", "Other", "X");
            // Name and kind must both match, so QT-2 (kind Y) and QT-3 (another name) drop out.
            // The apostrophe is matched as part of the value, and the key "unknown" is ignored
            // rather than raising an error.
            var filter = new Dictionary<string, string> { { "orgName", "O'Neil" }, { "orgKind", "X" }, { "unknown", "Z" } };
            int total;
            Assert.Equal(new[] { "QT-1" }, Codes(_service.SelectDataWithSearchByPage(filter, 0, 10, out total)));
            Assert.Equal(1, total);
        }

        [Fact]
        public void Search_RejectsSortTextThatIsNotColumnNames()
        {
            int total;
            // Sort text with a second statement after a semicolon, or with a function call, is
            // refused with ArgumentException.
            foreach (string order in new[] { "A.orgCode; DELETE FROM codBgtOrigin", "LEN(A.orgCode)" })
            {
                Assert.Throws<ArgumentException>(() => _service.SelectDataWithSearchByPage(null, order, 0, 10, out total));
            }
        }

        [Fact]
        public void SelectAllData_ListsEveryRowInCodeOrder()
        {
            Add("AL-2");
            Add("AL-1");
            string[] codes = Codes(_service.SelectAllData());
            // The codes must already be in ordinal order. Rows from other tests are included, so
            // only the order and the presence of the two new codes are checked.
            Assert.Equal(codes.OrderBy(c => c, StringComparer.Ordinal), codes);
            Assert.Contains("AL-1", codes);
            Assert.Contains("AL-2", codes);
        }

        [Fact]
        public void SelectDataByKeys_MatchesTheExactCode()
        {
            Add("K1");
            Add("K10");
            // Key lookup is exact: "K1" does not bring back K10, and "K" returns nothing, unlike
            // the partial search filter.
            Assert.Equal(new[] { "K1" }, Codes(_service.SelectDataByKeys("K1")));
            Assert.Empty(_service.SelectDataByKeys("K"));
            // An empty key throws ArgumentNullException instead of returning rows.
            Assert.Throws<ArgumentNullException>(() => _service.SelectDataByKeys(""));
        }

        [Fact]
        public void DeleteDataByKeys_RemovesTheRowsOfThatCode()
        {
            Add("D1");
            Add("D2");
            IcodBgtOriginService service = _service;
            // Called through IcodBgtOriginService, it reports one deleted row and leaves D2 in
            // place.
            Assert.Equal(1, service.DeleteDataByKeys("D1"));
            Assert.Empty(_service.SelectDataByKeys("D1"));
            Assert.Single(_service.SelectDataByKeys("D2"));
        }

        [Fact]
        public void Repository_NullCodeDeletesAndUpdatesNoRow()
        {
            Add("R1");
            var repository = new codBgtOriginRepository(_db.ConnectionString, "System.Data.SqlClient");
            // Goes straight to the repository with no orgCode set: the null code matches no row
            // for delete or update, so R1 keeps its name.
            Assert.Equal(0, repository.DeleteData(new codBgtOrigin()));
            Assert.Equal(0, repository.UpdateData(new codBgtOrigin { orgName = "overwritten" }));
            Assert.Equal("name", _service.SelectDataByKeys("R1").Single().orgName);
        }
    }
}
