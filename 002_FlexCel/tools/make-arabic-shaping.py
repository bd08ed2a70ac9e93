# Writes the Arabic joining and presentation form tables of TArabicShaper from Debian's unicode-data
# (ArabicShaping.txt and the <isolated>/<final>/<initial>/<medial> decompositions of UnicodeData.txt).
import re, unicodedata
jt = {}
for l in open('/usr/share/unicode/ArabicShaping.txt'):
    l = l.split('#')[0].strip()
    if not l: continue
    f = [x.strip() for x in l.split(';')]
    cp = int(f[0], 16)
    if 0x0600 <= cp <= 0x08FF: jt[cp] = f[2]
forms = {}; lamalef = {}; gcat = {}
for l in open('/usr/share/unicode/UnicodeData.txt'):
    f = l.split(';')
    gcat[int(f[0], 16)] = f[2]
    m = re.match(r'<(isolated|final|initial|medial)> ([0-9A-F]{4})( ([0-9A-F]{4}))?$', f[5])
    if not m: continue
    cp = int(f[0], 16)
    if not (0xFB50 <= cp <= 0xFDFF or 0xFE70 <= cp <= 0xFEFF): continue
    base = int(m.group(2), 16)
    if m.group(4):
        if base == 0x0644 and m.group(1) in ('isolated', 'final'):
            lamalef.setdefault(int(m.group(4), 16), {})[m.group(1)] = cp
        continue
    forms.setdefault(base, {}).setdefault(m.group(1), cp)
ver = 'Unicode 15.0.0, ArabicShaping.txt'
cat = {}
s = []
for cp in range(0x0600, 0x0900):
    if cp in jt: s.append(jt[cp])
    else:
        gc = gcat.get(cp, 'Cn')
        s.append('T' if gc in ('Mn', 'Me', 'Cf') else 'U')
js = ''.join(s)
bases = sorted(b for b in forms if 0x0600 <= b <= 0x08FF)
def arr(name, vals, typ='char'):
    out = ['\t\tprivate static readonly %s[] %s = new %s[]\n\t\t{' % (typ, name, typ)]
    for i in range(0, len(vals), 10):
        out.append('\t\t\t' + ', '.join(vals[i:i+10]) + ',')
    out.append('\t\t};\n')
    return out
def ch(v): return "'\\u%04X'" % v if v else "'\\0'"
out = ['namespace FlexCel.Render\n{\n\tinternal partial class TArabicShaper\n\t{']
out.append('\t\t// Tables from the Unicode Character Database (%s and UnicodeData.txt of Debian\'s unicode-data).' % ver)
out.append('\t\t// Joining type of U+0600..U+08FF, one letter a character: R right, L left, D dual, C join causing, U none, T transparent.')
out.append('\t\tprivate const string JoiningTypes =')
for i in range(0, len(js), 64):
    out.append('\t\t\t"%s"%s' % (js[i:i+64], ' +' if i + 64 < len(js) else ';'))
out.append('')
out.append('\t\t// Presentation forms of each letter that has them: FormBase is sorted, a missing form is \\0.')
out += arr('FormBase', [ch(b) for b in bases])
for k, n in (('isolated', 'FormIsolated'), ('final', 'FormFinal'), ('initial', 'FormInitial'), ('medial', 'FormMedial')):
    out += arr(n, [ch(forms[b].get(k, 0)) for b in bases])
la = sorted(b for b in lamalef if 'final' in lamalef[b] and 'isolated' in lamalef[b] and jt.get(b) == 'R')  # the alefs: the required ligatures
out.append('\t\t// Ligatures of LAM (U+0644) with the alef that follows it.')
out += arr('LamAlefBase', [ch(b) for b in la])
out += arr('LamAlefIsolated', [ch(lamalef[b]['isolated']) for b in la])
out += arr('LamAlefFinal', [ch(lamalef[b]['final']) for b in la])
out[-1] = out[-1].rstrip('\n')
out.append('\t}\n}')
open(__import__('sys').argv[1] if len(__import__('sys').argv) > 1 else 'src/Render/TArabicShaper.Forms.cs', 'w').write('\n'.join(out) + '\n')
print(len(bases), la, ver)
