#!/usr/bin/env bash
# Instala y arranca MariaDB si falta, crea la base de datos evlatia con su usuario, carga el esquema
# y los registros del ejemplo, compila la biblioteca y corre las pruebas.
set -euo pipefail
cd "$(dirname "$0")"
if [ ! -x /usr/sbin/mariadbd ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server
fi
mariadb-admin ping --silent 2>/dev/null || service mariadb start
mariadb -e "CREATE DATABASE IF NOT EXISTS evlatia CHARACTER SET utf8mb4;
    CREATE USER IF NOT EXISTS 'evlatia'@'localhost' IDENTIFIED BY 'evlatia';
    GRANT ALL ON evlatia.* TO 'evlatia'@'localhost';"
for archivo in src/Database/*.sql examples/Distribucion/datos.sql; do
    mariadb evlatia < "$archivo"
done
dotnet test tests
