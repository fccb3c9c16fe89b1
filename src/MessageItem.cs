/*
 * A fixed message line paired with a severity, plus the colour used to show it. Constructors
 * without a type default to Information. The formatting overloads build the text with
 * String.Format at construction, so a malformed format throws FormatException there.
 */
using System;
using System.Drawing;


namespace LectionEncoder2
{
	//==========================================================================
	// Структура сообщения
	//==========================================================================
	//
	public struct MessageItem
	{
		//======================================================================
		// Private
		//======================================================================
		//
		private MessageType messageType;
		private String message;
		//======================================================================
		// Public
		//======================================================================
		//
		public MessageType MessageType
		{
			get
			{
				return this.messageType;
			}
		}
		public String Message
		{
			get
			{
				return this.message;
			}
		}
		public Color MessageColor
		{
			get 
			{
				// Information and any other unmapped type fall through to black; only Ok, Warning
				// and Error have their own colours.
				switch (this.messageType)
				{
					case MessageType.Ok:
						return Color.DarkGreen;
					case MessageType.Warning:
						return Color.DarkGoldenrod;
					case MessageType.Error:
						return Color.DarkRed;
					default:
						return Color.Black;
				}
			}
		}
		//======================================================================
		// MessageItem(String Message)
		//======================================================================
		//
		public MessageItem(String Message)
		{
			// A plain message has no emphasis, so MessageColor gives it black.
			this.messageType = MessageType.Information;
			this.message = Message;
		}
		public MessageItem(String MessageFormat, Object arg0)
		{
			this.messageType = MessageType.Information;
			this.message = String.Format(MessageFormat, arg0);
		}
		public MessageItem(String MessageFormat, Object arg0, Object arg1)
		{
			this.messageType = MessageType.Information;
			this.message = String.Format(MessageFormat, arg0, arg1);
		}
		//======================================================================
		// MessageItem(MessageType MessageType, String Message)
		//======================================================================
		//
		public MessageItem(MessageType MessageType, String Message)
		{
			// The type given here decides the colour PanelBottom uses when it writes the message.
			this.messageType = MessageType;
			this.message = Message;
		}
		public MessageItem(MessageType MessageType, String MessageFormat,
			Object arg0)
		{
			this.messageType = MessageType;
			this.message = String.Format(MessageFormat, arg0);
		}
		public MessageItem(MessageType MessageType, String MessageFormat,
			Object arg0, Object arg1)
		{
			this.messageType = MessageType;
			this.message = String.Format(MessageFormat, arg0, arg1);
		}
		public MessageItem(MessageType MessageType, String MessageFormat,
			Object arg0, Object arg1, Object arg2)
		{
			this.messageType = MessageType;
			this.message = String.Format(MessageFormat, arg0, arg1, arg2);
		}
	}
}
