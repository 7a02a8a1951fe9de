#!/usr/bin/env bash
# Starts the example: the SQL Server stand-in with the CRM schema and example data, the Baikal and company service
# stand-ins on loopback, then the service itself with example/SyncSettings.xml beside it. Ctrl+C stops everything.
# The state of a run is kept in example/run/ (CRM database, Baikal store, company data, service log).
set -euo pipefail
cd "$(dirname "$0")/.."
out=example/run
bin=MobileSyncService/bin/Debug/net48
[ -f "$bin/MobileSyncService.exe" ] || dotnet build MobileSyncService.sln -v q
mkdir -p "$out"
[ -f "$out/belterel.db" ] || fresh=1
[ -f "$out/company-data.json" ] || cp example/company-data.json "$out/company-data.json"
cp example/SyncSettings.xml "$bin/SyncSettings.xml"

pids=()
trap 'kill "${pids[@]}" 2>/dev/null || true' EXIT
if [ -n "${fresh:-}" ]; then
  mono stubs/SqlServer/bin/Debug/net48/SqlServer.exe --port 14333 --db "$out/belterel.db" \
       --sql com.belterel.dal/sql/CrmSchema.sql --sql com.belterel.dal/sql/ExampleData.sql & pids+=($!)
else
  mono stubs/SqlServer/bin/Debug/net48/SqlServer.exe --port 14333 --db "$out/belterel.db" & pids+=($!)
fi
mono stubs/Baikal/bin/Debug/net48/Baikal.exe --port 5232 --store "$out/baikal" --account anna:anna-pass --account ben:ben-pass & pids+=($!)
mono stubs/CompanyService/bin/Debug/net48/CompanyService.exe --port 5000 --data "$out/company-data.json" & pids+=($!)
sleep 2
(cd "$bin" && mono MobileSyncService.exe)
