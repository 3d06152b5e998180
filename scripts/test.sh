#!/usr/bin/env bash
# Reloads the database fresh, starts the site, runs the tests, stops the site; exits with the tests' status.
root=$(cd "$(dirname "$0")/.." && pwd)
bash "$root/scripts/stop.sh"
rm -rf "$root/.data/mysql"
bash "$root/scripts/start.sh" || { bash "$root/scripts/stop.sh"; exit 1; }
dotnet test "$root/tests/IXRANOR.Tests/IXRANOR.Tests.csproj" -nologo
status=$?
bash "$root/scripts/stop.sh"
exit $status
