namespace Alvovio.Diag.Os {
	}
