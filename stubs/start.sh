#!/usr/bin/env bash
# Starts the program with its stand-ins: builds it and the native srclient and wininet stand-ins,
# seeds the registry as Windows 11, starts the web stand-in as http_proxy, and runs the program
# under Mono. Arguments are handed to the program.
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
run=$root/stubs/run
mkdir -p "$run"
dotnet build "$root/src/DoNotSpy11.csproj" -nologo -v q -o "$run/bin"
gcc -shared -fPIC -o "$run/bin/libsrclient.so" "$root/stubs/srclient.c"
gcc -shared -fPIC -o "$run/bin/libwininet.so" "$root/stubs/wininet.c"
export MONO_REGISTRY_PATH=${MONO_REGISTRY_PATH:-$run/registry}
export SRCLIENT_JOURNAL=${SRCLIENT_JOURNAL:-$run/restore-journal.txt}
bash "$root/stubs/seed-registry.sh"
port=${WEBSTUB_PORT:-8642}
python3 "$root/stubs/webstub.py" "$port" "${WEBSTUB_FOLDER:-$root/stubs/web}" >> "$run/web.log" 2>&1 &
trap 'kill $!' EXIT
sleep 1
http_proxy=http://127.0.0.1:$port MONO_IOMAP=all mono "$run/bin/DoNotSpy11.exe" "$@"
