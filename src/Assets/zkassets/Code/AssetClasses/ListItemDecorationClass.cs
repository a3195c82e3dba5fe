/*
 * Declares editor-assigned image and text references for a decoration entry's name,
 * placed-or-locked status, owned count, cost and lock icon, plus an unserialized colour, canvas
 * group and unlock state.
 */
using UnityEngine;
using UnityEngine.UI;

using lib;
using lib.locale;



public class ListItemDecorationClass : ListItemBaseClass
{   
	[SerializeField] Image _decorationImage;
	[SerializeField] Text _decorationNameText;
	[SerializeField] Text _placedOrLockedText;
	[SerializeField] Text _ownedCountText;
	[SerializeField] Text _costText;
	[SerializeField] Image _costType;
	[SerializeField] Image _lockImage;

	Color _requiredTextFontColor;


	CanvasGroup _decoCanvasGroup;
	bool _unlocked;
}
