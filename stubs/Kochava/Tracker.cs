// Stand-in for the Kochava attribution SDK (Kochava.Tracker, Kochava.Event, Kochava.EventType): records the events
// it is sent, for tests to read, and logs each to standard error.
using System;
using System.Collections.Generic;

namespace Kochava
{
	public enum EventType
	{
		Purchase
	}

	public class Event
	{
		public EventType type;
		public string userId;
		public string name;
		public string contentId;
		public string currency;
		public double price;

		public Event(EventType type)
		{
			this.type = type;
		}
	}

	public static class Tracker
	{
		public static List<Event> Events = new List<Event>();

		public static void SendEvent(Event kochavaEvent)
		{
			Events.Add(kochavaEvent);
			Console.Error.WriteLine(string.Format("[Kochava] {0} userId={1} name={2} contentId={3} currency={4} price={5}",
				kochavaEvent.type, kochavaEvent.userId, kochavaEvent.name, kochavaEvent.contentId, kochavaEvent.currency, kochavaEvent.price));
		}
	}
}
