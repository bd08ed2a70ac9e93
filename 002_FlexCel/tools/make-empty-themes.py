#!/usr/bin/env python3
"""Writes src/XlsAdapter/EmptyThemes.zip: the default DrawingML theme of each file format.

The base is the standard Office theme (theme1.xml) that openpyxl writes into every xlsx
(Debian python3-openpyxl, openpyxl/writer/theme.py). theme2010.xml is that theme as it is
(Office 2007/2010: Cambria/Calibri); theme2013.xml gets the colours and fonts of the Office 2013
theme, theme2016/2019.xml those of the Office 2016-2021 theme (accent 1 and 5 swapped: 4472C4 is accent 1)
and theme2023.xml those of the Office 2023 theme. Usage:
  python3 tools/make-empty-themes.py .../openpyxl/writer/theme.py src/XlsAdapter/EmptyThemes.zip
"""
import sys, zipfile

scope = {}
exec(open(sys.argv[1], encoding="utf-8").read(), scope)
theme_xml = scope["theme_xml"]

# colours of dk2, lt2, accent1..6, hlink, folHlink in the 2007 theme, then the major and minor latin fonts
BASE = ["1F497D", "EEECE1", "4F81BD", "C0504D", "9BBB59", "8064A2", "4BACC6", "F79646", "0000FF", "800080", "Cambria", "Calibri"]
V2013 = ["44546A", "E7E6E6", "5B9BD5", "ED7D31", "A5A5A5", "FFC000", "4472C4", "70AD47", "0563C1", "954F72", "Calibri Light", "Calibri"]
V2016 = V2013[:2] + [V2013[6]] + V2013[3:6] + [V2013[2]] + V2013[7:]
V2023 = ["0E2841", "E8E8E8", "156082", "E97132", "196B24", "0F9ED5", "A02B93", "4EA72E", "467886", "96607D", "Aptos Display", "Aptos Narrow"]

def variant(values):
	xml = theme_xml
	for old, new in zip(BASE[:10], values[:10]):
		assert xml.count('<a:srgbClr val="%s"/>' % old) == 1, old
		xml = xml.replace('<a:srgbClr val="%s"/>' % old, '<a:srgbClr val="%s"/>' % new)
	for old, new in zip(BASE[10:], values[10:]):
		assert xml.count('<a:latin typeface="%s"/>' % old) == 1, old
		xml = xml.replace('<a:latin typeface="%s"/>' % old, '<a:latin typeface="%s"/>' % new)
	return xml

files = [("theme2010.xml", theme_xml), ("theme2013.xml", variant(V2013)), ("theme2016.xml", variant(V2016)),
	("theme2019.xml", variant(V2016)), ("theme2023.xml", variant(V2023))]
with zipfile.ZipFile(sys.argv[2], "w", zipfile.ZIP_DEFLATED) as z:
	for name, xml in files:
		info = zipfile.ZipInfo(name, (2020, 1, 1, 0, 0, 0))
		info.compress_type = zipfile.ZIP_DEFLATED
		z.writestr(info, xml.encode("utf-8"))
