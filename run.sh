#!/bin/bash
# Builds changeScreen Config and the stand-ins in stubs/, sets up /Windows, then
# "./run.sh test" runs the tests and "./run.sh start [args]" starts the program.
set -e
cd "$(dirname "$0")"
mkdir -p stubs/bin /Windows/Startup
gcc -shared -fPIC -o stubs/bin/libtoolhelp.so stubs/toolhelp.c
gcc -shared -fPIC -o stubs/bin/libcoredll.so stubs/coredll.c -lX11 -l:libgdiplus.so.0
gcc -o stubs/bin/changeScreen.exe stubs/changeScreen.c
if ! cmp -s stubs/bin/changeScreen.exe /Windows/changeScreen.exe; then
    rm -f /Windows/changeScreen.exe
    cp stubs/bin/changeScreen.exe /Windows/changeScreen.exe
fi
ln -sf changeScreen.exe /Windows/changescreen.exe
export MONO_IOMAP=all LD_LIBRARY_PATH="$PWD/stubs/bin${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
case "$1" in
    test)
        xvfb-run -a dotnet test tests
        ;;
    start)
        shift
        dotnet build src
        if [ -n "$DISPLAY" ]; then
            mono src/bin/Debug/net48/changeScreen_conf.exe "$@"
        else
            xvfb-run -a mono src/bin/Debug/net48/changeScreen_conf.exe "$@"
        fi
        ;;
    *)
        echo "usage: $0 test | start [args]" >&2
        exit 2
        ;;
esac
