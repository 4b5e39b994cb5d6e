using System;
using Sytazo.IPC.Network;

namespace Sytazo.IPC.Framework
{
    /// <summary>
    /// 客户端消息分发器 - 根据消息类型分配到相应的处理器
    /// </summary>
    internal class ClientDispatcher : MessageDispatcher
    {
        private readonly ClientService _client;    // 客户端服务
        private readonly ProcessorManager _processor;    // 处理器管理器
        private readonly ProcessorManager _responder;    // 应答器管理器

        /// <summary>
        /// 构造函数 - 初始化处理器和应答器管理器
        /// </summary>
        /// <param name="client">客户端服务</param>
        /// <param name="processor">处理器管理器</param>
        /// <param name="responder">应答器管理器</param>
        /// <exception cref="ArgumentNullException">当 client、processor 或 responder 为空时抛出</exception>
        public ClientDispatcher(ClientService client, ProcessorManager processor, ProcessorManager responder)
        {
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            if (processor == null)
            {
                throw new ArgumentNullException(nameof(processor));
            }

            if (responder == null)
            {
                throw new ArgumentNullException(nameof(responder));
            }

            this._client = client;
            this._processor = processor;
            this._responder = responder;
        }

        /// <summary>
        /// 分发消息到处理器
        /// 支持的消息类型：通知、广播、响应、请求
        /// </summary>
        /// <param name="message">要分发的消息</param>
        protected override void ProcessorDispatch(Message message)
        {
            // 根据消息类型进行分发
            switch (message.Header.Type)
            {
                case MessageType.Notify:      // 通知消息
                case MessageType.Broadcast:   // 广播消息
                    // Notify and broadcast handlers are looked up by Id and not removed, so one
                    // handler serves every message with that Id. A message with an unknown Id is
                    // dropped.
                    var item = this._processor.GetProcessor(message.Header.Id);
                    item?.Process(message);
                    break;

                case MessageType.Respond:     // 响应消息
                    // The pending responder is removed by serial number, so each request is
                    // completed at most once. A duplicate or unknown serial number finds nothing
                    // and is ignored.
                    var respond = this._responder.RemoveProcessor(message.Header.SerialNumber);
                    respond?.Process(message);
                    break;

                case MessageType.Request:     // 请求消息
                    // A request gets a reply unless its responder throws. If there is no processor
                    // for the Id, or its Respond returns null, an empty response is built so the
                    // requester is not left waiting.
                    var requestItem = this._processor.GetProcessor(message.Header.Id)?.Respond(message) ??
                                       MessageFactory.GetRespond(message, "");
                    // The reply is sent asynchronously, so the dispatch does not block on the
                    // send.
                    this._client.SendAsync(requestItem);
                    break;
            }
        }
    }
}
