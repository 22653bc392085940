using System.Diagnostics.CodeAnalysis;

using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Win32 {
	}
