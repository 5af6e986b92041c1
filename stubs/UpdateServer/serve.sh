#!/bin/sh
# Stand-in for the maker's update server: serves the files of a folder on this machine, where
# version.txt holds the latest version (such as 2.1.0) and TcpSpy.zip the files of that version.
# It listens on the port of UpdateUrl in TcpSpy.exe.config.
# Usage: serve.sh FOLDER [PORT]
exec python3 -m http.server "${2:-8765}" --bind 127.0.0.1 --directory "$1"
