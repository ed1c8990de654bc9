#!/usr/bin/env bash
# Starts the lists server stand-in on a copy of the sample data, then the host example on the sample
# listing page, its links given the absolute addresses that a listing site gives; stops the server
# when the host's window is closed.
set -e
cd "$(dirname "$0")/../../.."
dotnet build Obsalin.sln
sample=$PWD/stubs/Host/sample
cp "$sample/lists.json" /tmp/lists.json
sed "s|href=\"|href=\"file://$sample/|" "$sample/list.html" > /tmp/list.html
mono stubs/ObsalinServer/bin/Debug/net48/ObsalinServer.exe 5055 /tmp/lists.json &
trap "kill $!" EXIT
OBSALIN_SERVER=http://127.0.0.1:5055/ mono stubs/Host/bin/Debug/net48/Host.exe 1 DEMO "file:///tmp/list.html?category=" "$sample/codes.json"
