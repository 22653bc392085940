/*
 * Stands in for ole32.dll: CoInitializeSecurity, the one use in
 * AlvovioDiag/Framework/Win/SdCom.cs (SdCom.InitializeSecurity), which the Windows Forms
 * front end (Program.Main) calls first thing, before any COM call.
 * Mono maps [DllImport("ole32.dll")] here through AlvovioDiag.dll.config.
 *
 * Build:  gcc -shared -fPIC -O2 -Wall -o bin/libstubole32.so ole32.c
 *         (or run build.sh in this folder)
 *
 * How it works over Linux: CoInitializeSecurity sets, once per process, the security that COM
 * uses for the process's calls. There is no COM under Mono on Linux (creating a COM object from a
 * CLSID aborts Mono), so the security has nothing to apply to: the stand-in keeps what Windows
 * tells its caller. The first call succeeds (S_OK); any later call answers RPC_E_TOO_LATE, as on
 * Windows once the security is set, which SdCom.InitializeSecurity takes as "left as it is".
 * The arguments (security descriptor, authentication services, levels, capabilities) are taken
 * and not used.
 */
#include <stdint.h>
#include <stdatomic.h>

#define S_OK            ((int32_t)0)
#define RPC_E_TOO_LATE  ((int32_t)0x80010119)

static atomic_int security_set;

int32_t CoInitializeSecurity(void *pSecDesc, int32_t cAuthSvc, void *asAuthSvc, void *pReserved1,
                             int32_t dwAuthnLevel, int32_t dwImpLevel, void *pAuthList,
                             int32_t dwCapabilities, void *pReserved3)
{
	(void)pSecDesc;
	(void)cAuthSvc;
	(void)asAuthSvc;
	(void)pReserved1;
	(void)dwAuthnLevel;
	(void)dwImpLevel;
	(void)pAuthList;
	(void)dwCapabilities;
	(void)pReserved3;
	if (atomic_exchange(&security_set, 1))
		return RPC_E_TOO_LATE;
	return S_OK;
}
