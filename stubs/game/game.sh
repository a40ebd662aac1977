#!/bin/sh
# Stand-in for the game's executables (Bannerlord.exe and gamelaunchhelper.exe): the game is a
# host program and is not rebuilt here. It records the arguments it was started with and the
# folder it was started in, into started.txt in that folder, then exits.
printf '%s\n%s\n' "$*" "$(pwd)" > started.txt
