/*
 * A task that posts one error message as a body with an Error part and an empty event list, using
 * the shared launch and header.
 */
using System.Collections.Generic;
using Briviro.Utils;

namespace Briviro
{
    public class ErrorTaskItem : TaskItem
    {
        private readonly string _errorMessage;

        public ErrorTaskItem(string errorMessage)
        {
            _errorMessage = errorMessage;
        }

        protected override byte[] GetData()
        {
            var body = new Body<BodyEvent>(new Error(_errorMessage), new List<BodyEvent>());
            
            return JsonUtil.ToJson(new Data<Body<BodyEvent>>(Launch, Header, body));
        }
    }
}
