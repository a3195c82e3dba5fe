/*
 * Tracks a player's crafting progress through one level's recipe, which is read from the JSON in
 * GameClass.Obj.GemsData. Each recipe row has a first input, an optional second input (each a gem
 * or a prey) and a result that is a gem or a portal. The recipe JSON (_gemLevelData) and the
 * progress rows (_progressData.rows) are kept parallel by row index, and most queries read both.
 * Counts go up through OnPreyEaten, AwardBonusGem and CraftGem, and CraftGem spends them. ToString
 * writes the state in the same format that LoadData parses. GemsData must exist before the rows
 * can be built, so a saved string may be held back and loaded later through LoadData.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//
//	 This class hold the current progress the player has made on a portal level.
//	 The class is initialised with a level number and populates an internal set of
//	 pointers to the goal gem data. It then keeps track of how many prey and gems
//	 have been obtained for each portal type needed.
//	 This can then be saved and loaded as a string split by '^'.
//

public class GemProgressDataClass
{
	/// <summary>
	/// Separates fields inside one group. For example, "3-1" is level 3 in portal state 1, and
	/// "0-4" is id index 0 with a count of 4.
	/// </summary>
	private const char SEPARATOR_1 = '-';
	/// <summary>
	/// Separates groups. The first group is level and portal state, and each later group is one
	/// input slot, as in "3-1^0-4^1-2".
	/// </summary>
	private const char SEPARATOR_2 = '^';
	
	/// <summary>
	/// Holds the raw saved string until GemsData is available. LoadData sets it back to null once
	/// it has loaded.
	/// </summary>
	private string	_gemProgressDataToLoad;

	/// <summary>
	/// Set only after the rows are built. LoadData does nothing while this is true.
	/// </summary>
	private bool	_ready;
	private int		_portalLevel;
	private bool	_portalCrafted;
	private bool	_portalOpened;
	/// <summary>
	/// Ids of the prey-type input slots. OnPreyEaten ignores any prey whose id is not listed here.
	/// </summary>
	private List<int> _preyIdList;
	/// <summary>
	/// The level's recipe rows from GemsData, keyed by the level number as a string. Required
	/// counts and slot types are always read from here, not from the progress rows.
	/// </summary>
	private SimpleJSON.JSONArray _gemLevelData;
	private GemLevelDataClass _progressData;
	
	/// <summary>
	/// Raised by OnPreyEaten only when an eaten prey was counted into a slot.
	/// </summary>
	public 	event EventHandler PREY_EATEN;

	public GemProgressDataClass (string inGemData )
	{
		// A null string leaves the object not ready until InitialiseFromLevel or a later LoadData
		// fills it.
		InitialiseFromData (inGemData);
	}

	//
	//	 Called to initialise class from saved data
	//
	public void InitialiseFromData(string inGemProgressData)
	{
		_gemProgressDataToLoad = inGemProgressData;
		
		_ready = false;
		
		// With no GemsData yet, the string stays stored and LoadData must be called once GemsData
		// has loaded.
		if(GameClass.Obj.GemsData == null)
		{
			return;
		}
		
		if(_gemProgressDataToLoad != null)
		{
			LoadData();		
		}

	}
	
	//
	//	 Called to initialise class from a level number
	//
	public void InitialiseFromLevel( int inLevel )
	{
		
		// Builds fresh progress for a level: every count is 0 and every slot uses its first
		// alternative id. It throws if GemsData is missing or has no entry for this level.
		if(GameClass.Obj.GemsData != null )
		{
			if(GameClass.Obj.GemsData[inLevel.ToString()] != null)
			{
				_gemLevelData		= GameClass.Obj.GemsData[inLevel.ToString()].AsArray;
				_portalLevel		= inLevel;
				_portalCrafted		= false;
				_portalOpened		= false;
				_progressData		= new GemLevelDataClass( _portalLevel );
				_preyIdList			= new List<int>();

				for(int i=0; i<_gemLevelData.Count;i++)
				{
					GemLevelRowDataClass rowData = new GemLevelRowDataClass();

					SimpleJSON.JSONClass jsonRow	= _gemLevelData[i].AsObject;
					
					if(jsonRow.ContainsKey("first"))
					{
						rowData.first = new GemLevelRowItemDataClass();
						rowData.first.progressIdIndex = 0;
						SimpleJSON.JSONArray jsonIds = jsonRow["first"]["id"].AsArray;
						rowData.first.ids = new int[jsonIds.Count];
						for(int idIndex=0; idIndex<jsonIds.Count; idIndex++)
						{
							rowData.first.ids[idIndex] = jsonIds[idIndex].AsInt;
						}							
						// Index 0 of the id alternatives is chosen, matching progressIdIndex 0, so
						// ToString saves "0" for this slot.
						rowData.first.id = rowData.first.ids[0];
						rowData.first.count  = 0;
						rowData.first.SetGemType(jsonRow["first"]["type"].Value);
						// Prey ids are collected so OnPreyEaten can quickly reject prey the level
						// does not use.
						if(jsonRow["first"]["type"].Value == "prey")
						{
							_preyIdList.Add(rowData.first.id);
						}
					}
					
					if(jsonRow.ContainsKey("second"))
					{
						rowData.second = new GemLevelRowItemDataClass();
						rowData.second.progressIdIndex = 0;
						SimpleJSON.JSONArray jsonIds = jsonRow["second"]["id"].AsArray;
						rowData.second.ids = new int[jsonIds.Count];
						for(int idIndex=0; idIndex<jsonIds.Count; idIndex++)
						{
							rowData.second.ids[idIndex] = jsonIds[idIndex].AsInt;
						}											
						rowData.second.id = rowData.second.ids[0];
						rowData.second.count  = 0;
						rowData.second.SetGemType(jsonRow["second"]["type"].Value);
						if(jsonRow["second"]["type"].Value == "prey")
						{
							_preyIdList.Add(rowData.second.id);
						}
					}
					
					rowData.result = new GemLevelRowResultDataClass();
					// Any result type other than "gem" is taken to be a portal.
					rowData.result.type = jsonRow["result"]["type"].Value == "gem" ? GemItemType.gem : GemItemType.portal;
					rowData.result.id = jsonRow["result"]["id"].AsInt;

					_progressData.rows.Add( rowData );
				}
			
				_ready				= true;
			}
			else
			{
				throw new System.Exception(inLevel.ToString() + " is greater than GemsData levels");
			}
		}
		else
		{
			throw new System.Exception("GemsData is not available");
		}
	}
	
	//
	//	Should be called once JSON data is complete. Checks valid and loads.
	//
	public void LoadData()
	{
		// Returns early if already ready, so it cannot overwrite progress built by
		// InitialiseFromLevel or by an earlier load.
		if(Ready)
		{
			return;
		}
		
		bool					firstItem;
		int						rowIndex;
		GemLevelRowDataClass 	row;
		string[] 				fullData		= _gemProgressDataToLoad.Split( SEPARATOR_2 );
		string[] 				portalsData		= fullData[0].Split( SEPARATOR_1 );
		
		_portalLevel	= int.Parse(portalsData[0]);
		// State digit "2" means opened, and opened also implies crafted. "1" means crafted only,
		// and any other value means neither.
		_portalOpened	= portalsData[1] == "2";
		_portalCrafted	= portalsData[1] == "1" || _portalOpened;
		
		_gemLevelData	= GameClass.Obj.GemsData[_portalLevel.ToString()].AsArray;
		_preyIdList 	= new List<int>();
		
		_progressData 	= new GemLevelDataClass( _portalLevel );
		// Empty rows are added first so rowIndex lookups below succeed even when the saved string
		// lists fewer slots. Unlisted rows keep null slots and a null result.
		for(int i=0; i<_gemLevelData.Count;i++)
		{
			_progressData.rows.Add(new GemLevelRowDataClass());
		}
		
		// Group i (from 1) is the (i-1)th slot when you count every row's first slot and then its
		// second slot in row order. GetItemObject turns that flat offset into a row and a slot,
		// and offsets past the end give null and are skipped.
		for(int i=1; i<fullData.Length; i++)
		{
			string[]	itemData			= fullData[i].Split( SEPARATOR_1 );
			int			checkedIDIndex		= int.Parse( itemData[0] );
			int			count				= int.Parse( itemData[1] );

			SimpleJSON.JSONClass	jsonRow	= GetItemObject( (i-1), out rowIndex, out firstItem );
			
			if(jsonRow != null)
			{
				row				= _progressData.rows[ rowIndex ];
				SimpleJSON.JSONClass	rowData					= _gemLevelData[ rowIndex ].AsObject;

				if(firstItem)
				{
					row.first 		= new GemLevelRowItemDataClass();
					row.first.progressIdIndex = checkedIDIndex;
					SimpleJSON.JSONArray		jsonIds = rowData["first"]["id"].AsArray;
					row.first.ids = new int[jsonIds.Count];
					for(int idIndex=0; idIndex<jsonIds.Count; idIndex++)
					{
						row.first.ids[idIndex] = jsonIds[idIndex].AsInt;
					}
					// The saved id index chooses which alternative id from the recipe this slot
					// uses.
					row.first.id = row.first.ids[checkedIDIndex];
					row.first.count 	= count;
					row.first.SetGemType(rowData["first"]["type"].Value);
					// A gem id with no colour gets the colour that AssignGemIDFromPreyEquation
					// finds for its symbol, combined with a bitwise OR.
					if(rowData["first"]["type"].Value == "gem" && GemDataClass.GemHasNoColour(row.first.id))
					{
						int preyEquationID = AssignGemIDFromPreyEquation(row.first.id);
						row.first.id |= preyEquationID;
					}
					else if(rowData["first"]["type"].Value == "prey")
					{
						_preyIdList.Add(row.first.id);
					}
				}
				else
				{
					row.second 		= new GemLevelRowItemDataClass();
					row.second.progressIdIndex = checkedIDIndex;
					SimpleJSON.JSONArray		jsonIds = rowData["second"]["id"].AsArray;
					row.second.ids = new int[jsonIds.Count];
					for(int idIndex=0; idIndex<jsonIds.Count; idIndex++)
					{
						row.second.ids[idIndex] = jsonIds[idIndex].AsInt;
					}					
					row.second.id = row.second.ids[checkedIDIndex];
					
					row.second.count 	= count;
					row.second.SetGemType(rowData["second"]["type"].Value);
					if(rowData["second"]["type"].Value == "gem" && GemDataClass.GemHasNoColour(row.second.id))
					{
						int preyEquationID = AssignGemIDFromPreyEquation(row.second.id);
						row.second.id |= preyEquationID;
					}
					else if(rowData["second"]["type"].Value == "prey")
					{
						_preyIdList.Add(row.second.id);
					}
				}
				
				row.result		= new GemLevelRowResultDataClass();
				
				if(rowData["result"]["type"].Value == "gem")
				{
					row.result.type = GemItemType.gem;
					row.result.id	= rowData["result"]["id"].AsInt;			
					if(GemDataClass.GemHasNoColour(row.result.id))
					{
						// A colourless result gem is replaced by its symbol combined with the
						// colour taken from its row's inputs.
						row.result.id = AssignGemIDFromPreyEquation(row.result.id);
					}

				}
				else
				{
					row.result.type = GemItemType.portal;
					row.result.id	= rowData["result"]["id"].AsInt;						
				}
				
			}
		}
		
		_ready					= true;
		_gemProgressDataToLoad 	= null;
	
	}
	
	/// <summary>
	/// Maps a flat slot offset to a row and a slot. Each row adds one for first and one more if it
	/// has second. With rows [first+second, first, first+second], offsets 0 to 4 map to (0,first),
	/// (0,second), (1,first), (2,first), (2,second). An offset past the end gives -1, false and
	/// null.
	/// </summary>
	private SimpleJSON.JSONClass	GetItemObject( int inOffset, out int outRowIndex, out bool outFirstItemInRow)
	{
		int currentIndex = 0;
		for(int rowIndex=0; rowIndex<_gemLevelData.Count; rowIndex++)
		{
			if(inOffset == currentIndex)
			{
				outRowIndex = rowIndex;
				outFirstItemInRow = true;
				return _gemLevelData[rowIndex]["first"].AsObject;
			}
		
			currentIndex++;
			
			if(_gemLevelData[rowIndex].ContainsKey("second"))
			{
				if(inOffset == currentIndex)
				{
					outRowIndex = rowIndex;
					outFirstItemInRow = false;
					return _gemLevelData[rowIndex]["second"].AsObject;
				}
			
				currentIndex++;
			}
		}	
		
		outRowIndex = -1;
		outFirstItemInRow = false;
		return null;	
	}
	
	/// <summary>
	/// Finds a row whose gem result has this symbol. It takes the colour from the first gem input,
	/// then the second gem input, then the first prey, then the second prey, stopping at the first
	/// nonzero colour, and returns that colour ORed with the symbol. If no row matches, the symbol
	/// is returned unchanged.
	/// </summary>
	public int AssignGemIDFromPreyEquation(int inGemSymbol)
	{
		for(int rowIndex=0; rowIndex<_gemLevelData.Count; rowIndex++)
		{
			GemLevelRowDataClass	row		= _progressData.rows[ rowIndex ];

			if(row.result.type == GemItemType.gem)
			{
				// Result ids may already carry a colour, so only their symbol part is compared.
				if(GemDataClass.GemSymbolFromID(row.result.id) == inGemSymbol) //strip down gem ids to just symbol id before checking
				{
					int gemColour = 0;
					
					if(row.first.type == GemItemType.gem)
					{
						gemColour = GemDataClass.GemColourFromID (row.first.id);
					}
					if(gemColour == 0 && row.second != null && row.second.type == GemItemType.gem)
					{
						gemColour = GemDataClass.GemColourFromID (row.second.id);
					}
					if(gemColour == 0 && row.first.type == GemItemType.prey)
					{
						gemColour = GemDataClass.GemColourFromPreyID(row.first.id);
					}
					if(gemColour == 0 && row.second != null &&row.second.type == GemItemType.prey)
					{
						gemColour = GemDataClass.GemColourFromPreyID(row.second.id);
					}
					
					return gemColour | inGemSymbol;
				}
			}
		}	
		
		return inGemSymbol;
	}
	
	public int PortalLevel
	{
		get {return _portalLevel;}
	}
	
	public bool PortalCrafted
	{
		get {return _portalCrafted;}
	}
	
	public bool PortalOpened
	{
		get {return _portalOpened;}
	}
	
	/// <summary>
	/// Only the opened flag is set here. ToString still writes "2" for opened, and LoadData then
	/// sets crafted as well.
	/// </summary>
	public void SetPortalOpened()
	{
		_portalOpened = true;
	}
	
	/// <summary>
	/// Assumes the row has a second slot when inFirstItem is false. Check RowHasSecond first.
	/// </summary>
	public int ItemIDIndexForRow( int inRow, bool inFirstItem)
	{
		GemLevelRowDataClass	row		= _progressData.rows[ inRow ];
		
		if(inFirstItem)
		{
			return row.first.progressIdIndex;
		}
		
		return row.second.progressIdIndex;
	}	
	
	/// <summary>
	/// Unlike the other slot accessors, this returns 0 for a missing second slot instead of reading
	/// it.
	/// </summary>
	public int	ItemIDForRow( int inRow, bool inFirstItem)
	{
		GemLevelRowDataClass	row		= _progressData.rows[ inRow ];

		if(inFirstItem)
		{
			return row.first.id;
		}
		
		if(row.second == null)
		{
			return 0;
		}
		
		return row.second.id;	
	}
	
	/// <summary>
	/// Current collected count for the slot. Like ItemIDIndexForRow, it needs the second slot to
	/// exist when inFirstItem is false.
	/// </summary>
	public int ItemCollectedForRow( int inRow, bool inFirstItem)
	{
		GemLevelRowDataClass	row		= _progressData.rows[ inRow ];

		if(inFirstItem)
		{
			return row.first.count;
		}
		
		return row.second.count;
	}
	
	/// <summary>
	/// Returns the count one craft needs, read from the recipe JSON rather than from progress.
	/// </summary>
	public int ItemCountForRow( int inRow, bool inFirstItem)
	{
		string first	= "second";
		
		if(inFirstItem)
		{
			first = "first";
		}
		
		return _gemLevelData[ inRow ][first]["count"].AsInt;
	}
	
	public GemItemType ItemTypeForRow( int inRow, bool inFirstItem)
	{
		GemLevelRowDataClass	row		= _progressData.rows[ inRow ];

		if(inFirstItem)
		{
			return row.first.type;
		}
		
		return row.second.type;	
	}

	public bool RowHasSecond( int inRow )
	{
		bool result = false;
		
		GemLevelRowDataClass	row		= _progressData.rows[ inRow ];

		if(row.second != null)
		{
			result = true;
		}
		
		return result;	
	}
	
	public GemLevelRowResultDataClass ResultDataForRow( int inRow )
	{
		return _progressData.rows[ inRow ].result;	
	}
	
	public int length
	{
		get {return _progressData.rows.Count;}
	}
	
	public bool Ready
	{
		get {return _ready;}
	}
	
	/// <summary>
	/// Writes the format LoadData reads. Slots are emitted first, then second, row by row, which is
	/// the same order GetItemObject counts them. Example: level 3, crafted, one row with first
	/// (index 0, count 4) and second (index 1, count 2) gives "3-1^0-4^1-2".
	/// </summary>
	public override string ToString()
	{
		string outStr = _portalLevel.ToString() + SEPARATOR_1 + (_portalOpened ? "2" : (_portalCrafted ? "1" : "0"));

		for(int i=0; i<_progressData.rows.Count; i++)
		{
			GemLevelRowDataClass	row		= _progressData.rows[ i ];
			
			if(row.first != null)
			{
				outStr = outStr + SEPARATOR_2 + row.first.progressIdIndex + SEPARATOR_1 + row.first.count;
			}
			
			if(row.second != null)
			{
				outStr = outStr + SEPARATOR_2 + row.second.progressIdIndex + SEPARATOR_1 + row.second.count;
			}
		}
		
		return outStr;
	}
	
	/// <summary>
	/// Counts an eaten prey only while no portal is crafted and the id is in _preyIdList. Rows are
	/// scanned in order, completed rows are skipped, and the scan stops after the first row with a
	/// matching prey slot. outAccumulated gets that slot's new count, or -1 when nothing was
	/// counted.
	/// </summary>
	public void OnPreyEaten(int inPreyID, out bool outFirst, out int outRowIndex, out int outAccumulated)
	{
		bool found = false;
		int accumulated = -1;
		outFirst = false;
		outRowIndex = -1;

		if(!PortalCrafted && _preyIdList.IndexOf(inPreyID) >= 0)
		{
			for(int i=0; i<_progressData.rows.Count && !found; i++)
			{
				// A completed row no longer collects prey, so a prey used by several rows goes to
				// the first one still in progress.
				bool isRowCompleted = IsRowCompleted(i);
				if(!isRowCompleted)
				{
					GemLevelRowDataClass	row		= _progressData.rows[ i ];
			
					SimpleJSON.JSONClass	jsonRow	= _gemLevelData[ i ].AsObject;

					if(row.first != null)
					{
						if(inPreyID == row.first.id && jsonRow["first"]["type"].Value == "prey")
						{
							accumulated 		= row.first.count + 1;
							row.first.count 	= accumulated;
							found 		= true;
							outFirst 	= true;
							outRowIndex = i;
						}
					}
					
					if(row.second != null)
					{
						if(inPreyID == row.second.id && jsonRow["second"]["type"].Value == "prey")
						{
							accumulated 		= row.second.count + 1;
							row.second.count 	= accumulated;
							found 		= true;
							outFirst 	= false;
							outRowIndex	= i;
						}
					}
				}
			}
			
			outAccumulated		= accumulated;
			
			if(found)
			{
				if(PREY_EATEN != null)
				{
					PREY_EATEN(this, EventArgs.Empty);
				}
			}
		}
		else
		{
			outAccumulated		= -1; //default return if prey not wanted or not found.
		}
	}
	
	public List<int> PreyIdList {get {return _preyIdList;}}
	
	/// <summary>
	/// A row can be crafted when every slot it has holds at least the required count. A row with no
	/// slots is always craftable.
	/// </summary>
	public bool CanCraftRow( int inRow )
	{
		bool canCraft = true;
			
		GemLevelRowDataClass	row		= _progressData.rows[ inRow ];
	
		if(row.first != null)
		{
			if(row.first.count < _gemLevelData[ inRow ]["first"]["count"].AsInt)
			{
				canCraft = false;
			}
		}
			
		if(canCraft)
		{
			if(row.second != null)
			{
				if(row.second.count < _gemLevelData[ inRow ]["second"]["count"].AsInt)
				{
					canCraft = false;
				}
			}
		}
		
		return canCraft;
	}
	
	/// <summary>
	/// Spends the required counts from each slot. A portal result marks the portal as crafted. A
	/// gem result adds one to the first slot found by FindCraftedGemTargetPoint, and if no slot
	/// matches, the crafted gem is not recorded anywhere.
	/// </summary>
	public void CraftGem( int inRow )
	{
		if(CanCraftRow(inRow))
		{
			GemLevelRowDataClass	row		= _progressData.rows[ inRow ];
		
			if(row.first != null)
			{
				row.first.count -= _gemLevelData[ inRow ]["first"]["count"].AsInt;
			}
			if(row.second != null)
			{
				row.second.count -= _gemLevelData[ inRow ]["second"]["count"].AsInt;
			}
			
			SimpleJSON.JSONClass	jsonRow	= _gemLevelData[ inRow ]["result"].AsObject;
			
			if(jsonRow["type"].Value == "portal")
			{
				OnPortalCreated(jsonRow["id"].AsInt);
			}
			else
			{
				int firstRow;
				int rowIndex;
				
				FindCraftedGemTargetPoint( inRow, out firstRow, out rowIndex );
				
				if(firstRow >= 0 && rowIndex >= 0)
				{
					if(firstRow == 0)
					{
						_progressData.rows[rowIndex].first.count++;
					}
					else
					{
						_progressData.rows[rowIndex].second.count++;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// The portal level passed in is not used. Only the crafted flag changes.
	/// </summary>
	private void OnPortalCreated(int inPortalLevel)
	{
		_portalCrafted = true;
	}
	
	/// <summary>
	/// Looks for the first slot, in row order and first before second, whose type equals the
	/// crafted result's type and whose id has the same symbol. outItem is 0 for first and 1 for
	/// second, and both outputs stay -1 when nothing matches. Colour is ignored because only
	/// symbols are compared.
	/// </summary>
	public void FindCraftedGemTargetPoint(int inRowCrafted ,out int outItem, out int outRowIndex)
	{
		outItem = -1;
		outRowIndex = -1;
		
		SimpleJSON.JSONClass	jsonCraftedRow	= _gemLevelData[ inRowCrafted ]["result"].AsObject;
		
		for(int rowIndex=0; rowIndex<_gemLevelData.Count; rowIndex++)
		{
			SimpleJSON.JSONClass	jsonRow	= _gemLevelData[ rowIndex ].AsObject;
			
			if(jsonRow.ContainsKey("first"))
			{
				if(jsonRow["first"]["type"].Value == jsonCraftedRow["type"].Value)
				{
					if(GemDataClass.GemSymbolFromID(ItemIDForRow(rowIndex, true)) == GemDataClass.GemSymbolFromID(jsonCraftedRow["id"].AsInt))
					{
						outItem = 0;
						outRowIndex = rowIndex;
						break;
					}
				}
			}
			
			if(jsonRow.ContainsKey("second"))
			{
				if(jsonRow["second"]["type"].Value == jsonCraftedRow["type"].Value)
				{
					if(GemDataClass.GemSymbolFromID(ItemIDForRow(rowIndex, false)) == GemDataClass.GemSymbolFromID(jsonCraftedRow["id"].AsInt))
					{
						outItem = 1;
						outRowIndex = rowIndex;
						break;
					}
				}
			}			
		}
	}
	
	/// <summary>
	/// Adds one to the first gem slot, in row order, whose symbol matches the bonus gem. Prey slots
	/// are never matched, and nothing happens if no slot matches.
	/// </summary>
	public void AwardBonusGem(int inGemId)
	{		
		int gemSymbol = GemDataClass.GemSymbolFromID(inGemId);
		for(int rowIndex=0; rowIndex<_gemLevelData.Count; rowIndex++)
		{
			SimpleJSON.JSONClass	jsonRow	= _gemLevelData[ rowIndex ].AsObject;
			
			if(jsonRow.ContainsKey("first"))
			{
				if(jsonRow["first"]["type"].Value == "gem")
				{
					if(GemDataClass.GemSymbolFromID(ItemIDForRow(rowIndex, true)) == gemSymbol)
					{
						_progressData.rows[rowIndex].first.count++;
						break;
					}
				}
			}
			
			if(jsonRow.ContainsKey("second"))
			{
				if(jsonRow["second"]["type"].Value == "gem")
				{
					if(GemDataClass.GemSymbolFromID(ItemIDForRow(rowIndex, false)) == gemSymbol)
					{
						_progressData.rows[rowIndex].second.count++;
						break;
					}
				}
			}			
		}
	}
	
	/// <summary>
	/// A portal row is complete once the portal is crafted. A gem row is complete once the result
	/// gems held, including those already turned into later gems, reach the total the whole portal
	/// needs.
	/// </summary>
	public bool IsRowCompleted(int inRow)
	{
		if( _gemLevelData[ inRow ]["result"]["type"].Value == "portal")
		{
			return PortalCrafted;
		}
		else
		{
			int resultGemSymbol = GemDataClass.GemSymbolFromID(_gemLevelData[ inRow ]["result"]["id"].AsInt);
			int numOfFinalGem	= CountGemsHaveForPortal(resultGemSymbol);
			int totalNeededGem	= CountGemsRequiredForPortal(resultGemSymbol);
			return numOfFinalGem >= totalNeededGem;
		}
	}
	
	/// <summary>
	/// Returns the collected count of the first gem slot with this symbol, or 0 if no gem slot has
	/// it.
	/// </summary>
	public int CountGemsHave(int inGemSymbol)
	{
		for(int rowIndex=0; rowIndex<_gemLevelData.Count; rowIndex++)
		{
			SimpleJSON.JSONClass	jsonRow	= _gemLevelData[ rowIndex ].AsObject;

			if(jsonRow.ContainsKey("first"))
			{
				if(jsonRow["first"]["type"].Value == "gem")
				{
					if(GemDataClass.GemSymbolFromID(_progressData.rows[rowIndex].first.id) == inGemSymbol)
					{
						return _progressData.rows[rowIndex].first.count;
					}
				}
			}
			if(jsonRow.ContainsKey("second"))
			{
				if(jsonRow["second"]["type"].Value == "gem")
				{
					if(GemDataClass.GemSymbolFromID(_progressData.rows[rowIndex].second.id) == inGemSymbol)
					{
						return _progressData.rows[rowIndex].second.count;
					}
				}
			}
		}
		
		return 0;
	}
	
	/// <summary>
	/// Returns the per-craft count of the first gem slot with this symbol, or 0.
	/// </summary>
	private int CountGemsRequired(int inGemSymbol)
	{
		for(int rowIndex=0; rowIndex<_gemLevelData.Count; rowIndex++)
		{
			SimpleJSON.JSONClass	jsonRow	= _gemLevelData[ rowIndex ].AsObject;

			if(jsonRow.ContainsKey("first"))
			{
				if(jsonRow["first"]["type"].Value == "gem")
				{
					if(GemDataClass.GemSymbolFromID(_progressData.rows[rowIndex].first.id) == inGemSymbol)
					{
						return jsonRow["first"]["count"].AsInt;
					}
				}
			}
			if(jsonRow.ContainsKey("second"))
			{
				if(jsonRow["second"]["type"].Value == "gem")
				{
					if(GemDataClass.GemSymbolFromID(_progressData.rows[rowIndex].second.id) == inGemSymbol)
					{
						return jsonRow["second"]["count"].AsInt;
					}
				}
			}
		}
		
		return 0;
	}
	
	/// <summary>
	/// Total gems of this symbol needed for the whole portal: the count per craft times the total
	/// needed of the gem its row produces. The chain ends with a multiplier of 1 when the row's
	/// result is a portal. Example: A needs 3 per B, and B needs 2 per portal, so B = 2 × 1 = 2 and
	/// A = 3 × 2 = 6. A symbol not used as an input gives 0. The recursion assumes the recipe chain
	/// has no cycle.
	/// </summary>
	private int CountGemsRequiredForPortal( int inGemSymbol)
	{
		int myCount = 0;
		
		int finalGem = 0;
		
		for(int rowIndex=0; rowIndex<_gemLevelData.Count; rowIndex++)
		{
			SimpleJSON.JSONClass	jsonRow	= _gemLevelData[ rowIndex ].AsObject;

			if(jsonRow.ContainsKey("first"))
			{
				if(jsonRow["first"]["type"].Value == "gem")
				{
					if(GemDataClass.GemSymbolFromID(_progressData.rows[rowIndex].first.id) == inGemSymbol)
					{
						myCount = jsonRow["first"]["count"].AsInt;
						
						if(jsonRow["result"]["type"].Value == "gem")
						{
							finalGem = GemDataClass.GemSymbolFromID(jsonRow["result"]["id"].AsInt);
						}
						
						break;
					}
				}
			}
			if(jsonRow.ContainsKey("second"))
			{
				if(jsonRow["second"]["type"].Value == "gem")
				{
					if(GemDataClass.GemSymbolFromID(_progressData.rows[rowIndex].second.id) == inGemSymbol)
					{
						myCount = jsonRow["second"]["count"].AsInt;
						
						if(jsonRow["result"]["type"].Value == "gem")
						{
							finalGem = GemDataClass.GemSymbolFromID(jsonRow["result"]["id"].AsInt);
						}

						break;
					}
				}
			}
		}
		
		int relativeCount = 0;
		
		if(finalGem != 0)
		{
			relativeCount = CountGemsRequiredForPortal(finalGem);
		}
		else
		{
			// the final gem of the portal level.
			relativeCount = 1;
		}
		
		int result = myCount * relativeCount;
		
		return result;
	}
	
	/// <summary>
	/// Gems held, counting later-stage gems as the inputs they used up: held count plus count per
	/// craft times the equivalent holding of the next gem. Example: with 1 A held, A needing 3 per
	/// B, and 1 B held where B makes the portal, B gives 1 and A gives 1 + 3 × 1 = 4, which is
	/// below the 6 required, so the row making A is not complete.
	/// </summary>
	private int CountGemsHaveForPortal( int inGemSymbol )
	{
		int gemsNeeded = CountGemsRequired(inGemSymbol);
		int gemsHave = CountGemsHave(inGemSymbol);
		
		int finalGem = 0;
		
		for(int rowIndex=0; rowIndex<_gemLevelData.Count; rowIndex++)
		{
			SimpleJSON.JSONClass	jsonRow	= _gemLevelData[ rowIndex ].AsObject;

			if(jsonRow.ContainsKey("first"))
			{
				if(jsonRow["first"]["type"].Value == "gem")
				{
					if(GemDataClass.GemSymbolFromID(_progressData.rows[rowIndex].first.id) == inGemSymbol)
					{
						if(jsonRow["result"]["type"].Value == "gem")
						{
							finalGem = GemDataClass.GemSymbolFromID(jsonRow["result"]["id"].AsInt);
							break;
						}
					}
				}
			}
			if(jsonRow.ContainsKey("second"))
			{
				if(jsonRow["second"]["type"].Value == "gem")
				{
					if(GemDataClass.GemSymbolFromID(_progressData.rows[rowIndex].second.id) == inGemSymbol)
					{
						if(jsonRow["result"]["type"].Value == "gem")
						{
							finalGem = GemDataClass.GemSymbolFromID(jsonRow["result"]["id"].AsInt);
							break;
						}
					}
				}
			}
		}
		
		int relativeGems = 0;
		
		if(finalGem != 0)
		{
			relativeGems = CountGemsHaveForPortal(finalGem);
		}
		
		int result = gemsHave + (gemsNeeded * relativeGems);
		
		return result;		
	}
	
	/// <summary>
	/// Prey still to gather for this prey's slot: the result gems still missing, times the prey per
	/// craft, minus the prey already held in the slot. Example: total 6, equivalent held 4, 5 prey
	/// per craft and 2 prey held give (6 − 4) × 5 − 2 = 8. It returns 0 once the portal is crafted
	/// or if no prey slot has this id.
	/// </summary>
	public int CountPreysRemaining( int inPreyID )
	{
		if(PortalCrafted)
		{
			return 0;
		}
		
		int foundRowIndex = -1;
		int finalGem = 0;
		int baseAmount = 0;
		int have0 = 0;
		
		for(int rowIndex=0; rowIndex<_gemLevelData.Count; rowIndex++)
		{
			SimpleJSON.JSONClass	jsonRow	= _gemLevelData[ rowIndex ].AsObject;
			GemLevelRowDataClass	row		= _progressData.rows[ rowIndex ];
			
			if(jsonRow.ContainsKey("first"))
			{
				if(jsonRow["first"]["type"].Value == "prey")
				{
					if(row.first.id == inPreyID)
					{
						foundRowIndex = rowIndex;
						// The row's result id is reduced to a symbol and passed to the
						// portal-total counters.
						finalGem = GemDataClass.GemSymbolFromID(jsonRow["result"]["id"].AsInt);
						baseAmount = jsonRow["first"]["count"].AsInt;
						have0 = row.first.count;
						break;
					}
				}
			}
			if(jsonRow.ContainsKey("second"))
			{
				if(jsonRow["second"]["type"].Value == "prey")
				{
					if(row.second.id == inPreyID)
					{
						foundRowIndex = rowIndex;
						finalGem = GemDataClass.GemSymbolFromID(jsonRow["result"]["id"].AsInt);
						baseAmount = jsonRow["second"]["count"].AsInt;						
						have0 = row.second.count;
						break;
					}
				}
			}
		}
		
		if(foundRowIndex >= 0)
		{
			int have = CountGemsHaveForPortal(finalGem);
			int total = CountGemsRequiredForPortal(finalGem);
		
			int needed = total - have;
		
			int result = needed * baseAmount - have0;
		
			return result;
		}
		
		return 0;
	}
	
	/// <summary>
	/// Prey gathered so far, counting prey already turned into result gems: equivalent result gems
	/// times prey per craft, plus prey held. Example: 4 equivalent gems at 5 prey each plus 2 held
	/// give 22. It returns 0 if no prey slot has this id, and unlike CountPreysRemaining it is not
	/// zeroed after crafting.
	/// </summary>
	public int CountPreysHave( int inPreyID )
	{
		int foundRowIndex = -1;
		int finalGem = 0;
		int baseAmount = 0;
		int have0 = 0;
		
		for(int rowIndex=0; rowIndex<_gemLevelData.Count; rowIndex++)
		{
			SimpleJSON.JSONClass	jsonRow	= _gemLevelData[ rowIndex ].AsObject;
			GemLevelRowDataClass	row		= _progressData.rows[ rowIndex ];
			
			if(jsonRow.ContainsKey("first"))
			{
				if(jsonRow["first"]["type"].Value == "prey")
				{
					if(row.first.id == inPreyID)
					{
						foundRowIndex = rowIndex;
						finalGem = GemDataClass.GemSymbolFromID(jsonRow["result"]["id"].AsInt);
						baseAmount = jsonRow["first"]["count"].AsInt;
						have0 = row.first.count;
						break;
					}
				}
			}
			if(jsonRow.ContainsKey("second"))
			{
				if(jsonRow["second"]["type"].Value == "prey")
				{
					if(row.second.id == inPreyID)
					{
						foundRowIndex = rowIndex;
						finalGem = GemDataClass.GemSymbolFromID(jsonRow["result"]["id"].AsInt);
						baseAmount = jsonRow["second"]["count"].AsInt;						
						have0 = row.second.count;
						break;
					}
				}
			}
		}
		
		if(foundRowIndex >= 0)
		{
			int have = CountGemsHaveForPortal(finalGem);
		
			int result = have * baseAmount + have0;
		
			return result;
		}
		
		return 0;
	}
}
