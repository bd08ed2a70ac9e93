/*
 * Lookup tables that TArabicShaper.Shape reads. GetJoiningType indexes the joining-type string by
 * the character minus U+0600, so the string must keep one letter for each code point from U+0600
 * to U+08FF, 768 in all. Shape finds a letter's slot in FormBase with Array.BinarySearch, then
 * reads that same slot in the isolated, final, initial or medial array, as the letter joins its
 * neighbours. After a LAM, the next character is searched in LamAlefBase the same way. So every
 * form array must stay as long as its base array and in step with it, and both base arrays must
 * stay sorted.
 */
namespace FlexCel.Render
{
	internal partial class TArabicShaper
	{
		// Tables from the Unicode Character Database (Unicode 15.0.0, ArabicShaping.txt and UnicodeData.txt of Debian's unicode-data).
		// Joining type of U+0600..U+08FF, one letter a character: R right, L left, D dual, C join causing, U none, T transparent.
		private const string JoiningTypes =
			"UUUUUUUUUUUUUUUUTTTTTTTTTTTUTUUUDURRRRDRDRDDDDDRRRRDDDDDDDDDDDDD" +
			"CDDDDDDDRDDTTTTTTTTTTTTTTTTTTTTTUUUUUUUUUUUUUUDDTRRRURRRDDDDDDDD" +
			"DDDDDDDDRRRRRRRRRRRRRRRRRRDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDD" +
			"RDDRRRRRRRRRDRDRDDRRURTTTTTTTUUTTTTTTUUTTUTTTTRRUUUUUUUUUUDDDUUD" +
			"UUUUUUUUUUUUUUUTRTDDDRRRRRDDDDRDDDDDDDDDRDRDRDDRTTTTTTTTTTTTTTTT" +
			"TTTTTTTTTTTUURDDDDDDDDDDDRRRDDDDDDDDDDDDDDDRRDDDDRDRRDDDRRDDDDDD" +
			"UUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUTTTTTTTTTTTUUUUUUUUUUUUUUU" +
			"UUUUUUUUUUDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDTTTTTTTTTUUUUUUCUUTUU" +
			"UUUUUUUUUUUUUUUUUUUUUUTTTTUTTTTTTTTTUTTTUTTTTTUUUUUUUUUUUUUUUUUU" +
			"RDDDDDRRDRDDDDDDDDDDRDRRRTTTUUUUDUDDDDURDRRUUUUURRRRRRRRRRRRRRRR" +
			"RRRCCCDUUDDDDDRUUUUUUUUUTTTTTTTTDDDDDDDDDDRRRURDDRRDDDDDDRDDDDDD" +
			"DDDDDDDDDUTTTTTTTTTTTTTTTTTTTTTTTTUTTTTTTTTTTTTTTTTTTTTTTTTTTTTT";

		// Presentation forms of each letter that has them: FormBase is sorted, a missing form is \0.
		private static readonly char[] FormBase = new char[]
		{
			'\u0621', '\u0622', '\u0623', '\u0624', '\u0625', '\u0626', '\u0627', '\u0628', '\u0629', '\u062A',
			'\u062B', '\u062C', '\u062D', '\u062E', '\u062F', '\u0630', '\u0631', '\u0632', '\u0633', '\u0634',
			'\u0635', '\u0636', '\u0637', '\u0638', '\u0639', '\u063A', '\u0641', '\u0642', '\u0643', '\u0644',
			'\u0645', '\u0646', '\u0647', '\u0648', '\u0649', '\u064A', '\u0671', '\u0677', '\u0679', '\u067A',
			'\u067B', '\u067E', '\u067F', '\u0680', '\u0683', '\u0684', '\u0686', '\u0687', '\u0688', '\u068C',
			'\u068D', '\u068E', '\u0691', '\u0698', '\u06A4', '\u06A6', '\u06A9', '\u06AD', '\u06AF', '\u06B1',
			'\u06B3', '\u06BA', '\u06BB', '\u06BE', '\u06C0', '\u06C1', '\u06C5', '\u06C6', '\u06C7', '\u06C8',
			'\u06C9', '\u06CB', '\u06CC', '\u06D0', '\u06D2', '\u06D3',
		};

		/// <summary>
		/// Isolated forms, slot for slot with FormBase, used when the letter joins neither
		/// neighbour; this array has no \0 slot, so every listed letter is replaced here.
		/// </summary>
		private static readonly char[] FormIsolated = new char[]
		{
			'\uFE80', '\uFE81', '\uFE83', '\uFE85', '\uFE87', '\uFE89', '\uFE8D', '\uFE8F', '\uFE93', '\uFE95',
			'\uFE99', '\uFE9D', '\uFEA1', '\uFEA5', '\uFEA9', '\uFEAB', '\uFEAD', '\uFEAF', '\uFEB1', '\uFEB5',
			'\uFEB9', '\uFEBD', '\uFEC1', '\uFEC5', '\uFEC9', '\uFECD', '\uFED1', '\uFED5', '\uFED9', '\uFEDD',
			'\uFEE1', '\uFEE5', '\uFEE9', '\uFEED', '\uFEEF', '\uFEF1', '\uFB50', '\uFBDD', '\uFB66', '\uFB5E',
			'\uFB52', '\uFB56', '\uFB62', '\uFB5A', '\uFB76', '\uFB72', '\uFB7A', '\uFB7E', '\uFB88', '\uFB84',
			'\uFB82', '\uFB86', '\uFB8C', '\uFB8A', '\uFB6A', '\uFB6E', '\uFB8E', '\uFBD3', '\uFB92', '\uFB9A',
			'\uFB96', '\uFB9E', '\uFBA0', '\uFBAA', '\uFBA4', '\uFBA6', '\uFBE0', '\uFBD9', '\uFBD7', '\uFBDB',
			'\uFBE2', '\uFBDE', '\uFBFC', '\uFBE4', '\uFBAE', '\uFBB0',
		};

		/// <summary>
		/// Final forms, used when the letter joins only the character before it; a \0 slot, such as
		/// slot 0 for U+0621, makes Shape append the letter unchanged.
		/// </summary>
		private static readonly char[] FormFinal = new char[]
		{
			'\0', '\uFE82', '\uFE84', '\uFE86', '\uFE88', '\uFE8A', '\uFE8E', '\uFE90', '\uFE94', '\uFE96',
			'\uFE9A', '\uFE9E', '\uFEA2', '\uFEA6', '\uFEAA', '\uFEAC', '\uFEAE', '\uFEB0', '\uFEB2', '\uFEB6',
			'\uFEBA', '\uFEBE', '\uFEC2', '\uFEC6', '\uFECA', '\uFECE', '\uFED2', '\uFED6', '\uFEDA', '\uFEDE',
			'\uFEE2', '\uFEE6', '\uFEEA', '\uFEEE', '\uFEF0', '\uFEF2', '\uFB51', '\0', '\uFB67', '\uFB5F',
			'\uFB53', '\uFB57', '\uFB63', '\uFB5B', '\uFB77', '\uFB73', '\uFB7B', '\uFB7F', '\uFB89', '\uFB85',
			'\uFB83', '\uFB87', '\uFB8D', '\uFB8B', '\uFB6B', '\uFB6F', '\uFB8F', '\uFBD4', '\uFB93', '\uFB9B',
			'\uFB97', '\uFB9F', '\uFBA1', '\uFBAB', '\uFBA5', '\uFBA7', '\uFBE1', '\uFBDA', '\uFBD8', '\uFBDC',
			'\uFBE3', '\uFBDF', '\uFBFD', '\uFBE5', '\uFBAF', '\uFBB1',
		};

		/// <summary>
		/// Initial forms, used when the letter joins only the next character: U+0626 is slot 5 of
		/// FormBase, so it becomes FormInitial[5], U+FE8B, while a letter with \0 here stays as it
		/// is.
		/// </summary>
		private static readonly char[] FormInitial = new char[]
		{
			'\0', '\0', '\0', '\0', '\0', '\uFE8B', '\0', '\uFE91', '\0', '\uFE97',
			'\uFE9B', '\uFE9F', '\uFEA3', '\uFEA7', '\0', '\0', '\0', '\0', '\uFEB3', '\uFEB7',
			'\uFEBB', '\uFEBF', '\uFEC3', '\uFEC7', '\uFECB', '\uFECF', '\uFED3', '\uFED7', '\uFEDB', '\uFEDF',
			'\uFEE3', '\uFEE7', '\uFEEB', '\0', '\uFBE8', '\uFEF3', '\0', '\0', '\uFB68', '\uFB60',
			'\uFB54', '\uFB58', '\uFB64', '\uFB5C', '\uFB78', '\uFB74', '\uFB7C', '\uFB80', '\0', '\0',
			'\0', '\0', '\0', '\0', '\uFB6C', '\uFB70', '\uFB90', '\uFBD5', '\uFB94', '\uFB9C',
			'\uFB98', '\0', '\uFBA2', '\uFBAC', '\0', '\uFBA8', '\0', '\0', '\0', '\0',
			'\0', '\0', '\uFBFE', '\uFBE6', '\0', '\0',
		};

		/// <summary>
		/// Medial forms, used when the letter joins both neighbours; its \0 slots fall at the same
		/// places as those of FormInitial.
		/// </summary>
		private static readonly char[] FormMedial = new char[]
		{
			'\0', '\0', '\0', '\0', '\0', '\uFE8C', '\0', '\uFE92', '\0', '\uFE98',
			'\uFE9C', '\uFEA0', '\uFEA4', '\uFEA8', '\0', '\0', '\0', '\0', '\uFEB4', '\uFEB8',
			'\uFEBC', '\uFEC0', '\uFEC4', '\uFEC8', '\uFECC', '\uFED0', '\uFED4', '\uFED8', '\uFEDC', '\uFEE0',
			'\uFEE4', '\uFEE8', '\uFEEC', '\0', '\uFBE9', '\uFEF4', '\0', '\0', '\uFB69', '\uFB61',
			'\uFB55', '\uFB59', '\uFB65', '\uFB5D', '\uFB79', '\uFB75', '\uFB7D', '\uFB81', '\0', '\0',
			'\0', '\0', '\0', '\0', '\uFB6D', '\uFB71', '\uFB91', '\uFBD6', '\uFB95', '\uFB9D',
			'\uFB99', '\0', '\uFBA3', '\uFBAD', '\0', '\uFBA9', '\0', '\0', '\0', '\0',
			'\0', '\0', '\uFBFF', '\uFBE7', '\0', '\0',
		};

		// Ligatures of LAM (U+0644) with the alef that follows it.
		private static readonly char[] LamAlefBase = new char[]
		{
			'\u0622', '\u0623', '\u0625', '\u0627',
		};

		/// <summary>
		/// Isolated ligatures, slot for slot with LamAlefBase, chosen when the LAM does not join
		/// the character before it; Shape then skips the alef, so two characters become one.
		/// </summary>
		private static readonly char[] LamAlefIsolated = new char[]
		{
			'\uFEF5', '\uFEF7', '\uFEF9', '\uFEFB',
		};

		/// <summary>
		/// Final ligatures, chosen when the LAM joins the previous character; with no initial or
		/// medial arrays, what follows the alef never changes the ligature's form.
		/// </summary>
		private static readonly char[] LamAlefFinal = new char[]
		{
			'\uFEF6', '\uFEF8', '\uFEFA', '\uFEFC',
		};
	}
}
