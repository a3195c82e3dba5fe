/*
 * Supplies built-in translations for a few startup strings, so they can be shown in the device's
 * language before any downloaded language file is available. Initialise has Loc settle the
 * language code and then passes that language's table to Loc.StoreOfflineTranslations, which makes
 * it Loc's active dictionary. Loc.T then reads this table through _T for every language except
 * English, which returns the given text directly. When Loc.Load later succeeds for a non-English
 * language, CompleteHandler swaps in the dictionary parsed from the downloaded file.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using lib.locale;

/// <summary>
/// Holds one table for each of the eleven codes in Loc's _supportedLanguages list.
/// DetermineLanguage falls back to "en" for any other code, so the lookup in Initialise always
/// finds a key. A language added to that list without a matching entry here would make the lookup
/// throw KeyNotFoundException.
/// </summary>
public static class OfflineLoc {

    /// <summary>
    /// Loc.T reads the dictionary stored here for non-English languages, so this must run before
    /// the first such lookup. Loc.Initialise only works out the language when none is set yet, so a
    /// language already settled by Loc.Language or Loc.Load is kept.
    /// </summary>
    public static void Initialise () {
        // intialise Loc first to have the right language code, otherwise defaults to English
        Loc.Initialise();
        // The code must be resolved before indexing, because Loc.Language falls back to
        // DetermineLanguage on the first read. For example, a locale of "zh-CN" starts with "zh"
        // and contains "CN", so it maps to "zh-Hans". The table is assigned by reference, so it
        // becomes Loc's active dictionary until a loaded file replaces it.
        Loc.StoreOfflineTranslations(_offlineTranslations[Loc.Language]);
    }




/// <summary>
/// Keys must match the ids Loc builds: with no override, _T prefixes "IDS_" to the upper-cased
/// English text, so T("Retry") looks up "IDS_RETRY" and T("Ok") looks up "IDS_OK". A missing key
/// returns "?????" and logs a failure. The "en" table is never read by T, which returns the English
/// text it is given, but GrabTranslation can read it when the table is passed in.
/// </summary>
static Dictionary<string, Dictionary<string, string>> _offlineTranslations = new Dictionary<string, Dictionary<string, string>>() {

{ "pt-BR", new Dictionary<string, string>() {
    
    
    { "IDS_ALERT_INFO" , "Informações" },
    { "IDS_RETRY" , "Tentar novamente" },
    { "IDS_GAMESTART_CONNECT_SERVER" , "Não se pode conectar ao servidor do jogo. Por favor, verifique sua conexão à internet e tente novamente." }, 
    { "IDS_LOADING_MESSAGE" , "Populando a lagoa..." },
    { "IDS_NEW_VERSION_IOS" , "Descarregue a última versão da AppStore." },
    { "IDS_NEW_VERSION_ANDROID_GOOGLE_PLAY" , "Descarregue a última versão da Google Play Store." },
    { "IDS_OK" , "Ok" },
    { "IDS_NEW_VERSION_TITLE" , "Nova versão disponível" },
}},
    { "th", new Dictionary<string, string>() {
    
    
    { "IDS_ALERT_INFO" , "ข้อมูล" },
    { "IDS_RETRY" , "ลองใหม่" },
    { "IDS_GAMESTART_CONNECT_SERVER" , "ไม่สามารถเชื่อมต่อกับเซิร์ฟเวอร์เกม กรุณาตรวจการเชื่อมต่ออินเทอร์เน็ตของท่านแล้วลองใหม่" }, 
    { "IDS_LOADING_MESSAGE" , "เพิ่มจำนวนปลาในสระ" },
    { "IDS_NEW_VERSION_IOS" , "กรุณาดาวน์โหลดรุ่นใหม่ล่าสุดจากแอปสโตร์" },
    { "IDS_NEW_VERSION_ANDROID_GOOGLE_PLAY" , "กรุณาดาวน์โหลดรุ่นใหม่ล่าสุดจากกูเกิลเพลย์สโตร์" },
    { "IDS_OK" , "Ok" },
    { "IDS_NEW_VERSION_TITLE" , "มีรุ่นใหม่ให้ใช้" },
}},
{ "ko", new Dictionary<string, string>() {
    
    
    { "IDS_ALERT_INFO" , "추가 정보" },
    { "IDS_RETRY" , "다시 시도" },
    { "IDS_GAMESTART_CONNECT_SERVER" , "게임 서버에 연결할 수 없습니다.인터넷 연결을 확인하고 다시 시도하세요." }, 
    { "IDS_LOADING_MESSAGE" , "연못을 채우는 중..." },
    { "IDS_NEW_VERSION_IOS" , "App Store에서 최신 버전을 다운로드하세요." },
    { "IDS_NEW_VERSION_ANDROID_GOOGLE_PLAY" , "Google Play스토어 최신 버전을 다운로드하세요." },
    { "IDS_OK" , "확인" },
    { "IDS_NEW_VERSION_TITLE" , "새 버전 배포 중" },
}},
{ "ja", new Dictionary<string, string>() {
    
    
    { "IDS_ALERT_INFO" , "情報" },
    { "IDS_RETRY" , "再試行" },
    { "IDS_GAMESTART_CONNECT_SERVER" , "ゲームサーバーに接続できません。インターネット接続を確認の上、再試行してください。" }, 
    { "IDS_LOADING_MESSAGE" , "池の生物を生成中…" },
    { "IDS_NEW_VERSION_IOS" , "App Storeより最新版をダウンロードしてください。" },
    { "IDS_NEW_VERSION_ANDROID_GOOGLE_PLAY" , "Google Playストアより最新版をダウンロードしてください。" },
    { "IDS_OK" , "OK" },
    { "IDS_NEW_VERSION_TITLE" , "新バージョンを利用可能" },
}},
{ "zh-Hant", new Dictionary<string, string>() {
    
    
    { "IDS_ALERT_INFO" , "通知" },
    { "IDS_RETRY" , "重試" },
    { "IDS_GAMESTART_CONNECT_SERVER" , "無法連線至遊戲伺服器。請檢查你的網路連線並再試一次。" }, 
    { "IDS_LOADING_MESSAGE" , "移動至池塘中…" },
    { "IDS_NEW_VERSION_IOS" , "請於App Store下載最新的版本。" },
    { "IDS_NEW_VERSION_ANDROID_GOOGLE_PLAY" , "請於Google Play商店下載最新的版本。" },
    { "IDS_OK" , "OK" },
    { "IDS_NEW_VERSION_TITLE" , "有新版本可用" },
}},
{ "zh-Hans", new Dictionary<string, string>() {
    
    
    { "IDS_ALERT_INFO" , "信息" },
    { "IDS_RETRY" , "重试" },
    { "IDS_GAMESTART_CONNECT_SERVER" , "无法连接至游戏服务器。请检查你的互联网连接并重试。" }, 
    { "IDS_LOADING_MESSAGE" , "正在向池塘增加新成员……" },
    { "IDS_NEW_VERSION_IOS" , "请在应用商店下载最新版本。" },
    { "IDS_NEW_VERSION_ANDROID_GOOGLE_PLAY" , "请在谷歌Play商店下载最新版本。" },
    { "IDS_OK" , "确定" },
    { "IDS_NEW_VERSION_TITLE" , "有新版本可用" },
}},
{ "es", new Dictionary<string, string>() {
    
    
    { "IDS_ALERT_INFO" , "Información" },
    { "IDS_RETRY" , "Reintentar" },
    { "IDS_GAMESTART_CONNECT_SERVER" , "No se puede conectar al servidor del juego. Comprueba tu conexión a Internet y vuelve a intentarlo." }, 
    { "IDS_LOADING_MESSAGE" , "Poblando el estanque..." },
    { "IDS_NEW_VERSION_IOS" , "Descarga la última versión de la AppStore." },
    { "IDS_NEW_VERSION_ANDROID_GOOGLE_PLAY" , "Descarga la última versión de la Google Play Store." },
    { "IDS_OK" , "Vale" },
    { "IDS_NEW_VERSION_TITLE" , "Nueva versión disponible" },
}},
{ "de", new Dictionary<string, string>() {
    
    
    { "IDS_ALERT_INFO" , "Informationen" },
    { "IDS_RETRY" , "Nochmal" },
    { "IDS_GAMESTART_CONNECT_SERVER" , "Verbindung zum Spielserver fehlgeschlagen. Internetverbindung überprüfen und erneut probieren." }, 
    { "IDS_LOADING_MESSAGE" , "Den Teich bevölkern\u00A0…" },
    { "IDS_NEW_VERSION_IOS" , "Bitte die letzte Version des AppStores herunterladen." },
    { "IDS_NEW_VERSION_ANDROID_GOOGLE_PLAY" , "Bitte die letzte Version des Google-Play-Stores herunterladen." },
    { "IDS_OK" , "Ok" },
    { "IDS_NEW_VERSION_TITLE" , "Neue Version verfügbar" },
}},
{ "it", new Dictionary<string, string>() {
    
    
    { "IDS_ALERT_INFO" , "Informazioni" },
    { "IDS_RETRY" , "Riprova" },
    { "IDS_GAMESTART_CONNECT_SERVER" , "Impossibile connettersi al server di gioco. Controlla la connessione a Internet e riprova." }, 
    { "IDS_LOADING_MESSAGE" , "Popolamento del laghetto..." },
    { "IDS_NEW_VERSION_IOS" , "Scarica l'ultima versione da AppStore." },
    { "IDS_NEW_VERSION_ANDROID_GOOGLE_PLAY" , "Scarica l'ultima versione da Google Play Store." },
    { "IDS_OK" , "Ok" },
    { "IDS_NEW_VERSION_TITLE" , "Nuova versione disponibile" },
}},
{ "fr", new Dictionary<string, string>() {
    
    
    { "IDS_ALERT_INFO" , "Informations" },
    { "IDS_RETRY" , "Réessayer" },
    { "IDS_GAMESTART_CONNECT_SERVER" , "Impossible de se connecter au serveur de jeu. Merci de vérifier ta connexion Internet et de ressayer." }, 
    { "IDS_LOADING_MESSAGE" , "Peuplement de l'étang..." },
    { "IDS_NEW_VERSION_IOS" , "Merci de télécharger la version la plus récente depuis AppStore." },
    { "IDS_NEW_VERSION_ANDROID_GOOGLE_PLAY" , "Merci de télécharger la version la plus récente depuis Google Play Store." },
    { "IDS_OK" , "OK" },
    { "IDS_NEW_VERSION_TITLE" , "Nouvelle version disponible" },
}},
{ "en", new Dictionary<string, string>() {
    
    
    { "IDS_ALERT_INFO" , "Information" },
    { "IDS_RETRY" , "Retry" },
    { "IDS_GAMESTART_CONNECT_SERVER" , "Cannot connect to game server. Please check your internet connection and retry." },
    { "IDS_LOADING_MESSAGE" , "Populating the pond..." },
    { "IDS_NEW_VERSION_IOS" , "Please download the newest version from the AppStore." },
    { "IDS_NEW_VERSION_ANDROID_GOOGLE_PLAY" , "Please download the newest version from the Google Play Store." },
    { "IDS_OK" , "Ok" },
    { "IDS_NEW_VERSION_TITLE" , "New version available" },

}},
};



}
