#!/bin/sh
# Puts the 7za stand-in (bin/7za.exe and the SharpZipLib it packs with) where 051's packing step runs
# it: the support tool's utility folder, <local application data>/SupportTemp/Utility
# (~/.local/share under Mono, or $XDG_DATA_HOME). The tool empties that folder when it exits, so run
# this before each start of Support.exe.
root=$(cd "$(dirname "$0")/../.." && pwd)
utility="${XDG_DATA_HOME:-$HOME/.local/share}/SupportTemp/Utility"
mkdir -p "$utility" && cp "$root/bin/7za.exe" "$root/bin/ICSharpCode.SharpZipLib.dll" "$utility/"
