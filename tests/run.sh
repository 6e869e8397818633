#!/usr/bin/env bash
# Builds PurgeRows, runs the exe under mono on workbooks written here, and checks the files it leaves.
cd "$(dirname "$0")/.." || exit 1
dotnet build -nologo -v q || exit 1
exe=$PWD/bin/Debug/net48/PurgeRows.exe
tmp=$(mktemp -d)
trap 'rm -rf "$tmp"' EXIT
pass=0 fail=0
check() { if eval "$2"; then pass=$((pass + 1)); else fail=$((fail + 1)); echo "FAIL: $1"; fi; }
# book FILE ROW...: a workbook with a Row per ROW and a Cell per word of it; '-' is a Cell with no Data
book() {
	f=$1; shift
	{
		echo '<?xml version="1.0"?><Workbook xmlns="urn:schemas-microsoft-com:office:spreadsheet"><Worksheet><Table>'
		for row; do
			printf '<Row>'
			for c in $row; do [ "$c" = - ] && printf '<Cell/>' || printf '<Cell><Data>%s</Data></Cell>' "$c"; done
			echo '</Row>'
		done
		echo '</Table></Worksheet></Workbook>'
	} >"$f"
	cp "$f" "$f.orig"
}

d=$tmp/folder; mkdir "$d"
book "$d/marks.xml" 'SP1 4' 'SP2_W 4' 'SP3_W 2' 'SP4 x_W' '-'
book "$d/plain.xml" 'SP1 x_W'
echo SP2_W >"$d/notes.txt"
mono "$exe" "$d"
check "a folder argument: rows whose first Data ends in _W go, a later _W cell and a row with no Data stay" \
	'[ "$(grep -o "<Table>.*</Table>" "$d/marks.xml")" = "<Table><Row><Cell><Data>SP1</Data></Cell><Cell><Data>4</Data></Cell></Row><Row><Cell><Data>SP4</Data></Cell><Cell><Data>x_W</Data></Cell></Row><Row><Cell /></Row></Table>" ]'
check "NAME.xml.BAK holds the original" 'cmp -s "$d/marks.xml.BAK" "$d/marks.xml.orig"'
check "a workbook with no _W row and a .txt file are untouched" \
	'cmp -s "$d/plain.xml" "$d/plain.xml.orig" && [ ! -e "$d/plain.xml.BAK" ] && [ "$(cat "$d/notes.txt")" = SP2_W ]'

d=$tmp/app/DALDEVAN_Wood_Schedules/ShearPanels; mkdir -p "$d"
cp "$exe" "$tmp/app/"
book "$d/marks.xml" 'SP1' 'SP2_W'
MONO_IOMAP=all mono "$tmp/app/PurgeRows.exe"
check "no argument: the default folder beside the exe is purged" \
	'! grep -q SP2_W "$d/marks.xml" && grep -q SP1 "$d/marks.xml" && cmp -s "$d/marks.xml.BAK" "$d/marks.xml.orig"'

d=$tmp/bak; mkdir "$d"
book "$d/marks.xml" 'SP1' 'SP2_W'
book "$d/next.xml" 'SP1' 'SP2_W'
echo older >"$d/marks.xml.BAK"
mono "$exe" "$d" 2>"$tmp/err"; rc=$?
check "an existing .BAK: that workbook is named in an error and left unsaved, the .BAK kept, the next purged" \
	'[ $rc = 1 ] && grep -q marks.xml "$tmp/err" && cmp -s "$d/marks.xml" "$d/marks.xml.orig" && [ "$(cat "$d/marks.xml.BAK")" = older ] && ! grep -q SP2_W "$d/next.xml"'
check "a missing folder: an error and a non-zero exit" '! mono "$exe" "$tmp/none" 2>/dev/null'

echo "$pass passed, $fail failed"
[ "$fail" = 0 ]
