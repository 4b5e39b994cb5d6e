/*
 * Kinds of automatic paragraph numbering, with explicit values 0 to 10; Nil (0) means no
 * numbering.
 */
namespace Sytazo.Windows.TextEditorPlus.Document
{
    /// <summary>
    /// 自动编号类型
    /// </summary>
    public enum AutoNumberType
    {
        Nil = 0,
        AlphaLcPeriod = 1,
        AlphaUcPeriod = 2,
        ArabicParenBoth = 3,
        ArabicPeriod = 4,
        CircleNumDbPlain = 5,
        AlphaLcParenR = 6,
        ArabicParenR = 7,
        RomanLcPeriod = 8,
        RomanUcPeriod = 9,
        Ea1JpnChsDbPeriod = 10
    }
}
