#!/usr/bin/env bash
# Prepares the database side of the ValiFrame Database Application Server on this machine:
# starts MariaDB, creates the database and its user, loads the schema, checks the ODBC driver,
# points the server's Database settings at them and puts the remoting configuration files into
# the ValiFrame Root directory. Installs nothing (needs mariadb-server, unixodbc, odbc-mariadb and
# mono-complete); can be run again at any time.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
DB_NAME="${VF_DB_NAME:-valiframe}"
DB_USER="${VF_DB_USER:-vfuser}"
DB_PASSWORD="${VF_DB_PASSWORD:-vfpass}"
DB_DRIVER="MariaDB Unicode"

# MariaDB (no systemd in CI)
if ! mysqladmin ping >/dev/null 2>&1; then
	service mariadb start >/dev/null 2>&1 || (mysqld_safe >/dev/null 2>&1 &)
	for i in $(seq 60); do mysqladmin ping >/dev/null 2>&1 && break; sleep 1; done
	mysqladmin ping >/dev/null
fi

# Database, user and schema
mysql -uroot <<SQL
CREATE DATABASE IF NOT EXISTS \`$DB_NAME\`;
CREATE USER IF NOT EXISTS '$DB_USER'@'localhost' IDENTIFIED BY '$DB_PASSWORD';
CREATE USER IF NOT EXISTS '$DB_USER'@'127.0.0.1' IDENTIFIED BY '$DB_PASSWORD';
ALTER USER '$DB_USER'@'localhost' IDENTIFIED BY '$DB_PASSWORD';
ALTER USER '$DB_USER'@'127.0.0.1' IDENTIFIED BY '$DB_PASSWORD';
GRANT ALL PRIVILEGES ON \`$DB_NAME\`.* TO '$DB_USER'@'localhost';
GRANT ALL PRIVILEGES ON \`$DB_NAME\`.* TO '$DB_USER'@'127.0.0.1';
FLUSH PRIVILEGES;
SQL
mysql -uroot "$DB_NAME" < "$here/valiframe.sql"

# ODBC driver (odbc-mariadb registers it; register it from the package's template if missing)
if ! odbcinst -q -d -n "$DB_DRIVER" >/dev/null 2>&1; then
	odbcinst -i -d -f /usr/share/odbc-mariadb/odbcinst.ini.template
fi

# The server's settings (HKLM\SOFTWARE\TelbeRen\ValiFrame\Database\Properties, Mono's registry)
csharp -e "var k = @\"HKEY_LOCAL_MACHINE\\SOFTWARE\\TelbeRen\\ValiFrame\\Database\\Properties\";
Microsoft.Win32.Registry.SetValue(k, \"HostName\", \"127.0.0.1\");
Microsoft.Win32.Registry.SetValue(k, \"Database Name\", \"$DB_NAME\");
Microsoft.Win32.Registry.SetValue(k, \"Username\", \"$DB_USER\");
Microsoft.Win32.Registry.SetValue(k, \"Password\", \"$DB_PASSWORD\");
Microsoft.Win32.Registry.SetValue(k, \"Driver\", \"{$DB_DRIVER}\");"

# Remoting configuration of server and client in the Root directory
root="${XDG_DATA_HOME:-$HOME/.local/share}/TelbeRen/ValiFrame"
mkdir -p "$root"
cp "$here/../VFDataBaseHost.exe.config" "$here/../../022_TelbeRenValiFrameDataBase/VFDataBaseClient.exe.config" "$root/"
