#!/bin/bash
# Starts the WebSync stand-in (stand-in for the shop's sync service, see Program.cs) in the background: builds it
# when needed, waits until it listens, and makes Mono trust its self-signed certificate (cert-sync --user).
# Settings: appsettings.json here, or environment variables such as WebSync__Port=44381, WebSync__DataDir=/some/dir.
set -e
cd "$(dirname "$0")"
mkdir -p run
PORT=${WebSync__Port:-$(sed -n 's/.*"Port": *\([0-9]*\).*/\1/p' appsettings.json)}
if [ -f run/websync.pid ] && kill -0 "$(cat run/websync.pid)" 2>/dev/null; then
  echo "WebSync stand-in already running (pid $(cat run/websync.pid), https://127.0.0.1:$PORT/)"; exit 0
fi
if [ ! -f bin/out/WebSync.dll ] || [ -n "$(find Program.cs WebSync.csproj appsettings.json -newer bin/out/WebSync.dll)" ]; then
  dotnet build -c Release -o bin/out -v q -nologo WebSync.csproj > run/build.log 2>&1 || { cat run/build.log; exit 1; }
fi
nohup dotnet bin/out/WebSync.dll < /dev/null > run/websync.log 2>&1 &
echo $! > run/websync.pid
for i in $(seq 1 120); do
  if (exec 3<>/dev/tcp/127.0.0.1/$PORT) 2>/dev/null; then
    # A certificate made by an earlier run (another checkout) has the same subject and would shadow this one in
    # Mono's stores: drop those first.
    grep -l "WebSync stand-in" "$HOME"/.config/.mono/certs/Trust/* "$HOME"/.config/.mono/new-certs/Trust/* 2>/dev/null | xargs -r rm -f
    cert-sync --user run/cert.pem > run/cert-sync.log 2>&1 || { cat run/cert-sync.log; exit 1; }
    echo "WebSync stand-in listening on https://127.0.0.1:$PORT/ (pid $(cat run/websync.pid))"; exit 0
  fi
  kill -0 "$(cat run/websync.pid)" 2>/dev/null || break
  sleep 0.5
done
cat run/websync.log; echo "WebSync stand-in did not start"; exit 1
