using System;
using MilaVia.Types;

namespace MilaVia.Classes
{
	/// <summary>
	/// One log entry, stamped with the time it was made.
	/// </summary>
	public class MMLogMessage
	{
		public MMLogMessage(string name, string message, string fileName, MMLogMessageType messageType)
		{
			Name = name;
			Message = message;
			FileName = fileName;
			MessageType = messageType;
			TimeStamp = DateTime.Now;
		}

		public MMLogMessage(MMLogMessage message)
		{
			Name = message.Name;
			Message = message.Message;
			FileName = message.FileName;
			MessageType = message.MessageType;
			TimeStamp = message.TimeStamp;
		}

		public string Name { get; private set; }
		public string Message { get; private set; }
		public string FileName { get; private set; }
		public MMLogMessageType MessageType { get; private set; }
		public DateTime TimeStamp { get; private set; }
	}

	/// <summary>
	/// Ring buffer of a fixed size: index 0 is the oldest entry, and when it is full a new entry
	/// takes the place of the oldest one.
	/// </summary>
	public class MMCustomMessagesLogBuffer
	{
		private object[] items;
		private int first;
		private int count;

		public MMCustomMessagesLogBuffer(int size)
		{
			items = new object[size];
		}

		/// <summary>
		/// Resizing keeps the newest entries that fit.
		/// </summary>
		public int Size
		{
			get { return items.Length; }
			set
			{
				object[] resized = new object[value];
				int kept = Math.Min(count, value);
				for (int i = 0; i < kept; i++)
					resized[i] = GetAt(count - kept + i);
				items = resized;
				first = 0;
				count = kept;
			}
		}

		public void Clear()
		{
			items = new object[items.Length];
			first = 0;
			count = 0;
		}

		public void Add(object item)
		{
			if (items.Length == 0)
				return;
			if (count < items.Length)
			{
				items[(first + count) % items.Length] = item;
				count++;
			}
			else
			{
				items[first] = item;
				first = (first + 1) % items.Length;
			}
		}

		public object GetAt(int index)
		{
			if (index < 0 || index >= count)
				return null;
			return items[(first + index) % items.Length];
		}

		public void SetAt(int index, object item)
		{
			if (index >= 0 && index < count)
				items[(first + index) % items.Length] = item;
		}
	}
}
