#!/usr/bin/env bash
# Starts the synchronizer (007) under Mono with its stand-ins: SQL Server (stubs/SqlServer), the web sync service
# (stubs/WebSync), the Windows libraries (stubs/Win32) and the product's connector where the program looks for it.
#   ./start.sh [GT|Nexo] [more launch arguments, e.g. -send, -sendUpgrade, -attach, -delete, -silent]
# Without a display it runs under xvfb-run. The log goes to the console and to LocalAppData.
set -euo pipefail
cd "$(dirname "$0")"
product=${1:-GT}
[ $# -gt 0 ] && shift
export MONO_IOMAP=all
dotnet build Zenrilio.slnx -nologo -v q >/dev/null
bash stubs/SqlServer/start.sh
bash stubs/WebSync/start.sh
app=$PWD/Zenrilio.Sync.App/bin/Debug/net48
args=(-params -raw -product "$product" -datasource 127.0.0.1,14330 -initialcatalog erp
      -databaseuserusername sa -databaseuserpassword sa -integratedsecurity false -podmiotname "Firma demo")
case "$product" in
  GT)
    # The installer stand-in (stubs/Win32 MSI.dll) reports the connector's folder from msi-components.txt.
    gt=$app/GT
    mkdir -p "$gt"
    cp Zenrilio.SyncGT.Connector/bin/Debug/net48/*.dll "$gt/"
    # The program joins folder and file with a backslash, so Mono probes the connector's dependencies one folder up.
    cp -n "$gt/Simple.Data.dll" "$app/"
    echo "{5A15D512-011B-451E-BBC4-0EE4EFE9AF0C} {00000000-0000-0000-0000-00000000A001} $gt/Zenrilio.SyncGT.Connector.dll" > "$app/msi-components.txt"
    # The GT host stand-in (stubs/Sfera) beside the connector, where CreateObject("InsERT.GT") finds it.
    cp stubs/Sfera/bin/Debug/net48/Sfera.dll "$gt/"
    args+=("--subiektuserpassb64=$(printf szef | base64)")
    ;;
  Nexo)
    # The launcher's package tables in the SQL fixture name the deployment; its folder holds the connector stand-in.
    # Its data file (NexoData.json) is copied once and then keeps what the synchronizer records.
    deployments=${ZENRILIO_NEXO_DEPLOYMENTS:-/tmp/zenrilio-nexo}
    mkdir -p "$deployments/Nexo 46.1.0.7042"
    cp stubs/NexoConnector/bin/Debug/net48/*.dll "$deployments/Nexo 46.1.0.7042/"
    cp -n stubs/NexoConnector/bin/Debug/net48/NexoData.json "$deployments/Nexo 46.1.0.7042/"
    # "=" form: a value starting with "/" would be read as a switch.
    args+=(-nexodeploymentsdirectory="$deployments")
    # The boss password is asked for (ConfigurationForm, "szef") unless the saved configuration named by -config holds it.
    config=${XDG_DATA_HOME:-$HOME/.local/share}/ZenleZa/Torrorex/Configs/127.0.0.1,14330_erp.config
    [ -f "$config" ] && args=(-config 127.0.0.1,14330_erp "${args[@]}")
    ;;
  *) echo "usage: $0 [GT|Nexo] [launch arguments]" >&2; exit 2 ;;
esac
run=(mono "$app/Zenrilio.Sync.App.exe" "${args[@]}" "$@")
if [ -n "${DISPLAY:-}" ]; then exec "${run[@]}"; else exec xvfb-run -a "${run[@]}"; fi
