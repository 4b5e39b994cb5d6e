/*
 * Builds a dictionary of common properties, and filters such a dictionary into a returned one.
 */
namespace Sytazo.Net.WebServices.EventReport;

public interface IEventCommonPropertiesProvider
{
    IDictionary<string, object> BuildCommonProperties();

    IDictionary<string, object> FilterCommonProperties(IDictionary<string, object> commonProperties);
}
