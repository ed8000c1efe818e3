#!/bin/bash
# Calls the service as the driver's app does and reads TBL_CABBY.
url=http://127.0.0.1:8080/wsapp.asmx
passed=0 failed=0
row() { mariadb -N cabbyviewDB -e "SELECT CABBY_LAT, CABBY_LNG, CABBY_ACTIVE FROM TBL_CABBY WHERE CABBY_NAME = '$1'" | tr '\t' ' '; }
form() { curl -s $url/$1 -d "$2" | sed -n 's/.*<string .*>\(.*\)<\/string>/\1/p'; }
json() { curl -s $url/$1 -H 'Content-Type: application/json' -d "$2"; }
check() {
	if [ "$2" = "$3" ]; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL: $1: got '$2'"; fi
}

mariadb cabbyviewDB -e "DELETE FROM TBL_CABBY; INSERT INTO TBL_CABBY VALUES ('ann', 'pw1', '1', '2', 'no'), ('bob', 'pw2', '3', '4', 'yes')"
check 'setCabby' "$(form setCabby 'user=ann&pass=pw1&lat=51.5&lng=-0.12')" success
check 'setCabby row' "$(row ann)" '51.5 -0.12 yes'
check 'setCabby, wrong password' "$(form setCabby 'user=bob&pass=pw1&lat=9&lng=9')" error
check 'its row' "$(row bob)" '3 4 yes'
check 'stopCabby' "$(json stopCabby '{"user":"bob","pass":"pw2"}')" '{"d":"success"}'
check 'stopCabby row' "$(row bob)" '3 4 no'
check 'the other row' "$(row ann)" '51.5 -0.12 yes'
check 'stopCabby, no user' "$(json stopCabby '{"user":null,"pass":"pw2"}')" '{"d":"error"}'
echo "$passed passed, $failed failed"
[ $failed = 0 ]
