/*
 * Fills a shop list row for a koi pattern with the pattern's name, a fish picture from the
 * inherited CreateFishFromColourAndPatternIndex, and a count of set bits in the pattern mask out
 * of every base and spot colour pairing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListItemRandomKoiBaseClass : ListItemFishBaseClass
{

    [SerializeField]
    protected Text _fishNameLabel;
    [SerializeField]
    protected Button _koiPatternButton;
    [SerializeField]
    protected Text _subLabel;

    public override void RunTimeReset()
    {
        if (Data != null)
        {
            ListItemDataShopItemClass data = (ListItemDataShopItemClass)Data;

            _fishNameLabel.text = FishNamesClass.PatternName(data.PatternIndex) + " ";

            bool rare = false;

            // Since rare is false here, the non-rare arguments 0 and 3 are always passed.
            RefreshFishImage(data.PatternIndex, data.PatternData, rare);

            // A PatternData of 0b1011 has three set bits, so with 4 base and 5 spot colours the
            // label reads "3/20 ".
            int numPatterns = lib.utils.Common.NumberOfSetBits(data.PatternData);
            int totalPatterns = GeneticsClass.BASE_COLOURS.Length * GeneticsClass.SPOT_COLOURS.Length;

            _subLabel.text = numPatterns.ToString() + "/" + totalPatterns.ToString() + " ";
        }
    }

    protected void RefreshFishImage(int inIndex, uint inPattern, bool inRare)
    {
        //If this is a rare fish then just use the hardcoded values as we want to show the variety and want it to look nice.
        CreateFishFromColourAndPatternIndex(inIndex,
                                            inRare ? 3 : 0,
                                            inRare ? 7 : 3,
                                            11,
                                               false, false);
    }
}
