#!/usr/bin/env python3
"""Writes src/Pdf/PdfStandardFontInfo.data.gz: widths and kerning pairs of the standard PDF fonts.

Made from Adobe's Core14 AFM files and the Adobe Glyph List (both as Debian's libpdfbox2-java ships them,
org/apache/pdfbox/resources/afm/ and .../glyphlist/glyphlist.txt). The readers (Dispatch, EFunction) read 16 slots,
slot = family (0 Times, 1 Helvetica, 2 Symbol, 3 Courier) + 4 for bold + 8 for italic; slots 6, 10 and 14 reuse
Symbol and are not stored. Each stored slot: int32 count and count widths (1/1000 em, indexed by the WinAnsi code,
or by the built-in code for Symbol), then int32 count and count pairs (uint32 (first code << 16) + second code,
int32 kerning). Little-endian. Usage: python3 tools/make-pdf-font-info.py <afm folder> src/Pdf/PdfStandardFontInfo.data.gz
"""
import gzip, os, struct, sys

afm_dir = sys.argv[1]
agl = {}
for line in open(os.path.join(afm_dir, "glyphlist.txt"), encoding="ascii"):
	if line.startswith("#") or ";" not in line: continue
	name, codes = line.strip().split(";")
	if " " not in codes: agl.setdefault(int(codes, 16), []).append(name)

def winansi_names(glyphs):
	"""glyph name of each WinAnsi code 0..255 that the font has."""
	names = {}
	for code in range(32, 256):
		if code in (0x7F, 0x81, 0x8D, 0x8F, 0x90, 0x9D): names[code] = "bullet"; continue  # unused codes show a bullet
		if code == 0xA0: names[code] = "space"; continue
		if code == 0xAD: names[code] = "hyphen"; continue
		u = ord(bytes([code]).decode("cp1252"))
		for n in agl.get(u, []):
			if n in glyphs: names[code] = n; break
	return names

def read_font(name):
	glyphs, builtin, kern = {}, {}, []
	for line in open(os.path.join(afm_dir, name + ".afm"), encoding="latin-1"):
		if line.startswith("C "):
			fields = dict(f.strip().split(" ", 1) for f in line.split(";") if f.strip())
			glyphs[fields["N"]] = int(fields["WX"])
			if int(fields["C"]) >= 0: builtin[int(fields["C"])] = fields["N"]
		elif line.startswith("KPX "):
			_, a, b, v = line.split()
			kern.append((a, b, int(v)))
	names = builtin if name == "Symbol" else winansi_names(glyphs)
	widths = [glyphs[names[c]] if c in names else 0 for c in range(256)]
	codes = {}
	for c, n in names.items(): codes.setdefault(n, []).append(c)
	pairs = {}
	for a, b, v in kern:
		for ca in codes.get(a, []):
			for cb in codes.get(b, []): pairs[(ca << 16) + cb] = v
	return widths, sorted(pairs.items())

fonts = {0: "Times-Roman", 1: "Helvetica", 2: "Symbol", 3: "Courier", 4: "Times-Bold", 5: "Helvetica-Bold",
	7: "Courier-Bold", 8: "Times-Italic", 9: "Helvetica-Oblique", 11: "Courier-Oblique", 12: "Times-BoldItalic",
	13: "Helvetica-BoldOblique", 15: "Courier-BoldOblique"}
out = bytearray()
for slot in sorted(fonts):
	widths, pairs = read_font(fonts[slot])
	out += struct.pack("<i", len(widths)) + struct.pack("<%di" % len(widths), *widths)
	out += struct.pack("<i", len(pairs))
	for key, value in pairs: out += struct.pack("<Ii", key, value)
with open(sys.argv[2], "wb") as f:
	f.write(gzip.compress(bytes(out), 9, mtime=0))
