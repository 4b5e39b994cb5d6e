/*
 * PPT parse result kinds: Default, which is zero, or ZipPackage.
 */
namespace Sytazo.Net.WebServices.Lychee;

public enum PptParseResultType
{
    Default, ZipPackage
}
