#!/usr/bin/env bash
# SyncMaster under Mono: ./run.sh test | start | kill | ftpd DIR PORT USER PASSWORD | smtpd
set -euo pipefail
cd "$(dirname "$0")"
PKGS="mono-devel libmono-system-ldap4.0-cil libmono-system-management4.0-cil xvfb xauth proftpd-core python3-aiosmtpd"
NUGET="${NUGET_PACKAGES:-$HOME/.nuget/packages}"
OUT=SyncMaster/bin/Release/net48

install() {
  local missing=""
  for p in $PKGS; do dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"; done
  if [ -n "$missing" ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing >/dev/null
  fi
}

build() {
  dotnet build ConsoleApplication1 -c Release -nologo -v q
  dotnet build SyncMaster/tests -c Release -nologo -v q
}

case "${1:-test}" in
  test)
    install
    build
    out=$(mktemp)
    MONO_IOMAP=all timeout 900 xvfb-run -a mono "$NUGET/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
      SyncMaster/tests/bin/Release/net48/SyncMaster.Tests.dll -noshadow | tee "$out"
    sed -nE 's/.*Total: ([0-9]+), Errors: ([0-9]+), Failed: ([0-9]+), Skipped: ([0-9]+).*/\1 \2 \3 \4/p' "$out" |
      awk '{ printf "tests: %d passed, %d failed, %d skipped\n", $1 - $2 - $3 - $4, $2 + $3, $4 }'
    ;;
  start)
    install
    build
    cd "$OUT"
    # Mono names its processes mono-sgen; a link named SyncMaster lets the kill tool find it.
    ln -f "$(readlink -f "$(command -v mono)")" SyncMaster 2>/dev/null || cp -f "$(readlink -f "$(command -v mono)")" SyncMaster
    if [ -n "${DISPLAY:-}" ]; then
      MONO_IOMAP=all exec ./SyncMaster SyncMaster.exe
    else
      MONO_IOMAP=all exec xvfb-run -a -s "-screen 0 1024x768x24" ./SyncMaster SyncMaster.exe
    fi
    ;;
  kill)
    exec mono ConsoleApplication1/bin/Release/net48/ConsoleApplication1.exe
    ;;
  ftpd)
    # ProFTPD in the foreground on 127.0.0.1, serving DIR to one user
    dir=$(readlink -f "$2"); port=$3; user=$4; pass=$5
    etc=$(mktemp -d)
    echo "$pass" | ftpasswd --passwd --file="$etc/passwd" --name="$user" --uid=0 --gid=0 --home="$dir" --shell=/bin/false --stdin >/dev/null
    cat > "$etc/proftpd.conf" <<CONF
ServerType standalone
DefaultAddress 127.0.0.1
Port $port
User root
Group root
AuthUserFile $etc/passwd
AuthOrder mod_auth_file.c
RequireValidShell off
RootLogin on
UseFtpUsers off
DefaultRoot ~
UseIPv6 off
PidFile $etc/proftpd.pid
ScoreboardFile $etc/proftpd.scoreboard
DelayTable none
WtmpLog off
<Directory />
  AllowOverwrite on
</Directory>
CONF
    exec proftpd -n -c "$etc/proftpd.conf"
    ;;
  smtpd)
    exec /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:25
    ;;
  *)
    echo "usage: $0 test | start | kill | ftpd DIR PORT USER PASSWORD | smtpd" >&2
    exit 2
    ;;
esac
