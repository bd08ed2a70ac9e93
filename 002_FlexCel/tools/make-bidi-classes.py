# Writes the UTF-16 code unit -> bidi class table of TrackedSegment from Debian's unicode-data (extracted/DerivedBidiClass.txt).
import re
names = {'Left_To_Right':'L','Right_To_Left':'R','Arabic_Letter':'AL','European_Terminator':'ET','Boundary_Neutral':'BN'}
order = ['L','LRE','LRO','R','AL','RLE','RLO','PDF','EN','ES','ET','AN','CS','NSM','BN','B','S','WS','ON','LRI','RLI','FSI','PDI']
cls = ['L']*0x10000
src = '/usr/share/unicode/extracted/DerivedBidiClass.txt'
data = open(src).read().splitlines()
ver = data[0].strip('# ').strip()
def rng(r):
    a, b = (r.split('..') + [r])[:2]
    return int(a, 16), min(int(b, 16), 0xFFFF)
for l in data:
    m = re.match(r'#\s*@missing:\s*([0-9A-F.]+)\s*;\s*(\w+)', l)
    if m:
        a, b = rng(m.group(1))
        for cp in range(a, b + 1): cls[cp] = names[m.group(2)]
for l in data:
    l = l.split('#')[0].strip()
    if not l: continue
    r, c = [x.strip() for x in l.split(';')]
    a, b = rng(r)
    for cp in range(a, b + 1): cls[cp] = c
starts = []; vals = []
for cp in range(0x10000):
    if not vals or cls[cp] != vals[-1]:
        starts.append(cp); vals.append(cls[cp])
out = []
out.append('namespace FlexCel.Core\n{\n\tinternal partial class TrackedSegment\n\t{')
out.append('\t\t// Bidi class of each UTF-16 code unit, from the Unicode Character Database (Unicode %s, extracted/DerivedBidiClass.txt of Debian\'s unicode-data),' % ver.replace('DerivedBidiClass-', '').replace('.txt', ''))
out.append('\t\t// as ranges: ClassRangeStart[i] is the first code unit of a range whose class is ClassRangeValue[i], up to the next start.')
out.append('\t\t// Surrogates take the class of the range they fall in (L), as one code unit can not name a supplementary character.')
out.append('\t\tprivate static readonly ushort[] ClassRangeStart = new ushort[]\n\t\t{')
for i in range(0, len(starts), 12):
    out.append('\t\t\t' + ', '.join('0x%04X' % s for s in starts[i:i+12]) + ',')
out.append('\t\t};\n')
out.append('\t\tprivate static readonly sbyte[] ClassRangeValue = new sbyte[]\n\t\t{')
for i in range(0, len(vals), 12):
    out.append('\t\t\t' + ', '.join(vals[i:i+12]) + ',')
out.append('\t\t};\n\t}\n}')
open(__import__('sys').argv[1] if len(__import__('sys').argv) > 1 else 'src/Core/TrackedSegment.BidiClasses.cs', 'w').write('\n'.join(out) + '\n')
print(len(starts), ver)
