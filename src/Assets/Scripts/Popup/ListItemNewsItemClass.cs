using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text.RegularExpressions;
using System.Collections;

/// <summary>
/// Shows one news post parsed out of the HTML in its data. The height is built in two steps: once
/// the text has been laid out, and again when the banner image arrives.
/// </summary>
public class ListItemNewsItemClass : ListItemBaseClass
{
    private enum ImageLoadedState
    {
        None,
        Loading,
        Loaded
    }

    /// <summary>
    /// This is the banner width the item is centred on. A parent wider than this gets equal padding
    /// on each side.
    /// </summary>
    private const float ASPECT_RATIO_16_9_WIDTH = 428.0f;

    [SerializeField]
    protected Text _newsHeadingLabel;
    [SerializeField]
    protected Text _newsDateLabel;
    [SerializeField]
    protected Text _newsBodyLabel;
    [SerializeField]
    protected Image _newsBannerImageLoader;
    [SerializeField]
    protected Image _newsGlowline;
    [SerializeField]
    protected VerticalLayoutGroup _newsBodyLayoutGroup;

    private float _initHeight;
    private ImageLoadedState _urlImageState;
    private string _imageURL;
    private URLLoader _imageLoader;

    /// <summary>
    /// This static regular expression probes the url for a match to our standard forum news post content
    /// </summary>
    private static Regex _imagePattern = new Regex("<span.+>(.+)</span>.+?<img.+" +
                                                       "(https://(?:www.studio-site|" +
                                                                     "www.game-site|" +
                                                                     "code-server|" +
                                                                     "test-server|" +
                                                                     "live-server|" +
                                                                     "www.game-home).example/(?:[0-9A-Za-z_]+|/|.)+?)" +
                                                                     "(?:'|.)[ ]*/?>.+?" +
                                                                     "<p.+?class=.timestamp.>(.+?)</p>.+?" +
                                                                     "<p.+?class=.bodyText.>(.+?)</p>",
                                                            RegexOptions.IgnoreCase | RegexOptions.Singleline); 

    public override void Initialise()
    {
        base.Initialise();
        _urlImageState = ImageLoadedState.None;
        float maxItemWidth = transform.parent.GetComponent<RectTransform>().rect.width;
        // Example: a parent 500 wide gives (500 - 428) * 0.5 = 36 on each side. A parent narrower
        // than 428 gives a negative value, which is clamped to 0 below.
        int sidePadding = Mathf.RoundToInt((maxItemWidth - ASPECT_RATIO_16_9_WIDTH) * 0.5f);
        if (sidePadding < 0)
        {
            sidePadding = 0;
        }
        // The body only gets its own padding when the parent is no wider than the banner width,
        // that is, when there is no side padding.
        int headlinePadding = maxItemWidth > ASPECT_RATIO_16_9_WIDTH ? 0 : Mathf.RoundToInt(21.4f);
        GetComponent<VerticalLayoutGroup>().padding.left = sidePadding;
        GetComponent<VerticalLayoutGroup>().padding.right = sidePadding;
        _newsBodyLayoutGroup.padding.left = headlinePadding;
        _newsBodyLayoutGroup.padding.right = headlinePadding;
    }

    /// <summary>RunTimeReset data setup/construction phase.</summary>
    public override void RunTimeReset()
    {
        if (Data != null)
        {
            ListItemDataNewsClass data = (ListItemDataNewsClass)Data;
            string urlData = data.UrlData;
            // The groups are: 1 heading, 2 image URL, 3 timestamp, 4 body. Group 0 is the whole
            // match, which is why the check is for 5 groups.
            Match match = _imagePattern.Match(urlData);
            //Check that we got an exact match for the defined pattern
            if (match.Success && match.Groups.Count == 5)
            {
                //Check if the news details have been set yet, otherwise start the asynchronous query
                if (_newsHeadingLabel.text != match.Groups[1].Value)
                {
                    // The heading text marks which post is already shown. A different heading
                    // means new data, so the texts and the height are rebuilt.
                    StartCoroutine(SetNewsAndImage(match));
                }
                else if (_urlImageState == ImageLoadedState.None && _imageURL != null)
                {
                    // This is the same post, but its image never loaded or the last load failed.
                    // The stored URL is retried without measuring the text again.
                    LoadImageUrl(_imageURL);
                }
            }
        }
        else
        {
            // Clearing the loader makes ImageLoadedHandler ignore a load still in flight for the
            // old data.
            _imageLoader = null;
            _newsHeadingLabel.text = null;
            _newsBannerImageLoader.sprite = null;
            _newsDateLabel.text = null;
            _newsBodyLabel.text = null;
        }
    }

    /// <summary>
    /// Updates the height of this item and triggers the inner list controller to adjust it's height
    /// </summary>
    private void UpdateHeight()
    {
        // _initHeight adds up the heading, date, glowline and body heights, plus the banner height
        // once it has loaded.
        GetComponent<LayoutElement>().minHeight = _initHeight;
        transform.parent.GetComponent<ListCollectionBaseClass>().AdjustHeight();
    }

    /// <summary>
    /// Sets the news and image texts and starts the image loader coroutine. Calculates the desired height of this item.
    /// </summary>
    /// <param name="inNewsMatch">The matches from the news/blog post RegExp pattern</param>
    private IEnumerator SetNewsAndImage(Match inNewsMatch)
    {
        // Dropping the current loader makes a late result for the previous post be ignored.
        _imageLoader = null;
        // The height is reset here rather than added to, so that showing a new post does not stack
        // on the old total.
        _initHeight = _newsHeadingLabel.GetComponent<LayoutElement>().minHeight;
        _initHeight += _newsDateLabel.GetComponent<LayoutElement>().minHeight;
        _initHeight += _newsGlowline.GetComponent<LayoutElement>().minHeight;
        _newsHeadingLabel.text = inNewsMatch.Groups[1].Value;
        _newsDateLabel.text = inNewsMatch.Groups[3].Value.Replace("\n", string.Empty);
        _newsBodyLabel.text = inNewsMatch.Groups[4].Value;
        // We need to wait for the EOF to allow unity's UI to re-measure the object sizes and positions
        yield return new WaitForEndOfFrame();
        // The body rect only holds its new height after the end-of-frame layout pass.
        _initHeight += _newsBodyLabel.GetComponent<RectTransform>().rect.height;
        UpdateHeight();
        _imageURL = inNewsMatch.Groups[2].Value;
        LoadImageUrl(_imageURL);
    }

    /// <summary>
    /// Loads an image from an external url
    /// </summary>
    /// <param name="inUrl">A string containing the image url source</param>
    private void LoadImageUrl(string inUrl)
    {
        _urlImageState = ImageLoadedState.Loading;
        URLLoader loader = URLLoader.Make();
        // Stored so that ImageLoadedHandler can discard results from any earlier loader.
        _imageLoader = loader;
        loader.LoadSucceededEvent += ImageLoadedHandler;
        // On failure the state goes back to None, so the next RunTimeReset for the same post
        // retries the load.
        loader.LoadFailedEvent += (object sender, EventArgs e) =>
        {
            _urlImageState = ImageLoadedState.None;
        };
        loader.Load(inUrl, 3);
    }

    /// <summary>
    /// Assigns the loaded image to this item's sprite and calculates the final height dependant on the image source's aspect ratio
    /// </summary>
    /// <param name="sender">URLLoader Sender.</param>
    /// <param name="e">Event args.</param>
    private void ImageLoadedHandler(object sender, EventArgs e)
    {
        URLLoader loader = sender as URLLoader;
        // Results from a loader that has since been replaced or cleared are ignored.
        if (loader == null || loader != _imageLoader)
        {
            return;
        }
        //Check to ensure that the returned source is still valid and mesh the image source to this Image
        if (loader != null && loader.www != null)
        {
            Texture2D texture = loader.www.texture;
            if (texture != null)
            {
                //Target rect for the sprite
                Rect rec = new Rect(0, 0, texture.width, texture.height);
                //Parse the loader texture and create a sprite using it, pivot point should align to the center
                _newsBannerImageLoader.sprite = Sprite.Create(texture, rec, Vector2.one * 0.5f);
                //Calculate the aspect ratio to adjust the height of the final rect
                float spriteWidth = _newsBannerImageLoader.GetComponent<RectTransform>().rect.width;
                // Example: a 428 wide rect with an 800x450 texture gives 428 / 800 * 450 = 240.75.
                float spriteHeight = spriteWidth / texture.width * texture.height;
                //Set the layout element to expand vertically to the correct value
                _newsBannerImageLoader.GetComponent<LayoutElement>().preferredHeight = spriteHeight;
                _initHeight += spriteHeight;
                UpdateHeight();
                _urlImageState = ImageLoadedState.Loaded;
            }
            else
            {
                _urlImageState = ImageLoadedState.None;
            }
        }
        else
        {
            _urlImageState = ImageLoadedState.None;
        }
    }
}
