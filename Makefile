PW = $(shell sed -n 's/.*Password=\([^;"]*\).*/\1/p' src/Web.config)

src/bin/cabbywsapp.dll: src/*.cs
	mkdir -p src/bin
	mcs -target:library -out:$@ -r:System.Web -r:System.Web.Services -r:System.Web.Extensions -r:System.Data -r:System.Configuration src/*.cs

start: src/bin/cabbywsapp.dll
	mkdir -p log
	service mariadb start >log/mariadb.log
	mariadb -e "CREATE DATABASE IF NOT EXISTS cabbyviewDB; CREATE USER IF NOT EXISTS cabbyview@localhost IDENTIFIED BY '$(PW)'; GRANT ALL ON cabbyviewDB.* TO cabbyview@localhost"
	mariadb cabbyviewDB <db/schema.sql
	pgrep -f '^/usr/bin/python3 stubs/tds' >/dev/null || setsid /usr/bin/python3 stubs/tds.py >log/tds.log 2>&1 &
	pgrep -f '^/usr/bin/mono .*fastcgi' >/dev/null || setsid fastcgi-mono-server4 /applications=/:$(CURDIR)/src /socket=tcp:127.0.0.1:9000 >log/fastcgi.log 2>&1 &
	pgrep -f '^nginx: master process nginx -p' >/dev/null || nginx -p $(CURDIR)/ -c nginx.conf
	for i in $$(seq 60); do curl -sfo /dev/null http://127.0.0.1:8080/wsapp.asmx && exit 0; sleep 1; done; exit 1

test: start
	bash tests/test.sh

.PHONY: start test
