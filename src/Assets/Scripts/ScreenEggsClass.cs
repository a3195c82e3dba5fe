/*
 * Fills the egg list screen with eight rows, putting eggs into them in ascending Egid order and
 * adding one row per CONSTANTDELAY. Rows left over after the eggs carry no egg. The screen also
 * shows a count out of eight and a FULL warning when all eight are used.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;

public class ScreenEggsClass : ScreenPanelListClass
{
    public static ScreenEggsClass Obj;
    
	[SerializeField]
	protected Text _slotCounter;
	
	[SerializeField]
	protected Text _slotFullWarning;

    protected override void Initialise()
    {
        Obj = this;

        _headerTitle = lib.locale.Loc.T("Egg List", "IDS_EGG_LIST_HEADER");

        base.Initialise();

		_slotFullWarning.text = lib.locale.Loc.TU("FULL", "IDS_EGG_LIST_FULL");
    }

    protected override IEnumerator RefreshListItems(float inDelayTime)
    {
        // Each row waits CONSTANTDELAY before it is added, so removing it here makes the first row
        // appear after inDelayTime.
        yield return new WaitForSeconds(inDelayTime - CONSTANTDELAY);

        int totalEggCount = 0;
        _nextAddListItemIndex = 0;

        GameDataClass gameData = GameClass.Obj.GameData;

        List<EggDataClass> eggList = (from o in gameData.EggList orderby o.Egid select o).ToList();
			
		if (eggList.Count == 8)
		{
			_slotFullWarning.gameObject.SetActive(true);
		}
		else if (_slotFullWarning.gameObject.activeInHierarchy)
		{
			_slotFullWarning.gameObject.SetActive(false);
		}
        // With 3 eggs the counter reads "3/8".
        _slotCounter.text = (eggList.Count + "/" + 8);
		
        // All eight rows are always written; with 3 eggs, rows 0 to 2 get an egg and rows 3 to 7
        // get data with no Egg.
        while (_nextAddListItemIndex < 8)
        {
            yield return new WaitForSeconds(CONSTANTDELAY);
            ListItemDataEggClass data = new ListItemDataEggClass();
            if (_nextAddListItemIndex < eggList.Count)
            {
                EggDataClass eggData = eggList[_nextAddListItemIndex];
                data.Egg = eggData;
                if (eggData != null)
                {
                    ++totalEggCount;
                }
            }
            
            // EggCount is the 1-based slot number, so row index 0 shows as slot 1.
            data.EggCount = _nextAddListItemIndex + 1;
            ListCollection.ReplaceData(_nextAddListItemIndex, data);
            ListCollection.ShowItem(_nextAddListItemIndex, true);
            ++_nextAddListItemIndex;
        }
    }
}
