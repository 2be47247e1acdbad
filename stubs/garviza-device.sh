#!/usr/bin/env bash
# Inicia o stand-in do equipamento Garviza (stubs/GarvizaDevice) num par de pseudo-terminais (socat)
# e mostra o caminho a digitar em "Canal Serial". Ctrl-C (ou kill) encerra os dois.
# Uso: bash stubs/garviza-device.sh ARQUIVO_TANQUES [CAMINHO]   (CAMINHO: /tmp/garviza)
set -e
here=$(cd "$(dirname "$0")" && pwd)
link=${2:-/tmp/garviza}
exe=$here/GarvizaDevice/bin/Debug/net48/GarvizaDevice.exe
[ -f "$exe" ] && [ -f "$here/ioctl-pty.so" ] || dotnet build "$here/GarvizaDevice/GarvizaDevice.csproj" >&2
trap 'kill $(jobs -p) 2>/dev/null' EXIT
socat pty,raw,echo=0,link="$link" pty,raw,echo=0,link="$link.dev" &
while [ ! -e "$link" ] || [ ! -e "$link.dev" ]; do sleep 0.1; done
LD_PRELOAD=$here/ioctl-pty.so mono "$exe" "$1" "$link.dev" &
echo "Canal Serial: $link"
wait
