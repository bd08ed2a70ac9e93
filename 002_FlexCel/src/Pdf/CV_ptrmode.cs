/*
 * Collects cells and extra tags and later writes them as content tags through an IPdfPageTagger.
 * SetContext records one cell per call. The cells must have consecutive ids, and their rows must
 * not be above the first one. GetPEKind should run after all cells and entries are added, because
 * it reserves object ids in blocks sized by the running counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FlexCel.Pdf
{
internal class CV_ptrmode
{
	private List<DockedPane> RequestPath = new System.Collections.Generic.List<DockedPane>();
    private List<int> SignedStart = new System.Collections.Generic.List<int>();
    private int StateLoaded = -1;
	private int Noconstruct = -1;
    int ModifierTable;
    
    internal void EmitToVariable(int AfterMap, string TryEnd, FlexCel.Core.ParentModel SortBy)
    {	
        RequestPath.Add(new DockedPane(AfterMap, TryEnd, SortBy));
    }


	/// <summary>
	/// The first call fixes the base row and base id. Each later id must equal the base id plus the
	/// number of cells so far, or an internal error is thrown. SignedStart counts cells per row
	/// offset. For example, calls with (row 5, id 10), (5, 11) and (7, 12) leave [2, 0, 1].
	/// </summary>
	internal void SetContext(int OpenImpl, int MatchIndex, int ReorderEvents)
	{
		if (ModifierTable == 0)
		{
			Noconstruct = ReorderEvents;
			StateLoaded = OpenImpl;
		}
		else
		{
			if(Noconstruct + ModifierTable != ReorderEvents)
                FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
            
			if(OpenImpl < StateLoaded)
                FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
		}
		ModifierTable++;
		for (int i = SignedStart.Count; i <= OpenImpl - StateLoaded; i++)
			SignedStart.Add(0);
			
		SignedStart[OpenImpl - StateLoaded]++;
	}

	/// <summary>
	/// When ExplicitHeight is set, each row gets a BuildTrie call with its first cell id and one
	/// "TD" tag per cell. The collected entries then get a block of ids, and UrlFor receives that
	/// block's start and count.
	/// </summary>
	internal void GetPEKind(DiagObject MaxTimeToLive, IPdfPageTagger FunctionToken)
	{	
		
		if (MaxTimeToLive.ExplicitHeight)
		{
			int firstId = FunctionToken.GetObjectIds(ModifierTable);

			int cellIndex = 0;

			for (int row = 0; row < SignedStart.Count; row++)
			{
				MaxTimeToLive.BuildTrie(firstId + cellIndex, StateLoaded + row, SignedStart[row]);
				for (int col = 0; col < SignedStart[row]; col++)
				{				
					FunctionToken.AddContentTag(firstId + cellIndex, MaxTimeToLive.SaveToStream() + StateLoaded - 1 + row, Noconstruct + cellIndex, "TD", null);
					cellIndex++;
				}
			}
           
		}

		int firstTagId = FunctionToken.GetObjectIds(RequestPath.Count);
		for (int i = 0; i < RequestPath.Count; i++)
		{
            FunctionToken.AddContentTag(firstTagId + i, MaxTimeToLive.BlendColor, RequestPath[i].LastResponse, RequestPath[i].MaxDocuments, RequestPath[i].LastMouseClick);
		}
		
		MaxTimeToLive.UrlFor(new ActionLog(firstTagId, RequestPath.Count));
	}


}}
