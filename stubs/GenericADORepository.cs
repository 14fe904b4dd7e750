// Stand-in for the maker's Core.Repository.GenericADORepository<T>, which can't be had here:
// only the members that codBgtOriginRepository and codBgtOriginService use, over ADO.NET.
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace Core.Repository
{
    public abstract class GenericADORepository<T> : IDisposable where T : new()
    {
        private readonly string _connectionString;
        private readonly DbProviderFactory _factory;

        protected GenericADORepository(string pConnectionString, string pProviderName)
        {
            _connectionString = pConnectionString;
            _factory = DbProviderFactories.GetFactory(pProviderName);
        }

        protected abstract string SelectSQL();
        protected abstract string SelectAnySQL(string pSELECT, string pWHERE, string pORDER);
        protected abstract string InsertSQL();
        protected abstract string DeleteSQL(string pWHERE);
        protected abstract string UpdateSQL(string pSET, string pWHERE);

        public IEnumerable<T> SelectData(T pEntity)
        {
            return Run(SelectSQL(), pEntity, cmd => Read(cmd));
        }

        public IEnumerable<T> SelectAnyData(string pSELECT, string pWHERE, string pORDER)
        {
            return Run(SelectAnySQL(pSELECT, pWHERE, pORDER), default(T), cmd => Read(cmd));
        }

        public int InsertData(T pEntity)
        {
            return Run(InsertSQL(), pEntity, cmd => cmd.ExecuteNonQuery());
        }

        public int UpdateData(T pEntity)
        {
            return Run(UpdateSQL("", ""), pEntity, cmd => cmd.ExecuteNonQuery());
        }

        public int DeleteData(T pEntity)
        {
            return Run(DeleteSQL(""), pEntity, cmd => cmd.ExecuteNonQuery());
        }

        public void Dispose()
        {
        }

        // 每個公開屬性綁成 @屬性名稱，null 綁成 DBNull
        private TResult Run<TResult>(string pSQL, T pEntity, Func<DbCommand, TResult> pAction)
        {
            using (DbConnection conn = _factory.CreateConnection())
            using (DbCommand cmd = conn.CreateCommand())
            {
                conn.ConnectionString = _connectionString;
                cmd.CommandText = pSQL;
                if (pEntity != null)
                {
                    foreach (var prop in typeof(T).GetProperties())
                    {
                        DbParameter param = cmd.CreateParameter();
                        param.ParameterName = "@" + prop.Name;
                        param.Value = prop.GetValue(pEntity) ?? DBNull.Value;
                        cmd.Parameters.Add(param);
                    }
                }
                conn.Open();
                return pAction(cmd);
            }
        }

        // 依欄位名稱對應回 T 的屬性
        private static List<T> Read(DbCommand pCommand)
        {
            var list = new List<T>();
            using (DbDataReader reader = pCommand.ExecuteReader())
            {
                while (reader.Read())
                {
                    T item = new T();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        var prop = typeof(T).GetProperty(reader.GetName(i));
                        if (prop != null && !reader.IsDBNull(i))
                        {
                            Type type = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
                            prop.SetValue(item, Convert.ChangeType(reader.GetValue(i), type));
                        }
                    }
                    list.Add(item);
                }
            }
            return list;
        }
    }
}
