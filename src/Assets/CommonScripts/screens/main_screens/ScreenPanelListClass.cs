/*
 * A base for screens that show a list collection. Activating the screen subscribes to the
 * navigator's TransitionComplete. When the slide ends, that one-shot handler starts a coroutine
 * that reveals list items one at a time. Hiding the screen or pressing back stops the coroutine.
 */
using System.Collections;
using UnityEngine;

public class ScreenPanelListClass : ScreenPanelBaseClass
{
    public const float CONSTANTDELAY = 0.1f;

    protected ListCollectionBaseClass _listCollection;
    
    protected int _nextAddListItemIndex;
    
    protected const float _initialDelay = 0.05f;

    /// <summary>
    /// Holds the running enumerator so StopListCoroutine can stop exactly that one.
    /// </summary>
    protected IEnumerator _coroutine = null;

    public override void SetActive(bool inActive)
    {
        base.SetActive(inActive);
        if (isActiveAndEnabled)
        {
            // Reveals are held back until the slide in has finished.
            GameController.Obj.screenNavigator.TransitionComplete += TransitionCompleteHandler;
        }
        else
        {
            StopListCoroutine();
        }
    }

    protected override void Initialise()
    {
        base.Initialise();
        if (ListCollection != null)
        {
            ListCollection.Initialise();
        }
    }

    protected virtual IEnumerator RefreshListItems(float inDelayTime)
    {
        // Count is read before the waits, so items added later are not revealed by this pass.
        var count = ListCollection.Count;
        // Subtracting CONSTANTDELAY makes the first item appear at about inDelayTime. With 0.5,
        // items show at 0.5, 0.6 and 0.7 s.
        yield return new WaitForSeconds(inDelayTime - CONSTANTDELAY);
        if (count > 0)
        {
            for (var i = 0; i < count; ++i)
            {
                yield return new WaitForSeconds(CONSTANTDELAY);
                ListCollection.ShowItem(i);
            }
        }
    }

    protected virtual void StartListCoroutine(float initialDelay = _initialDelay)
    {
        // Stops any earlier pass, so only one reveal sequence runs at a time.
        StopListCoroutine();

        StartCoroutine(_coroutine = RefreshListItems(initialDelay));
    }

    protected virtual void StopListCoroutine()
    {
        if (_coroutine != null)
        {
            StopCoroutine(_coroutine);
            _coroutine = null;
        }
    }

    public override void BackButtonTriggeredHandler()
	{
        StopListCoroutine();
		base.BackButtonTriggeredHandler();
	}

    public ListCollectionBaseClass ListCollection
    {
        get
        {
            if (_listCollection == null)
            {
                // Found once and cached. The true argument includes an inactive collection.
                _listCollection = GetComponentInChildren<ListCollectionBaseClass>(true);
            }

            return _listCollection;
        }
    }

	private void TransitionCompleteHandler(object sender, System.EventArgs e)
	{
		// Unsubscribes itself, so the reveal starts once per activation.
		GameController.Obj.screenNavigator.TransitionComplete -= TransitionCompleteHandler;
        StartListCoroutine();
	}
}
