/*
 * Packs a gem into one integer ID: the symbol sits in the low four bits and the colour in the next
 * four bits, so constants of each kind combine with a bitwise OR and split back apart with masks.
 * The helpers build and take apart these IDs and map their parts to texture names.
 * GemColourFromPreyID turns a prey ID into a colour value.
 */
using System;

public class GemDataClass
{
    public const Int32 SYMBOL_NOTHING = 0;
    public const Int32 SYMBOL_TRIANGLE = 1;
    public const Int32 SYMBOL_SQUARE = 2;
    public const Int32 SYMBOL_HEXAGON = 3;
    public const Int32 SYMBOL_CIRCLE = 4;
    public const Int32 SYMBOL_TEARDROP = 5;
    public const Int32 SYMBOL_DOUBLE_TRIANGLE = 6;
    public const Int32 SYMBOL_DOUBLE_SQUARE = 7;
    public const Int32 SYMBOL_DOUBLE_HEXAGON = 8;
    public const Int32 SYMBOL_DOUBLE_CIRCLE = 9;
    public const Int32 SYMBOL_DOUBLE_TEARDROP = 10;

    public const Int32 COLOUR_NOTHING = 0x00;
    public const Int32 COLOUR_WHITE = 0x10;
    public const Int32 COLOUR_RED = 0x20;
    public const Int32 COLOUR_BLUE = 0x30;
    public const Int32 COLOUR_YELLOW = 0x40;
    public const Int32 COLOUR_PURPLE = 0x50;
    public const Int32 COLOUR_ORANGE = 0x60;

    public static Int32 GemSymbolFromID(Int32 inGemID)
    {
        // For example, a red triangle is 0x20 | 1 = 0x21; masking with 0x0f gives 1, and masking
        // with 0xf0 gives 0x20.
        return (inGemID & 0x0f);
    }

    public static Int32 GemColourFromID(Int32 inGemID)
    {
        return (inGemID & 0xf0);
    }

    public static Boolean GemHasNoColour(Int32 inGemID)
    {
        // True for IDs whose upper nibble is 0, such as a bare symbol like 0x03.
        return ((inGemID & 0xf0) == COLOUR_NOTHING);
    }

    public static Int32 GemIDFromSymbolAndColour(Int32 inSymbol, Int32 inColour)
    {
        // The symbol must stay within 0..15 and the colour must be a multiple of 0x10 up to 0xf0;
        // otherwise the bits overlap and the masks no longer recover the inputs.
        return (inSymbol | inColour);
    }

    public static Int32 GemColourFromPreyID(Int32 inPreyID)
    {
        switch(inPreyID)
        {
            case 1:
                return COLOUR_RED;

            case 3:
                return COLOUR_BLUE;

            case 4:
                return COLOUR_YELLOW;

            case 6:
                return COLOUR_PURPLE;

            case 7:
                return COLOUR_ORANGE;

            // Prey IDs that are not listed, such as 2 or 5, give COLOUR_NOTHING.
            default:
                return COLOUR_NOTHING;
        }
    }

    public static String GemSymbolTextureNameFromID(Int32 inGemID)
    {
        switch(GemSymbolFromID(inGemID))
        {
            case SYMBOL_SQUARE:
                return "symbol1";

            case SYMBOL_CIRCLE:
                return "symbol2";

            case SYMBOL_HEXAGON:
                return "symbol3";

            case SYMBOL_TEARDROP:
                return "symbol4";

            case SYMBOL_TRIANGLE:
                return "symbol5";

            case SYMBOL_DOUBLE_SQUARE:
                return "symbol11";

            case SYMBOL_DOUBLE_CIRCLE:
                return "symbol22";

            case SYMBOL_DOUBLE_HEXAGON:
                return "symbol33";

            case SYMBOL_DOUBLE_TEARDROP:
                return "symbol44";

            case SYMBOL_DOUBLE_TRIANGLE:
                return "symbol55";

            // SYMBOL_NOTHING and any unlisted value give an empty name.
            default:
                return String.Empty;
        }
    }

    public static Int32 GemColourIndexFromID(Int32 inGemID)
    {
        Int32 temp = GemColourFromID(inGemID);
        // Shifts the colour down to a small index: 0x30 becomes 3, and COLOUR_NOTHING becomes 0.
        return temp >> 4;
    }

    
    public static String GemColourTextureNameFromID(Int32 inGemID)
    {
        switch (GemColourFromID(inGemID))
        {
            case COLOUR_BLUE:
                return "gemBase1";

            case COLOUR_RED:
                return "gemBase2";

            case COLOUR_WHITE:
                return "gemBase3";

            case COLOUR_YELLOW:
                return "gemBase4";

            case COLOUR_PURPLE:
                return "gemBase5";

            case COLOUR_ORANGE:
                return "gemBase6";

            // COLOUR_NOTHING and any value above 0x60 give an empty name.
            default:
                return String.Empty;
        }
    }
}
