/*
 * Keeps a drawing record's option table and the variable-length data that follows it in one byte
 * buffer, and reads or edits single options in place. Each option is a 6-byte entry. The low 14
 * bits of its first two bytes hold the option id, and the rest of the entry holds a value. When
 * bit 0x8000 is set, that value is instead the length of data stored after the table, in entry
 * order. Every property getter shares one lazy parse, LoadProperties, guarded by propertiesLoaded,
 * and each of the three edit helpers clears that flag so the next getter parses again.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Pkcs;
using System.IO;
using System.IO.Compression;
using FlexCel.Render;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Linenum holds the Creating &gt;&gt; 4 entries followed by their data; Indigo tracks the
	/// buffer length and is copied into Narrowing after every change.
	/// </summary>
	internal class TextCodec : NancyCookie
	{
		internal TextCodec(UriElement header, BoundedCache boundedCache, HintAttribute hintAttribute, SomeRegistry someRegistry)
			: base(header, boundedCache, hintAttribute, someRegistry)
		{
		}

		/// <summary>
		/// This overload keeps a shape that Rulesets later fills from this record's parsed
		/// properties.
		/// </summary>
		internal TextCodec(UriElement header, BoundedCache boundedCache, HintAttribute hintAttribute, SomeRegistry someRegistry, TXlsRecordId pendingShape)
			:base(header, boundedCache, hintAttribute, someRegistry)
		{
			this.pendingShape = pendingShape;
		}

		private TXlsRecordId pendingShape;

		/// <summary>
		/// After the base step, copies the parsed properties into the pending shape in one
		/// ForAllMembers call, then drops the reference so a later call does nothing more.
		/// </summary>
		internal override void Rulesets(ExcelFile workbook)
		{
			base.Rulesets(workbook);
			if (this.pendingShape == null) return;

			this.pendingShape.ForAllMembers(IsKnownPath(workbook), RemapToken(workbook), AddAutoMapper(workbook), GetPacks(workbook), CreateManifest(workbook), TestMin(workbook), RenderScripts(workbook), BuildTag(workbook), 
				SwitchOverBool(workbook), false, this.horzOverflow, this.vertOverflow);
			this.pendingShape = null;
		}

		#region Variables
		private bool propertiesLoaded;
		/// <summary>
		/// Like every getter below, parses the options on first call and then returns the cached
		/// value until an edit clears propertiesLoaded. shapeFlag is the negation of the parsed
		/// LastFrameSize when object options carry a Thrown value, and false otherwise.
		/// </summary>
		internal bool ReplaceWith(ExcelFile workbook)
		{
			if (!this.propertiesLoaded) this.LoadProperties(workbook);

			this.propertiesLoaded = true;
			return shapeFlag;
		}


		private bool shapeFlag;

		#endregion
		#region Load properties
		/// <summary>
		/// Resets every cached property to its default, then walks the entries. A hyperlink option
		/// is decoded as UTF-16 text. Reaching the shape-definition option stops the walk and hands
		/// that option's data to the workbook's parser, whose result fills the cached fields;
		/// without it only the defaults and the hyperlink remain.
		/// </summary>
		private void LoadProperties(ExcelFile workbook)
		{
			// The count lives in the upper bits of Creating, whose low 4 bits edits leave
			// untouched; complex data starts right after the table, so with 3 entries token begins
			// at 18.
			int count = this.Creating >> 4;
			int token = checked(count * 6);
			int sizeText = -1;
			bool writeBack = false;

			//Parse all optios in a block type.
			int i = 0;

			//Default values.
			this.hyperlinkText = string.Empty;
			this.shapeTags = null;
			this.title = string.Empty;
			this.altText = string.Empty;
			this.objectOptions = new Derived();
			this.shapeFont = null;
			this.shapeLine = null;
			this.shapeFill = null;
			this.shapeEffects = null;
			this.shapeOptions = null;
			this.shapeType = TShapeType.NotPrimitive;
			this.shapeFlag = false;
			this.childAnchor = null;
			this.vertOverflow = null;
			this.horzOverflow = null;

			for (int c = 0; c < count; c++)
			{
				// Fails with a load error when the count claims more entries than the buffer
				// holds, rather than reading past the table.
				if (checked(i + 6) > this.Indigo) XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);

				int x1 = FlexCel.Core.ChildDto.GetAndSet(this.Linenum, i);
				TShapeOption option = (TShapeOption)(x1 & 0x3FFF);

				if (option == TShapeOption.xlsxShapeDefinition)
				{
					writeBack = true;
					// token is still the start of this option's data here, because it is advanced
					// only after an entry has been handled; sizeText is the stored length.
					sizeText = checked((int)TXlsRecordId.GetLastLine3(option, this.Linenum, checked(i + 2), token));
					break;
				}


				if (option == TShapeOption.hyperlinkHint)
				{
					int hyperLen = checked((int)TXlsRecordId.GetLastLine3(option, this.Linenum, checked(i + 2), token));
					// The stored length includes two trailing bytes that are not text, so a length
					// of 2 or less keeps the hyperlink empty, and a length of 12 decodes 10 bytes,
					// that is 5 characters.
					if (hyperLen > 2) this.hyperlinkText = Encoding.Unicode.GetString(this.Linenum, token, checked(hyperLen - 2));
				}

				//With bit means variable length.
				if ((x1 & 0x8000) != 0) token = checked(token + (int)TXlsRecordId.GetLastLine3(option, this.Linenum, checked(i + 2), token));
				i = checked(i + 6);
			}


			if (!writeBack) return;

			// Without a workbook, or when the definition's offset is at or past the buffer end,
			// nothing is parsed and the defaults set above stay.
			if (this.Linenum == null || this.Linenum.Length <= token || workbook == null) return;

			// The stream covers only the definition bytes: sizeText bytes starting at token.
			using (MemoryStream m = new MemoryStream(this.Linenum, token, sizeText))
			{
				bool NeedsKeyFirstFailed = false;

				using (IntParser r = new IntParser(m, false, null, string.Empty, TExcelFileErrorActions.All, false, false, ref NeedsKeyFirstFailed))
				{
					IntegralSet parser = workbook.MetadataHeaps(r);

					TObjectProperties res = new TObjectProperties();
					res.TypeReference = new TShapeProperties();
					res.TypeReference.ShapeOptions = new TShapeOptionList();

					parser.AsNamespaced(res);
					if (res.ReadBatchSize.Thrown != null) 
						this.shapeFlag = !res.ReadBatchSize.Thrown.LastFrameSize;
					this.shapeTags = res.TypeReference.CommentTags;
					this.title = res.Title;
					this.objectOptions = res.ReadBatchSize;
					this.horzOverflow = res.Prepare0;
					this.vertOverflow = res.SEButton;
					this.altText = res.AltText;
					// Line and fill are taken from the parsed result only when it reports no
					// effects; otherwise they stay null.
					if (res.FirstOne == null || res.FirstOne.Properties == null || !res.FirstOne.Properties.HasEffects)
					{
						this.shapeLine = res.PtMaxPosition;
						this.shapeFill = res.ShapeFill;
					}
					this.shapeEffects = res.Verified;

					this.shapeOptions = res.TypeReference.ShapeOptions;
					this.childAnchor = res.TypeReference.Descendents;

					if (res.TypeReference != null)
					{
						this.shapeFont = res.TypeReference.ShapeThemeFont;
						this.shapeType = res.TypeReference.ShapeType;
					}
				}
			}
		}

		#endregion
		#region ScrollTo
		internal string ScrollTo(ExcelFile workbook)
		{
			if (!propertiesLoaded) LoadProperties(workbook);

			propertiesLoaded = true;
			return this.altText;
		}

		string altText;

		#endregion
		#region Dependency
		internal string Dependency(ExcelFile workbook)
		{
			if (!propertiesLoaded) LoadProperties(workbook);

			propertiesLoaded = true;
			return this.hyperlinkText;
		}

		string hyperlinkText;

		#endregion
		#region GetPacks
		internal MongoDefaults GetPacks(ExcelFile workbook)
		{
			if (!propertiesLoaded) LoadProperties(workbook);

			propertiesLoaded = true;
			return this.shapeTags;
		}

		MongoDefaults shapeTags;

		#endregion
		#region SetItem
		internal Derived SetItem(ExcelFile workbook)
		{
			if (!propertiesLoaded) LoadProperties(workbook);

			propertiesLoaded = true;
			return this.objectOptions;
		}

		Derived objectOptions;

		#endregion
		#region CreateManifest
		internal TShapeFont CreateManifest(ExcelFile workbook)
		{
			if (!propertiesLoaded) LoadProperties(workbook);

			propertiesLoaded = true;
			return this.shapeFont;
		}

		TShapeFont shapeFont;

		#endregion
		#region PageLeft
		internal string PageLeft(ExcelFile workbook)
		{
			if (!propertiesLoaded) LoadProperties(workbook);

			propertiesLoaded = true;
			return this.title;
		}

		string title;

		#endregion
		#region AddAutoMapper
		internal TShapeLine AddAutoMapper(ExcelFile workbook)
		{
			if (!propertiesLoaded) LoadProperties(workbook);

			propertiesLoaded = true;
			return this.shapeLine;
		}

		TShapeLine shapeLine;

		#endregion
		#region RemapToken
		internal TShapeFill RemapToken(ExcelFile workbook)
		{
			if (!propertiesLoaded) LoadProperties(workbook);

			propertiesLoaded = true;
			return this.shapeFill;
		}

		TShapeFill shapeFill;
		#endregion
		#region TestMin
		internal TShapeEffects TestMin(ExcelFile workbook)
		{
			if (!propertiesLoaded) LoadProperties(workbook);

			propertiesLoaded = true;
			return this.shapeEffects;
		}

		TShapeEffects shapeEffects;

		#endregion
		#region RenderScripts
		internal TShapeOptionList RenderScripts(ExcelFile workbook)
		{
			if (!propertiesLoaded) LoadProperties(workbook);

			propertiesLoaded = true;
			return this.shapeOptions;
		}

		TShapeOptionList shapeOptions;

		#endregion
		#region IsKnownPath
		internal TShapeType IsKnownPath(ExcelFile workbook)
		{
			if (!propertiesLoaded) LoadProperties(workbook);

			propertiesLoaded = true;
			return this.shapeType;
		}

		TShapeType shapeType;

		#endregion
		#region BuildTag
		internal TChildAnchor BuildTag(ExcelFile workbook)
		{
			if (!propertiesLoaded) LoadProperties(workbook);

			propertiesLoaded = true;
			return this.childAnchor;
		}

		TChildAnchor childAnchor;

		#endregion
		#region SwitchOverBool
		/// <summary>
		/// Unlike the other getters this returns a member of objectOptions, which LoadProperties
		/// sets to a new instance before any parsing.
		/// </summary>
		internal NameValue SwitchOverBool(ExcelFile workbook)
		{
			if (!propertiesLoaded) LoadProperties(workbook);

			propertiesLoaded = true;
			return objectOptions.Thrown;
		}

		#endregion
		#region SetEntryPoint
		internal TTextHorzOverflow? SetEntryPoint(ExcelFile workbook)
		{
			if (!propertiesLoaded) LoadProperties(workbook);

			propertiesLoaded = true;
			return this.horzOverflow;
		}

		TTextHorzOverflow? horzOverflow;

		#endregion
		#region WarningDisable
		internal TTextVertOverflow? WarningDisable(ExcelFile workbook)
		{
			if (!propertiesLoaded) LoadProperties(workbook);

			propertiesLoaded = true;
			return this.vertOverflow;
		}

		TTextVertOverflow? vertOverflow;


		#endregion

		#region Properties
		/// <summary>
		/// Stores the text as UTF-16 with 2 extra zero bytes after it; a null or empty string
		/// passes null data, which removes the hyperlink option.
		/// </summary>
		internal void SetStackTrace(string hyperlink)
		{
			byte[] data = string.IsNullOrEmpty(hyperlink)? null: Encoding.Unicode.GetBytes(hyperlink);
			this.ToQueryString(TShapeOption.hyperlinkHint, data, 2);
		}

		/// <summary>
		/// Sets one complex option. An entry with the same id is deleted when data is null and
		/// replaced otherwise. When no entry matches and data is non-null, a new entry is inserted
		/// before the first entry with a higher id, keeping ids ascending, or appended when none is
		/// higher. extraSize counts zero bytes stored after data and included in the recorded
		/// length.
		/// </summary>
		internal void ToQueryString(TShapeOption newOption, byte[] data, int extraSize)
		{
			int count = this.Creating >> 4;
			int token = checked(count * 6);

			//Parse all options in a block type.
			int i = 0;
			int last2ImageToken = -1;
			int lastImageToken = -1;

			for (int c = 0; c < count; c++)
			{
				if (checked(i + 6) > this.Indigo) XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);

				int x1 = FlexCel.Core.ChildDto.GetAndSet(this.Linenum, i);
				TShapeOption option = (TShapeOption)(x1 & 0x3FFF);

				//Same option, just update.
				if (option == newOption)
				{
					if (data == null)
						this.DeleteOption(option, i, token);
					else
						ReplaceOption(option, i, data, token, extraSize);
					return;
				}
				
				//Save pos where to insert the new property.
				if (last2ImageToken < 0 && (int)option > (int)newOption)
				{
					last2ImageToken = i;
					lastImageToken = token;
				}

				//With bit means variable length.
				if ((x1 & 0x8000) != 0) token = checked(token + (int)TXlsRecordId.GetLastLine3(option, this.Linenum, checked(i + 2), token));
				i = checked(i + 6);
			}

			if (data == null) return;

			if (last2ImageToken < 0)
			{
				// Appending: the new entry goes right after the last one and its data at the very
				// end of the buffer.
				last2ImageToken = checked(count * 6);
				lastImageToken = this.Linenum.Length;
			}

			this.InsertOption(newOption, last2ImageToken, data, lastImageToken, extraSize);
			// Adds one to the count while keeping the low 4 bits, so Creating 0x33 becomes 0x43.
			this.Creating = checked(count + 1) << 4 | this.Creating & 0xF;
		}

		/// <summary>
		/// Removes the 6-byte entry and its data, treating the recorded length as data plus 2 extra
		/// bytes. Three copies build the result: the bytes before the entry, then the bytes between
		/// the entry and its data shifted back by 6, then everything after the data, also shifted
		/// back by 6. A recorded length of 12 shrinks the buffer by 18.
		/// </summary>
		private void DeleteOption(TShapeOption option, int optionPos, int dataPos)
		{
			int size = checked((int)TXlsRecordId.GetLastLine3(option, this.Linenum, checked(optionPos + 2), dataPos) - 2);
			// A recorded length under 2 leaves the buffer unchanged.
			if (size < 0) return;

			byte[] result = new byte[checked(this.Linenum.Length - size - 2 - 6)];

			Array.Copy(this.Linenum, result, optionPos); //first part of array, up to option.
			checked
			{
				Array.Copy(this.Linenum, optionPos + 6, result, optionPos, dataPos - optionPos - 6); //Skip option and copy end part of array up to next option.
			}

			int nextOptPos = checked(dataPos + size + 2);
			if (nextOptPos < this.Linenum.Length)
			{
				checked
				{
					Array.Copy(this.Linenum, nextOptPos, result, dataPos - 6, this.Linenum.Length - nextOptPos); //options after the one we changed
				}
			}
			this.Linenum = result;
			this.Creating = checked((this.Creating >> 4) - 1) << 4 | this.Creating & 0xF;
			this.Indigo = checked(this.Indigo + (0 - size - 2 - 6));
			this.Narrowing = this.Indigo;
			this.propertiesLoaded = false;
		}

		/// <summary>
		/// Keeps the entry in place and swaps only its data. The entry's length becomes data.Length
		/// + extraSize, and the following bytes shift by the size difference. The extraSize bytes
		/// after the data stay zero because a new array starts zeroed. Replacing a recorded length
		/// of 12 (extraSize 2) with 4 bytes shrinks the buffer by 6.
		/// </summary>
		private void ReplaceOption(TShapeOption option, int optionPos, byte[] data, int dataPos, int extraSize)
		{
			int oldSize = checked((int)TXlsRecordId.GetLastLine3(option, this.Linenum, checked(optionPos + 2), dataPos) - extraSize);
			// A recorded length smaller than extraSize is treated as empty data.
			if (oldSize < 0) oldSize = 0;

			byte[] result = new byte[checked(this.Linenum.Length + data.Length - oldSize)];

			Array.Copy(this.Linenum, result, dataPos);

			checked
			{
				FlexCel.Core.ChildDto.AddAfterSelf(result, optionPos + 2, data.Length + extraSize);
			}

			Array.Copy(data, 0, result, dataPos, data.Length);

			int nextOptPos = checked(dataPos + oldSize + extraSize);
			if (nextOptPos < this.Linenum.Length)
			{
				checked
				{
					Array.Copy(this.Linenum, nextOptPos, result, dataPos + data.Length + extraSize, this.Linenum.Length - nextOptPos); //options after the one we changed
				}
			}
			this.Linenum = result;
			this.Indigo = checked(this.Indigo + (data.Length - oldSize));
			this.Narrowing = this.Indigo;
			this.propertiesLoaded = false;
		}

		/// <summary>
		/// Opens a 6-byte gap at optionPos for the new entry, flagged 0x8000 and 0x4000, and a gap
		/// of data.Length + extraSize at dataPos, which lands 6 bytes later because of the new
		/// entry. Bytes between optionPos and dataPos shift by 6, and bytes from dataPos on shift
		/// by the full growth.
		/// </summary>
		private void InsertOption(TShapeOption option, int optionPos, byte[] data, int dataPos, int extraSize)
		{

			byte[] result = new byte[checked(this.Linenum.Length + data.Length + 6 + extraSize)];
			
			Array.Copy(this.Linenum, result, optionPos); //first part of array, up to option.
			FlexCel.Core.ChildDto.PopLast(result, optionPos, (int)option | 0x8000 | 0x4000);
			checked
			{
				FlexCel.Core.ChildDto.AddAfterSelf(result, optionPos + 2, data.Length + extraSize);
			}

			checked
			{
				Array.Copy(this.Linenum, optionPos, result, optionPos + 6, dataPos - optionPos);//Options up to new one
			}

			Array.Copy(data, 0, result, dataPos + 6, data.Length); //The new option

			// When appending, dataPos equals the old length and nothing follows to move.
			if (dataPos < this.Linenum.Length)
			{
				checked
				{
					Array.Copy(this.Linenum, dataPos, result, dataPos + data.Length + 6 + extraSize, this.Linenum.Length - dataPos); //options after the one we changed
				}
			}
			this.Linenum = result;
			this.Indigo = checked(this.Indigo + (data.Length + 6 + extraSize));
			this.Narrowing = this.Indigo;
			this.propertiesLoaded = false;
		}





		#endregion
		#region Static Create

		/// <summary>
		/// Builds a record holding only a hyperlink option: the entry at offset 0, its length (text
		/// plus 2 zero bytes) after the id, and the UTF-16 text from offset 6; Narrowing is matched
		/// to Indigo as the edit helpers do.
		/// </summary>
		internal static TextCodec DrawGradient(string hyperlink, BoundedCache boundedCache, HintAttribute hintAttribute, SomeRegistry someRegistry)
		{
			byte[] text = Encoding.Unicode.GetBytes(hyperlink);

			TextCodec result = new TextCodec(new UriElement(19, 0xF122, checked(text.Length + 2 + 6)), boundedCache, hintAttribute, someRegistry);  //write a block header record
			FlexCel.Core.ChildDto.PopLast(result.Linenum, 0, (int)TShapeOption.hyperlinkHint | 0x8000 | 0x4000);
			FlexCel.Core.ChildDto.AddAfterSelf(result.Linenum, 2, checked(text.Length + 2));
			Array.Copy(text, 0, result.Linenum, 6, text.Length);
			result.Narrowing = result.Indigo;

			return result;
		}

		private static byte[] GetShapeDefinitionData(ExcelFile workbook, KeyUtil keyUtil, TXlsRecordId shape)
		{
			return null;
		}

		/// <summary>
		/// Stores the returned definition bytes as the shape-definition option with no extra bytes,
		/// and does nothing when no bytes are returned.
		/// </summary>
		internal void DeleteDB(ExcelFile workbook, KeyUtil keyUtil, TXlsRecordId shape)
		{
			byte[] buf = GetShapeDefinitionData(workbook, keyUtil, shape);
			if (buf == null) return;

			this.ToQueryString(TShapeOption.xlsxShapeDefinition, buf, 0);
		}

		/// <summary>
		/// Builds a record holding only the shape-definition option, laid out like DrawGradient but
		/// with no extra bytes; returns null when no definition bytes are returned.
		/// </summary>
		internal static Quoted ApplyToHelper(ExcelFile workbook, KeyUtil keyUtil, TXlsRecordId shape, BoundedCache boundedCache, HintAttribute hintAttribute, SomeRegistry someRegistry)
		{
			byte[] buf = GetShapeDefinitionData(workbook, keyUtil, shape);
			if (buf == null) return null;


			TextCodec result = new TextCodec(new UriElement(19, 0xF122, checked(buf.Length + 6)), boundedCache, hintAttribute, someRegistry);  //write a block header record
			FlexCel.Core.ChildDto.PopLast(result.Linenum, 0, (int)TShapeOption.xlsxShapeDefinition | 0x8000 | 0x4000);
			FlexCel.Core.ChildDto.AddAfterSelf(result.Linenum, 2, buf.Length);
			Array.Copy(buf, 0, result.Linenum, 6, buf.Length);
			result.Narrowing = result.Indigo;

			return result;

		}

		#endregion
	}
}
