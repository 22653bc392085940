/*
 * Loads an assembly from a file and creates an instance of every concrete type assignable to T,
 * calling a named init method on each and keeping the instances in PluginList. Errors never escape
 * Load; the last one recorded is written once to the database log.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Alvovio.Diag.Framework
{
    /// <summary>
    /// A class encapsulating a plugin. It takes in a type. Typically, should derive from an inteface
    /// </summary>
    public class Plugin<T>
    {
        public List<T> PluginList { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public Plugin()
        {
            PluginList = new List<T>();
        }

        /// <summary>
        /// Load a specific type, find all the types and store them in the PluginList
        /// </summary>
        /// <param name="file"></param>
        public void Load(string file, string initFunction)
        {
            MethodInfo initMethodInfo = null;
            T plugin = default(T);
            string err = string.Empty;

            try
            {

                // Assembly.LoadFile needs an absolute path.
                Assembly assembly = Assembly.LoadFile(file);

                if (assembly != null)
                {

                    Type[] types = assembly.GetTypes();

                    foreach (Type type in types)
                    {

                        // Interfaces and abstract classes are skipped. A type without a public
                        // parameterless constructor throws below and is left out.
                        if (typeof(T).IsAssignableFrom(type) && !type.IsAbstract)
                        {

                            try
                            {

                                plugin = (T)Activator.CreateInstance(type);


                                if (!string.IsNullOrEmpty(initFunction))
                                {

                                    initMethodInfo = plugin.GetType().GetMethod(initFunction);

                                    if (initMethodInfo != null)
                                    {

                                        // The init method is called with exactly one null
                                        // argument, so it must take one parameter; otherwise
                                        // Invoke throws and the instance is not added.
                                        initMethodInfo.Invoke(plugin, new object[] { null });

                                    }

                                }


                                PluginList.Add(plugin);

                            }
                            catch (Exception ex)
                            {

                                // Only the last error survives: if three types fail, only the
                                // third failure is logged.
                                err = ex.ToString();

                            }

                        }

                    }

                }

            }
            catch (Exception ex)
            {

                err = ex.ToString();

            }


            if (!string.IsNullOrEmpty(err))
            {
                ObjectName source = new ObjectName(this);
                using (Db db = App.Current.Sdb.OpenDb(new ObjectName(this)))
                {
                    DbLog.Entry(db, DbLog.EntryType.Error, source, err.ToString());
                }
            }

        }

    }
}
