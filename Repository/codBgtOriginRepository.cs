using Core.Repository;
using codBgtOriginT.Domain;
using codBgtOriginT.Interface.Repository;
using System;
using System.Data.Common;
using MyLibrary;

namespace codBgtOriginT.Repository
{
    public class codBgtOriginRepository : GenericADORepository<codBgtOrigin>, IcodBgtOriginRepository, IDisposable
    {
        public codBgtOriginRepository(string pConnectionString, string pProviderName)
            : base(pConnectionString, pProviderName)
        {
        }


        /// <summary>
        /// Passing a null orgCode matches every row, so the same statement both lists the whole
        /// table and fetches one organisation.
        /// </summary>
        protected override string SelectSQL()
        {
            string lSQL = @"
SELECT TOP 100 PERCENT *
    FROM codBgtOrigin A
    WHERE 1 = 1
    --AND (A.{@Key} = @{@Key} OR {@Key} IS NULL)
	AND (A.orgCode = @orgCode OR @orgCode IS NULL)

    ORDER BY  A.orgCode             --A.{@Key}
";
            return lSQL;
        }

        protected override string SelectAnySQL(string pSELECT, string pWHERE, string pORDER)
        {
            // WHERE 1 = 1 lets extra conditions be appended, each starting with AND, whether or
            // not any others are present.
            string lSQL = @"
SELECT TOP 100 PERCENT *
    FROM codBgtOrigin A
    WHERE 1 = 1
    ORDER BY   A.orgCode       
";
            return lSQL.SelectExtension(pSELECT, pWHERE, pORDER);
        }

        protected override string InsertSQL()
        {
            string lSQL = @"
INSERT INTO codBgtOrigin
    ( codCodeVer,
orgCode,
orgName,
orgAliasNo,
orgAliasName,
orgCreateDate,
orgStopFlag,
orgStopDate,
orgKind
)
VALUES
    (@codCodeVer,
@orgCode,
@orgName,
@orgAliasNo,
@orgAliasName,
@orgCreateDate,
@orgStopFlag,
@orgStopDate,
@orgKind
)
";
            return lSQL;
        }

        protected override string DeleteSQL(string pWHERE)
        {
            // The row is chosen by its orgCode; unlike the list query, a null orgCode matches no row.
            string lSQL = @"
DELETE A
    FROM codBgtOrigin A
    WHERE 1 = 1
	AND A.orgCode = @orgCode

";
            return lSQL.DeleteSqlExtension(pWHERE);
        }

        protected override string UpdateSQL(string pSET, string pWHERE)
        {
            // orgCode is both set and matched from the one @orgCode parameter, so this statement
            // can never change an organisation's code, only the other columns of that row; a null
            // orgCode matches no row.
            string lSQL = @"
UPDATE A
    SET codCodeVer = @codCodeVer,
orgCode = @orgCode,
orgName = @orgName,
orgAliasNo = @orgAliasNo,
orgAliasName = @orgAliasName,
orgCreateDate = @orgCreateDate,
orgStopFlag = @orgStopFlag,
orgStopDate = @orgStopDate,
orgKind = @orgKind

    FROM codBgtOrigin A
    WHERE 1 = 1
	AND A.orgCode = @orgCode

";
            return lSQL.UpdateSqlExtension(pSET, pWHERE);
        }

    } //end class
} //end namespace
