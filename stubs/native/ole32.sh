#!/bin/sh
# Builds the stand-ins the Windows Forms front end needs at start into the folder given as $1
# (default: bin/ beside this script): ole32.dll (ole32.c) and the version calls of kernel32.dll
# (kernel32ver.c). Needs gcc. AlvovioDiag.dll.config maps the DLL and function names to them.
set -e
here=$(cd "$(dirname "$0")" && pwd)
out=${1:-$here/bin}
mkdir -p "$out"
${CC:-gcc} -shared -fPIC -O2 -Wall -o "$out/libstubole32.so" "$here/ole32.c"
${CC:-gcc} -shared -fPIC -O2 -Wall -o "$out/libstubkernel32ver.so" "$here/kernel32ver.c"
