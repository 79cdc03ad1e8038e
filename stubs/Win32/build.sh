#!/usr/bin/env bash
# Builds the native Windows stand-ins into the folder given (the program's folder).
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
out=${1:?usage: build.sh OUTPUT_FOLDER}
mkdir -p "$out"
# Named as the DllImport attributes spell them (Linux file names are case-sensitive).
for lib in user32:user32 msi:MSI shell32:shell32; do
  gcc -shared -fPIC -O2 -o "$out/${lib#*:}.dll" "$here/${lib%%:*}.c"
done
