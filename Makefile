# Builds the installation folder bin/ with Mono's tools and gcc, then runs the tests:
#   make test   (build + tests)      make run   (start under Xvfb)
BIN = bin
MCS = mcs -sdk:4.8 -nologo -debug- -optimize+
CC = gcc -shared -fPIC -O2 -Wall
WINFORMS = -r:System.Windows.Forms.dll -r:System.Drawing.dll -r:System.Configuration.dll -r:System.Xml.dll
SOURCES = src/Properties/AssemblyInfo.cs src/NOMNAMESPACE/NOMCLASSE.cs \
	src/traitement/OAnonymisation.cs src/traitement/VirtualFoin.cs src/traitement/OTtPrel.cs \
	src/traitement/OTraitement.cs src/traitement/OControl.cs \
	src/configuration/frPeriode.cs src/configuration/Apropos.cs src/configuration/OConfig.cs \
	src/configuration/format/OGestionI.cs src/commun/OException.cs src/commun/IniFile.cs \
	src/commun/facture/OFmtRSF.cs src/moduleRSF/ClassPp.cs \
	src/sauvegarde/OSauvegarde.cs src/exportation/OExportation.cs
# Files whose hash is the application signature, in OTraitement.CalcCtlVersion's order.
SIGNED = ANO1.dll QUATEVIAZipLib64.dll ControlIntegrite.dll GestionArchivePOP.dll lecletc.dll magic.dll preface.exe ZipLib64.dll
NATIVE = $(BIN)/ANO1.dll $(BIN)/lecletc.dll $(BIN)/magic.dll $(BIN)/ZipLib64.dll $(BIN)/libkernel32.so
LIBS = $(BIN)/QUATEVIAZipLib64.dll $(BIN)/ControlIntegrite.dll $(BIN)/GestionArchivePOP.dll $(BIN)/MapFolder.dll

$(shell mkdir -p $(BIN)/sys $(BIN)/e-POP obj/moduleRSF obj/configuration)

all: $(BIN)/sys/preface.cfg $(BIN)/preface.exe.config $(BIN)/e-POP/e-POP.exe

$(BIN)/%.dll: stubs/%.c
	$(CC) -o $@ $< -lcrypto
$(BIN)/libkernel32.so: stubs/kernel32.c
	$(CC) -o $@ $<
$(BIN)/QUATEVIAZipLib64.dll: src/commun/ZipLib64.cs
	$(MCS) -t:library -out:$@ $<
$(BIN)/ControlIntegrite.dll: src/UtilPOP/ControlIntegrite.cs
	$(MCS) -t:library -out:$@ $< $(WINFORMS)
$(BIN)/GestionArchivePOP.dll: stubs/GestionArchivePOP.cs
	$(MCS) -t:library -out:$@ $< -r:System.IO.Compression.dll -r:System.IO.Compression.FileSystem.dll -r:System.Xml.dll
$(BIN)/MapFolder.dll: stubs/MapFolder.cs
	$(MCS) -t:library -out:$@ $< -r:Mono.Posix.dll
$(BIN)/e-POP/e-POP.exe: stubs/e-POP.cs $(BIN)/libkernel32.so
	$(MCS) -out:$@ $<
	cp $(BIN)/libkernel32.so $(BIN)/e-POP/

obj/%.resources: src/%.resx
	resgen $< $@

$(BIN)/preface.exe: $(SOURCES) $(LIBS) obj/moduleRSF/ClassPp.resources obj/configuration/Apropos.resources src/moduleRSF/Image
	$(MCS) -t:winexe -out:$@ $(SOURCES) $(WINFORMS) $(addprefix -r:,$(LIBS)) \
		-resource:obj/moduleRSF/ClassPp.resources,moduleRSF.ClassPp.resources \
		-resource:obj/configuration/Apropos.resources,configuration.Apropos.resources \
		-resource:src/moduleRSF/Image,moduleRSF.Image

$(BIN)/preface.exe.config: src/app.config
	cp $< $@

# The installation records the signature of the installed files in the cfg element.
$(BIN)/sys/preface.cfg: src/sys/preface.cfg src/sys/preface.xml $(BIN)/preface.exe $(NATIVE) $(LIBS)
	cp src/sys/preface.xml $(BIN)/sys/
	SIG=$$(csharp -r:$(BIN)/ControlIntegrite.dll -e 'print(new UtilPOP.ControlIntegrite().CalculVersion(new string[] {$(foreach f,$(SIGNED),"$(BIN)/$(f)",)}));') && \
		sed "s/signature=\"[^\"]*\"/signature=\"$$SIG\"/" $< > $@

test: all
	$(MAKE) -C tests

run: all
	cd $(BIN) && LC_ALL=fr_FR.ISO-8859-1 MONO_IOMAP=all xvfb-run -a mono preface.exe

clean:
	rm -rf $(BIN) obj

.PHONY: all test run clean
