/*
 * Keeps the live duplex callback of each connected client, keyed by client ID, and sends
 * serialized messages back over those callbacks. Inserting and removing raise events that
 * ServerObserver turns into Connect and Disconnect messages. When a callback's WCF object closes,
 * it is found by reference and removed, which raises the same removal event. A send that throws
 * removes that client and raises ReplyFailed.
 */
using Sytazo.IPC.Network;

using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;


namespace Sytazo.IPC.Framework
{

	internal class ChannelManager
	{
		readonly ConcurrentDictionary<string, IDuplexCallback> _channels;



		#region ctor

		public ChannelManager()
		{
			_channels = new ConcurrentDictionary<string, IDuplexCallback>();
		}

		#endregion



		#region public event

		public event EventHandler<string> ChannelRemoved;
		public event EventHandler<string> ChannelInserted;
		public event EventHandler<ErrorEventArgs> ReplyFailed;

		#endregion



		#region public property

		public List<string> ChannelIDs => _channels.Keys.ToList();

		#endregion



		#region public API

		public IDuplexCallback GetChannel(string channelID)
		{
			if (string.IsNullOrEmpty(channelID)) return null;

			IDuplexCallback channel;
			if (_channels.TryGetValue(channelID, out channel) == false) return null;

			return channel;
		}

		public void InsertChannel(string channelID, IDuplexCallback channel)
		{
			if (string.IsNullOrEmpty(channelID)) return;
			if (channel == null) return;
			// An existing ID is overwritten, so a client that reconnects under the same ID
			// replaces its old callback; ChannelInserted fires in both cases.
			if (_channels.ContainsKey(channelID) == false)
				_channels.TryAdd(channelID, channel);
			else
				_channels[channelID] = channel;

			// Closing is watched only for callbacks that are WCF communication objects.
			if (channel is System.ServiceModel.ICommunicationObject communicationObject)
				communicationObject.Closed += this.CommunicationObject_Closed;

			this.ChannelInserted?.Invoke(this, channelID);
		}

		public void RemoveChannel(string channelID)
		{
			if (string.IsNullOrEmpty(channelID)) return;

			IDuplexCallback output;
			if (_channels.TryRemove(channelID, out output))
			{
				this.ChannelRemoved?.Invoke(this, channelID);
			}
		}

		/// <summary>
		/// Sends the message to its target client, or to every client when it is a broadcast. A
		/// client that cannot be reached is removed.
		/// </summary>
		public void ReplyMessage(Message message)
		{
			var channelIDs = message.Header.Type == MessageType.Broadcast
				? this.ChannelIDs
				: new List<string> { message.Header.TargetId };

			foreach (var channelID in channelIDs)
			{
				// GetChannel returns null for an unknown ID, so that target is skipped without an
				// error.
				try { this.GetChannel(channelID)?.ReplyMessage(message.ToJson()); }
				catch (Exception ex)
				{
					this.RemoveChannel(channelID);
					this.ReplyFailed?.Invoke(this, new ErrorEventArgs(ErrorType.SendMessageError, message, ex));
				}
			}
		}

		/// <summary>
		/// The handler unsubscribes first, so it runs once per object. The ID is found by comparing
		/// references over a snapshot of keys; if nothing matches, id stays empty and RemoveChannel
		/// ignores it.
		/// </summary>
		void CommunicationObject_Closed(object sender, EventArgs e)
		{
			if (!(sender is System.ServiceModel.ICommunicationObject communicationObject)) return;
			communicationObject.Closed -= this.CommunicationObject_Closed;

			if (!(communicationObject is IDuplexCallback callback)) return;
			string id = string.Empty;
			foreach (var item in this.ChannelIDs)
			{
				IDuplexCallback target;
				if (_channels.TryGetValue(item, out target))
				{
					if (target == callback)
					{
						id = item;
						break;
					}
				}
			}

			this.RemoveChannel(id);
		}

		#endregion



	}
}
