#!/bin/sh
# Builds the native stand-ins for the Windows DLLs that AlvovioDiag.dll calls (see the top of each
# .c file for what it stands in for) into the folder given as $1 (default: bin/ beside this script).
# Needs gcc and, for the ST_7z.dll stand-in, libarchive-dev, for the SmrEngine.dll stand-in, libssl-dev
# (Debian: apt-get install gcc libarchive-dev libssl-dev).
# The project's build runs this on non-Windows systems; AlvovioDiag.dll.config maps the DLL names
# to these libraries.
set -e
here=$(cd "$(dirname "$0")" && pwd)
out=${1:-$here/bin}
mkdir -p "$out"
cc=${CC:-gcc}
cflags="-shared -fPIC -O2 -Wall"

if ! echo '#include <archive.h>' | "$cc" -E -x c - >/dev/null 2>&1; then
	echo "stubs/native/build.sh: error: archive.h not found; install libarchive-dev (apt-get install libarchive-dev)" >&2
	exit 1
fi
if ! echo '#include <openssl/evp.h>' | "$cc" -E -x c - >/dev/null 2>&1; then
	echo "stubs/native/build.sh: error: openssl/evp.h not found; install libssl-dev (apt-get install libssl-dev)" >&2
	exit 1
fi

$cc $cflags -o "$out/libstubkernel32.so" "$here/stubkernel32.c" "$here/kernel32ver.c" "$here/kernel32mem.c" -ldl -lpthread
$cc $cflags -o "$out/libstubversion.so" "$here/stubversion.c"
$cc $cflags -o "$out/libstubsfc.so" "$here/stubsfc.c" -lpthread
$cc $cflags -o "$out/libstubshell32.so" "$here/stubshell32.c"
$cc $cflags -o "$out/libstub7z.so" "$here/stub7z.c" -larchive -lpthread
$cc $cflags -o "$out/libstubole32.so" "$here/ole32.c"
$cc $cflags -o "$out/libstubsmr.so" "$here/stubsmr.c" -lcrypto
$cc $cflags -o "$out/libstubstlibc.so" "$here/stubstlibc.c"
