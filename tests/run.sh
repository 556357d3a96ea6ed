#!/usr/bin/env bash
# Runs the photo export from a temporary folder against the SQL Server stand-in on a SQLite file.
cd "$(dirname "$0")/.." && dotnet build src >/dev/null || exit 1
root=$PWD dir=$(mktemp -d) passed=0 failed=0
cd "$dir" && head -c 5000 /dev/urandom >e1.png && head -c 300 /dev/urandom >e2.png
sqlite3 photos.db "CREATE TABLE pribeVik_Employee(Company, ServiceCenter, EmployeeNo, EmployeeImage);
INSERT INTO pribeVik_Employee VALUES ('C1','S1','E1',readfile('e1.png')),('C2','S2','E2',readfile('e2.png')),('C1','S1','E3',NULL);"
python3 "$root/stubs/sqlserver.py" photos.db & server=$!
trap 'kill $server 2>/dev/null; rm -rf "$dir"' EXIT
run() { echo | MONO_IOMAP=all mono "$root/src/bin/Debug/net48/norleMex.exe"; }
check() { if eval "$2"; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL: $1"; fi; }
sleep 1
check export '[[ $(run) == *"2 -Employee Images Created Successfully." ]] && cmp e1.png Photos/C1/S1/E1.png &&
  cmp e2.png Photos/C2/S2/E2.png && [ ! -e Photos/C1/S1/E3.png ]'
sqlite3 photos.db "UPDATE pribeVik_Employee SET EmployeeImage = NULL"
check 'no data' '[[ $(run) == *"No data found!" ]]'
kill $server && wait $server
check error '[[ $(run) == *"Error Occured-"* ]]'
echo "$passed passed, $failed failed"
[ $failed = 0 ]
