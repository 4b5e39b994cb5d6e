/*
 * Parses every reply as JSON by handing the text to JsonResponse.FromHtml for the requested type.
 */
namespace Sytazo.Pipe.Http
{
    public class JsonHttpPipe : HttpPipe
    {
        protected override TResponse ParseResponse<TResponse>(string html)
        {
            return JsonResponse.FromHtml<TResponse>(html);
        }
    }
}
