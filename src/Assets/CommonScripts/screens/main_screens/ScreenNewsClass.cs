/*
 * A list screen filled from a news page for the current language. The first refresh with an empty
 * list starts a URL load, and the success handler turns each div in the returned HTML into a list
 * item and caches its data. Later refreshes reload the cached data into the existing items. A
 * failed load shows an alert whose OK pops back, but only while this screen is on top.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using UnityEngine;
using lib.locale;

public class ScreenNewsClass : ScreenPanelListClass
{
	private string _url;
	private bool _isLoadingURL = false;
	private List<ListItemDataNewsClass> _dataList;
	
	protected override void Initialise()
	{
		_headerTitle = Loc.T("News", "IDS_NEWS_HEADER");
		// For a Loc.Language of "en", this gives RootURL + "news/News_en.php".
		_url = ServerInterfaceClass.RootURL + "news/News_" + Loc.Language + ".php";
		base.Initialise();
	}

	private void UrlLoadSucceededHandler(object sender, System.EventArgs e)
	{
		// Cleared first, so another refresh can start a load even if parsing fails.
		_isLoadingURL = false;

		URLLoader loader = sender as URLLoader;
		if(loader != null && loader.www != null)
		{
			// Links are rewritten to https, and HTML line breaks become newlines before parsing.
			string textBlocks = loader.www.text.Replace("http:", "https:");
			textBlocks = textBlocks.Replace("<br />", "\n");

			// Extract all the text blocks from the HTML
			Regex regex = new Regex("<div.*?>(.+?)</div>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
			// The lazy match with Singleline lets one block span lines. "<div
			// a>Hi</div><div>Yo</div>" yields "Hi" and "Yo", and with nested divs a block ends at
			// the first closing tag.
			MatchCollection matches = regex.Matches(textBlocks);
			
			// Rebuilt on each success. Index i here matches the list item index that
			// RefreshListItems uses later.
			_dataList = new List<ListItemDataNewsClass>();
			
			for(int i = 0, count = matches.Count; i < count; ++i)
			{
				string text = matches[i].Groups[1].Value;
				
				text = text.Replace("\r", string.Empty);
				
				ListItemNewsItemClass item;
				ListItemDataNewsClass data = new ListItemDataNewsClass(text);
				_dataList.Add(data);
				
				item = PrefabInstantiator.Obj.MakeListItemNewsItem().GetComponent<ListItemNewsItemClass>();
				item.transform.SetParent(ListCollection.transform, false);
				
				item.Data = data;
				
				ListCollection.AddItem(item, false, true);
			}
		}
	}

	private void UrlFailedToLoadHandler(object sender, System.EventArgs e)
	{
		_isLoadingURL = false;

		URLLoader loader = sender as URLLoader;
		if(loader != null)
		{
			loader.LoadFailedEvent -= UrlFailedToLoadHandler;
		}

		// The alert only appears if the user is still on the news screen. Its callback pops back.
		if(GameController.Obj.screenNavigator.activeScreen == this)
		{
            AlertManager.ShowAlertOk(Loc.T("There is no connection to the Server at the moment. Please try again when you have a connection.", "IDS_SUPPORT_NO_CONNECTION_MESSAGE"),
                Loc.T("Connection failed", "IDS_CONNECTION_FAILED"), AlertClass.Type.ALERT_INFO, BackToPreviousScreen);
		}
	}

	protected override IEnumerator RefreshListItems(float inDelayTime)
	{
		// The flag stops a second load while the first is in flight. A refresh while loading with
		// no items does nothing.
		if(!_isLoadingURL && ListCollection.Count == 0)
		{
			_isLoadingURL = true;

			URLLoader urlLoader = URLLoader.Make();
			urlLoader.LoadFailedEvent	+= UrlFailedToLoadHandler;
			urlLoader.LoadSucceededEvent += UrlLoadSucceededHandler;

			urlLoader.Load(_url);
		}
		else if(ListCollection.Count > 0)
		{
			// Reloads the cached data into existing items, last to first. _dataList is assumed to
			// have at least as many entries as the list.
			for(int i = ListCollection.Count - 1; i >= 0; --i)
			{
				ListCollection.ReplaceData(i, _dataList[i]);
				ListCollection.ShowItem(i);
			}
		}
		// Yields once, so this runs to completion in a single coroutine step.
		yield return null;
	}
	
	private void BackToPreviousScreen()
	{
		GameController.Obj.screenNavigator.Pop();
	}
}
