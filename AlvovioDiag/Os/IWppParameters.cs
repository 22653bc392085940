using System;
using System.Collections.Generic;

namespace Alvovio.Diag.Os {
	/// <summary>
	/// Settings one trace session is started with.
	/// </summary>
	public interface IWppParameters {
		string ProductName { get; }
		System.Collections.Generic.ICollection<Guid> ProviderGuids { get; }
		string BaseFilename { get; }
		string OutputDirectory { get; }
		uint MaxFilesizeMB { get; }
		}

	}
