/*
 * Resolves, for one product name and one definition type, the directory records that two
 * definition tables point to. SetDirs queries the usage table and then the registration table for
 * a directory foreign key, and turns each key into a DirectoryInfo through Lookup. Product must be
 * set before SetDirs is called, because both queries filter on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
    class DefDirStatus
    {
      
    }

    public class DefProduct
    {
        /// <summary>
        /// Both directory properties are filled only by SetDirs, and each keeps its last value if a
        /// later lookup for it exits early.
        /// </summary>
        internal Alvovio.Diag.Os.DirectoryInfo UsageDefDir { get; set; }
        internal Alvovio.Diag.Os.DirectoryInfo RegDefDir { get; set; }
        public string Product { get; set; }
        

        /// <summary>
        /// The usage lookup runs first, so a DbException there propagates and the registration
        /// lookup never runs.
        /// </summary>
        internal void SetDirs(Db db, SyvenorDefTbl.Type defType)
        {
            SetUsageDir(db, defType);
            SetRegDir(db, defType);
        }

        private void SetUsageDir(Db db, SyvenorDefTbl.Type defType)
        {
            long uid = 0;
            Sql<SyvenorDefUsageTbl> usageSql = new Sql<SyvenorDefUsageTbl>(db);
            usageSql.AddField(SyvenorDefUsageTbl.DirUidFK);
            usageSql.Where.And(SyvenorDefUsageTbl.DefTypeIFK, SqlWhere.Operator.Equal, (int)defType);
            // Product is matched with Like, so it acts as a pattern rather than an exact name.
            usageSql.Where.And(SyvenorDefUsageTbl.Product_LTH, SqlWhere.Operator.Like, Product);
      
            try
            {
                uid = usageSql.ExecuteScalar<long>();
            }
            catch (DbException e)
            {
                throw e;
            }

            UsageDefDir = Alvovio.Diag.Os.DirectoryInfo.Lookup(db, uid);
        }

        private void SetRegDir(Db db, SyvenorDefTbl.Type defType)
        {
            long uid = 0;
            Sql<SyvenorDefRegTbl> regSql = new Sql<SyvenorDefRegTbl>(db);
            regSql.AddField(SyvenorDefRegTbl.DirUidFK);
            regSql.Where.And(SyvenorDefRegTbl.DefTypeIFK, SqlWhere.Operator.Equal, (int)defType);
            regSql.Where.And(SyvenorDefRegTbl.Product_LTH, SqlWhere.Operator.Like, Product);
        
            
            try
            {
                uid = regSql.ExecuteScalar<long>();
            }
            catch (NullReferenceException)
            {
                // A NullReferenceException from the query returns early and keeps any earlier
                // RegDefDir; SetUsageDir has no such catch, so the same exception escapes from
                // there.
                return;
            }
            catch (DbException e)
            {
                throw e;
            }
          
            RegDefDir = Alvovio.Diag.Os.DirectoryInfo.Lookup(db, uid);
        }

        internal List<DefProduct> DupInUsage(Db db)
        {
            List<DefProduct> DupProdList = new List<DefProduct>();
            return DupProdList;
        }

        private bool IsDupsInUsage(Db db)
        {
            Sql<SyvenorDefUsageTbl> usageSql = new Sql<SyvenorDefUsageTbl>(db);
            usageSql.AddField(SyvenorDefUsageTbl.DirUidFK);
            usageSql.Where.And(SyvenorDefUsageTbl.Product_LTH, SqlWhere.Operator.Like, Product);
            return true;
        }
    }
}
