/*
 * Maps three-letter currency codes to a display symbol and a placement flag. A static table holds
 * every known code. The code-based constructor copies the symbol and flag from the matching entry,
 * and falls back to a question mark with the flag set true when the code is absent. IsValid then
 * tells a table hit from that fallback by comparing the symbol.
 */
using System.Collections.Generic;

namespace lib.locale {
public class CurrencyClass {
  /// <summary>
  /// Keys use the default case-sensitive string comparison, so lookups need the exact code, such as
  /// "USD". Several codes share a symbol: USD, COP, ARS and CLP all use "$", so a symbol alone
  /// cannot identify a currency. The field is public and not readonly, so entries changed at
  /// runtime affect later lookups.
  /// </summary>
  public static Dictionary<string, CurrencyClass> SupportedCurrencies = new Dictionary<string, CurrencyClass>() {
    { "USD", new CurrencyClass("$", true ) },
    { "SGD", new CurrencyClass("S$", true ) },
    { "RON", new CurrencyClass("LEU", false ) },
    { "EUR", new CurrencyClass("€", true ) },
    { "TRY", new CurrencyClass("₺", true ) },
    { "SEK", new CurrencyClass("kr", false ) },
    { "ZAR", new CurrencyClass("R", true ) },
    { "BHD", new CurrencyClass("BD", true ) },
    { "HKD", new CurrencyClass("HK$", true ) },
    { "CHF", new CurrencyClass("Fr.", false ) },
    { "NIO", new CurrencyClass("C$", true ) },
    { "JPY", new CurrencyClass("¥", true ) },
    { "ISK", new CurrencyClass("kr;", false ) },
    { "TWD", new CurrencyClass("NT$", true ) },
    { "NZD", new CurrencyClass("NZ$", true ) },
    { "CZK", new CurrencyClass("Kč", true ) },
    { "AUD", new CurrencyClass("A$", true ) },
    { "THB", new CurrencyClass("฿", true ) },
    { "BOB", new CurrencyClass("Bs", true ) },
    { "BRL", new CurrencyClass("B$", true ) },
    { "MXN", new CurrencyClass("Mex$", true ) },
    { "ILS", new CurrencyClass("₪", true ) },
    { "JOD", new CurrencyClass("JD", false ) },
    { "HNL", new CurrencyClass("L", true ) },
    { "MOP", new CurrencyClass("MOP$", true ) },
    { "COP", new CurrencyClass("$", true ) },
    { "UYU", new CurrencyClass("$U", true ) },
    { "CRC", new CurrencyClass("₡", true ) },
    { "DKK", new CurrencyClass("kr", false ) },
    { "QAR", new CurrencyClass("QR", false ) },
    { "PYG", new CurrencyClass("₲", true ) },
    { "EGP", new CurrencyClass("E£", true ) },
    { "CAD", new CurrencyClass("C$", true ) },
    { "LVL", new CurrencyClass("Ls", true ) },
    { "INR", new CurrencyClass("₹", true ) },
    { "LTL", new CurrencyClass("Lt;", false ) },
    { "KRW", new CurrencyClass("₩", true ) },
    { "GTQ", new CurrencyClass("Q", true ) },
    { "AED", new CurrencyClass("AED", false ) },
    { "VEF", new CurrencyClass("Bs.F.", true ) },
    { "SAR", new CurrencyClass("SR", false ) },
    { "NOK", new CurrencyClass("kr", false ) },
    { "UAH", new CurrencyClass("₴", true ) },
    { "DOP", new CurrencyClass("RD$", true ) },
    { "CNY", new CurrencyClass("¥", true ) },
    { "BGN", new CurrencyClass("lev", false ) },
    { "ARS", new CurrencyClass("$", true ) },
    { "PLN", new CurrencyClass("zŁ", false ) },
    { "GBP", new CurrencyClass("£", true ) },
    { "PEN", new CurrencyClass("S/.", false ) },
    { "PHP", new CurrencyClass("PhP", false ) },
    { "VND", new CurrencyClass("₫", false ) },
    { "RUB", new CurrencyClass("pyБ", false ) },
    { "RSD", new CurrencyClass("RSD", false ) },
    { "HUF", new CurrencyClass("Ft", false ) },
    { "MYR", new CurrencyClass("RM", true ) },
    { "CLP", new CurrencyClass("$", true ) },
    { "HRK", new CurrencyClass("kn", false ) },
    { "IDR", new CurrencyClass("Rp", true ) }};

  public string symbol;
  /// <summary>
  /// Placement flag for the symbol. It is copied from the table entry, and the unknown-code
  /// fallback sets it true.
  /// </summary>
  public bool pre;

  public CurrencyClass( string inSymbol, bool inPre ) {
    symbol = inSymbol;
    pre = inPre;
  }

  public CurrencyClass( string inCurrencyCode ) {
    CurrencyClass cc = null;
    // TryGetValue throws ArgumentNullException for a null code, so callers must pass a non-null
    // string. An unknown code, including a wrong-case one like "usd", reaches the fallback.
    if ( SupportedCurrencies.TryGetValue( inCurrencyCode, out cc ) ) {
      symbol = cc.symbol;
      pre = cc.pre;
    } else {
      // IsValid checks for this "?" marker. A table entry whose symbol was "?" would therefore
      // read as unsupported.
      symbol = "?";
      pre = true;
    }
  }

  public bool IsValid {
    get {
      // Reports true only when the symbol is not "?". For example, new CurrencyClass("XYZ") yields
      // symbol "?" and IsValid false. An instance built directly with new CurrencyClass("$", true)
      // counts as valid without any table lookup.
      return ( symbol != "?" );
    }
  }

  public string Symbol {
    get {
      return symbol;
    }
  }

  public bool Pre {
    get {
      return pre;
    }
  }
}

} // lib::locale
