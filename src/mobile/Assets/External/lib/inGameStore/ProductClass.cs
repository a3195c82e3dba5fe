/*
 * Holds one in-game store product as a mutable record. The constructor fills the index,
 * identifier, name, both price strings and the action, and leaves the description null until a
 * caller sets it through its property.
 */
namespace lib.inGameStore {

public class ProductClass {
  public ProductClass(
  int inIndex, string inIdentifier, string inName, string inRawPrice, 
  string inLocalizedPrice, string inAction) {
    _index = inIndex;
    _identifier = inIdentifier;
    _name = inName;
    _rawPrice = inRawPrice;
    _localizedPrice = inLocalizedPrice;
    _action = inAction;
    // Description is not a constructor parameter, so it stays null until the Description setter
    // runs, and readers must handle null.
    _description = null;
  }

  public int Index {
    get { return _index; }
    set { _index = value; }
  }

  public string Identifier {
    get { return _identifier; }
    set { _identifier = value; }
  }

  public string Name {
    get { return _name; }
    set { _name = value; }
  }

  public string RawPrice {
    get { return _rawPrice; }
    set { _rawPrice = value; }
  }

  public string LocalizedPrice {
    get { return _localizedPrice; }
    set { _localizedPrice = value; }
  }
  
  public string Action {
    get { return _action; }
    set { _action = value; }
  }

  public string Description {
    get { return _description; }
    set { _description = value; }
  }

  /// <summary>
  /// Builds a bracketed debug line from the six constructor fields. Description is left out, so two
  /// products that differ only in description print the same text.
  /// </summary>
  public override string ToString() {
    return "[_index=" + _index + " _identifier=" + _identifier + " _name=" + _name + 
    " _rawPrice=" + _rawPrice + " _localizedPrice=" + _localizedPrice + 
    " _action=" + _action + "]";
  }
  
  private int 		_index;
  private string 	_identifier;
  private string 	_name;
  private string 	_rawPrice;
  private string 	_localizedPrice;
  private string 	_action;  
  private string 	_description;
  
}

} // lib::inGameStore
