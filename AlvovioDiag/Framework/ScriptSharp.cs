/*
 * Compiles the C# source in Code into an in-memory assembly on the first Run, referencing the
 * built-in lists plus DllsNet and DllsSymHelp. It then creates the first exported type that
 * implements IScriptSharp through its public parameterless constructor and passes the arguments to
 * its Run. Later calls reuse the compiled assembly. Any compiler error or warning stops the run
 * with an InvalidOperationException that holds all the messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.CodeDom.Compiler;

namespace Alvovio.Diag.Framework
{
	// Backup is ScriptSharpEx()
	[Obsolete("use ScriptSharpEx()")]
	public class ScriptSharp
	{
		/// <summary>
		/// Set by Compile and read by Run for the compiled assembly.
		/// </summary>
		CompilerResults _CompilerResults;
		bool _IsCompiled;

		public string Code { get; set; }

		public List<string> DllsNet { get; set; }

		public List<string> DllsSymHelp { get; set; }

		// Hate to add these two but, var so I can see the list or modify
		List<string> _WpfDlls = new List<string>() {			
			@"WPF\PresentationCore.dll",
			@"WPF\PresentationFramework.dll",
			@"System.dll",
			@"System.Data.dll",
			@"System.XML.dll",
			@"WPF\WindowsBase.dll",
            "System.Windows.Forms.dll"
		};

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

		public ScriptSharp()
		{
			DllsNet = new List<string>();
			DllsSymHelp = new List<string>();
		}

		public object Run(params object[] list)
		{
			// Compile returns true or throws, so after a failed compile the flag stays false and
			// the next Run compiles again.
			if (!_IsCompiled) {
				_IsCompiled = Compile();
			}
			return RunScript(_CompilerResults.CompiledAssembly, list);
		}

		// Customer can Run() multiple time.  Compile() when first called
		private bool Compile()
		{
			Microsoft.CSharp.CSharpCodeProvider provider = new Microsoft.CSharp.CSharpCodeProvider();
			System.CodeDom.Compiler.CompilerParameters options = new System.CodeDom.Compiler.CompilerParameters();

			options.GenerateExecutable = false;
			options.GenerateInMemory = true;
			// The folder of the executing assembly becomes a search path, so bare file names in
			// the reference lists can be found there.
			options.CompilerOptions = string.Format(@" /lib:""{0}""", Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location));

			// Add reference Assemblies to Options... 
			AddDlls(options, _WpfDlls);
			AddDlls(options, DllsNet);
			AddDlls(options, _SymHelpDlls);
			AddDlls(options, DllsSymHelp);

			_CompilerResults = provider.CompileAssemblyFromSource(options, Code);
			// Warnings count as failure as well as errors, so source must compile cleanly.
			if (_CompilerResults.Errors.HasErrors || _CompilerResults.Errors.HasWarnings) {
				StringBuilder sb = new StringBuilder();
				foreach (CompilerError error in _CompilerResults.Errors) {
					sb.AppendLine(error.ToString());
				}
				throw new InvalidOperationException(sb.ToString());
			}

			return true;
		}

		// Handle dllList == null OR no item
		private void AddDlls(System.CodeDom.Compiler.CompilerParameters options, List<string> dllList)
		{
			// A null or empty list adds nothing.
			if (dllList != null && dllList.Count > 0) {
				options.ReferencedAssemblies.AddRange(dllList.ToArray());
			}
		}

		// No longer used
		private void AddSdDlls(System.CodeDom.Compiler.CompilerParameters options, List<string> dllList)
		{
			if (dllList != null) {
				string scriptSharpHome = System.Reflection.Assembly.GetExecutingAssembly().Location;
				foreach (string dll in dllList) {
					options.ReferencedAssemblies.Add(Path.Combine(scriptSharpHome, dll));
				}
			}
		}

		private object RunScript(System.Reflection.Assembly script, params object[] list)
		{
			// Walk exported types to find the run extension
			foreach (Type type1 in script.GetExportedTypes()) {
				Type[] types = type1.GetInterfaces();
				foreach (Type type2 in type1.GetInterfaces()) {
					// Only an exact interface match counts, and the first such exported type is
					// used.
					if (type2 == typeof(IScriptSharp)) {
						// Found class that implements IScriptSharp
						System.Reflection.ConstructorInfo ctor = type1.GetConstructor(Type.EmptyTypes);
						// A matching type without a public parameterless constructor throws at
						// once, without checking further types.
						if (ctor != null && ctor.IsPublic) {
							IScriptSharp scriptSharp = ctor.Invoke(null) as IScriptSharp;
							if (scriptSharp != null) {
								return scriptSharp.Run(list);
							} else {
								throw new InvalidOperationException();
							}
						} else {
							throw new InvalidOperationException();
						}
					}
				}
			}
			// No exported type implements IScriptSharp, so Run returns null.
			return null;
		}
	}
}
