// Stand-in for Stan's Assets' Google Analytics plugin (SA.Analytics.Google): logs and keeps each hit, sends nothing.
using System.Collections.Generic;
using UnityEngine;

namespace SA.Analytics.Google {
	public static class Manager {
		public static readonly Client Client = new Client();
		public static readonly List<EventHit> Hits = new List<EventHit>();
	}

	public class Client {
		public void SendEventHit(string category, string action, string label = "", int value = -1, bool trackLevelName = false) {
			var hit = new EventHit { Category = category, Action = action, Label = label, Value = value, TrackLevelName = trackLevelName };
			Manager.Hits.Add(hit);
			Debug.Log("Analytics event: " + hit);
		}
	}

	public class EventHit {
		public string Category, Action, Label;
		public int Value;
		public bool TrackLevelName;
		public override string ToString() { return Category + " / " + Action + " / " + Label + " / " + Value; }
	}
}
