/*
 * Abstract base that compiles the C# source in Code once into an in-memory assembly and finds its
 * entry point. Compile builds the compiler options, throws with every message if there is any
 * error or warning, and then calls GetScriptEntry. GetScriptEntry creates the first exported type
 * that implements IScriptSharpRun and has a public parameterless constructor, keeps the instance
 * in IScriptSharpRun, and caches its Run method. Derived classes call Compile to get that method
 * and then use it on the stored instance. Later calls reuse the assembly, instance and method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.CodeDom.Compiler;
using System.Reflection;

namespace Alvovio.Diag.Framework
{
    public abstract class ScriptSharpEx
    {
        // Used for compiling 
        CompilerResults _CompilerResults;

        // So we do not search for methodInfo every time
        MethodInfo _MethodInfoRun;

        /// <summary>
        /// Set only after a compile without errors or warnings, so a failed compile is retried on
        /// the next call.
        /// </summary>
        bool _IsCompiled;

        // If not null, after Compile()
        protected IScriptSharpRun IScriptSharpRun { get; private set; }

        /// <summary>
        /// Read only by the first successful Compile; later changes have no effect.
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Read when Compile builds its options, so references added after the first successful
        /// compile are ignored.
        /// </summary>
        public List<string> DllsNet { get; set; }

        public List<string> DllsSymHelp { get; set; }

        // Hate to add these two but, var so I can see the list or modify
        List<string> _WpfDlls = new List<string>() {
            @"PresentationCore.dll",
			@"PresentationFramework.dll",
			@"System.dll",
			@"System.Data.dll",
			@"System.XML.dll",
			@"WindowsBase.dll",
            "System.Windows.Forms.dll"
		};

        /// <summary>
        /// Bare names, found through the /lib folders set in CreateCompilerParameters.
        /// </summary>
        List<string> _SymHelpDlls = new List<string>() {
            @"App.dll",
			@"Db.dll",
			@"FileSystem.dll",
			@"FlowDoc3.dll",
			@"LibShared.dll",
			@"LibWin.dll",
			@"Os.dll",
			@"Permissions.dll",
			@"Registry.dll",
			@"SecurityMgmt.dll",
			@"SharedUi.dll",
			@"SharedUi3.dll",
			@"Smr.dll",
			@"Syvenor.dll",
			@"SymDiagTables.dll"
		};

        public ScriptSharpEx()
        {
            DllsNet = new List<string>();
            DllsSymHelp = new List<string>();
        }

        /// <summary>
        /// After the first success the compile step is skipped and only the cached entry is
        /// returned.
        /// </summary>
        protected MethodInfo Compile()
        {
            if (!_IsCompiled)
            {
                Microsoft.CSharp.CSharpCodeProvider provider = new Microsoft.CSharp.CSharpCodeProvider();
                _CompilerResults = provider.CompileAssemblyFromSource(CreateCompilerParameters(), Code);

                // Warnings fail the compile just as errors do.
                if (_CompilerResults.Errors.HasErrors || _CompilerResults.Errors.HasWarnings)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (CompilerError error in _CompilerResults.Errors)
                    {
                        sb.AppendLine(error.ToString());
                    }
                    throw new InvalidOperationException(sb.ToString());
                }
                _IsCompiled = true;
            }

            // Runs on every call but returns the cached method once an instance exists.
            return GetScriptEntry();
        }

        private System.CodeDom.Compiler.CompilerParameters CreateCompilerParameters()
        {
            System.CodeDom.Compiler.CompilerParameters options = new System.CodeDom.Compiler.CompilerParameters();

            options.GenerateExecutable = false;
            options.GenerateInMemory = true;
            // Three search folders in order: the 3.0 and 3.5 reference assembly folders under
            // Program Files, then the folder of the executing assembly.
            options.CompilerOptions = string.Format(@"/lib:""{0}""", Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles), @"Reference Assemblies\Microsoft\Framework\v3.0")) +
                                      string.Format(@" /lib:""{0}""", Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles), @"Reference Assemblies\Microsoft\Framework\v3.5")) +
                                      string.Format(@" /lib:""{0}""", Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location));

            // Add reference Assemblies to Options... 
            AddDlls(options, _WpfDlls);
            AddDlls(options, DllsNet);
            AddDlls(options, _SymHelpDlls);
            AddDlls(options, DllsSymHelp);

            return options;
        }

        // Handle dllList == null OR no item
        private void AddDlls(System.CodeDom.Compiler.CompilerParameters options, List<string> dllList)
        {
            if (dllList != null && dllList.Count > 0)
            {
                options.ReferencedAssemblies.AddRange(dllList.ToArray());
            }
        }

        private MethodInfo GetScriptEntry()
        {
            // An instance exists only after a successful search, so its stored Run method is
            // reused.
            if (IScriptSharpRun != null)
            {
                return _MethodInfoRun;
            }

            // Walk exported types to find the run extension
            foreach (Type type1 in _CompilerResults.CompiledAssembly.GetExportedTypes())
            {
                foreach (Type type2 in type1.GetInterfaces())
                {
                    // Found class that implements IScriptSharp
                    if (type2 == typeof(IScriptSharpRun))
                    {
                        // A type without a public parameterless constructor is skipped and the
                        // search goes on with the next type.
                        ConstructorInfo ctor = type1.GetConstructor(Type.EmptyTypes);
                        if (ctor != null && ctor.IsPublic)
                        {
                            IScriptSharpRun = ctor.Invoke(null) as IScriptSharpRun;
                            if (IScriptSharpRun != null)
                            {
                                // Looked up by name on the concrete type; if it has more than one
                                // public Run overload, GetMethod throws AmbiguousMatchException.
                                _MethodInfoRun = IScriptSharpRun.GetType().GetMethod("Run");
                                return _MethodInfoRun;
                            }
                            else
                            {
                                throw new InvalidOperationException();
                            }
                        }
                    }
                }
            }

            // Reached when no exported type implements IScriptSharpRun and has a public
            // parameterless constructor.
            throw new InvalidOperationException();
        }
    }
}
