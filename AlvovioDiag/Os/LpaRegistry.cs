/*
 * Gathers the registry values that load point analysis needs and records them in the database.
 * Collect opens a database, starts a transaction and runs its steps in a fixed order. ParseList
 * adds registry paths found in SMR messages to the two path lists. The two collect steps then read
 * those paths through a RegistryCollector, in the host view and also in the X86_64 view on 64-bit
 * systems. The resulting value IDs are written as SmrLpRegValue rows, and a sorted grid view of
 * registry values is saved. The path lists and the ID set are instance state, so a second Collect
 * on the same object starts with the paths appended by the first.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework.Win.SMR;

namespace Alvovio.Diag.Os
    {
    public class LpaRegistry
        {
        // A list of registry values we know we will need for load point analysis
        Dictionary< Int64, Int64 >  _LpRegValues       = new Dictionary< Int64, long >();

        /// <summary>
        /// Full paths of single values: the segment after the last backslash is the value name and
        /// the rest is the key.
        /// </summary>
        List< string >              _CollectValues     = new List< string >
                                                           {
                                                           @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\Winlogon\Shell",
                                                           @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\Winlogon\userinit"
                                                           };

        /// <summary>
        /// Keys whose values are all collected; ParseList appends more keys to this list.
        /// </summary>
        List< string >              _CollectKeyValues     = new List< string >
                                                            {
                                                            @"HKEY_CLASSES_ROOT\.exe",
                                                            @"HKEY_LOCAL_MACHINE\SOFTWARE\CLASSES\batfile\shell\open\command",
                                                            @"HKEY_LOCAL_MACHINE\SOFTWARE\CLASSES\comfile\shell\open\command",
                                                            @"HKEY_LOCAL_MACHINE\SOFTWARE\CLASSES\exefile\shell\open\command",
                                                            @"HKEY_LOCAL_MACHINE\SOFTWARE\CLASSES\regfile\shell\open\command",
                                                            @"HKEY_LOCAL_MACHINE\SOFTWARE\CLASSES\scrfile\shell\open\command"
                                                            };

        public LpaRegistry Collect( List< SmrMessage > list )
            {
            App.Current.ProgressSubItem.Reset( Progress.ModeType.Discrete, @"Collecting registry values", 100 );
            using( Db db   = App.Current.Sdb.OpenDb( new ObjectName() ) )
                {
                RegistryCollector reg   = new RegistryCollector( db );
                reg.DisplayProgress     = true;

                // Every write made by the steps below happens between TransactionBegin and
                // TransactionEnd on this one database.
                Sql.TransactionBegin( db );

                // ParseList must run first because it extends the lists that the two collect steps
                // walk.
                ParseList( list );
                CollectValues( reg );
                CollectKeys( reg );
                SaveLpRegValues( db );
                SaveView( db );

                Sql.TransactionEnd( db );
                }

            return this;
            }

        /// <summary>
        /// The SMR messages are mostly file names; however there are some regstry key names to collect as well.
        /// </summary>
        /// <param name="list"></param>
        private void ParseList(List<SmrMessage> list)
            {
            // fileName is passed out to BisectAtLast, which fills it with the text after the
            // last backslash.
            string    fullPath, fileName = null;

            // Only MISSING_HASH messages are looked at, and a Param counts as registry only when
            // it starts with HKEY and has no '*' wildcard.
            foreach( SmrMessage message in list )
                {
                switch( (SmrStatusCode) message.SmrStatusCode )
                    {
                    case SmrStatusCode.MISSING_HASH :
                        if( !string.IsNullOrEmpty( message.Param )
                            &&   message.Param.StartsWith( @"HKEY" ) && !message.Param.Contains( @"*" ) )
                            {
                            // A double quote marks the last segment as a value name, so the quotes
                            // are stripped from that segment and the path is queued as a value; a
                            // Param with no quote is queued as a key.
                            if( message.Param.Contains( @"""" ) )
                                {
                                fullPath  = SdString.BisectAtLast( message.Param, '\\', out fileName );
                                fileName  = fileName.Replace( @"""", "" );
                                // This appears to end in a value instead of a directory.
                                _CollectValues.Add( fullPath + @"\" + fileName );
                                }
                            else
                                {
                                _CollectKeyValues.Add( message.Param );
                                }
                            }
                        break;
                    }
                }
            }

        private void CollectValues( RegistryCollector reg )
            {
            // The host view is always read, and the X86_64 view is read as well on 64-bit systems,
            // so each path can yield two IDs.
            CollectValues( reg, SystemView.Host );

            if( App.Current.Architecture == SdOs.OsArchitecture.Sixty_Four )
                {
                CollectValues( reg, SystemView.X86_64 );
                }
            }

        private void CollectValues( RegistryCollector reg, SystemView view )
            {
            long    uid;
            string  path, name = null;
            foreach( string s in _CollectValues )
                {
                // Any exception other than ArgumentException, and any failure in the fallback,
                // skips this path silently.
                try
                    {
                    // On success the returned ID is added directly; AddToRegValueList discards a
                    // zero ID.
                    AddToRegValueList( reg.CollectValue( Path.GetDirectoryName( s ), Path.GetFileName( s ), view ) );
                    }
                catch( ArgumentException )
                    {
                    // When an ArgumentException comes from the path split or the collection, the
                    // path is split at its last backslash instead, and the value is kept only if
                    // its StRegValue row is present and marked as existing.
                    path     = SdString.BisectAtLast( s, '\\', out name );
                    try
                        {
                        uid  = reg.CollectValue( path, name, view );
                        StRegValue  regValue = StRegValue.Lookup( reg.Db, uid );
                        if( StRegValue.IsPresent( regValue ) && regValue.Exists )
                            {
                            AddToRegValueList( uid );
                            }
                        }
                    catch( Exception )
                        {
                        }
                    }
                catch( Exception )
                    {
                    }
                }
            }

        private void CollectKeys( RegistryCollector reg )
            {
            CollectKeyValues( reg, SystemView.Host );

            if( App.Current.Architecture == SdOs.OsArchitecture.Sixty_Four )
                {
                CollectKeyValues( reg, SystemView.X86_64 );
                }
            }

        private void CollectKeyValues( RegistryCollector reg, SystemView view )
            {
            long  uid;
            foreach( string s in _CollectKeyValues )
                {
                try
                    {
                    // Collects every value under the key and returns the key's ID, which
                    // LookupAllByKey uses to list them; only values that are present and marked as
                    // existing are kept, and a failure skips the key.
                    uid         = reg.CollectKeyValues( s, view );

                    foreach( StRegValue regValue in StRegValue.LookupAllByKey( reg.Db, uid ) )
                        {
                        if( StRegValue.IsPresent( regValue ) && regValue.Exists )
                            {
                            AddToRegValueList( regValue.UID );
                            }
                        }
                    }
                catch( Exception )
                    {
                    }
                }
            }

        private void AddToRegValueList( long id )
            {
            // Zero is treated as no value, and a repeated ID, such as the same value returned by
            // both views, is added once.
            if( id != 0 && !_LpRegValues.ContainsKey( id ) )
                {
                _LpRegValues.Add( id, id );
                }
            }

        private void SaveLpRegValues( Db db )
            {
            // Writes one SmrLpRegValue row per collected ID, in whatever order the dictionary
            // enumerates.
            foreach( KeyValuePair< Int64, Int64 > kvp in _LpRegValues )
                {
                SmrLpRegValue  lpr = new SmrLpRegValue( kvp.Key );
                lpr.Write( db );
                }
            }

        private void SaveView( Db db )
            {
            // The query over RegistryValueTbl has no filter, so the view lists every collected
            // value and not only the load point IDs.
            Sql    sql    = new Sql( db, RegistryValueTbl.ToString() );
            // The File column joins hive, path and value name with backslashes through SQL
            // concatenation, so HKEY_LOCAL_MACHINE, SOFTWARE\X and Shell give
            // HKEY_LOCAL_MACHINE\SOFTWARE\X\Shell.
            sql.AddField( @"RegistryKeyTbl.HiveName_LTH || '\' || RegistryKeyTbl.Path_LTH || '\' || RegistryValueTbl.Name_LTH AS File" );
            sql.AddFields( RegistryValueTbl.TypeName_LTH, RegistryValueTbl.Value_LTH );

            sql.Join( Sql.JoinType.LeftOuterJoin, RegistryKeyTbl.UID_LTH, RegistryValueTbl.ParentKey_LTH );

            sql.AddOrderBy( RegistryKeyTbl.HiveName_LTH, Sql.OrderBy.Ascending );
            sql.AddOrderBy( RegistryKeyTbl.Path_LTH,     Sql.OrderBy.Ascending );
            sql.AddOrderBy( RegistryValueTbl.Name_LTH,   Sql.OrderBy.Ascending );

            // The view is stored under LoadPoint_LT\AllRegistry_LT, sorted by hive, then path,
            // then value name.
            new ScGridView( sql, new ObjectName(), @"LoadPoint_LT\AllRegistry_LT" ).Write( db );
            }
        }
    }
