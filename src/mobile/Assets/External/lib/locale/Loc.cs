using lib.utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace lib.locale {
/// <summary>
/// Picks the device language, loads its translation file through WWWCacheLoader and looks up
/// strings by id.
/// </summary>
public static class Loc
{
    public delegate void LocLoadResultHandler();

    public static LocLoadResultHandler OnLoadSuccess;
    public static LocLoadResultHandler OnLoadFailure;

    public static void Initialise()
    {
        Common.OutputAppendText("Loc._languageUrl=" + _languageUrlPrefix,1024);
        // The language is decided once. A value already set, even by Language or
        // GetLanguageFileURL, is kept.
        if (_language == null)
        {
            _language = DetermineLanguage();
        }
        Common.OutputAppendText("Loc._language="+_language,1024);
    }

    public static bool IsInitialised
    {
        get
        {
            return (_language != null);
        }
    }

    public static string DetermineLanguage()
    {
        String locale = "en";
        // This overwrites the "en" default. Unsupported results fall back to "en" after the check
        // below.
        locale = Common.GetAndroidLocaleLanguage();

        Common.OutputAppendText("Loc.locale="+locale, 1024);
        // Derive our language code
        if(locale.StartsWith("zh"))
        {
            // "zh-Hans-CN" and "zh_CN" map to zh-Hans. "zh-TW", "zh-HK" and plain "zh" map to
            // zh-Hant.
            if(locale.Contains("Hans") || locale.Contains("CN")){
                _language = "zh-Hans";
            }
            else{
                _language = "zh-Hant";
            }
        }
        else if(locale.StartsWith("pt")){
            _language = "pt-BR";
        }
        else if(locale.Length >= 2) {
            _language = locale.Substring(0,2);
        }

        bool supported = false;
        foreach(string language in _supportedLanguages){
            if(language == _language){
                supported = true;
                break;
            }
        }
        // After this, _language is always one of _supportedLanguages, which OfflineLoc's table
        // lookup relies on.
        if(!supported){
            _language = "en";
        }

        return _language;
    }

    public static string[] SupportedLanguages
    {
        get { return _supportedLanguages; }
    }

    public static void StoreOfflineTranslations(Dictionary<string, string> inOfflineTranslations)
    {
        _languageDictionary = inOfflineTranslations;
    }
    
    public static string GetLanguageFileURL(string inLang = null)
    {
        if (inLang == null)
        {
            inLang = _language;
        }

        if (inLang == null)
        {
            inLang = _language = DetermineLanguage();
        }

        // "fr" gives the prefix followed by "fr.xml".
        return _languageUrlPrefix + inLang + ".xml";
    }

    public static string Language
    {
        get
        {
            if (_language == null)
            {
                _language = DetermineLanguage();
            }

            return _language;
        }
    }

    // Boolean for language file cached, Read Only.
    public static bool Loaded
    {
        get
        { 
            return _loadedForGetterSetterOnly; 
        }
        private set
        {
            // Only a false-to-true change has an effect. Setting false is ignored, so Loaded never
            // resets and OnLoadSuccess fires at most once.
            bool shouldCallLocLoadResult = ( !_loadedForGetterSetterOnly && value );

            if (shouldCallLocLoadResult)
            {
                _loadedForGetterSetterOnly = true;
                if (OnLoadSuccess != null)
                {
                    OnLoadSuccess();
                }
            }
        }
    }

    // Load attempts from disk, if not then downloads and returns Error if encountered.
    public static void Load(ProcessFileLoadOutcome inProcessFileLoadOutcome)
    {
        // This is stored even when already loaded. CompleteHandler uses whichever callback was
        // passed last.
        _processFileLoadOutcome = inProcessFileLoadOutcome;
        // Load if not loaded already!
        if (!Loaded)
        {
            if (!IsInitialised)
            {
                Initialise();
            }

            // English is already stored within the resources.
            if (Language == "en")
            {
                // No download happens here. OnLoadSuccess runs synchronously inside this call.
                Loaded = true;
            } else {
                // Ensuring our language file is actually downloaded and replace
                // the translation table when we can
                WWWCacheLoader.LoadFromCacheOrDownload(Path.GetFileName(GetLanguageFileURL()), CompleteHandler);
            }
        }
    }

    // Receives a callback from WWWCacheLoader when finished loading the file.
    // If the outcome is not accepted then notify failure, o/w load the file.
    static void CompleteHandler(string inFilename, byte[] inBytes, WWWCacheLoader.FileLoadOutcome inOutcome, string inMsg )
    {
        // With no outcome callback, neither event fires and the offline table stays in use.
        if ( _processFileLoadOutcome != null) 
        {
            bool loadFile = _processFileLoadOutcome(inOutcome, inMsg);
            if (loadFile)
            {
                _languageDictionary = ParseLoadedTranslationFile(Encoding.UTF8.GetString(inBytes));
                Loaded = true;
            }
            else 
            {
                if (OnLoadFailure != null)
                {
                    OnLoadFailure();
                }
            }
        }
    }

    // Parses a loaded XML files translations and returns them as a dictionary
    public static Dictionary<string, string> ParseLoadedTranslationFile(string inLoaderText)
    {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        // This only matches units laid out with the source on its own line. (.*) does not cross
        // newlines, so multi-line sources are skipped. The text is kept as written, with no XML
        // entity decoding.
        Regex r = new Regex("<trans-unit id=\"\\d+\" resname=\"([_A-Z0-9]+)\">\\r*\\n*\\s+<source>(.*)<\\/source>\\r*\\n*\\s+<\\/trans-unit>");
        MatchCollection matches = r.Matches(inLoaderText);
        foreach (Match match in matches)
        {
            string xmlStringIds = match.Groups[1].Value;
            // The first unit for an id wins, and later duplicates are dropped.
            if (!dictionary.ContainsKey(xmlStringIds))
            {
                string xmlStringData = match.Groups[2].Value;
                dictionary.Add(xmlStringIds, xmlStringData);
            }
        }
        
        return dictionary;        
    }

    // Derives string id from text given.
    private static string GetStringIdFromText(string inText)
    {
        // "Retry" gives "IDS_RETRY". Spaces are kept, so multi-word text needs inStringIdOverride
        // to hit a key like IDS_NEW_VERSION_TITLE.
        return inText.ToUpper();
    }

    // T = translated.
    // Translates the given English text into translated form for current locale.
    // Optionally overriding ID by specifiying.
    // Optionally replacing any embedded args in the string
    // Optionally provide an alternate dictionary to use instead of the default.
    private static string _T(string inEnglish, string inStringIdOverride, string[] inArgs = null, Dictionary<string, string> inDictionary = null)
    {
        if(inDictionary == null) {
            inDictionary = _languageDictionary;
        }

        string stringId = inStringIdOverride;
        if (stringId == null)
        {
            stringId = "IDS_" + GetStringIdFromText(inEnglish);
        }

        string translatedString = null;

        inDictionary.TryGetValue(stringId, out translatedString);
        if (translatedString == null)
        {
            translatedString = "?????";
            Common.OutputAppendText("\n FAILED Loc::_T("+stringId+", "+inEnglish+")", 66560);
        }
        else
        {
            // Check inner strings for escaped characters and remove.
            if (translatedString.IndexOf("\\n") >= 0)
            {
                // Files store line breaks as a literal backslash followed by n.
                translatedString = translatedString.Replace("\\n", "\n");
            }

            // Replace any embedded args
            if (inArgs != null && inArgs.Length > 0)
            {
                translatedString = CompleteMessage(translatedString, inArgs);
            }
        }

        return translatedString;
    }

    // Parses any embedded args in the format {n:Arg} where n represents the argument index
    public static string CompleteMessage(string inText, string[] inArgs)
    {
        string completedMessage = inText;

        // Parse out the arguments
        MatchCollection matches = _argBlockRegex.Matches(completedMessage);
        foreach (Match match in matches)
        {
            // With "{0:Who} scored {1:Pts}" and args ["A", "9"], the result is "A scored 9". n is
            // a zero-based index into inArgs and must be less than its length. Replace swaps every
            // copy of the same block.
            string argBlock = match.Groups[0].Value;

            System.Text.RegularExpressions.Match indexMatch = _argIndexRegex.Match(argBlock);
            if (indexMatch.Success)
            {
                int index = -1;
                int.TryParse(indexMatch.ToString(), out index);

                completedMessage = completedMessage.Replace(argBlock, inArgs[index]);
            }
        }
        
        return completedMessage;
    }

    // T = translated
    public static string T(string inEnglish, string inStringIdOverride = null, params string[] inArgs)
    {
        // Before a language is set, _language is null. IndexOf then returns -1, so the English
        // text is used.
        bool useEnglish = _language == "en";

        // If it's a language we don't support, fallback to English
        if (Array.IndexOf(_supportedLanguages, _language) == -1)
        {
            useEnglish = true;
        }

        if(useEnglish) {
            if (inArgs != null && inArgs.Length > 0)
            {
                return CompleteMessage(inEnglish, inArgs);
            }
            return inEnglish;
        }

        return _T(inEnglish, inStringIdOverride, inArgs);
    }

    // Made public for LanguageSelection purposes.
    public static string GrabTranslation(Dictionary<string, string> inTranslatedDict, string inStringIdOverride = null, string[] inArgs = null)
    {
        // With no override, the id becomes "IDS_", so callers need to pass inStringIdOverride.
        return _T(string.Empty, inStringIdOverride, inArgs, inTranslatedDict);
    }

    public static string TU(string inEnglish, string inStringIdOverride = null, string[] inArgs = null)
    {
        return T(inEnglish, inStringIdOverride, inArgs).ToUpper();
    }


    public delegate bool ProcessFileLoadOutcome(WWWCacheLoader.FileLoadOutcome inOutcome, string inMsg);

    // Supported languages
    private static string[] _supportedLanguages = new string[]{"en", "fr", "it", "de", "es", "zh-Hans", "zh-Hant", "ja", "ko", "th", "pt-BR"};
    private static bool _loadedForGetterSetterOnly = false;
    private static string _languageUrlPrefix = ServerInterfaceClass.RootCDN_URL + "lang/" + "Carpe" + "_";

    // Regex used to identify and parse escaped string arguments
    // E.g. {1:String To Replace Escaped Argument}
    private static Regex _argBlockRegex = new Regex(@"{([0-9]+):(.*?)}");
    private static Regex _argIndexRegex = new Regex(@"([0-9]+)");

    private static string _language;
    private static Dictionary<string, string> _languageDictionary;
    private static ProcessFileLoadOutcome _processFileLoadOutcome;
}
}
