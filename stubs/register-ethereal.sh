#!/bin/sh
# Registers, in Mono's registry, what Windows' Ethereal setup registers: the ethereal.exe open
# command, pointing beside the tethereal.exe stand-in in this folder, and the capture file
# extensions as "ethereal-file".
set -e
dir=$(cd "$(dirname "$0")" && pwd)
script=$(mktemp)
cat > "$script" <<CS
using Microsoft.Win32;
var command = Registry.ClassesRoot.CreateSubKey(@"Applications\ethereal.exe\shell\open\command");
command.SetValue(null, "\"$dir/ethereal.exe\" \"%1\"");
command.Close();
foreach (var extension in new[] { ".pcap", ".pcapng", ".cap" }) { var key = Registry.ClassesRoot.CreateSubKey(extension); key.SetValue(null, "ethereal-file"); key.Close(); }
CS
csharp "$script"
rm -f "$script"
