#!/bin/bash
# Builds both programs and runs them from a scratch copy of the output folder.
set -f
cd "$(dirname "$0")/.."
export PATH=$PWD/stubs:$PATH T=$(mktemp -d)
dotnet build WinCmd >$T.log && dotnet build WinCheck >>$T.log || { cat $T.log; echo "0 passed, 1 failed"; exit 1; }
cp -r bin/. $T && cd $T
P=$(uname -n) D=$(date +%Y%m%d) pass=0 fail=0
r() { mono WinCmd.exe "$@" </dev/null >o 2>&1; c=$?; return $c; }

help() { for a in "" "/?" /Help; do r $a; [ $c = 9 ] && grep -q "^Aufruf:" o || return 1; done; }
about() { r /About && grep -q "^Programm: *WinCmd 1.0.0.0" o && grep -q "^Uptime:" o && grep -q "^InfoDir: *$T/Info" o \
    && grep -q "^BackupDef: *$T/Backup.ini" o && grep -q "^BackupDir: *$T/Backup" o; }
unknown() { TERM=xterm script -qec "mono WinCmd.exe /x" /dev/null </dev/null >o; [ $? = 1 ] && grep -q $'\e\[31mException: Unbekannter Aufrufparameter: /x' o; }
plugins() { rm WinCmd.log; r /ListPlugins /Verbose && grep -q "^Verbose: RS.Tools.dll 1.0.0.0" o && grep -q "Programmlauf abgeschlossen" o \
    && r /ListPlugins && ! grep -qE "RS.Tools.dll|Programmlauf" o && [ $(grep -c -- "--- WinCmd 1.0.0.0 ---" WinCmd.log) = 2 ]; }
copy() { echo hi >a.txt; mkdir -p d/s; echo x >d/s/f; r a.txt out/b.txt && r d out/d && r file://$T/a.txt out/u.txt \
    && cmp a.txt out/b.txt && cmp d/s/f out/d/s/f && cmp a.txt out/u.txt && ! r no.txt out/n.txt && [ $c = 1 ] && grep -q "Quelle nicht gefunden: no.txt" o; }
backup() { r /Backup d bk && cmp d/s/f bk/d_$D/s/f && r /Backup a.txt && cmp a.txt Backup/a.txt_$D/a.txt && r /Backup a.txt /DIR=bd && cmp a.txt bd/a.txt_$D/a.txt; }
defini() { printf '[Global]\nDays=1\n[A]\nSrc=no\n[B]\nSrc=a.txt\nDest=j\n' >def.ini; r /Backup def.ini && grep -q "Quelle nicht gefunden: $T/no" o && cmp a.txt j; }
cleanup() { mkdir -p tmp/s; touch -d '-40 hours' tmp/s/old; touch -d '-32 hours' tmp/new; TMPDIR=tmp r /Cleanup def.ini && [ ! -e tmp/s/old ] && [ -e tmp/new ] && TMPDIR=tmp r /Cleanup /Days=0 && [ ! -e tmp/new ]; }
info() { rm -r Backup; mkdir tools; cp WinCmd.exe tools; touch -d '-1 day' tools/WinCmd.exe; echo x >tools/Neu.exe; sed -i 's/^ToolsDir=/&tools/' Backup.ini
    r /Info /Show && [ $(grep -c "^- Neu.exe" o) = 2 ] && grep -q "^Rechner: *$P" o && ! grep -q "^- WinCmd" o && grep -qx Neu.exe Info/$P.upd && grep -qx -- "- Neu.exe" Info/$P.txt \
    && mkdir Backup && r /Info /NoLoad && grep -q "Alle Programme aktuell!" Backup/$P.txt; }
wincheck() { timeout 60 xvfb-run -a sh -c 'mono WinCheck.exe 2>/dev/null & r=1; for i in $(seq 30); do xwininfo -root -tree | grep -q "^- Neu.exe" && r=0 && break; sleep 1; done; kill $!; exit $r' </dev/null; }
update() { r /Info /Update && cmp tools/Neu.exe Neu.exe && r /Info /Show && grep -q -- "--> Alle Programme aktuell!" o; }

for t in help about unknown plugins copy backup defini cleanup info wincheck update; do
    if $t; then pass=$((pass + 1)); else fail=$((fail + 1)); echo "FAIL: $t"; cat o; fi
done
echo "$pass passed, $fail failed"
[ $fail = 0 ]
