# Builds the installer and the stand-ins in stubs/, runs the tests, and starts the program or
# InstallerClass against the stand-in spooler. See README.md.
BUILD = $(CURDIR)/build
PRINTER = $(CURDIR)/src/Printer/bin/Debug/net48/Printer.exe
BASE ?= $(CURDIR)/try
XRUN ?= xvfb-run -a
export LD_LIBRARY_PATH := $(BUILD):$(LD_LIBRARY_PATH)
RUN_ENV = cd "$(BASE)" && SPOOLER_DIR="$(BASE)/spooler" MONO_REGISTRY_PATH="$(BASE)/registry"

all: stubs
	dotnet build PritaVan.sln

stubs: $(BUILD)/libwinspool.drv.so $(BUILD)/InstallUtil.exe

$(BUILD)/libwinspool.drv.so: stubs/winspool/winspool.c
	mkdir -p $(BUILD)
	gcc -shared -fPIC -O2 -o $@ $<
	ln -sf libwinspool.drv.so $(BUILD)/libkernel32.dll.so
	ln -sf libwinspool.drv.so $(BUILD)/libKERNEL32.dll.so

$(BUILD)/InstallUtil.exe: stubs/installutil/InstallUtil.cs
	mkdir -p $(BUILD)
	mcs -out:$@ -r:System.Configuration.Install $<

test: stubs
	$(XRUN) dotnet test PritaVan.sln

run: all
	$(RUN_ENV) $(XRUN) mono "$(PRINTER)" $(ARGS)

installutil: all
	$(RUN_ENV) mono "$(BUILD)/InstallUtil.exe" $(ARGS) "$(PRINTER)"

.PHONY: all stubs test run installutil
