// Stand-in for the DigitalRuby LightningBolt asset: holds the bolt's end objects, draws nothing.
using UnityEngine;

namespace DigitalRuby.LightningBolt {
	public class LightningBoltScript : MonoBehaviour {
		public GameObject StartObject;
		public GameObject EndObject;
	}
}
