/*
 * Routes each message the server receives by its header type and target. Notifications and
 * requests addressed to the server go to the processor registered under the header Id, and
 * notifications for other targets are passed to the channel manager. Broadcasts are processed
 * locally and then passed on. Responses are matched by serial number to a waiting responder, which
 * is removed as it is used.
 */
using System;
using Sytazo.IPC.Network;

namespace Sytazo.IPC.Framework
{
    /// <summary>
    /// 服务器消息分发器 - 根据消息类型和目标ID分配到相应的处理或转发
    /// </summary>
    internal class ServerDispatcher : MessageDispatcher
    {
        /// <summary>
        /// Outbound path, used both to forward client-bound messages and to send the server's own
        /// responses.
        /// </summary>
        private readonly ChannelManager _channel;  // 通道管理器
        private readonly ProcessorManager _processor;  // 处理器管理器
        private readonly ProcessorManager _responder;  // 应答器管理器

        /// <summary>
        /// 构造函数 - 初始化通道、处理器和应答器管理器
        /// </summary>
        /// <param name="channel">通道管理器</param>
        /// <param name="processor">处理器管理器</param>
        /// <param name="responder">应答器管理器</param>
        /// <exception cref="ArgumentNullException">当 channel 或 processor 为空时抛出</exception>
        public ServerDispatcher(ChannelManager channel, ProcessorManager processor, ProcessorManager responder)
        {
            if (channel == null)
            {
                throw new ArgumentNullException(nameof(channel));
            }

            if (processor == null)
            {
                throw new ArgumentNullException(nameof(processor));
            }

            if (processor == null)
            {
                throw new ArgumentNullException(nameof(responder));
            }

            this._channel = channel;
            this._processor = processor;
            this._responder = responder;
        }

        /// <summary>
        /// 分发消息到处理器
        /// 根据消息类型和发送目标进行不同的处理策略：
        /// - 通知消息：目标是服务器则本地处理，否则转发
        /// - 请求消息：目标是服务器则本地处理并返回响应，否则忽略
        /// - 广播消息：本地处理后转发
        /// - 响应消息：交给等待该响应的应答器处理
        /// </summary>
        /// <param name="message">要分发的消息</param>
        protected override void ProcessorDispatch(Message message)
        {
            // 根据消息类型进行分发
            switch (message.Header.Type)
            {
                case MessageType.Notify:
                    // 通知消息
                    if (message.Header.TargetId == BuildinTargetId.Server)
                    {
                        // 发给服务器的通知：本地处理
                        var item = this._processor.GetProcessor(message.Header.Id);
                        // With no processor registered for this Id, the notification is dropped
                        // without any reply.
                        item?.Process(message);
                    }
                    else
                    {
                        // 发给客户端的通知：转发给目标客户端
                        this._channel.ReplyMessage(message);
                    }

                    break;

                // Requests whose target is not the server reach the break untouched: they are
                // neither forwarded nor answered.
                case MessageType.Request:
                    // 请求消息
                    if (message.Header.TargetId == BuildinTargetId.Server)
                    {
                        // 发给服务器的请求：本地处理并返回响应
                        var requestItem = this._processor.GetProcessor(message.Header.Id)?.Respond(message) ??
                                           MessageFactory.GetRespond(message, "");
                        // If no processor exists or its Respond returns null, an empty response
                        // built from the request is sent, so the requester still receives a reply.
                        _channel.ReplyMessage(requestItem);
                    }

                    break;

                case MessageType.Broadcast:
                    // 广播消息：本地处理后转发给所有客户端
                    var broadcast = this._processor.GetProcessor(message.Header.Id);
                    broadcast?.Process(message);
                    // Forwarding comes after local processing, so it happens even with no local
                    // processor, but is skipped if Process throws.
                    _channel.ReplyMessage(message);
                    break;

                case MessageType.Respond:
                    // 响应消息：交给等待该响应的应答器处理
                    var respond = _responder.RemoveProcessor(message.Header.SerialNumber);
                    // Removal by serial number means a duplicate or late response with the same
                    // number finds nothing and ends here.
                    if (respond == null)
                    {
                        return;
                    }

                    respond.Process(message);
                    break;
            }
        }
    }
}
