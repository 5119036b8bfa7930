#!/usr/bin/env bash
# Stand-in dos web services das autoridades fiscais (SEFAZ NF-e/CT-e e SEF/SC PAF-ECF) para esta
# máquina, que não alcança os hosts oficiais. Uso: stubs/run.sh COMANDO...
# Cria uma CA uma vez por usuário (~/.config/ixrelor-stubs), confia nela para o Mono a cada execução
# (cert-sync --quiet --user), sobe stubs/sefaz.py como proxy HTTP num porto livre de 127.0.0.1, exporta
# http_proxy, roda o comando, derruba o stand-in pelo PID e devolve o código de saída do comando.
set -u
aqui=$(cd "$(dirname "$0")" && pwd)
ca="$HOME/.config/ixrelor-stubs"
if [ ! -f "$ca/ca.crt" ]; then
  # O nome leva um número único: o cert-sync confunde duas CAs de mesmo nome e perde a nova.
  mkdir -p "$ca"
  openssl req -x509 -newkey rsa:2048 -nodes -keyout "$ca/ca.key" -out "$ca/ca.crt" -days 3650 \
    -subj "/CN=IxreLor stand-in SEFAZ CA $(date +%s%N)" -addext "basicConstraints=critical,CA:TRUE" \
    -addext "keyUsage=critical,keyCertSign,cRLSign" 2>/dev/null || exit 1
fi
cert-sync --quiet --user "$ca/ca.crt" || exit 1
porta=$(mktemp)
python3 "$aqui/sefaz.py" "$ca" "$porta" &
pid=$!
trap 'kill $pid 2>/dev/null; rm -f "$porta"' EXIT
for _ in $(seq 100); do [ -s "$porta" ] && break; sleep 0.1; done
[ -s "$porta" ] || { echo "stand-in não subiu" >&2; exit 1; }
export http_proxy="http://127.0.0.1:$(cat "$porta")"
"$@"
