#!/usr/bin/env bash
# Smoke check of the web API stand-in (it stands in for the app's web API server). Start it first:
#   dotnet run --project stubs/Velvalin.Api -- --urls http://127.0.0.1:5042
# then: bash stubs/Velvalin.Api/smoke.sh [base-url] [user] [password]
set -euo pipefail
B=${1:-http://127.0.0.1:5042}
U=${2:-jdupont}
P=${3:-vache123}
code=$(curl -s -o /dev/null -w '%{http_code}' "$B/TroupeauEntity")
[ "$code" = 401 ] || { echo "without a token: $code, expected 401"; exit 1; }
jeton=$(curl -s -X POST "$B/login" -H 'Content-Type: application/xml' \
  -d "<LoginEntity><Identifiant>$U</Identifiant><Password>$P</Password></LoginEntity>" | sed -n 's:.*<Token>\(.*\)</Token>.*:\1:p')
[ -n "$jeton" ] || { echo "login of $U refused"; exit 1; }
troupeaux=$(curl -s -H "Authorization: Bearer $jeton" "$B/TroupeauEntity")
troupeau=$(echo "$troupeaux" | sed -n 's:.*<Numero_Troupeau>\(.*\)</Numero_Troupeau>.*:\1:p' | head -1)
[ -n "$troupeau" ] || { echo "no herd for $U"; exit 1; }
bovins=$(curl -s -H "Authorization: Bearer $jeton" "$B/MelrezaEntity/$troupeau" | grep -c '<MelrezaEntity>' || true)
echo "login $U ok; herd $troupeau: $bovins animals; free tags: $(echo "$troupeaux" | sed -n 's:.*<ListBoucle>\(.*\)</ListBoucle>.*:\1:p' | head -1)"
