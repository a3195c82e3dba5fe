/*
 * Base component holding an optional back-button callback of the nested parameterless delegate
 * type.
 */
using UnityEngine;

public class ScreenClass : MonoBehaviour
{
	protected backButtonHandlerDelegate backButtonHandler ;

	public delegate void backButtonHandlerDelegate() ;
} // ScreenClass
